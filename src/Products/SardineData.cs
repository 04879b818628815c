/*
 * Registers sardines as a countable product by combining the id, the translated name text and a
 * box icon from the mod's asset folder, then adding the prototype to the database when the mod's
 * data is registered.
 */
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Products
{
    public class SardineData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var sardineStr = Proto.CreateStr(ModIds.Products.Sardines, ModTranslation.Get("Sardines"), null, ModTranslation.Get("Sardines"));

            // Resolves to "LivestockAndAgricultureMOD/Sardines.png", matching the plural
            // id.
            var sardineGfx = ProductGfxHelper.CreateBoxGfx(
                modAssetsPath + "Sardines.png"
            );

            // Registered under ModIds.Products.Sardines, the same id its strings were created
            // with.
            var sardineProduct = new CountableProductProto(
                ModIds.Products.Sardines,
                sardineStr,
                sardineGfx,
                1.Quantity()
            );

            registrator.PrototypesDb.Add(sardineProduct);
        }

        private const string modAssetsPath = "LivestockAndAgricultureMOD/";
    }
}
