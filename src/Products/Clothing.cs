using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD.Products
{
    /// <summary>
    /// Static constants for the Clothing product.
    /// </summary>
    public static class Clothing
    {
        /// <summary>
        /// Read-only alias that holds the same value as ModIds.Products.Clothing, so the id stays
        /// identical wherever either name is used.
        /// </summary>
        public static readonly ProductProto.ID ClothingId = ModIds.Products.Clothing;
    }

    /// <summary>
    /// Registers the Clothing product in the game database.
    /// </summary>
    public class ClothingData : IModData
    {
        /// <summary>
        /// Registers clothing as a countable product built from the same arguments as cowhide and
        /// cattle byproducts. Only the id, the strings and the icon path differ.
        /// </summary>
        public void RegisterData(ProtoRegistrator registrator)
        {
            // Create the product prototype
            var productStr = Proto.CreateStr(
                ModIds.Products.Clothing,
                ModTranslation.Get("Clothing"),
                null,
                ModTranslation.Get("Clothing")
            );

            // Create the graphics configuration - reuse the iron scrap prefab
            var graphics = new CountableProductProto.Gfx(
                "Assets/Base/Products/Countable/IronScrapPressed.prefab",
                "LivestockAndAgricultureMOD/Clothing.png".SomeOption(),
                default(CountableProductStackingMode),
                false,
                false
            );

            // Add the product to the database
            registrator.PrototypesDb.Add(new CountableProductProto(
                ModIds.Products.Clothing,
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
