// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// InvDatabase (NGUI's inventory example): a list of item templates. A full item id holds the
// database's id in its high 16 bits and the template's id16 in the low ones.
using System.Collections.Generic;
using UnityEngine;

public class InvDatabase : MonoBehaviour
{
	private static readonly List<InvDatabase> mList = new List<InvDatabase>();

	public int databaseID = 0;
	public List<InvBaseItem> items = new List<InvBaseItem>();

	/// <summary>
	/// The enabled databases.
	/// </summary>
	public static InvDatabase[] list { get { return mList.ToArray(); } }

	private void OnEnable()
	{
		mList.Add(this);
	}

	private void OnDisable()
	{
		mList.Remove(this);
	}

	public static InvBaseItem FindByID(int id32)
	{
		int dbID = (id32 >> 16) & 0xFFFF;
		int id16 = id32 & 0xFFFF;
		foreach (var db in mList)
		{
			if (db.databaseID != dbID) continue;
			foreach (var item in db.items)
				if (item != null && item.id16 == id16) return item;
		}
		return null;
	}
}
