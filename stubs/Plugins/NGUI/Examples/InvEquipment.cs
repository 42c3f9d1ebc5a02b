// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// InvEquipment (NGUI's inventory example): the items worn, one per slot.
using UnityEngine;

public class InvEquipment : MonoBehaviour
{
	private InvGameItem[] mItems;

	/// <summary>
	/// Wears the item in its template's slot and gives back the one worn there before.
	/// </summary>
	public InvGameItem Equip(InvGameItem item)
	{
		if (item == null || item.baseItem == null) return item;
		return Replace(item.baseItem.slot, item);
	}

	/// <summary>
	/// Puts the item (or nothing) in the slot and gives back what was there. An item made for
	/// another slot is not taken: it is given back.
	/// </summary>
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		if (slot == InvBaseItem.Slot.None) return item;
		if (item != null && (item.baseItem == null || item.baseItem.slot != slot)) return item;
		if (mItems == null) mItems = new InvGameItem[(int)InvBaseItem.Slot._LastDoNotUse];
		int index = (int)slot - 1;
		InvGameItem prev = mItems[index];
		mItems[index] = item;
		return prev;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		int index = (int)slot - 1;
		if (mItems == null || slot == InvBaseItem.Slot.None || index >= mItems.Length) return null;
		return mItems[index];
	}
}
