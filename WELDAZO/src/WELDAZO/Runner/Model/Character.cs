using System.Collections.Generic;
using WELDAZO.Generic;

namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// A playable character (CharactersSettings.Characters): its prefab and head, its three
	/// uniform slots (the first is the base uniform) and its category, read through the
	/// categories table. Characters of the lapsed category are deprecated: they are no longer
	/// offered, and only players who own one still see it.
	/// </summary>
	public class Character
	{
		public StringID Name;

		public string Prefab;

		public string Head;

		public string NumberMaterial;

		public string Avatar;

		public string Category;

		public StringID[] Uniforms;

		/// <summary>
		/// Animator paths by "Shop", "Scooter" or a uniform id.
		/// </summary>
		public Dictionary<string, string> CustomAnimators;

		public bool IsDeprecated
		{
			get { return Category == Consts.CharacterLapsedCategory; }
		}
	}
}
