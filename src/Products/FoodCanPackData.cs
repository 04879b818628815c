/*
 * Registers the food can pack as a countable product under the id held in FoodCanPackId, with a
 * box graphic. The translated name is passed to CreateStr twice: once as the name and again after
 * the null argument.
 */
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Products
{
    public class FoodCanPackData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var foodCanPackStr = Proto.CreateStr(FoodCanPackId.FoodCanPack, ModTranslation.Get("FoodCanPack"), null, ModTranslation.Get("FoodCanPack"));

            // Resolves to "LivestockAndAgricultureMOD/FoodCanPack.png".
            var foodCanPackGfx = ProductGfxHelper.CreateBoxGfx(
                modAssetsPath + "FoodCanPack.png"
            );

            var foodCanPackProduct = new CountableProductProto(
                FoodCanPackId.FoodCanPack,
                foodCanPackStr,
                foodCanPackGfx,
                1.Quantity()
            );

            registrator.PrototypesDb.Add(foodCanPackProduct);
        }

        /// <summary>
        /// This is a const, so referring to it above its declaration still compiles.
        /// </summary>
        private const string modAssetsPath = "LivestockAndAgricultureMOD/";
    }
}
