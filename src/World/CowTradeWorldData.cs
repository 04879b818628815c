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
    /// Adds Cow trading to the safe settlement (Settlement2): give 30 Construction Parts, receive 10 Cows.
    /// </summary>
    public class CowTradeWorldData : IModData
    {
        /// <summary>
        /// Builds the cow-for-parts trade, registers it as a proto, then appends it to
        /// Settlement2's QuickTrades through reflection.
        /// </summary>
        public void RegisterData(ProtoRegistrator registrator)
        {
            // Any exception is swallowed and nothing is logged. If the failure comes after the Add
            // below, the trade proto exists but the settlement does not offer it.
            try
            {
                // GetOrThrow throws when an id is not registered yet. The Cow product must be
                // registered before this runs, or the catch skips the whole trade.
                var mapVillage = registrator.PrototypesDb.GetOrThrow<WorldMapVillageProto>(Ids.World.Settlement2);

                // Get the Cow product
                var cowProduct = registrator.PrototypesDb.GetOrThrow<ProductProto>(ModIds.Products.Cow);

                // Get existing construction parts product for payment
                var constructionParts = registrator.PrototypesDb.GetOrThrow<ProductProto>(Ids.Products.ConstructionParts2);

                // Create the quick trade: give 30 CP, receive 10 Cow
                var tradePair = new QuickTradePairProto(
                    new Proto.ID("Livestock_Trade_Cow_For_CP2"),
                    cowProduct.WithQuantity(10),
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

                // Now add it to Settlement2 (the safe settlement)
                var field = typeof(WorldMapVillageProto).GetField("QuickTrades", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                // GetField returns null if no field has this name. The trade is then registered
                // but never reaches the settlement.
                if (field != null)
                {
                    var currentValue = (ImmutableArray<QuickTradePairProto>)field.GetValue(mapVillage);
                    // Add returns a new array, so the result must be written back with SetValue.
                    var newValue = currentValue.Add(tradePair);
                    field.SetValue(mapVillage, newValue);
                }
            }
            catch (System.Exception)
            {
                // If registration fails, settlements keep their default trades
            }
        }
    }
}
