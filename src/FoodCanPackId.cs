using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Ids for the food can pack product.
    /// </summary>
    public static class FoodCanPackId
    {
        public static readonly ProductProto.ID FoodCanPack = new ProductProto.ID("Livestock_FoodCanPack");
    }
}
