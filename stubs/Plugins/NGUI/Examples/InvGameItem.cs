// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// InvGameItem (NGUI's inventory example): an item made from a template, with its own quality and
// level.
[System.Serializable]
public class InvGameItem
{
	public enum Quality
	{
		Broken,
		Cursed,
		Damaged,
		Worn,
		Sturdy,
		Polished,
		Improved,
		Crafted,
		Superior,
		Enchanted,
		Epic,
		Legendary,
		_LastDoNotUse,
	}

	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;

	private int mBaseItemID;
	private InvBaseItem mBaseItem;

	public InvGameItem(int id, InvBaseItem bi)
	{
		mBaseItemID = id;
		mBaseItem = bi;
	}

	public int baseItemID { get { return mBaseItemID; } }

	public InvBaseItem baseItem { get { return mBaseItem; } }
}
