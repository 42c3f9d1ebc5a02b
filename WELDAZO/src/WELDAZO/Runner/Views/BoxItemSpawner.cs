using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Puts the prize of the box being opened on the box's mount point, replacing the previous
    /// one, and tints the prize light with the prize's colour.
    /// </summary>
    public class BoxItemSpawner : MonoBehaviour
    {
        [SerializeField]
        private Light _light;

        private GameObject _item;

        /// <summary>
        /// A null prefab only takes the previous prize away.
        /// </summary>
        public void Spawn(BoxItemPrefab prefab, Transform mountPoint)
        {
            if (_item != null)
            {
                Destroy(_item);
                _item = null;
            }

            if (prefab == null)
            {
                return;
            }

            _item = Instantiate(prefab.gameObject, mountPoint, false);
            _item.transform.localPosition = Vector3.zero;
            _item.transform.localRotation = Quaternion.identity;
            _light.color = prefab.LightColor;
        }
    }
}
