using Mafi.Core.Mods;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD.Buildings
{
    /// <summary>
    /// Registers the dairy cow and the tier 1 dairy cow farm, which yields milk.
    /// </summary>
    public class DairyCowData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            VirtualProductProto dairyCow = CattleFarmsData.AddAnimal(registrator, ModIds.Products.DairyCow, "Dairy Cow",
                "LivestockAndAgricultureMOD/DairyCow.png");
            CattleFarmsData.AddFarm(registrator, ModIds.Buildings.DairyCowFarm, "Dairy Cow Farm", dairyCow, 100, ModIds.Products.MilkFluid, '@', 6);
        }
    }

    /// <summary>
    /// Registers the tier 2 dairy cow farm; RegisterFarmUpgrades links tier 1 to it.
    /// </summary>
    public class DairyCowT2Data : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var dairyCow = registrator.PrototypesDb.GetOrThrow<VirtualProductProto>(ModIds.Products.DairyCow);
            CattleFarmsData.AddFarm(registrator, ModIds.Buildings.DairyCowFarmT2, "Dairy Cow Farm II", dairyCow, 200, ModIds.Products.MilkFluid, '@', 8);
        }
    }
}
