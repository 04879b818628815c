/*
 * Defines the swordfish product ID and adds a matching countable product prototype to the database
 * when the mod registers its data.
 */
using Mafi;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Core.Mods;

namespace LivestockAndAgricultureMOD
{
    public static class SwordfishIds
    {
        /// <summary>
        /// The prototype is added under this exact ID, so other code should use this field instead
        /// of repeating the string.
        /// </summary>
        public static readonly ProductProto.ID Swordfish = new ProductProto.ID("Livestock_Swordfish");
    }

    public class SwordfishData : IModData
    {

        public void RegisterData(ProtoRegistrator registrator)
        {
            var meta = Proto.CreateStr(SwordfishIds.Swordfish, ModTranslation.Get("Swordfish"), null, ModTranslation.Get("Swordfish"));
             // The model comes from an existing base-game prefab, while the icon is loaded from
             // the mod's own image.
             var gfx = new CountableProductProto.Gfx
                (
                   "Assets/Base/Products/Countable/IronScrapPressed.prefab",
                    "LivestockAndAgricultureMOD/Swordfish.png".SomeOption()
                );

            registrator.PrototypesDb.Add(new CountableProductProto(
                SwordfishIds.Swordfish,
                meta,
                3.Quantity(),
                true,
                gfx
            ));
        }

    }
}
