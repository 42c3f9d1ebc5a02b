/*
 * The OptionalObjectsEnabled property turns on or off the GameObjects of all serialized transforms
 * in the list. It has no getter, so the current state cannot be read back through this component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WELDAZO.Runner
{
    public class CharacterOptionalObjects : MonoBehaviour
    {
        [SerializeField]
        private List<Transform> _optionalObjects = new List<Transform>();

        public bool OptionalObjectsEnabled
        {
            set
            {
                foreach (Transform obj in _optionalObjects)
                {
                    obj.gameObject.SetActive(value);
                }
            }
        }
    }

}
