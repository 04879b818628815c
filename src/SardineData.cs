/*
 * Defines the sardines product ID and registers a countable product prototype under it when the
 * mod loads its data through RegisterData.
 */
using Mafi;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Core.Mods;

namespace LivestockAndAgricultureMOD
{
    public static class Sardine
    {
        /// <summary>
        /// The prototype is added under this exact ID, so other code should use this field instead
        /// of repeating the string.
        /// </summary>
        public static readonly ProductProto.ID Sardines = new ProductProto.ID("Livestock_Sardines");
    }

    public class SardineData : IModData
    {

        public void RegisterData(ProtoRegistrator registrator)
        {
            var meta = Proto.CreateStr(Sardine.Sardines, ModTranslation.Get("Sardines"), null, ModTranslation.Get("Sardines"));
             // Shares the same base-game prefab as the other fish products; only the icon path
             // differs.
             var gfx = new CountableProductProto.Gfx
                (
                   "Assets/Base/Products/Countable/IronScrapPressed.prefab",
                    "LivestockAndAgricultureMOD/Sardines.png".SomeOption()
                );

            registrator.PrototypesDb.Add(new CountableProductProto(
                Sardine.Sardines,
                meta,
                3.Quantity(),
                true,
                gfx
            ));
        }

    }
}
