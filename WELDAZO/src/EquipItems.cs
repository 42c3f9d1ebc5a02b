/*
 * Equips the items in itemIDs on this object's InvEquipment once at startup, adding that component
 * if absent and giving each item a random quality and level, then removes itself.
 */
using UnityEngine;

/// <summary>
/// This script demonstrates how to programatically give items to 'InvEquipment'.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment equipment = GetComponent<InvEquipment>();
			if (equipment == null) equipment = gameObject.AddComponent<InvEquipment>();

			int qualityCount = 12;

			// An ID with no template in InvDatabase is skipped without notice.
			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem template = InvDatabase.FindByID(id);

				if (template != null)
				{
					InvGameItem inst = new InvGameItem(id, template);
					inst.quality = (InvGameItem.Quality)Random.Range(0, qualityCount);
					inst.itemLevel = NGUITools.RandomRange(template.minItemLevel, template.maxItemLevel);
					equipment.Equip(inst);
				}
			}
		}
		// Runs even when itemIDs is empty, so the component never outlives Start.
		Destroy(this);
	}
}
