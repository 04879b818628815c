/*
 * Registers mackerel as a countable product prototype, built from its id, a translated name and a
 * box icon loaded from the mod's asset folder, and adds it to the prototype database.
 */
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Products
{
    public class MackerelData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var mackerelStr = Proto.CreateStr(ModIds.Products.Mackerel, ModTranslation.Get("Mackerel"), null, ModTranslation.Get("Mackerel"));

            // Resolves to "LivestockAndAgricultureMOD/Mackerel.png".
            var mackerelGfx = ProductGfxHelper.CreateBoxGfx(
                modAssetsPath + "Mackerel.png"
            );

            // All six product files pass the same 1.Quantity() value as this argument.
            var mackerelProduct = new CountableProductProto(
                ModIds.Products.Mackerel,
                mackerelStr,
                mackerelGfx,
                1.Quantity()
            );

            registrator.PrototypesDb.Add(mackerelProduct);
        }

        private const string modAssetsPath = "LivestockAndAgricultureMOD/";
    }
}
