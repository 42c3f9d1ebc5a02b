/*
 * Serializable group of tweeners sharing one float factor for resets.
 */
using System;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	[Serializable]
	public struct TweenerResetGroupe
	{
		public float factor;
		public UITweener[] tweeners;
	}
}
