/*
 * Registers canned fruit as a countable product under the id from FoodCanFruitIds, with a box
 * graphic. The translated name is passed to CreateStr twice: once as the name and again after the
 * null argument.
 */
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Products
{
    public class FoodCanFruitData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var foodCanFruitStr = Proto.CreateStr(FoodCanFruitIds.FoodCanFruit, ModTranslation.Get("FoodCanFruit"), null, ModTranslation.Get("FoodCanFruit"));

            // Resolves to "LivestockAndAgricultureMOD/FoodCanFruit.png".
            var foodCanFruitGfx = ProductGfxHelper.CreateBoxGfx(
                modAssetsPath + "FoodCanFruit.png"
            );

            var foodCanFruitProduct = new CountableProductProto(
                FoodCanFruitIds.FoodCanFruit,
                foodCanFruitStr,
                foodCanFruitGfx,
                1.Quantity()
            );

            registrator.PrototypesDb.Add(foodCanFruitProduct);
        }

        /// <summary>
        /// This is a const, so its use earlier in the class, before this declaration, still
        /// compiles.
        /// </summary>
        private const string modAssetsPath = "LivestockAndAgricultureMOD/";
    }
}
