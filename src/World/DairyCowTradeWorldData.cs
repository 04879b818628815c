/*
 * Pairs 10 dairy cows with 30 construction parts in a quick trade and attaches it to the
 * Settlement2 village prototype. If a trade with this ID is already registered, that prototype is
 * reused; otherwise it is created and added. It is appended to the village's QuickTrades member
 * through reflection only when no entry with that ID is listed, so repeated runs add no
 * duplicates.
 */
using System;
using Mafi;
using Mafi.Base;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;
using Mafi.Core.World.Entities;
using Mafi.Core.World.QuickTrade;
using System.Reflection;

namespace LivestockAndAgricultureMOD.World
{
    /// <summary>
    /// Adds Dairy Cow trading to the safe settlement (Settlement2): give 30 Construction Parts, receive 10 Dairy Cows.
    /// </summary>
    public class DairyCowTradeWorldData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            try
            {
                // Each GetOrThrow lookup throws when its prototype is absent, and the outer catch
                // absorbs that before anything is added.
                var mapVillage = registrator.PrototypesDb.GetOrThrow<WorldMapVillageProto>(Ids.World.Settlement2);
                var dairyCowProduct = registrator.PrototypesDb.GetOrThrow<ProductProto>(ModIds.Products.DairyCow);
                var constructionParts = registrator.PrototypesDb.GetOrThrow<ProductProto>(Ids.Products.ConstructionParts2);

                var tradeId = new Proto.ID("Livestock_Trade_DairyCow_For_CP2");
                QuickTradePairProto tradePair = null;
                try {
                    tradePair = registrator.PrototypesDb.GetOrThrow<QuickTradePairProto>(tradeId);
                } catch {
                    tradePair = new QuickTradePairProto(
                        tradeId,
                        dairyCowProduct.WithQuantity(10),
                        constructionParts.WithQuantity(30),
                        0.5.Upoints(),
                        16,
                        1,
                        2,
                        5.Minutes(),
                        125.Percent(),
                        100.Percent(),
                        false
                    );
                    registrator.PrototypesDb.Add(tradePair, false);
                }

                // The member is found by name with public and non-public instance flags, and if it
                // is not found, the trade stays in the database without being attached to the
                // village.
                var field = typeof(WorldMapVillageProto).GetField("QuickTrades", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    var currentValue = (ImmutableArray<QuickTradePairProto>)field.GetValue(mapVillage);
                    // Matching by ID rather than by reference also catches an entry that is a
                    // different object with the same ID.
                    bool exists = currentValue.Any(t => t.Id == tradeId);
                    if (!exists)
                    {
                        var newValue = currentValue.Add(tradePair);
                        field.SetValue(mapVillage, newValue);
                    }
                }
            }
            catch (System.Exception)
            {
                // If registration fails, settlements keep their default trades
            }
        }
    }
}
