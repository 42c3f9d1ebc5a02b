/*
 * Builds the character and uniform catalogue from config tables and assembles character
 * GameObjects from it. Configure must run first: it reads categories, then uniforms, then uniform
 * parts, which fill visuals into uniforms already loaded, then characters, which refer to uniforms
 * by id and to categories by key. Lookups search the two lists linearly, and a character's first
 * uniform slot is treated as its base uniform for collection-unlock queries. GetCharacter loads
 * prefabs, materials and animators from Resources by string paths built from these records. When a
 * name or uniform id is unknown, it falls back to the first character and that character's base
 * uniform.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELDAZO.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using WELDAZO.FX;
using WELDAZO.Runner.Views;

using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Config;

namespace WELDAZO.Runner.Model
{
	public class Characters : IConfigurable, ICharacters
	{
		private const string AnimatorSuffifx = "_AC";
		private const string MaterialSuffix = "_M";
		private const string GeometrySuffix = "_G";
		private const string ShopSuffix = "_Shop";

		private const string UniformPrefix = "Uniform";
		private const string NamePlate = "CHA_Name_G";
		private const string NumberPlate = "CHA_Number_G";
		private const string Hands = "CHA_Hands_G";

		/// <summary>
		/// Filled only by Configure, in table row order; the first entry is the default character.
		/// </summary>
		private readonly List<Character> _characters = new List<Character>();
		private readonly List<Uniform> _uniforms = new List<Uniform>();

		public List<Character> AvailableCharacters
		{
			get { return _characters; }
		}

		public List<Uniform> AvailableUniforms
		{
			get { return _uniforms; }
		}

		/// <summary>
		/// Needs at least one configured character: on an empty list FirstOrDefault gives null, and
		/// reading Name then throws.
		/// </summary>
		public string DefaultCharacterName
		{
			get { return _characters.FirstOrDefault().Name; }
		}

		/// <summary>
		/// The default uniform is the first uniform slot of the default character, with the same
		/// non-empty precondition.
		/// </summary>
		public string DefaultUniformName
		{
			get { return _characters.FirstOrDefault().Uniforms.First(); }
		}

		/// <summary>
		/// Set by Configure to the UnlockName of every collection-unlocked uniform, in uniform
		/// table order, duplicates kept.
		/// </summary>
		public IEnumerable<string> CollectionIds
		{
			get;
			private set;
		}

		/// <summary>
		/// True only when the character exists, has a first uniform slot, that uniform id is
		/// configured and its unlock condition is Collection; any failed step gives false.
		/// </summary>
		public bool IsUnlockedByCollection(string characterName)
		{
			var character = _characters.FirstOrDefault(c => c.Name == (StringID) characterName);
			if (character == null)
			{
				return false;
			}
			if (character.Uniforms.Length < 1)
			{
				return false;
			}
			var uniform = _uniforms.FirstOrDefault(u => u.Id == character.Uniforms[0]);
			if (uniform == null)
			{
				return false;
			}
			return uniform.UnlockCondition == UnlockCondition.Collection;
		}

		/// <summary>
		/// Same lookup chain as IsUnlockedByCollection, returning the base uniform's UnlockName, or
		/// null wherever that method would return false.
		/// </summary>
		public string GetUnlockCollectionId(string characterName)
		{
			var character = _characters.FirstOrDefault(c => c.Name == (StringID) characterName);
			if (character == null)
			{
				return null;
			}
			if (character.Uniforms.Length < 1)
			{
				return null;
			}
			var uniform = _uniforms.FirstOrDefault(u => u.Id == character.Uniforms[0]);
			if (uniform == null || uniform.UnlockCondition != UnlockCondition.Collection)
			{
				return null;
			}
			return uniform.UnlockName;
		}

		/// <summary>
		/// The loop order matters: parts rows attach to uniforms loaded just before, and character
		/// rows look up both uniforms and categories. Each table type is taken by its first match,
		/// so if a type is not passed, the later RowsCount access throws.
		/// </summary>
		public void Configure(params IConfigTable[] configTables)
		{
			var categories = new Dictionary<string, string>();

			var categoriesTable = configTables.OfType<CategoriesConfigTable>().FirstOrDefault();
			for (var i = 0; i < categoriesTable.RowsCount; i++)
			{
				// Column 0 is the key and column 1 the category value; Dictionary.Add throws on a
				// repeated key.
				categories.Add(categoriesTable.GetString(i, 0), categoriesTable.GetString(i, 1));
			}

			var uniformsTable = configTables.OfType<UniformsConfigTable>().FirstOrDefault();
			var partsTable = configTables.OfType<UniformPartsConfigTable>().FirstOrDefault();
			for (var i = 0; i < uniformsTable.RowsCount; i++)
			{
				// Column 2 is read according to the unlock condition: a collection id for
				// Collection, ignored for Facebook, and an integer count for every other
				// condition.
				var rawUnlockData = uniformsTable.GetString(i, 2);
				// Enum.Parse throws if column 1 is not the exact name of an UnlockCondition
				// member.
				var uniform = new Uniform
				              	{
				              		Id = uniformsTable.GetID(i, 0),
				              		UnlockCondition = (UnlockCondition) Enum.Parse(typeof (UnlockCondition), uniformsTable.GetString(i, 1)),
				              		PartsId = uniformsTable.GetID(i, 3),
									No = uniformsTable.GetInt(i, 4)
				              	};
				if (uniform.UnlockCondition == UnlockCondition.Collection)
				{
					uniform.UnlockName = rawUnlockData;
				}
				else if (uniform.UnlockCondition != UnlockCondition.Facebook)
				{
					// int.Parse throws on a non-numeric value, so every row that is neither
					// Collection nor Facebook needs a number here.
					uniform.UnlockCount = int.Parse(rawUnlockData);
				}
				_uniforms.Add(uniform);
			}
			for (var i = 0; i < partsTable.RowsCount; i++)
			{
				var uniformsId = partsTable.GetID(i, 0);
				// Several uniforms can share one parts row through PartsId, and every one of them
				// gets these visuals; rows matching no uniform are skipped.
				var uniforms = _uniforms.FindAll(u => u.PartsId == uniformsId);
				if (!uniforms.Any())
				{
					continue;
				}
				foreach (var uniform in uniforms)
				{
					uniform.Parts = partsTable.GetString(i, 1).Split(',');
					uniform.Material = partsTable.GetString(i, 2);
					// Colour columns hold comma-separated 0–255 components; InverseLerp maps them
					// to 0–1 and clamps, so "255,128,0" becomes about (1, 0.502, 0). Fewer than
					// three components throws.
					var iconColor = partsTable.GetString(i, 3).Split(',');
					var partColor = partsTable.GetString(i, 5).Split(',');
					uniform.IconColor = new Color(
						Mathf.InverseLerp(0, 255, float.Parse(iconColor[0])),
						Mathf.InverseLerp(0, 255, float.Parse(iconColor[1])),
						Mathf.InverseLerp(0, 255, float.Parse(iconColor[2])));
					uniform.PartColor = new Color(
						Mathf.InverseLerp(0, 255, float.Parse(partColor[0])),
						Mathf.InverseLerp(0, 255, float.Parse(partColor[1])),
						Mathf.InverseLerp(0, 255, float.Parse(partColor[2])));
					uniform.IconDetail = partsTable.GetString(i, 4);
					uniform.CustomAnimator = partsTable.GetString(i, 6);
					uniform.CustomNumbermaterial = partsTable.GetString(i, 7);
				}
			}
			var uniformCollections = _uniforms.Where(u => u.UnlockCondition == UnlockCondition.Collection).Select(u => u.UnlockName);
			CollectionIds = uniformCollections.ToList();
			var charactersTable = configTables.OfType<CharactersConfigTable>().FirstOrDefault();
			for (var i = 0; i < charactersTable.RowsCount; i++)
			{
				// Column 4 is the base name of the two default animators, e.g. "A" gives
				// "A_Shop_AC" and "A_Scooter_AC"; column 5 is not read. Columns 7–9 always give
				// three uniform slots, the first being the base uniform.
				var character = new Character
				                	{
				                		Name = charactersTable.GetString(i, 0),
				                		Prefab = charactersTable.GetString(i, 1),
				                		Head = charactersTable.GetString(i, 2),
				                		NumberMaterial = charactersTable.GetString(i, 3),
				                		CustomAnimators = new Dictionary<string, string>
				                		                  	{
				                		                  		{"Shop", charactersTable.GetString(i, 4) + "_Shop_AC"},
				                		                  		{"Scooter", charactersTable.GetString(i, 4) + "_Scooter_AC"}
				                		                  	},
				                		Avatar = charactersTable.GetString(i, 6),
				                		Uniforms = new StringID[]
				                		           	{
				                		           		charactersTable.GetString(i, 7),
				                		           		charactersTable.GetString(i, 8),
				                		           		charactersTable.GetString(i, 9),
				                		           	}
				                	};
				foreach (var uniformId in character.Uniforms)
				{
					var thisId = uniformId;
					var uniform = _uniforms.Find(u => u.Id == thisId);
					if (uniform != null && !string.IsNullOrEmpty(uniform.CustomAnimator))
					{
						// Each uniform with a custom animator adds a shop animator keyed by its
						// uniform id, built as Prefab + CustomAnimator + "_Shop_AC".
						// Dictionary.Add throws if such a uniform id appears twice for one
						// character or equals "Shop" or "Scooter".
						var animator = character.Prefab + uniform.CustomAnimator + "_Shop_AC";
						character.CustomAnimators.Add(uniformId, animator);
					}
				}
				var category = charactersTable.GetString(i, 10);
				// The category key must exist in the categories table, otherwise the indexer
				// throws KeyNotFoundException.
				character.Category = categories[category];
				_characters.Add(character);
			}
		}

		public bool HasCharacter(string name)
		{
			return _characters.Find(character => character.Name == name) != null;
		}

		/// <summary>
		/// Finds the first uniform with this UnlockName, then the first character whose slots
		/// include that uniform; returns an empty string when no uniform or no character matches.
		/// </summary>
		public string GetNameByUniformUnlockValue(string unlockKey)
		{
			if (_uniforms.All(u => u.UnlockName != unlockKey)) return string.Empty;
			var uniformId = _uniforms.Find(u => u.UnlockName == unlockKey).Id;
			var playerName = string.Empty;
			foreach (var character in _characters)
			{
				if (character.Uniforms.Contains(uniformId))
				{
					playerName = character.Name;
					break;
				}
			}
			return playerName;
		}

		/// <summary>
		/// An unknown character name or uniform id falls back to the default character, built
		/// without the shop prefab. The shop variant loads Prefab + "_Shop" and uses "_Shop_M"
		/// materials. It also puts the head and shadow on the Shop layer and swaps the animator.
		/// </summary>
		public GameObject GetCharacter(string characterName, string uniformId, bool useShopPrefab)
		{
			var character = _characters.Find(c => c.Name == characterName);
			if (character == null)
			{
				return GetDefaultCharacter();
			}

			var uniform = _uniforms.Find(u => u.Id == uniformId);
			if (uniform == null)
			{
				return GetDefaultCharacter();
			}

			var path = useShopPrefab ? character.Prefab + ShopSuffix : character.Prefab;

			var building = (GameObject) Object.Instantiate(Resources.Load<GameObject>(path));

			var geometrySuffix = useShopPrefab ? "_Shop_M" : MaterialSuffix;

			// The skin material comes from BodyParts/ plus Head plus the suffix, e.g. Head "A" in
			// the shop gives "BodyParts/A_Shop_M".
			var uniformMaterial = Resources.Load<Material>(uniform.Material + geometrySuffix);
			var skinMaterial = Resources.Load<Material>("BodyParts/" + character.Head + geometrySuffix);

			// The number material always uses "_M", even for the shop prefab, and appends the
			// uniform's CustomNumbermaterial to the character's NumberMaterial.
			var numberMaterialPath = "BodyParts/" + character.NumberMaterial + uniform.CustomNumbermaterial + MaterialSuffix;

			var numberMaterial = Resources.Load<Material>(numberMaterialPath);
			Transform tr = building.transform;
			// Only direct children of the prefab root are visited. The hands child gets the skin
			// material whether or not it is a uniform part. Children not listed in Parts keep the
			// prefab's active state and materials.
			for (int j = 0; j < tr.childCount; j++)
			{
				GameObject nestedGameObject = tr.GetChild(j).gameObject;
				SkinnedMeshRenderer renderer = nestedGameObject.GetComponent<SkinnedMeshRenderer>();
				if (nestedGameObject.name == Hands)
				{
					renderer.material = skinMaterial;
				}
				if (!uniform.Parts.Contains(nestedGameObject.name))
				{
					continue;
				}
				nestedGameObject.SetActive(true);
				switch (nestedGameObject.name)
				{
					case NumberPlate:
					case NamePlate:
						renderer.material = numberMaterial;
						break;

					default:
						// Every material slot is replaced: slots whose current material name
						// contains "Uniform" take the uniform material, all others take the skin
						// material.
						renderer.materials = renderer.materials.Select(
								material => material.name.Contains(UniformPrefix) ? uniformMaterial : skinMaterial)
						                          .ToArray();
						break;
				}
			}

			var path2 = "BodyParts/" + character.Head + GeometrySuffix;
			var prefab2 = Resources.Load<GameObject>(path2);
			var head = (GameObject) Object.Instantiate(prefab2);
			var headTr = head.transform;
			if (useShopPrefab)
			{
				head.layer = LayerMask.NameToLayer("Shop");
			}
			// The head is parented under the mount point and its local transform is reset, so it
			// sits exactly at that point; only the head object itself is moved to the Shop layer,
			// not its children.
			headTr.parent = building.GetComponent<CharacterMountPoints>().Head;
			headTr.localPosition = Vector3.zero;
			headTr.localRotation = Quaternion.identity;
			headTr.localScale = Vector3.one;
			var headRen = head.GetComponent<MeshRenderer>();
			headRen.material = skinMaterial;

			if (useShopPrefab)
			{
				// Shadow geometry comes from CharacterGeometryHelper, and both the shadow layer
				// and the shadow object go to the Shop layer.
				var rs = building.GetComponentInChildren<RenderedShadowRef>();
				var ch = building.GetComponent<CharacterGeometryHelper>();
				rs.CreateRenderShadow(ch.GetCharacterGeometry().ToArray());
				rs.SetShadowLayer(LayerMask.NameToLayer("Shop"));
				rs.gameObject.layer = LayerMask.NameToLayer("Shop");
			}

			if (useShopPrefab)
			{
				// A uniform-specific animator added in Configure takes precedence over the
				// character's generic "Shop" animator.
				var animatorPath = character.CustomAnimators.ContainsKey(uniformId)
				                   	? character.CustomAnimators[uniformId]
				                   	: character.CustomAnimators["Shop"];
				building.GetComponent<Animator>().runtimeAnimatorController =
					(RuntimeAnimatorController) Resources.Load(animatorPath);
			}

			return building;
		}

		/// <summary>
		/// Uses the first configured character and its base uniform; GetCharacter's fallback calls
		/// this, so both records must resolve.
		/// </summary>
		public GameObject GetDefaultCharacter()
		{
			return GetCharacter(DefaultCharacterName, DefaultUniformName, false);
		}

		/// <summary>
		/// Matches on the first uniform slot only; returns null when no character has this uniform
		/// as its base.
		/// </summary>
		public Character FindCharWithBaseUniform(Uniform uniform)
		{
			return AvailableCharacters.FirstOrDefault(character => character.Uniforms[0] == uniform.Id);
		}

		/// <summary>
		/// Returns the first collection-unlocked uniform whose UnlockName equals the id, or null.
		/// </summary>
		public Uniform FindUniformByUnlockCollectionId(string collectionId)
		{
			return AvailableUniforms.Where(uniform => uniform.UnlockCondition == UnlockCondition.Collection)
			                     .FirstOrDefault(uniform => uniform.UnlockName == collectionId);
		}
	}
}
