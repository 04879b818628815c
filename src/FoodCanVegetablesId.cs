using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Ids for the canned vegetables product.
    /// </summary>
    public static class FoodCanVegetablesId
    {
        public static readonly ProductProto.ID FoodCanVegetables = new ProductProto.ID("Livestock_FoodCanVegetables");
    }
}
