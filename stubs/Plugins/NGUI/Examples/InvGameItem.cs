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

	private InvBaseItem mBaseItem;

	/// <summary>
	/// The id is the template's full id; only the template itself is kept here.
	/// </summary>
	public InvGameItem(int id, InvBaseItem bi)
	{
		mBaseItem = bi;
	}

	public InvBaseItem baseItem { get { return mBaseItem; } }
}
