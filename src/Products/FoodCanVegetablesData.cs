/*
 * Registers one countable product proto: it builds the product's strings from the translation key
 * "FoodCanVegetables" and box graphics from an image in the mod's asset folder, then adds the
 * proto to the prototypes database under FoodCanVegetablesId.FoodCanVegetables.
 */
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Products
{
    public class FoodCanVegetablesData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var foodCanVegetablesStr = Proto.CreateStr(FoodCanVegetablesId.FoodCanVegetables, ModTranslation.Get("FoodCanVegetables"), null, ModTranslation.Get("FoodCanVegetables"));

            // Resolves to "LivestockAndAgricultureMOD/FoodCanVegetables.png".
            var foodCanVegetablesGfx = ProductGfxHelper.CreateBoxGfx(
                modAssetsPath + "FoodCanVegetables.png"
            );

            var foodCanVegetablesProduct = new CountableProductProto(
                FoodCanVegetablesId.FoodCanVegetables,
                foodCanVegetablesStr,
                foodCanVegetablesGfx,
                1.Quantity()
            );

            registrator.PrototypesDb.Add(foodCanVegetablesProduct);
        }

        /// <summary>
        /// The folder prefix that is joined with each image file name. As a const it is set before
        /// RegisterData ever runs.
        /// </summary>
        private const string modAssetsPath = "LivestockAndAgricultureMOD/";
    }
}
