// The game scene's catalogues, as the scene's inspector data holds them: items (costumes), balls,
// arenas for both modes, coin packs and survival rounds; and the server title that matches them
// (catalogue prices, title data) and the store's coin pack products.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Every list method here builds new arrays and new ItemData objects on each call. A caller
    /// that edits a returned entry changes only its own copy, and the next call returns the values
    /// written below.
    /// </summary>
    public static class Catalog
    {
        /// <summary>
        /// These are the catalogue names FillServices passes as the first argument of
        /// AddCatalogItem, one for each kind of purchasable.
        /// </summary>
        public const string ItemsCatalog = "Items", BallsCatalog = "Balls", ArenasCatalog = "Arenas", CoinPacksCatalog = "CoinPacks";

        /// <summary>
        /// An empty prefab gets the server ID "ITEM_NONE"; any other prefab name is its own ID. For
        /// example, Item("ITEM_SCARF", "ITEM_SCARF", 800) gives name key "#ITEM_SCARF_NAME",
        /// description and long description "#ITEM_SCARF_DESC", image "Images/ITEM_SCARF" and large
        /// image "Images/ITEM_SCARF_LARGE".
        /// </summary>
        static ItemData Item(string prefab, string key, int cost, bool bought = false)
        {
            return new ItemData
            {
                prefabName = prefab,
                playfabID = prefab == "" ? "ITEM_NONE" : prefab,
                itemName = "#" + key + "_NAME",
                itemDescription = "#" + key + "_DESC",
                itemLongDescription = "#" + key + "_DESC",
                imageName = "Images/" + key,
                largeImageName = "Images/" + key + "_LARGE",
                cost = cost,
                bought = bought,
            };
        }

        /// <summary>Costumes: page i of the costume selectors. The free first one is no costume.</summary>
        public static ItemData[] Items()
        {
            // Entry 0 (empty prefab, cost 0, owned) means no costume. WorldAssets builds a prefab
            // only for entries with a cost above 0 and a prefab name, and FillServices registers
            // only entries costing more than 0.
            return new[]
            {
                Item("", "ITEM_NONE", 0, true),
                Item("ITEM_SOMBRERO", "ITEM_SOMBRERO", 300),
                Item("ITEM_SCARF", "ITEM_SCARF", 800),
                Item("ITEM_CROWN", "ITEM_CROWN", 2500),
            };
        }

        /// <summary>
        /// Entry 0 is free and owned. FillServices still registers both balls, the free one
        /// included, because its ball loop has no cost filter.
        /// </summary>
        public static ItemData[] Balls()
        {
            return new[]
            {
                Item("BALL_FOOTBALL", "BALL_FOOTBALL", 0, true),
                Item("BALL_BEACHBALL", "BALL_BEACHBALL", 400),
            };
        }

        /// <summary>
        /// WorldLevel treats any name in this list as a two-player arena, which gets goals and hay
        /// bales instead of sheep.
        /// </summary>
        public static ItemData[] ArenasMP()
        {
            return new[]
            {
                Item("ARENA_FARM", "ARENA_FARM", 0, true),
                Item("ARENA_BEACH", "ARENA_BEACH", 600),
            };
        }

        /// <summary>
        /// Both single-player arenas are free and owned, and FillServices never sends them to the
        /// server catalogue.
        /// </summary>
        public static ItemData[] Arenas1P()
        {
            return new[]
            {
                Item("ARENA_FIELD", "ARENA_FIELD", 0, true),
                Item("ARENA_SNOW", "ARENA_SNOW", 0, true),
            };
        }

        /// <summary>
        /// These three arrays run in parallel and are read at the same index. CoinPacks and
        /// FillServices loop over CoinPackIds.Length, so the other two arrays must be at least as
        /// long. Index 1, for example, is COIN_PACK_MEDIUM, priced "2.99" and worth 3500 coins.
        /// </summary>
        public static readonly string[] CoinPackIds = { "COIN_PACK_SMALL", "COIN_PACK_MEDIUM", "COIN_PACK_LARGE" };
        public static readonly string[] CoinPackPrices = { "0.99", "2.99", "4.99" };
        public static readonly int[] CoinPackCoins = { 1000, 3500, 7500 };

        public static CoinPackData[] CoinPacks()
        {
            CoinPackData[] packs = new CoinPackData[CoinPackIds.Length];
            for (int i = 0; i < packs.Length; i++)
            {
                // Each pack starts with empty price and currency code and 0 coins. The name key
                // adds the "#" prefix and "_NAME" suffix, e.g. "#COIN_PACK_SMALL_NAME".
                packs[i] = new CoinPackData { productId = CoinPackIds[i], name = "#" + CoinPackIds[i] + "_NAME", price = "", currencyCode = "", coinsAwarded = 0 };
            }
            return packs;
        }

        /// <summary>Level prefab names: every arena of both modes.</summary>
        public static IEnumerable<string> Levels()
        {
            // The names are yielded lazily, two-player arenas first. WorldAssets keys wLevels by
            // these names, so a name listed in both arena lists would be built twice, and the
            // second build would replace the first in the dictionary.
            foreach (ItemData a in ArenasMP()) yield return a.prefabName;
            foreach (ItemData a in Arenas1P()) yield return a.prefabName;
        }

        /// <summary>
        /// Both helpers make two-key curves from time 0 to 1. Flat(8) reads 8 at both ends, and
        /// Ramp(7, 5) starts at 7 and ends at 5.
        /// </summary>
        static AnimationCurve Flat(float v) { return new AnimationCurve(new Keyframe(0, v), new Keyframe(1, v)); }
        static AnimationCurve Ramp(float a, float b) { return new AnimationCurve(new Keyframe(0, a), new Keyframe(1, b)); }

        /// <summary>
        /// The name must match a prefab name from the lists above, with "" meaning no costume. A
        /// weight only counts relative to the other weights in the same list.
        /// </summary>
        static SurvivalSetup.RoundElement E(string name, float weight) { return new SurvivalSetup.RoundElement { name = name, weight = weight }; }

        /// <summary>Survival rounds: the goal, the pickup curves and what may come up, by weight.</summary>
        public static SurvivalSetup.RoundElements[] Rounds()
        {
            // The array index is the round number. The goal rises 3, 5, 8 and the coin award 50,
            // 100, 200 from round to round.
            return new[]
            {
                new SurvivalSetup.RoundElements
                {
                    collectToWin = 3, numActivePickups = Flat(1), timePerPickup = Flat(8), upperPickupsInclusion = Ramp(0.5f, 1),
                    arenas = new[] { E("ARENA_FIELD", 1) }, balls = new[] { E("BALL_FOOTBALL", 1) }, items = new[] { E("", 1) },
                    roundCompleteCoinAward = 50,
                },
                new SurvivalSetup.RoundElements
                {
                    collectToWin = 5, numActivePickups = Ramp(1, 2), timePerPickup = Ramp(7, 5), upperPickupsInclusion = Ramp(0.5f, 1),
                    arenas = new[] { E("ARENA_FIELD", 1), E("ARENA_SNOW", 1) }, balls = new[] { E("BALL_FOOTBALL", 2), E("BALL_BEACHBALL", 1) }, items = new[] { E("", 1) },
                    roundCompleteCoinAward = 100,
                },
                new SurvivalSetup.RoundElements
                {
                    collectToWin = 8, numActivePickups = Ramp(2, 3), timePerPickup = Ramp(6, 4), upperPickupsInclusion = Flat(1),
                    arenas = new[] { E("ARENA_SNOW", 1) }, balls = new[] { E("BALL_BEACHBALL", 1) }, items = new[] { E("", 1) },
                    roundCompleteCoinAward = 200,
                },
            };
        }

        /// <summary>The server's title as the game's catalogues name it, and the store's products.</summary>
        public static void FillServices()
        {
            // Costs are cast to uint, and every catalogue cost here is zero or more, so the cast
            // keeps the value. Balls and two-player arenas are registered even when they cost 0.
            foreach (ItemData i in Items()) if (i.cost > 0) PlayFab.StandInServer.AddCatalogItem(ItemsCatalog, i.playfabID, (uint)i.cost);
            foreach (ItemData i in Balls()) PlayFab.StandInServer.AddCatalogItem(BallsCatalog, i.playfabID, (uint)i.cost);
            foreach (ItemData i in ArenasMP()) PlayFab.StandInServer.AddCatalogItem(ArenasCatalog, i.playfabID, (uint)i.cost);
            PlayFab.StandInServer.SetTitleData("MULTIPLAYER_GOAL_BONUS", "25");
            PlayFab.StandInServer.SetTitleData("VIDEO_COIN_REWARD", "150");
            PlayFab.StandInServer.SetTitleData("SURVIVAL_ROUND_WIN_BONUS", "75");
            for (int i = 0; i < CoinPackIds.Length; i++)
            {
                // Each pack gets a title data key of its ID plus "_COINS", e.g.
                // "COIN_PACK_LARGE_COINS" = "7500". Its store product uses the lowercased ID
                // ("coin_pack_large") with price "4.99" in USD.
                PlayFab.StandInServer.SetTitleData(CoinPackIds[i] + "_COINS", CoinPackCoins[i].ToString());
                Prime31.IAP.StandInAddProduct(CoinPackIds[i].ToLower(), CoinPackPrices[i], "USD");
            }
        }
    }
}
