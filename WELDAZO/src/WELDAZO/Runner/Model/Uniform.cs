/*
 * Plain data for one character uniform. GiftGenerator matches Id against deprecated characters'
 * uniforms and uses UnlockName to find the collection that unlocks it.
 */
using WELDAZO.Generic;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
    public class Uniform
    {
        public StringID Id;

        public StringID PartsId;

        public int No;

        public string[] Parts;

        public string Material;

        public Color IconColor;

        public Color PartColor;

        public string IconDetail;

        public UnlockCondition UnlockCondition;

        public string UnlockName;

        public int UnlockCount;

        public string CustomAnimator;

        public string CustomNumbermaterial;
    }
}
