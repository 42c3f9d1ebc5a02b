using System.Collections.Generic;
using WELDAZO.Generic.Config;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// The configured characters and uniforms, and characters built dressed in a uniform.
	/// </summary>
	public interface ICharacters : IConfigurable
	{
		List<Character> AvailableCharacters { get; }

		List<Uniform> AvailableUniforms { get; }

		string DefaultCharacterName { get; }

		string DefaultUniformName { get; }

		bool HasCharacter(string name);

		bool IsUnlockedByCollection(string characterName);

		string GetUnlockCollectionId(string characterName);

		string GetNameByUniformUnlockValue(string unlockKey);

		/// <param name="useShopPrefab">The shop prefab is the one shown on the screens outside a run.</param>
		GameObject GetCharacter(string characterName, string uniformId, bool useShopPrefab = true);

		GameObject GetDefaultCharacter();

		Character FindCharWithBaseUniform(Uniform uniform);

		Uniform FindUniformByUnlockCollectionId(string collectionId);
	}
}
