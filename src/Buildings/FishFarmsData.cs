/*
 * Tags each of the six fish with a FishingProductParam for its tier. It then builds three
 * FishFarmProtos through AddFishFarm, which share one layout, cost, bait list and catch rate and
 * differ only in id, name and their two default fish. Last, it chains the tiers through TierData
 * and numbers them for the UI. Every lookup uses GetOrThrow, so a missing product stops
 * registration with an exception.
 */
using LivestockAndAgricultureMOD.Buildings.FishFarm;
using Mafi;
using Mafi.Base;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Entities.Animations;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Buildings
{
    /// <summary>
    /// Registers fish farm tiers 1 to 3, each upgrading to the next, and marks the six fish with
    /// the tier that can catch them. Runs after the fish and both animal feeds are registered.
    /// </summary>
    public class FishFarmsData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            ProtosDb db = registrator.PrototypesDb;
            // Each pair is also the default fish of the farm at the same tier, so a tier's own
            // defaults always meet its minimum.
            SetMinimumTier(db, 1, Anchovy.Anchovies, Sardine.Sardines);
            SetMinimumTier(db, 2, MackerelIds.Mackerel, CodIds.Cod);
            SetMinimumTier(db, 3, TunaIds.Tuna, SwordfishIds.Swordfish);

            FishFarmProto t1 = AddFishFarm(registrator, ModIds.Buildings.FishFarmT1, "Fish Farm", Anchovy.Anchovies, Sardine.Sardines);
            FishFarmProto t2 = AddFishFarm(registrator, ModIds.Buildings.FishFarmT2, "Fish Farm II", MackerelIds.Mackerel, CodIds.Cod);
            FishFarmProto t3 = AddFishFarm(registrator, ModIds.Buildings.FishFarmT3, "Fish Farm III", TunaIds.Tuna, SwordfishIds.Swordfish);
            // Chains t1 to t2 to t3; t3 gets no next tier.
            t1.SetNextTier(t2);
            t2.SetNextTier(t3);
            // The UI numbers are set by hand and must match the chain order above.
            t1.TierData.TierNumberForUi = 1;
            t2.TierData.TierNumberForUi = 2;
            t3.TierData.TierNumberForUi = 3;
        }

        /// <summary>
        /// Looks up each id, throwing if it is not registered, and adds a new param to that
        /// product; an empty list does nothing.
        /// </summary>
        private static void SetMinimumTier(ProtosDb db, int tier, params ProductProto.ID[] fish)
        {
            foreach (ProductProto.ID id in fish)
            {
                db.GetOrThrow<ProductProto>(id).AddParam(new FishingProductParam(tier));
            }
        }

        /// <summary>
        /// Each slot catches 7.25 a month; advanced animal feed as bait adds 50 %, animal feed 25 %.
        /// A month's bait at 0.5 a day is 15. The fish buffers hold 150, the capacity floor that
        /// SetNewFishType also uses.
        /// </summary>
        private static FishFarmProto AddFishFarm(ProtoRegistrator registrator, Proto.ID id, string name, ProductProto.ID fishA, ProductProto.ID fishB)
        {
            ProtosDb db = registrator.PrototypesDb;
            // The port letters here must match the chars passed at construction. A is the loose
            // bait input and B the unit bait input, while X and Y are the outputs for fish A and
            // fish B.
            var layout = registrator.LayoutParser.ParseLayoutOrThrow(new EntityLayoutParams(),
                "   [2][2][2][2][2]   ",
                "A~>[2][2][2][2][2]>X#",
                "B#>[2][2][2][2][2]>Y#",
                "   [2][2][2][2][2]   ");
            EntityCostsTpl costs = new EntityCostsTpl.Builder().CP(30).MaintenanceT1(2).Workers(4);
            var gfx = new LayoutEntityProto.Gfx("Assets/Base/Buildings/FishFarm.prefab",
                customIconPath: "LivestockAndAgricultureMOD/FishFarm.png",
                categories: registrator.GetCategoriesProtos(Ids.ToolbarCategories.MachinesFood));
            var baitOptions = ImmutableArray.Create(
                new FishFarmProto.BaitOption(db.GetOrThrow<ProductProto>(Ids.Products.AnimalFeed), 25.Percent()),
                new FishFarmProto.BaitOption(db.GetOrThrow<ProductProto>(ModIds.Products.AdvancedAnimalFeed), 50.Percent()));
            PartialQuantity baseCatch = 7.25f.Quantity();
            // The bait buffer of 30 holds two months of bait at 0.5 a day; both fish slots get the
            // same catch and buffer.
            return db.Add(new FishFarmProto(id, Proto.CreateStr(id, ModTranslation.Get(name)), layout, costs.MapToEntityCosts(registrator), gfx,
                'A', 'B', 'X', 'Y', baitOptions, 0.5f.Quantity(), 30.Quantity(),
                db.GetOrThrow<ProductProto>(fishA), 150.Quantity(), baseCatch,
                db.GetOrThrow<ProductProto>(fishB), 150.Quantity(), baseCatch,
                ImmutableArray<AnimationParams>.Empty));
        }
    }
}
