// Stands in for the NGUI add-on NGUI.Multiresolution: MultiresolutionManagerSingleton.Instance.UpdateObject,
// which fits a new object to the screen resolution; with one fixed screen here it does nothing.
using UnityEngine;

namespace NGUI.Multiresolution
{
    public class MultiresolutionManagerSingleton
    {
        public static MultiresolutionManagerSingleton Instance { get; } = new MultiresolutionManagerSingleton();

        public void UpdateObject(GameObject target)
        {
        }
    }
}
