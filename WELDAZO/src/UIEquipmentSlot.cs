using UnityEngine;

/// <summary>
/// Attaching this to a game object and assigning a database and equipment on it turns it into an equipment slot.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;

	/// <summary>
	/// Without equipment the slot always shows as empty.
	/// </summary>
	protected override InvGameItem observedItem { get { return (equipment != null) ? equipment.GetItem(slot) : null; } }

	protected override InvGameItem Replace (InvGameItem item)
	{
		// Without equipment the item is handed back unchanged, so nothing is stored.
		return (equipment != null) ? equipment.Replace(slot, item) : item;
	}
}
