/*
 * Keeps the object at the fixed Z gap from _targetGO that Awake measured, and scrolls its
 * renderer's main texture the same way BackgroundScrolling does, with speed scaled by the
 * UpdateSpeed factor.
 */
using System;
using WELDAZO.Unity.Extensions;
using UnityEngine;

namespace WELDAZO.Runner {

  public class BackgroundTrackAndScroll : MonoBehaviour {

    #region Serialized Fields

    [SerializeField]
    private Vector2 _offsetSpeed;

    [SerializeField]
    private Transform _targetGO;

    #endregion

    public void Awake() {
      _currFactor = 1;
      // Needs _targetGO assigned before Awake; since LateUpdate reapplies this gap every frame, a
      // target moving 10 units along Z moves this object 10 units too.
      _posOffsetZ = transform.position.z - _targetGO.position.z;
    }

    public void UpdateSpeed(Single factor) {
      _currFactor = factor;
    }

    private void LateUpdate() {
      transform.SetWorldZ(_targetGO.position.z + _posOffsetZ);
      Vector2 offset = gameObject.GetComponent<Renderer>().material.mainTextureOffset
                     + (_offsetSpeed * Time.deltaTime * _currFactor);

      gameObject.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(Mathf.Repeat(offset.x, 1f), offset.y);
    }

    #region Member Variables

    private Single _currFactor;
    private Single _posOffsetZ;
    #endregion
  }
}
