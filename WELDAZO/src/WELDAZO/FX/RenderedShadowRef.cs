/*
 * Sets up a RenderedShadow from a prefab. It creates a child instance of Prefab and passes it
 * ShadowPosition, WorldUp and the shadow casters. Awake builds it, and CreateRenderShadow builds
 * it again with new casters, destroying the previous instance first. Show hides or shows the
 * shadow by setting the alpha of its colour.
 */
using UnityEngine;

namespace WELDAZO.FX
{
    using Object = UnityEngine.Object;

    public class RenderedShadowRef : MonoBehaviour
    {
        public GameObject Prefab;
        public GameObject ShadowPosition;
        public bool WorldUp = true;
        public GameObject[] ShadowCasters;
        public bool Recursive;

        GameObject _prefabInstance;
        RenderedShadow _renderedShadow;

        /// <summary>
        /// Hiding sets the shadow's alpha to 0, and showing restores the alpha read when the
        /// instance was created. If there is no instance, only the flag changes.
        /// </summary>
        public bool Show
        {
            get { return _show; }
            set
            {
                if (_show == value) return;
                _show = value;
                if (_renderedShadow != null)
                {
                    _renderedShadow.ShadowColor.a = value ? _showAlfa : 0;
                }
            }
        }

        /// <summary>
        /// Alpha of the prefab's shadow colour, saved at creation so Show can restore it.
        /// </summary>
        float _showAlfa = 0;

        bool _show = true;

        public void Awake()
        {
            CreateRenderShadowImpl();
        }

        public void OnDestroy()
        {
            if (_prefabInstance != null)
            {
                Destroy(_prefabInstance);
            }
        }

        public void CreateRenderShadow(GameObject[] shadowCasters)
        {
            ShadowCasters = shadowCasters;
            CreateRenderShadowImpl();
        }

        void CreateRenderShadowImpl()
        {
            // Removes any earlier instance before a new one is made.
            OnDestroy();
            if (Prefab != null)
            {
                _prefabInstance = Instantiate(Prefab);
                _prefabInstance.name = "RenderedShadowInstance";
                // DontSave keeps the instance out of saved scenes.
                _prefabInstance.hideFlags = HideFlags.DontSave;
                _prefabInstance.transform.parent = transform;
                _renderedShadow = _prefabInstance.GetComponent<RenderedShadow>();
                if (_renderedShadow != null)
                {
                    _renderedShadow.ShadowPosition = ShadowPosition;
                    // RenderedShadow's Awake has already run during Instantiate, so its camera and
                    // mesh exist when the casters arrive.
                    _renderedShadow.SetShadowCasters(ShadowCasters, Recursive);
                    _renderedShadow.WorldUp = WorldUp;
                    // A new instance starts shown, whatever Show was before.
                    _show = true;
                    _showAlfa = _renderedShadow.ShadowColor.a;
                }
            }
        }

        /// <summary>
        /// Puts the shadow instance on the given layer. It also sets RenderedShadow.Layer, so the
        /// casters are moved to this layer after each shadow render instead of getting their own
        /// layers back.
        /// </summary>
        public void SetShadowLayer(int layer)
        {
            _prefabInstance.layer = layer;
            var sh = _prefabInstance.GetComponent<RenderedShadow>();
            if (sh != null)
            {
                sh.Layer = layer;
            }
        }

        public void SetVolumeExtension(float v)
        {
            _renderedShadow.VolumeExtension = v;
        }

        public void SetBlurParams(int iterations, float spread)
        {
            _renderedShadow.SetBlurParams(iterations, spread);
        }


    }
}
