/*
 * Scrolls the attached renderer's main texture at _offsetSpeed, scaled by the factor last passed
 * to UpdateSpeed, and pins the object's world Y to where Awake found it.
 */
using System;
using WELDAZO.Unity.Extensions;
using UnityEngine;

namespace WELDAZO.Runner {

  public class BackgroundScrolling : MonoBehaviour {

    #region Serialized Fields

    [SerializeField]
    private Vector2 _offsetSpeed;

    #endregion

    public void Awake() {
      _startPosByY = transform.position.y;
      _currFactor = 1;
    }

    public void UpdateSpeed(Single factor) {
      _currFactor = factor;
    }

    private void LateUpdate() {
      transform.SetWorldY(_startPosByY);
      Vector2 offset = gameObject.GetComponent<Renderer>().material.mainTextureOffset
                     + (_offsetSpeed * Time.deltaTime * _currFactor);

      // Only x wraps into [0,1): 0.98 plus a 0.05 step gives 0.03, while y keeps accumulating
      // unwrapped.
      gameObject.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(Mathf.Repeat(offset.x, 1f), offset.y);
    }

    #region Member Variables

    private Single _startPosByY;

    private Single _currFactor;

    #endregion
  }
}
