// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIItemSlot (NGUI's inventory example): the base of item slots. A click picks the slot's item up,
// or puts the item in hand into the slot, taking up what was there.
using UnityEngine;

public abstract class UIItemSlot : MonoBehaviour
{
	// The item held between a click on one slot and a click on another.
	private static InvGameItem mDraggedItem;

	protected abstract InvGameItem observedItem { get; }

	/// <summary>
	/// Puts the item (or nothing) in the slot and gives back the item to hold.
	/// </summary>
	protected abstract InvGameItem Replace(InvGameItem item);

	private void OnClick()
	{
		if (mDraggedItem != null) mDraggedItem = Replace(mDraggedItem);
		else if (observedItem != null) mDraggedItem = Replace(null);
	}
}
