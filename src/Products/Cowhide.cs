using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD.Products
{
    /// <summary>
    /// Static constants for the Cowhide product.
    /// </summary>
    public static class Cowhide
    {
        /// <summary>
        /// Read-only alias that holds the same value as ModIds.Products.Cowhide, so both names
        /// refer to one product id.
        /// </summary>
        public static readonly ProductProto.ID CowhideId = ModIds.Products.Cowhide;
    }

    /// <summary>
    /// Registers the Cowhide product in the game database.
    /// </summary>
    public class CowhideData : IModData
    {
        /// <summary>
        /// Registers cowhide as a countable product keyed by ModIds.Products.Cowhide. Lookups by
        /// that id fail until this method has run.
        /// </summary>
        public void RegisterData(ProtoRegistrator registrator)
        {
            // Create the product prototype
            var productStr = Proto.CreateStr(
                ModIds.Products.Cowhide,
                ModTranslation.Get("Cowhide"),
                null,
                ModTranslation.Get("Cowhide")
            );

            // Create the graphics configuration - reuse the iron scrap prefab
            var graphics = new CountableProductProto.Gfx(
                "Assets/Base/Products/Countable/IronScrapPressed.prefab",
                "LivestockAndAgricultureMOD/cowhide.png".SomeOption(),
                default(CountableProductStackingMode),
                false,
                false
            );

            // Add the product to the database
            registrator.PrototypesDb.Add(new CountableProductProto(
                ModIds.Products.Cowhide,
                productStr,
                3.Quantity(),
                true,
                graphics,
                0,
                false,
                false,
                false,
                default(ProductProto.ID?),
                default(PartialQuantity?),
                null
            ), false);
        }
    }
}
