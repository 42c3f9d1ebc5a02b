/*
 * Manages a pooled level piece whose child meshes can be statically batched under it. While the
 * piece is active, SpawnBatchableObject combines any offered object that is listed in its mesh
 * objects into a static batch rooted at this piece. OnDeactivate puts back the mesh recorded for
 * each MeshFilter and hides the renderers, and OnActivate shows the renderers again. A piece
 * returned to the pool and reused therefore starts from its own meshes.
 */
using System;
using WELDAZO.Generic.Monads;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views {
    [DisallowMultipleComponent]
    public class BehaviourForBatching : PoolBehaviour {
        private const int MeshVerticesThreshold = 300;
        
        [Serializable]
        public struct MeshEntry {
            public MeshFilter MeshFilter;
            public Mesh Mesh;
        }

        [SerializeField]
        private MeshRenderer[] _renderers;
        [SerializeField]
        private MeshEntry[] _meshEntries;
        [SerializeField]
        private GameObject[] _meshGOs;
        [SerializeField]
        private MeshEntry[] _unbatchedMeshEntries;
        [SerializeField]
        private GameObject[] _unbatchedMeshGOs;
        static readonly GameObject[] EmptyObjects = new GameObject[0];

        public GameObject[] MeshGameObjects {
            // Falls back to a shared empty array, so lookups such as IndexOf never see null.
            get { return this._meshGOs ?? EmptyObjects; }
        }
        public GameObject[] UnbatchedMeshGameObjects {
            get { return this._unbatchedMeshGOs ?? EmptyObjects; }
        }
        protected override void OnInitialize() {
        }

        /// <summary>
        /// Every batching piece of the level is offered every batchable object spawned; a piece
        /// statically batches the ones that are its own mesh objects under itself.
        /// </summary>
        public void SpawnBatchableObject(GameObject batchableObject) {
            if (Array.IndexOf(MeshGameObjects, batchableObject) >= 0) {
                // An object that is not in MeshGameObjects is left untouched, so each piece
                // combines only its own objects.
                StaticBatchingUtility.Combine(new[] { batchableObject }, this.gameObject);
            }
        }

        protected override void OnActivate() {
            if (this._renderers != null) {
                this._renderers.ForEach(r => { if (r != null) r.enabled = true; });
            }
        }

        protected override void OnDeactivate() {
            if (this._meshEntries != null) {
                for(int i = 0, count = this._meshEntries.Length; i < count; i ++) {
                    var entry = this._meshEntries[i];
                    if (entry.MeshFilter != null) {
                        // Static batching points filters at a combined mesh, and restoring the
                        // recorded mesh undoes that before the piece is reused.
                        entry.MeshFilter.sharedMesh = entry.Mesh;
                    }
                }
            }

            if (this._unbatchedMeshEntries != null) {
                for (int i = 0, count = this._unbatchedMeshEntries.Length; i < count; i++) {
                    var entry = this._unbatchedMeshEntries[i];
                    if (entry.MeshFilter != null) {
                        entry.MeshFilter.sharedMesh = entry.Mesh;
                    }
                }
            }

            if (this._renderers != null) {
                for (int i = 0, count = this._renderers.Length; i < count; i ++) {
                    var r = this._renderers[i];
                    // Null renderers are skipped here and in OnActivate.
                    if (r != null) r.enabled = false;
                }
            }
        }
    }
}
