using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD.Products
{
    /// <summary>
    /// Static constants for the Cattle Byproducts product.
    /// </summary>
    public static class CattleByproducts
    {
        /// <summary>
        /// Read-only alias that holds the same value as ModIds.Products.CattleByproducts, so
        /// callers can use the id without going through ModIds.
        /// </summary>
        public static readonly ProductProto.ID CattleByproductsId = ModIds.Products.CattleByproducts;
    }

    /// <summary>
    /// Registers the Cattle Byproducts product in the game database.
    /// </summary>
    public class CattleByproductsData : IModData
    {
        /// <summary>
        /// Registers cattle byproducts as a countable product. The string set and the proto both
        /// use ModIds.Products.CattleByproducts, so other code can find it by id only after this
        /// has run.
        /// </summary>
        public void RegisterData(ProtoRegistrator registrator)
        {
            // Create the product prototype
            var productStr = Proto.CreateStr(
                ModIds.Products.CattleByproducts,
                ModTranslation.Get("Cattle Byproducts"),
                null,
                ModTranslation.Get("Cattle Byproducts")
            );

            // Create the graphics configuration - reuse the iron scrap prefab
            var graphics = new CountableProductProto.Gfx(
                "Assets/Base/Products/Countable/IronScrapPressed.prefab",
                "LivestockAndAgricultureMOD/cattlebyproducts.png".SomeOption(),
                default(CountableProductStackingMode),
                false,
                false
            );

            // Add the product to the database
            registrator.PrototypesDb.Add(new CountableProductProto(
                ModIds.Products.CattleByproducts,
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
