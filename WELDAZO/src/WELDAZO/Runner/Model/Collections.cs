/*
 * Indexes collections and their items from two config tables and answers queries about them,
 * including whether the injected inventory holds enough of every item. Configure must succeed
 * before any query returns data; until then lookups answer false, null or 0.
 */
using System.Collections.Generic;
using System.Linq;

using WELDAZO.Runner.Model.Config;

namespace WELDAZO.Runner.Model
{
	public class Collections
	{
		/// <summary>
		/// Maps each item id to the id of the single collection that uses it.
		/// </summary>
		private readonly Dictionary<string, string> _usedItems = new Dictionary<string, string>();
		private bool _inited = false;
		
		private Dictionary<string, Collection> _collections;
		private Dictionary<string, CollectionItem> _items;

		public Collections() { }

		[Inject]
		public IInventory Inventory { private get; set; }

		public void Configure(CollectionsTable collectTable, CollectionItemsTable itemTable)
		{
			_collections = collectTable.GetCollections();
			_items = itemTable.GetItems();
			// Configuration stops at the first item that is missing from the item table or appears
			// in two collections, leaving the object uninitialised.
			foreach (var collection in _collections.Values)
			{
				foreach (var item in collection.GetItemsInfo())
				{
					if (!_items.ContainsKey(item.Id))
					{
						return;
					}
					if (_usedItems.ContainsKey(item.Id))
					{
						return;
					}
					_usedItems.Add(item.Id, collection.Id);
				}
			}
			_inited = true;
		}

		public bool HasCollection(string id)
		{
			return _inited && _collections.ContainsKey(id);
		}

		public Collection GetCollection(string id)
		{
			if (!_inited)
			{
				return null;
			}
			return _collections.ContainsKey(id) ? _collections[id] : null;
		}

		public IEnumerable<Collection> GetAllCollections()
		{
			return !_inited ? null : _collections.Values;
		}

		public bool HasItem(string id)
		{
			return _inited && _items.ContainsKey(id);
		}

		public CollectionItem GetItem(string id)
		{
			if (!_inited)
			{
				return null;
			}
			return _items.ContainsKey(id) ? _items[id] : null;
		}

		public int GetNeededItemCount(string itemId)
		{
			if (!_inited || !_usedItems.ContainsKey(itemId))
			{
				return 0;
			}
			return _collections[_usedItems[itemId]].GetNeededItemCount(itemId);
		}

		public Collection GetItemCollection(string itemId)
		{
			if (!_inited || !_usedItems.ContainsKey(itemId))
			{
				return null;
			}
			return _collections[_usedItems[itemId]];
		}

		/// <summary>
		/// An empty collection counts as collected because All is true over no items; Inventory
		/// must be injected before this is called.
		/// </summary>
		public bool Collected(string collectionId)
		{
			if (!HasCollection(collectionId))
			{
				return false;
			}
			var col = GetCollection(collectionId);
			return col.GetItemsInfo().All(item => Inventory.GetCollectionItemsCount(item.Id) >= item.NeededCount);
		}
	}
}
