/*
 * Registers the empty can as a countable product with a box graphic from the mod's asset folder.
 * The translated name is passed to CreateStr twice: once as the name and again after the null
 * argument.
 */
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Products
{
    public class FoodCanEmptyData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var foodCanEmptyStr = Proto.CreateStr(FoodCanEmptyIds.FoodCanEmpty, ModTranslation.Get("FoodCanEmpty"), null, ModTranslation.Get("FoodCanEmpty"));

            // Resolves to "LivestockAndAgricultureMOD/FoodCanEmpty.png".
            var foodCanEmptyGfx = ProductGfxHelper.CreateBoxGfx(
                modAssetsPath + "FoodCanEmpty.png"
            );

            var foodCanEmptyProduct = new CountableProductProto(
                FoodCanEmptyIds.FoodCanEmpty,
                foodCanEmptyStr,
                foodCanEmptyGfx,
                1.Quantity()
            );

            registrator.PrototypesDb.Add(foodCanEmptyProduct);
        }

        /// <summary>
        /// This is a const, so its use above, before the declaration, still compiles.
        /// </summary>
        private const string modAssetsPath = "LivestockAndAgricultureMOD/";
    }
}
