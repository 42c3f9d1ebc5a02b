/*
 * On click, equips one random item from the first database's list onto the assigned equipment,
 * with random quality and level; does nothing without equipment or items.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This script demonstrates how to programatically give random items to 'InvEquipment'.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		List<InvBaseItem> items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		int qualityCount = 12;
		// Random.Range with ints excludes the upper bound, so the index stays within 0..Count-1.
		int randIndex = Random.Range(0, items.Count);
		InvBaseItem baseItem = items[randIndex];
		InvGameItem item = new InvGameItem(randIndex, baseItem);
		item.quality = (InvGameItem.Quality)Random.Range(0, qualityCount);
		item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
		equipment.Equip(item);
	}
}
