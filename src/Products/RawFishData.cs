/*
 * Registers the raw fish product: a localized string, a box icon from the mod's assets and the id
 * are combined into a countable product prototype, which is then added to the prototype database.
 */
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Products
{
    public class RawFishData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            // The same "RawFish" key is looked up twice, once for the name and once for the final
            // argument.
            var rawFishStr = Proto.CreateStr(ModIds.Products.RawFish, ModTranslation.Get("RawFish"), null, ModTranslation.Get("RawFish"));

            // Resolves to "LivestockAndAgricultureMOD/RawFish.png".
            var rawFishGfx = ProductGfxHelper.CreateBoxGfx(
                modAssetsPath + "RawFish.png"
            );

            var rawFishProduct = new CountableProductProto(
                ModIds.Products.RawFish,
                rawFishStr,
                rawFishGfx,
                1.Quantity()
            );

            registrator.PrototypesDb.Add(rawFishProduct);
        }

        private const string modAssetsPath = "LivestockAndAgricultureMOD/";
    }
}
