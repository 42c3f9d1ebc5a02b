/*
 * Describes one collection as a set of required items keyed by item id, each with a needed count.
 */
using System.Collections.Generic;

namespace WELDAZO.Runner.Model
{
	public class Collection
	{
		public struct ItemInfo
		{
			private readonly int _count;
			public readonly string Id;
			public ItemInfo(string id, int count)
			{
				Id = id;
				_count = count;
			}

			/// <summary>
			/// A configured count of zero or less means one item suffices with no upper limit:
			/// count 3 gives needed 3 and limit 3, while count 0 gives needed 1 and limit
			/// Int32.MaxValue.
			/// </summary>
			public int NeededCount { get { return _count > 0 ? _count : 1; } }
			public int CountLimit { get { return _count > 0 ? _count : int.MaxValue; } }
		}

		private readonly Dictionary<string, ItemInfo> _collectionItems = new Dictionary<string, ItemInfo>();

		public Collection(string id, bool forCharacterUnlock)
		{
			Id = id;
			ForCharacterUnlock = forCharacterUnlock;
		}

		public string Id { get; set; }
		public bool ForCharacterUnlock { get; set; }

		public void AddItemInfo(string itemId, int neededCount)
		{
			// A repeated item id keeps its first entry, and later counts are ignored.
			if (!_collectionItems.ContainsKey(itemId))
			{
				_collectionItems.Add(itemId, new ItemInfo(itemId, neededCount));
				return;
			}
		}

		public IEnumerable<ItemInfo> GetItemsInfo()
		{
			return _collectionItems.Values;
		}

		/// <summary>
		/// Items that are not in this collection report 0 needed.
		/// </summary>
		public int GetNeededItemCount(string itemId)
		{
			ItemInfo info;
			return _collectionItems.TryGetValue(itemId, out info) ? info.NeededCount : 0;
		}
	}
}
