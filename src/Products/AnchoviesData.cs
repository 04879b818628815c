/*
 * Registers the anchovies product: it builds the localized strings and a box icon from the mod's
 * asset folder, then adds a countable product prototype under the same id to the prototype
 * database.
 */
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Products
{
    public class AnchoviesData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            // The same translated text is passed as the name and as the last argument, and null
            // fills the slot between them.
            var anchovyStr = Proto.CreateStr(ModIds.Products.Anchovies, ModTranslation.Get("Anchovies"), null, ModTranslation.Get("Anchovies"));

            // Resolves to "LivestockAndAgricultureMOD/Anchovy.png"; the file name is
            // singular while the id is plural.
            var anchoviesGfx = ProductGfxHelper.CreateBoxGfx(
                modAssetsPath + "Anchovy.png"
            );

            var anchovyProduct = new CountableProductProto(
                ModIds.Products.Anchovies,
                anchovyStr,
                anchoviesGfx,
                1.Quantity()
            );

            registrator.PrototypesDb.Add(anchovyProduct);
        }

        private const string modAssetsPath = "LivestockAndAgricultureMOD/";
    }
}
