/*
 * Draws a soft shadow under chosen objects. A Camera on this GameObject renders them from above
 * into a small square render texture, and a quad on the same object shows that texture at the
 * height of ShadowPosition. Before each cull, OnPreCull moves every caster onto the first layer in
 * the camera's culling mask, fits the camera to their combined bounds and rebuilds the quad.
 * OnPostRender then puts the layers back. Casters are set through SetShadowCasters or
 * AddShadowCaster, and the render texture is rebuilt when the app resumes from pause.
 */
using System.Linq;
using UnityEngine;

namespace WELDAZO.FX
{
    [ExecuteInEditMode]
    public class RenderedShadow : MonoBehaviour
    {
        public Color ShadowColor = Color.black;
        public int RenderTextureSize = 64;
        public float VolumeExtension = 0.2f;
        public const float ShadowOffset = 0.01f;
        public GameObject ShadowPosition;
        public const string ReplacementShaderName = "WELDAZO/Internal/Rendered Shadow (Replacement)";
        public const string MeshShaderName = "WELDAZO/Internal/Rendered Shadow (Plate)";
        private MeshFilter _meshFilter;
        private MeshRenderer _meshRenderer;
        private RenderTexture _renderTexture;
        private Material _renderMaterial;
        private Shader _replacementShader;
        private RenderTexture _prevRenderTexture;
        private Camera _camera;
        /// <summary>
        /// When true the shadow camera looks along world down; otherwise it looks along the down
        /// axis of the parent transform.
        /// </summary>
        public bool WorldUp = true;
        public float UpExtension;
        /// <summary>
        /// Below zero, casters get their own layers back after each render; at zero or above, they
        /// are put on this layer after each render.
        /// </summary>
        public int Layer = -1;
        private bool _inRenderState;

        private BlurEffect _blur;

        private BlurEffect Blur
        {
            // Looked up on first use and then cached.
            get { return _blur ?? (_blur = GetComponent<BlurEffect>()); }
        }

        /// <summary>
        /// Starts empty, so the per-frame callbacks do nothing until casters are set.
        /// </summary>
        private ShadowCaster[] _shadowCasters = new ShadowCaster[0];
        public float MinSize;


        public void SetShadowCasters(System.Collections.Generic.IEnumerable<GameObject> casters, bool recursive)
        {
            _shadowCasters = FindRenderers(casters, recursive)
                .Select(x => new ShadowCaster(x))
                .ToArray();
        }

