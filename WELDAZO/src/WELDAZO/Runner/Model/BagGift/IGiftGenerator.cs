/*
 * Contract for a configurable source of bag gifts: it draws the next gift by name, optionally
 * against an overriding collected set, and reports bag prefabs, colour pairs and drop names.
 */
using System.Collections.Generic;
using WELDAZO.Generic.Config;
using UnityEngine;

namespace WELDAZO.Runner.Model.BagGift
{
	public interface IGiftGenerator : IConfigurable
	{
		BagGift NextGift(
			string giftName,
			IEnumerable<string> overrideCollected = null);
		bool HasBag(string bagId);
		string GetPrefabName(string bagType);
		KeyValuePair<Color, Color> GetShowParams(string item);
		IEnumerable<string> GetDropNames();
	}
}
