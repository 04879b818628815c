/*
 * Registers two products as foods in the existing Vitamins food category during mod data
 * registration. The first is the mod's milk fluid and the second is the food can pack, and both
 * use the same consumption rate and food value from LivestockConfig. Each lookup throws if the
 * product or the category is not yet registered, so this registration depends on those prototypes
 * already existing.
 */
namespace LivestockAndAgricultureMOD.Categories;

using Mafi;
using Mafi.Base;
using Mafi.Core.Mods;
using Mafi.Core.Population;
using Mafi.Core.Products;

public class BeverageCategoryData : IModData {
    
    public void RegisterData(ProtoRegistrator registrator) {
        
        // Register the milk fluid product as food in Vitamins category
        var vitaminsCategory = registrator.PrototypesDb.GetOrThrow<FoodCategoryProto>(Ids.FoodCategories.Vitamins);
        // GetOrThrow makes registration fail immediately if the milk fluid product has not been
        // added to the prototype database before this class runs.
        var milkFluidProduct = registrator.PrototypesDb.GetOrThrow<ProductProto>(global::LivestockAndAgricultureMOD.Products.MilkFluid.MilkFluidId);
        
        // The proto id has to be unique in the database, so each food entry gets its own id
        // string.
        registrator.PrototypesDb.Add(new FoodProto(
            id: new Mafi.Core.Prototypes.Proto.ID("Livestock_MilkFluid_VitaminsProto"),
            product: milkFluidProduct,
            category: vitaminsCategory,
            consumptionRate: LivestockConfig.MilkConsumptionRate.ToFix32(),
            foodProvided: LivestockConfig.MilkUpoints.ToFix32().Upoints()
        ));
        
        // Register FoodCanPack as food in Vitamins category, with the same values as milk
        var canPackProduct = registrator.PrototypesDb.GetOrThrow<ProductProto>(FoodCanPackId.FoodCanPack);
        // Changing MilkConsumptionRate or MilkUpoints changes both this entry and the milk entry
        // together.
        registrator.PrototypesDb.Add(new FoodProto(
            id: new Mafi.Core.Prototypes.Proto.ID("Livestock_FoodCanPack_VitaminsProto"),
            product: canPackProduct,
            category: vitaminsCategory,
            consumptionRate: LivestockConfig.MilkConsumptionRate.ToFix32(),
            foodProvided: LivestockConfig.MilkUpoints.ToFix32().Upoints()
        ));
    }
}