        /// <summary>
        /// Buffers for the four quad corners, reused by UpdateMesh each frame. The uvs give corner
        /// 0 (top left) v = 1 so the quad shows the texture the same way up as the camera sees it,
        /// and the indices form the two triangles 0-1-2 and 1-3-2.
        /// </summary>
        private readonly Vector3[] vertices = new Vector3[4];
        private readonly Vector3[] normals = { Vector3.up, Vector3.up, Vector3.up, Vector3.up };
        private readonly Vector2[] uvs = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 0), new Vector2(1, 0) };
        private readonly Color[] colors = new Color[4];
        private readonly int[] indices = { 0, 1, 2, 1, 3, 2 };

        void Awake()
        {
            // The plate material is made here and later gets the render texture as _MainTex.
            _renderMaterial = new Material(Shader.Find(MeshShaderName));
            _meshFilter = gameObject.AddComponent<MeshFilter>();
            _meshFilter.mesh = new Mesh();
            _meshRenderer = gameObject.AddComponent<MeshRenderer>();
            _meshRenderer.material = _renderMaterial;

            _replacementShader = Shader.Find(ReplacementShaderName);
            _camera = GetComponent<Camera>();
            if (_camera == null)
            {
                Debug.LogError("Camera not found! ", this);
                return;
            }
            // The camera draws objects with the replacement shader, so the texture records shadow
            // coverage instead of normal colours.
            _camera.SetReplacementShader(_replacementShader, null);
            // Uses the full viewport, so the square texture gives an aspect of 1 and UpdateMesh
            // can use orthographicSize for both half-width and half-height.
            _camera.rect = Rect.MinMaxRect(0, 0, 1, 1);
            CreateRenderTarget(_renderMaterial, _camera);
        }

        private void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                // On resume, the render target is built again after the current frame ends.
                StartCoroutine(RestoreRenderTarget());
            }
        }

        System.Collections.IEnumerator RestoreRenderTarget()
        {
            yield return new WaitForEndOfFrame();
            CreateRenderTarget(_renderMaterial, _camera);
        }

        void CreateRenderTarget(Material material, Camera camera)
        {
            // Any earlier texture is unbound and destroyed first, so only one target exists at a
            // time.
            DestroyRenderTarget();
            // Prefers a single-channel 8-bit format and falls back to the default format where the
            // device lacks it.
            var format = RenderTextureFormat.R8;
            if (!SystemInfo.SupportsRenderTextureFormat(format))
            {
                format = RenderTextureFormat.Default;
            }
            // Square texture, RenderTextureSize pixels on each side, with no depth buffer.
            _renderTexture = new RenderTexture(RenderTextureSize, RenderTextureSize, 0, format);
            _renderTexture.anisoLevel = 16;
            _renderTexture.filterMode = FilterMode.Trilinear;
            _renderTexture.Create();
            _renderTexture.name = "ShadowRenderTexture";
            material.SetTexture("_MainTex", _renderTexture);
            camera.targetTexture = _renderTexture;


        }

        private void DestroyRenderTarget()
        {
            if (_renderTexture != null)
            {
                _camera.targetTexture = null;
                _renderMaterial.SetTexture("_MainTex", null);
                _renderTexture.DiscardContents();
                DestroyImmediate(_renderTexture);
                _renderTexture = null;
            }
        }

        public void OnDestroy()
        {
            DestroyRenderTarget();
        }

        public void OnPreCull()
        {
            // Each caster is moved onto the camera's layer here, before culling, so this camera
            // draws it; OnPostRender undoes this.
            _inRenderState = true;
            var layer = FindCameraRenderLayer();
            for (int i = 0; i < _shadowCasters.Length; i++)
            {
                // Saves the caster's current layer every frame, so OnPostRender can put it back.
                if (Layer < 0)
                {
                    _shadowCasters[i].Layer = _shadowCasters[i].Object.layer;
                }
                if (_shadowCasters[i].Object.layer != layer)
                {
                    _shadowCasters[i].Object.layer = layer;

                }
                var smr = _shadowCasters[i].Renderer as SkinnedMeshRenderer;
                if (smr != null)
                {
                    // Makes a skinned mesh keep updating even when it is off screen for other
                    // cameras.
                    smr.updateWhenOffscreen = true;
                }
            }
            // Without a ShadowPosition or any casters, the camera and quad keep their last setup.
            if (ShadowPosition != null && _shadowCasters.Length > 0)
            {
                UpdateCamera();
                UpdateMesh();
            }
        }

        public void OnPostRender()
        {
            if (Layer < 0)
            {
                for (int i = 0; i < _shadowCasters.Length; i++)
                {
                    _shadowCasters[i].Object.layer = _shadowCasters[i].Layer;
                }
            }
            else
            {
                for (int i = 0; i < _shadowCasters.Length; i++)
                {
                    _shadowCasters[i].Object.layer = Layer;
                }
            }
            _inRenderState = false;
        }

        public void SetBlurParams(int iterations, float spread)
        {
            Blur.iterations = iterations;
            Blur.blurSpread = spread;
        }

        public void AddShadowCaster(GameObject go, bool recursive = false)
        {
            if (!recursive)
            {
                var l = _shadowCasters.Length + 1;
                var i = _shadowCasters.Length;
                System.Array.Resize(ref _shadowCasters, l);
                _shadowCasters[i] = new ShadowCaster(go);
            }
            else
            {
                // Rebuilds every entry: existing objects and the newly found ones are merged and
                // duplicates are dropped. Saved layers reset, but OnPreCull saves them again
                // before use.
                _shadowCasters = _shadowCasters.Select(x => x.Object)
                        .Concat(FindRenderers(new[] { go }, true))
                        .Distinct()
                        .Select(x => new ShadowCaster(x))
                        .ToArray();
            }
        }

        /// <summary>
        /// Returns the index of the lowest set bit of the culling mask. For example, a mask of
        /// 0b1000 gives layer 3. An empty mask gives 0, and a missing camera gives -1.
        /// </summary>
        int FindCameraRenderLayer()
        {
            if (_camera == null)
            {
                Debug.LogError("Camera is null! ", this);
                return -1;
            }
            var mask = _camera.cullingMask;
            for (int i = 0; i < 32; i++)
            {
                if ((mask & (1 << i)) != 0)
                {
                    return i;
                }
            }
            return 0;
        }

        void UpdateCamera()
        {
            if (_camera == null)
            {
                Debug.LogError("Camera is null! ", this);
                return;
            }
            // Finds the first caster that is active and has an enabled renderer. It merges the
            // bounds of each later caster that qualifies, fits the camera once and then stops with
            // break.
            for (int i = 0; i < _shadowCasters.Length; i++)
            {
                var caster = _shadowCasters[i];
                if (caster.Object.activeInHierarchy && caster.Renderer != null && caster.Renderer.enabled)
                {
                    var bounds = caster.Renderer.bounds;
                    for (int j = i + 1; j < _shadowCasters.Length; j++)
                    {
                        caster = _shadowCasters[j];
                        if (caster.Object.activeInHierarchy && caster.Renderer != null && caster.Renderer.enabled)
                        {
                            bounds.Encapsulate(caster.Renderer.bounds);
                        }
                    }
                    // Width and depth are raised to at least MinSize; the height is left as it is.
                    bounds = new Bounds(bounds.center, new Vector3(Mathf.Max(bounds.size.x, MinSize), bounds.size.y, Mathf.Max(bounds.size.z, MinSize)));
                    var up = (WorldUp ? Vector3.up : transform.parent.up);
                    // Half-size needed to cover the bounds, plus a tilt term. With WorldUp, both
                    // dot products are 0, so bounds extents (1, 0.5, 2) and VolumeExtension 0.2
                    // give a size of max(1, 2) + 0.2 = 2.2.
                    _camera.orthographicSize = Mathf.Max(
                        bounds.extents.x + Mathf.Abs(Vector3.Dot(up, Vector3.right)) * bounds.extents.y,
                        bounds.extents.z + Mathf.Abs(Vector3.Dot(up, Vector3.forward)) * bounds.extents.y
                        ) + VolumeExtension;

                    // Scales distances along a tilted up axis so they cover the same vertical
                    // height; with world up it is exactly 1.
                    var camToWorld = 1f / Vector3.Dot(up, Vector3.up);


                    // Puts the camera UpExtension above the top of the bounds, looking down. For
                    // example, with center y 0.5, extent 0.5 and UpExtension 0, the camera sits at
                    // y 1 and the far plane at 1, so it covers y 0 to 1.
                    _camera.transform.position = bounds.center + up * ((bounds.extents.y + UpExtension) * camToWorld);
                    _camera.transform.rotation = Quaternion.LookRotation(-up);
                    _camera.nearClipPlane = 0;
                    _camera.farClipPlane = (bounds.size.y + UpExtension) * camToWorld;
                    break;
                };
            }
        }

        void UpdateMesh()
        {
            if (_camera == null)
            {
                Debug.LogError("Camera is null! ", this);
                return;
            }
            var size = _camera.orthographicSize;
            // The mesh belongs to the camera's own GameObject, so the vertices are in camera
            // space. The z value is the depth of ShadowPosition along the view direction.
            var posInCamera = _camera.transform.worldToLocalMatrix.MultiplyPoint(ShadowPosition.transform.position);
            // Puts the quad ShadowOffset nearer the camera than ShadowPosition.
            var offset = Vector3.forward * (posInCamera.z - ShadowOffset);
            // Half-width and half-height both equal orthographicSize, so the quad matches the area
            // the camera sees.
            var width = Vector3.right * size;
            var height = Vector3.up * size;
            vertices[0] = offset - width + height;
            vertices[1] = offset + width + height;
            vertices[2] = offset - width - height;
            vertices[3] = offset + width - height;
            colors[0] = ShadowColor;
            colors[1] = ShadowColor;
            colors[2] = ShadowColor;
            colors[3] = ShadowColor;

            var mesh = _meshFilter.mesh;
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.uv = uvs;
            mesh.colors = colors;
            mesh.triangles = indices;
            mesh.Optimize();
        }

        /// <summary>
        /// Holds a caster object, the Renderer it had when added (possibly null) and the layer
        /// saved in OnPreCull.
        /// </summary>
        class ShadowCaster
        {
            public readonly GameObject Object;
            public readonly Renderer Renderer;
            public int Layer;

            public ShadowCaster(GameObject obj)
            {
                Object = obj;
                Renderer = obj.GetComponent<Renderer>();

            }
        }

        System.Collections.Generic.IEnumerable<GameObject> FindRenderers(System.Collections.Generic.IEnumerable<GameObject> casters, bool recursive)
        {
            // In recursive mode, renderers on inactive children are included too.
            var renderers = recursive
                    ? casters.SelectMany(x => x.GetComponentsInChildren<Renderer>(true))
                    : casters.Select(x => x.GetComponent<Renderer>());
            // Keeps only renderers whose shadow casting is not Off. Their GameObjects are returned
            // without this component's own object and without duplicates.
            return renderers
                    .Where(x => x != null && x.shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.Off)
                    .Select(x => x.gameObject)
                    .Where(x => x != gameObject)
                    .Distinct();

        }

    }
}
