/*
 * Defines the raw fish product ID and registers a countable product prototype under it when the
 * mod loads its data through RegisterData.
 */
using Mafi;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Core.Mods;

namespace LivestockAndAgricultureMOD
{
    public static class RawFishIds
    {
        /// <summary>
        /// The prototype is added under this exact ID, so other code should use this field instead
        /// of repeating the string.
        /// </summary>
        public static readonly ProductProto.ID RawFish = new ProductProto.ID("Livestock_RawFish");
    }

    public class RawFishData : IModData
    {

        public void RegisterData(ProtoRegistrator registrator)
        {
            var meta = Proto.CreateStr(RawFishIds.RawFish, ModTranslation.Get("Raw Fish"), null, ModTranslation.Get("Raw Fish"));
             // Uses an existing base-game prefab for the model; only the icon image belongs to
             // this product.
             var gfx = new CountableProductProto.Gfx
                (
                   "Assets/Base/Products/Countable/IronScrapPressed.prefab",
                    "LivestockAndAgricultureMOD/RawFish.png".SomeOption()
                );

            registrator.PrototypesDb.Add(new CountableProductProto(
                RawFishIds.RawFish,
                meta,
                3.Quantity(),
                true,
                gfx
            ));
        }

    }
}
