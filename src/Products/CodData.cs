/*
 * Registers cod as a countable product: the translated name, a box icon from the mod's asset
 * folder and the id are combined into one prototype, which is added to the prototype database.
 */
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Products
{
    public class CodData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var codStr = Proto.CreateStr(ModIds.Products.Cod, ModTranslation.Get("Cod"), null, ModTranslation.Get("Cod"));

            // Resolves to "LivestockAndAgricultureMOD/Cod.png".
            var codGfx = ProductGfxHelper.CreateBoxGfx(
                modAssetsPath + "Cod.png"
            );

            // Uses the same id as the strings above, so the name and the product refer to one
            // entry.
            var codProduct = new CountableProductProto(
                ModIds.Products.Cod,
                codStr,
                codGfx,
                1.Quantity()
            );

            registrator.PrototypesDb.Add(codProduct);
        }

        private const string modAssetsPath = "LivestockAndAgricultureMOD/";
    }
}
