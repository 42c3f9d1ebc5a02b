// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// InvBaseItem (NGUI's inventory example): an item template of a database: the slot it is worn in
// and the range of levels its items get.
[System.Serializable]
public class InvBaseItem
{
	public enum Slot
	{
		None,
		Weapon,
		Shield,
		Body,
		Shoulder,
		Bracers,
		Boots,
		Trinket,
		_LastDoNotUse,
	}

	/// <summary>
	/// The id within its database (the low 16 bits of the full id).
	/// </summary>
	public int id16;
	public Slot slot = Slot.None;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
}
