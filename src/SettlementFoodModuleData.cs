/*
 * Registers a settlement food module prototype directly, without a builder. It uses an 11-by-7
 * tile layout placed on settlement path surface, costs from the mod's own cost table, and the
 * base-game food market prefab and icon. It is listed under the Housing toolbar category. The
 * whole prototype is built in one expression; ParseLayoutOrThrow throws if the layout strings
 * cannot be parsed, so nothing is added in that case.
 */
using Mafi;
using Mafi.Core;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;
using Mafi.Core.Buildings.Settlements;
using Mafi.Core.Entities.Static;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Syncers;
using Mafi.Core.Simulation;
using Mafi.Serialization;
using Mafi.Collections.ImmutableCollections;
using Mafi.Base;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Livestock and food settlement module
    /// </summary>
    internal class SettlementFoodModuleData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            // Held in a local because the proto is added to it only after the whole constructor
            // call completes.
            var protosDb = registrator.PrototypesDb;

            var proto = new Mafi.Core.Buildings.Settlements.SettlementFoodModuleProto(
                ModIds.Buildings.SettlementFoodModule,
                Proto.CreateStr(ModIds.Buildings.SettlementFoodModule,
                    ModTranslation.Get("Livestock and Food Market"),
                    ModTranslation.Get("A food market specially designed for livestock products, which can store more types of livestock products")),
                registrator.LayoutParser.ParseLayoutOrThrow(new EntityLayoutParams(
                    null,
                    null,
                    false,
                    new Proto.ID?(Ids.TerrainTileSurfaces.SettlementPaths)),
                    new string[]
                    {
                        "[4][4][4][4][4][4][4][4][4][4][4]   ",
                        "[4][4][4][4][4][4][4][4][4][4][4]<D@",
                        "[4][4][4][4][4][4][4][4][4][4][4]<A~",
                        "[4][4][4][4][4][4][4][4][4][4][4]   ",
                        "[4][4][4][4][4][4][4][4][4][4][4]<B#",
                        "[4][4][4][4][4][4][4][4][4][4][4]<C@",
                        "[4][4][4][4][4][4][4][4][4][4][4]   ",
                    }
                ),
                global::LivestockAndAgricultureMOD.Costs.Buildings.SettlementFoodModule.MapToEntityCosts(registrator),
                3,
                500.Quantity(),
                new Mafi.Core.Entities.Static.Layout.LayoutEntityProto.Gfx(
                    "Assets/Base/Settlements/FoodMarket.prefab",
                    default(Mafi.RelTile3f),
                    Mafi.Option<string>.Some("Assets/Unity/Generated/Icons/LayoutEntity/SettlementFoodModule.png"),
                    default(Mafi.ColorRgba),
                    false,
                    default(Mafi.Core.Entities.Static.Layout.LayoutEntityProto.VisualizedLayers?),
                    new Mafi.Collections.ImmutableCollections.ImmutableArray<Mafi.Core.Entities.Static.Layout.ToolbarEntryData>?(registrator.GetCategoriesProtos(new Proto.ID[] { Ids.ToolbarCategories.Housing })),
                    false,
                    false,
                    null,
                    null,
                    default(Mafi.Collections.ImmutableCollections.ImmutableArray<string>),
                    null,
                    int.MaxValue,
                    false,
                    false,
                    default(Mafi.AngleDegrees1f?),
                    false,
                    false
                )
            );
            // Once added, the module can be found in PrototypesDb by
            // ModIds.Buildings.SettlementFoodModule.
            protosDb.Add(proto);
        }
    }
}
