using Mafi;
using Mafi.Base;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Buildings
{
    /// <summary>
    /// Registers the cow and the tier 1 cattle farm, which yields cattle by-products. Both animal
    /// farms of the mod eat animal feed and advanced animal feed.
    /// </summary>
    public class CattleFarmsData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            VirtualProductProto cow = AddAnimal(registrator, ModIds.Products.Cow, "Cow", "LivestockAndAgricultureMOD/Cow.png");
            AddFarm(registrator, ModIds.Buildings.CattleFarm, "Cattle Farm", cow, 100, ModIds.Products.CattleByproducts, '#', 3);
        }

        /// <summary>
        /// Animals are virtual products: they have no physical form and are traded as numbers.
        /// </summary>
        internal static VirtualProductProto AddAnimal(ProtoRegistrator registrator, ProductProto.ID id, string name, string iconPath)
        {
            var strings = Proto.CreateStr(id, ModTranslation.Get(name), null, ModTranslation.Get(name));
            return registrator.PrototypesDb.Add(new VirtualProductProto(id, strings, new ProductProto.Gfx(Option.None, iconPath)));
        }

        /// <summary>
        /// Feed comes in on a loose port A, water on a fluid port B, and the product leaves on port
        /// X with the given shape.
        /// </summary>
        internal static AnimalFarmProto AddFarm(ProtoRegistrator registrator, Proto.ID id, string name, VirtualProductProto animal,
            int animalsCapacity, ProductProto.ID output, char outputShape, int outputPerAnimalPerMonth)
        {
            ProtosDb db = registrator.PrototypesDb;
            var layout = registrator.LayoutParser.ParseLayoutOrThrow(new EntityLayoutParams(),
                "   [2][2][2][2][2][2]   ",
                "A~>[2][2][2][2][2][2]>X" + outputShape,
                "B@>[2][2][2][2][2][2]   ",
                "   [2][2][2][2][2][2]   ");
            EntityCostsTpl costs = new EntityCostsTpl.Builder().CP(25).MaintenanceT1(1).Workers(4);
            var gfx = new LayoutEntityProto.Gfx("Assets/Base/Buildings/AnimalFarm.prefab",
                customIconPath: "LivestockAndAgricultureMOD/" + animal.Id.Value + "Farm.png",
                categories: registrator.GetCategoriesProtos(Ids.ToolbarCategories.MachinesFood));
            var foods = ImmutableArray.Create(db.GetOrThrow<ProductProto>(Ids.Products.AnimalFeed),
                db.GetOrThrow<ProductProto>(ModIds.Products.AdvancedAnimalFeed));
            return db.Add(new AnimalFarmProto(id, Proto.CreateStr(id, ModTranslation.Get(name)), layout, costs.MapToEntityCosts(registrator), gfx,
                animal, animalsCapacity, foods, db.GetOrThrow<ProductProto>(output), outputPerAnimalPerMonth.Quantity().AsPartial));
        }
    }

    /// <summary>
    /// Registers the tier 2 cattle farm; RegisterFarmUpgrades links tier 1 to it.
    /// </summary>
    public class CattleFarmsT2Data : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var cow = registrator.PrototypesDb.GetOrThrow<VirtualProductProto>(ModIds.Products.Cow);
            CattleFarmsData.AddFarm(registrator, ModIds.Buildings.CattleFarmT2, "Cattle Farm II", cow, 200, ModIds.Products.CattleByproducts, '#', 4);
        }
    }
}
