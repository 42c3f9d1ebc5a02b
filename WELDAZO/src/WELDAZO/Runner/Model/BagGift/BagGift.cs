/*
 * Builds concrete gifts from mystery bags described in config tables. `Configure` must run first:
 * it fills the prefab maps, the per-bag weighted drop lists, the display colours and the
 * collection-item limits. `NextGift` then draws weighted random entries, descending through nested
 * bags (names starting "B_") until it reaches an item string. It parses that string into a type, a
 * name and a count. Entries are skipped when they are deprecated collection items, are in the
 * caller's exclude list, or would exceed a collection item's limit once pending and owned copies
 * are counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Config;
using UnityEngine;

namespace WELDAZO.Runner.Model.BagGift
{
    public class BagGift
    {
        public BagGiftType Gift;
        public string Name;
        /// <summary>
        /// An ObscuredInt from the anti-cheat library, so the count is kept obscured in memory.
        /// </summary>
        public ObscuredInt Count;
        public string Prefab;
        public string BagName;
        public Color CountColor;
        public Color NameColor;
        public string TitleStrid;

        public override string ToString()
        {
            return base.ToString() + string.Format(": gift: {0}, name: {1}, count: {2}, prefab: {3}, bagNAme: {4}",
                Gift, Name, Count, Prefab, BagName);
        }
    }

    public class GiftGenerator : IConfigurable, IGiftGenerator
    {
        /// <summary>
        /// The greedy pattern captures everything between the first '(' and the last ')'. For
        /// example, "Collection(Hat)" yields "Hat".
        /// </summary>
        private static readonly Regex _regex = new Regex(@"\((.+)\)");

        [Inject]
        public IInventory Inventory { get; set; }

        [Inject]
        public IGameState GameState { get; set; }

        [Inject]
        public ICharacters Characters { private get; set; }

        [Inject]
        public Collections Collections { get; set; }

        private Dictionary<string, string> _trackPrefabs = new Dictionary<string, string>();
        private Dictionary<string, string> _fullPrefabs = new Dictionary<string, string>();
        /// <summary>
        /// Maps each bag id to its drop entries in table order. It stays empty if no
        /// GiftsRateConfigTable is supplied.
        /// </summary>
        private Dictionary<string, List<DropListEntry>> _dropRateTable;
        private Dictionary<string, KeyValuePair<Color, Color>> _showParamsTable;

        private HashSet<string> _deprecatedCollectionItems;
        /// <summary>
        /// Maps each collection item id to the highest CountLimit it has in any collection.
        /// </summary>
        private Dictionary<string, int> _collectionItems;

        private const int StartRow = 0;
        private const int StartColumn = 2;

        private const int WithoutRangeParamsCnt = 2;
        private const int RangeBeginIndex = 1;
        private const int RangeEndIndex = 2;

        private const int GiftNameIndex = 0;

        private const string DefaultPrefabName = "Bag";

        private class DropListEntry
        {
            public string Item;
            public int Prob;
            public string CheckValue;
        }

        /// <summary>
        /// Gift table layout per row: column 0 is the track prefab, column 1 the full prefab,
        /// column 2 the bag id. From column 3 come pairs of item and probability, read until the
        /// first empty item cell or the last column.
        /// </summary>
        public void Configure(params IConfigTable[] configTables)
        {
            var giftsRate = configTables.OfType<GiftsRateConfigTable>().FirstOrDefault();
            _dropRateTable = new Dictionary<string, List<DropListEntry>>();
            if (giftsRate != null)
            {
                for (int i = StartRow; i < giftsRate.RowsCount; i++)
                {
                    List<DropListEntry> list = new List<DropListEntry>();
                    for (int j = 3; j < giftsRate.ColumnsCount && !string.IsNullOrEmpty(giftsRate.GetString(i, j)); j += 2)
                    {
                        string name = giftsRate.GetString(i, j);
                        if (name.Contains("Collection"))
                        {
                            string[] tokens = name.Split(new[] { '(', ',', ')' }, StringSplitOptions.RemoveEmptyEntries);
                            // A collection entry with exactly one argument is dropped from the
                            // table when that item is unknown to Collections.
                            if (tokens.Length == 2 && !Collections.HasItem(tokens[1]))
                            {
                                continue;
                            }
                        }

                        string checkValue = name;
                        Match match = _regex.Match(name);

                        if (match.Success)
                        {
                            // The check value is the text in parentheses when present, otherwise
                            // the whole entry. It is what exclusion and limit checks in NextGift
                            // compare against.
                            checkValue = match.Groups[1].Value;
                        }

                        list.Add(new DropListEntry
                        {
                            Item = name,
                            Prob = giftsRate.GetInt(i, j + 1),
                            CheckValue = checkValue
                        });
                    }

                    // A bag id that appears twice makes Dictionary.Add throw ArgumentException.
                    _trackPrefabs.Add(giftsRate.GetString(i, 2), giftsRate.GetString(i, 0));
                    _fullPrefabs.Add(giftsRate.GetString(i, 2), giftsRate.GetString(i, 1));
                    _dropRateTable.Add(giftsRate.GetString(i, 2), list);
                }
            }

            var showParams = configTables.OfType<MysteryBoxShowParamsTable>().FirstOrDefault();
            if (showParams != null)
            {
                _showParamsTable = new Dictionary<string, KeyValuePair<Color, Color>>();
                for (int i = 0; i < showParams.RowsCount; i++)
                {
                    // The first two characters of column 0 are dropped. Collection entries are
                    // then reduced to their inner item id, so colours are keyed by the same name
                    // NextGift produces.
                    string name = showParams.GetString(i, 0).Substring(2);
                    if (name.Contains("Collection"))
                    {
                        var tokens = name.Split(new[] { '(', ',', ')' }, StringSplitOptions.RemoveEmptyEntries);
                        if (tokens.Length == 2 && !Collections.HasItem(tokens[1]))
                        {
                            continue;
                        }

                        if (tokens.Length >= 2)
                        {
                            name = tokens[1];
                        }
                    }

                    string countColorStr = showParams.GetString(i, 1);
                    string nameColorStr = showParams.GetString(i, 2);

                    // The pair stores the name colour (column 2) as Key and the count colour
                    // (column 1) as Value, which is the order NextGift reads them in.
                    _showParamsTable.Add(name, new KeyValuePair<Color, Color>(GetColorFromString(nameColorStr), GetColorFromString(countColorStr)));
                }
            }

            // Built after the tables so Collections and Characters have been injected. These two
            // sets drive the skip rules in NextGift.
            _collectionItems = GetCollectionItems();
            _deprecatedCollectionItems = GetDeprecatedCollectionItems();
        }

        public KeyValuePair<Color, Color> GetShowParams(string item)
        {
            return _showParamsTable.ContainsKey(item) ? _showParamsTable[item] : new KeyValuePair<Color, Color>(Color.white, Color.white);
        }
    
        private Color GetColorFromString(string str)
        {
            // Accepts an optional "#" and then an optional "0x" prefix. Six hex digits give RGB
            // with full alpha; eight add alpha; any other length leaves opaque white. For example,
            // "#FF8000" becomes (1, 128/255, 0, 1). Non-hex digits make byte.Parse throw
            // FormatException.
            if (str.StartsWith("#"))
            {
                str = str.Substring(1);
            }

            if (str.StartsWith("0x"))
            {
                str = str.Substring(2);
            }

            byte r = 255, g = 255, b = 255, a = 255;

            if (str.Length == 6 || str.Length == 8)
            {
                r = byte.Parse(str.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                g = byte.Parse(str.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                b = byte.Parse(str.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            }

            if (str.Length == 8)
            {
                a = byte.Parse(str.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            }

            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        public string GetPrefabName(string bagType)
        {
            // Unknown bag types fall back to the generic "Bag" prefab.
            return _trackPrefabs.ContainsKey(bagType) ? _trackPrefabs[bagType] : DefaultPrefabName;
        }

        public bool HasBag(string bagId)
        {
            return _dropRateTable.ContainsKey(bagId);
        }

        public BagGift NextGift(string giftName, IEnumerable<string> overrideCollected = null)
        {
            string bagName = null;
            string sourceName = giftName;

            string prefabName = DefaultPrefabName;
            float multiplier = 1.0f;
            DayEventBonus bonus = GameState.CurrDayEventBonus;

            // Each pass either expands a bag into one random entry or, for a non-bag string,
            // builds and returns the gift.
            while (true)
            {
                if (giftName.StartsWith("B_"))
                {
                    // The jackpot rate applies if any bag visited on the way contains "SuperBox"
                    // and today's bonus is DoubleJackpot. It scales the final count.
                    if (giftName.Contains("SuperBox"))
                    {
                        if (bonus.type == DayEventBonusType.DoubleJackpot)
                        {
                            multiplier = bonus.rate;
                        }
                    }

                    // The array is sized to the full drop list, but only the first `index` slots
                    // are filled. The filled count is passed along to the random pick.
                    var elements = new KeyValuePair<string, int>[_dropRateTable[giftName].Count];
                    int index = 0;
                    foreach (var dropListEntry in _dropRateTable[giftName])
                    {
                        if (overrideCollected != null)
                        {
                            if (overrideCollected.Contains(dropListEntry.CheckValue))
                            {
                                continue;
                            }
                        }
                        
                        if (_deprecatedCollectionItems.Contains(dropListEntry.CheckValue))
                        {
                            continue;
                        }

                        int limit;

                        // Limit example: with a limit of 3, 1 pending bag gift and 2 owned items,
                        // 1 + 2 >= 3, so the entry is skipped. A pending count alone at the limit
                        // skips it too.
                        if (_collectionItems.TryGetValue(dropListEntry.CheckValue, out limit))
                        {
                            var alreadyGifted = GameState.BagGifts.Count(
                                bagGift => bagGift.Name.Contains(dropListEntry.CheckValue));

                            if (alreadyGifted >= limit)
                            {
                                continue;
                            }

                            int alreadyCollected = Inventory.GetCollectionItemsCount(dropListEntry.CheckValue);

                            if (alreadyCollected + alreadyGifted >= limit)
                            {
                                continue;
                            }
                        }

                        elements[index++] = new KeyValuePair<string, int>(dropListEntry.Item, dropListEntry.Prob);
                    }

                    // Overwritten on every bag pass, so the innermost bag's full prefab is the one
                    // used.
                    prefabName = _fullPrefabs[giftName];
                    giftName = GetRandomEl(elements, index);

                    // Records the first nested bag that was drawn. If none is drawn, the final
                    // item string is used as the bag name.
                    if (giftName.StartsWith("B_") && bagName == null)
                    {
                        bagName = giftName;
                    }
                }
                else
                {
                    // An empty name means every entry was filtered out. The result is then a
                    // BagGift with default fields.
                    if (string.IsNullOrEmpty(giftName))
                    {
                        return new BagGift();
                    }

                    if (bagName == null)
                    {
                        bagName = giftName;
                    }

                    if (giftName.StartsWith("I_"))
                    {
                        giftName = giftName.Substring(2, giftName.Length - 2);
                    }

                    // Parsing examples: "Coins(50)" gives Coins x50; "Collection(Hat)" has a
                    // non-numeric second token, so the name is "Hat" with count 1; "Coins(10,20)"
                    // passes 10 and 21 to RandomUtils.Range.
                    string[] tokens = giftName.Split(new[] { '(', ',', ')' }, StringSplitOptions.RemoveEmptyEntries);
                    int count;
                    string name = tokens[GiftNameIndex];

                    if (tokens.Length == WithoutRangeParamsCnt)
                    {
                        if (!int.TryParse(tokens[1], out count))
                        {
                            name = tokens[1];
                            count = 1;
                        }
                    }
                    else
                    {
                        count = RandomUtils.Range(int.Parse(tokens[RangeBeginIndex]), int.Parse(tokens[RangeEndIndex]) + 1);
                    }

                    // The cast truncates. For example, a count of 5 at rate 1.5 gives 7.
                    count = (int)(count * multiplier);

                    // The type always comes from the first token, even when the name was replaced
                    // by the bracketed item. It must match a BagGiftType member, or Enum.Parse
                    // throws.
                    BagGiftType type =
                            (BagGiftType)Enum.Parse(typeof(BagGiftType), tokens[GiftNameIndex]);

                    Color countColor = Color.white;
                    Color nameColor = Color.white;

                    if (_showParamsTable.ContainsKey(name))
                    {
                        nameColor = _showParamsTable[name].Key;
                        countColor = _showParamsTable[name].Value;
                    }

                    return new BagGift
                    {
                        Gift = type,
                        Name = name,
                        Count = count,
                        Prefab = prefabName,
                        BagName = bagName ?? sourceName,
                        CountColor = countColor,
                        NameColor = nameColor
                    };
                }
            }
        }

        public IEnumerable<string> GetDropNames()
        {
            return _dropRateTable.Keys;
        }

        /// <summary>
        /// Weighted pick over the first `length` entries. For example, with weights [5, 3, 2] the
        /// sum is 10; a draw of 6 passes the first entry (6 - 5 = 1) and stops at the second,
        /// because 1 &lt; 3. Zero-weight entries are never chosen. The loop stays inside the array
        /// only while the draw is below the sum.
        /// </summary>
        private string GetRandomEl(KeyValuePair<string, int>[] list, int length)
        {
            if (length == 0)
            {
                return string.Empty;
            }

            var sumProb = 0;

            for (int i = 0; i < length; i++)
            {
                sumProb += list[i].Value;
            }

            var randNum = RandomUtils.Range(0, sumProb);
            
            var index = 0;
            while (true)
            {
                if (randNum < list[index].Value)
                {
                    break;
                }

                randNum -= list[index].Value;
                index++;
            }

            return list[index].Key;
        }

        /// <summary>
        /// Collects the item ids of every collection that unlocks a uniform belonging to a
        /// deprecated character. It matches uniforms by Id and collections by the uniform's
        /// UnlockName.
        /// </summary>
        private HashSet<string> GetDeprecatedCollectionItems()
        {
            var items = new HashSet<string>();
            foreach (Character character in Characters.AvailableCharacters)
            {
                if (character.IsDeprecated)
                {
                    foreach (var uniformId in character.Uniforms)
                    {
                        foreach (Uniform collection in Characters.AvailableUniforms)
                        {
                            if (collection.Id != uniformId || !collection.UnlockName.IsNotEmpty())
                            {
                                continue;
                            }

                            var collectionItem = Collections
                                .GetAllCollections()
                                .FirstOrDefault(x => x.Id == collection.UnlockName);

                            if (collectionItem == null)
                            {
                                continue;
                            }

                            foreach (var collectionInfo in collectionItem.GetItemsInfo())
                            {
                                items.Add(collectionInfo.Id);
                            }
                        }
                    }
                }
            }

            return items;
        }

        private Dictionary<string, int> GetCollectionItems()
        {
            var items = new Dictionary<string, int>();
            foreach (var collection in Collections.GetAllCollections())
            {
                foreach (var info in collection.GetItemsInfo())
                {
                    var curLimit = 0;
                    items.TryGetValue(info.Id, out curLimit);
                    // An item found in several collections keeps its largest limit. For example,
                    // limits 2 and 5 give 5.
                    items[info.Id] = Mathf.Max(info.CountLimit, curLimit);
                }
            }

            return items;
        }
    }
}
