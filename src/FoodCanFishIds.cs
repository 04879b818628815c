using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Ids for the canned fish product; the same id that ModIds.Products.FoodCanFish holds.
    /// </summary>
    public static class FoodCanFishIds
    {
        public static readonly ProductProto.ID FoodCanFish = ModIds.Products.FoodCanFish;
    }
}
