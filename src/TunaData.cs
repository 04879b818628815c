/*
 * Defines the tuna product ID and registers a countable product prototype under it when the mod
 * loads its data.
 */
using Mafi;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Core.Mods;

namespace LivestockAndAgricultureMOD
{
    public static class TunaIds
    {
        /// <summary>
        /// The prototype is added under this exact ID, so other code should use this field instead
        /// of repeating the string.
        /// </summary>
        public static readonly ProductProto.ID Tuna = new ProductProto.ID("Livestock_Tuna");
    }

    public class TunaData : IModData
    {

        public void RegisterData(ProtoRegistrator registrator)
        {
            var meta = Proto.CreateStr(TunaIds.Tuna, ModTranslation.Get("Tuna"), null, ModTranslation.Get("Tuna"));
             var gfx = new CountableProductProto.Gfx
                (
                   "Assets/Base/Products/Countable/IronScrapPressed.prefab",
                    "LivestockAndAgricultureMOD/Tuna.png".SomeOption()
                );

            // Uses the same quantity and flag as the other fish products.
            registrator.PrototypesDb.Add(new CountableProductProto(
                TunaIds.Tuna,
                meta,
                3.Quantity(),
                true,
                gfx
            ));
        }

    }
}
