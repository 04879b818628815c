/*
 * Holds the fixed product ID that the fish oil registration uses.
 */
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD
{
    public static class FishOilId
    {
        public static readonly ProductProto.ID FishOil = new ProductProto.ID("Livestock_FishOil");
    }
}
