/*
 * Plain record for one collection item: its id, prefab and sprite names, extra info and a name
 * key.
 */
namespace WELDAZO.Runner.Model
{
	public class CollectionItem
	{
		public CollectionItem()
		{ }

		public string Id{ get; set; }
		public string PrefabName { get; set; }
		public string SpriteName { get; set; }
		public string AdditionalInfo { get; set; }
		public string NameKey { get; set; }
	}
}
