using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Ids for the canned fruit product.
    /// </summary>
    public static class FoodCanFruitIds
    {
        public static readonly ProductProto.ID FoodCanFruit = new ProductProto.ID("Livestock_FoodCanFruit");
    }
}
