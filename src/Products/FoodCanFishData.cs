/*
 * Registers the FoodCanFish product by turning its id, translated text and box icon into a
 * countable product prototype, then adding it to the prototype database during mod data
 * registration.
 */
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Products
{
    public class FoodCanFishData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var foodCanFishStr = Proto.CreateStr(ModIds.Products.FoodCanFish, ModTranslation.Get("FoodCanFish"), null, ModTranslation.Get("FoodCanFish"));

            // Resolves to "LivestockAndAgricultureMOD/FoodCanFish.png".
            var foodCanFishGfx = ProductGfxHelper.CreateBoxGfx(
                modAssetsPath + "FoodCanFish.png"
            );

            var foodCanFishProduct = new CountableProductProto(
                ModIds.Products.FoodCanFish,
                foodCanFishStr,
                foodCanFishGfx,
                1.Quantity()
            );

            registrator.PrototypesDb.Add(foodCanFishProduct);
        }

        /// <summary>
        /// Shared prefix for asset paths; the icon path is built by appending a file name to it, so
        /// it keeps its trailing slash.
        /// </summary>
        private const string modAssetsPath = "LivestockAndAgricultureMOD/";
    }
}
