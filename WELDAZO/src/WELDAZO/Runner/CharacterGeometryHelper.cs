/*
 * Collects the character's geometry objects. It takes the direct children that are active in the
 * hierarchy and whose names end in "_G", then adds the first child of the Head mount point. The
 * same GameObject must have a CharacterMountPoints component with Head set.
 */
using System.Collections.Generic;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner
{
    internal class CharacterGeometryHelper : MonoBehaviour
    {
        public List<GameObject> GetCharacterGeometry()
        {
            List<GameObject> geometry = new List<GameObject>();

            // Only direct children are checked; deeper descendants are not.
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                Transform child = gameObject.transform.GetChild(i);
                if (child.gameObject.activeInHierarchy && child.name.EndsWith("_G"))
                {
                    geometry.Add(child.gameObject);
                }
            }

            Transform head = gameObject.GetComponent<CharacterMountPoints>().Head;

            // The head's first child is added even if it is inactive or its name lacks the "_G"
            // suffix.
            if (head.childCount > 0)
            {
                geometry.Add(head.GetChild(0).gameObject);
            }

            return geometry;
        }
    }
}
