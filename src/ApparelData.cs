/*
 * Registers one food category, then adds four food entries that tie existing products (clothing
 * and three canned goods) to that category. The category is built and added first because each
 * FoodProto takes the category object itself. Each product is fetched with GetOrThrow, so
 * RegisterData throws if any of the four products is not yet in PrototypesDb when it runs. All
 * four entries share the same consumption rate and upoints, both taken from LivestockConfig.
 */
using Mafi;
using Mafi.Core;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;
using Mafi.Core.Population;
using Mafi.Core.Mods;
using LivestockAndAgricultureMOD.Products;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Registers a custom food category for apparel and adds Clothing and canned goods as apparel food items.
    /// </summary>
    public class ApparelData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            // Register a custom food category for apparel
            Proto.ID apparelCategoryId = ModIds.Categories.ApparelCategory;
            Proto.Str apparelCategoryName = Proto.CreateStr(apparelCategoryId,
                ModTranslation.Get("Apparel"),
                null,
                ModTranslation.Get("Apparel"));

            // The category object is kept in a local because all four FoodProto calls below need
            // this exact instance, not just its ID.
            FoodCategoryProto apparelCategory = new FoodCategoryProto(
                apparelCategoryId,
                apparelCategoryName,
                true);

            registrator.PrototypesDb.Add(apparelCategory);

            // Add Clothing (T1) as apparel food
            ProductProto clothingProto = registrator.PrototypesDb.GetOrThrow<ProductProto>(Clothing.ClothingId);
            // Each food entry needs its own Proto.ID. The four entries differ only in that ID and
            // their product. Changing ClothingConsumptionRate or ClothingUpoints in
            // LivestockConfig changes the canned goods too, because they reuse the clothing
            // values.
            registrator.PrototypesDb.Add(new FoodProto(
                new Proto.ID("Livestock_Clothing_FoodProto"),
                clothingProto,
                apparelCategory,
                Fix32.FromInt(LivestockConfig.ClothingConsumptionRate),
                Fix32.FromInt(LivestockConfig.ClothingUpoints).Upoints()
            ));

            // Add Canned Fish (T2) as apparel food
            ProductProto cannedFishProto = registrator.PrototypesDb.GetOrThrow<ProductProto>(FoodCanFishIds.FoodCanFish);
            registrator.PrototypesDb.Add(new FoodProto(
                new Proto.ID("Livestock_CannedFish_FoodProto"),
                cannedFishProto,
                apparelCategory,
                Fix32.FromInt(LivestockConfig.ClothingConsumptionRate),
                Fix32.FromInt(LivestockConfig.ClothingUpoints).Upoints()
            ));

            // Add Canned Fruit (T2) as apparel food
            ProductProto cannedFruitProto = registrator.PrototypesDb.GetOrThrow<ProductProto>(FoodCanFruitIds.FoodCanFruit);
            registrator.PrototypesDb.Add(new FoodProto(
                new Proto.ID("Livestock_CannedFruit_FoodProto"),
                cannedFruitProto,
                apparelCategory,
                Fix32.FromInt(LivestockConfig.ClothingConsumptionRate),
                Fix32.FromInt(LivestockConfig.ClothingUpoints).Upoints()
            ));

            // Add Canned Vegetables (T2) as apparel food
            ProductProto cannedVegProto = registrator.PrototypesDb.GetOrThrow<ProductProto>(FoodCanVegetablesId.FoodCanVegetables);
            registrator.PrototypesDb.Add(new FoodProto(
                new Proto.ID("Livestock_CannedVegetables_FoodProto"),
                cannedVegProto,
                apparelCategory,
                Fix32.FromInt(LivestockConfig.ClothingConsumptionRate),
                Fix32.FromInt(LivestockConfig.ClothingUpoints).Upoints()
            ));
        }
    }
}
