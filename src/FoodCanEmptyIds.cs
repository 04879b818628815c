using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Ids for the empty food can product.
    /// </summary>
    public static class FoodCanEmptyIds
    {
        // Unique product ID for Food Can (empty) to avoid ID collisions with other mods
        public static readonly ProductProto.ID FoodCanEmpty = new ProductProto.ID("Livestock_FoodCanEmpty");
    }
}
