/*
 * Immutable medal description: every field is readonly and set once by the constructor.
 */
using UnityEngine;

namespace WELDAZO.Runner.Model.Contests
{
	public class ContestLeagueMedalInfo
    {
	    public readonly string      ID;
		/// <summary>
		/// A higher Priority is sorted first by ContestMedalsRegistry.ConvertToSprites.
		/// </summary>
		public readonly int 	  Priority;
		public readonly string    Sprite;
		public readonly string    Prefab;
		public readonly string    TitleStrid;
	    public readonly Color     TitleColor;

		public ContestLeagueMedalInfo(string id, int priority, string sprite, string prefab, string titleStrid, Color titleColor)
        {
		    ID = id;
			Priority = priority;
			Sprite = sprite;
		    Prefab = prefab;
		    TitleStrid = titleStrid;
		    TitleColor = titleColor;
        }
    }
}
