/*
 * Holds the fixed product ID under which fish scales are registered.
 */
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD
{
    public static class FishScalesId
    {
        public static readonly ProductProto.ID FishScales = new ProductProto.ID("Livestock_FishScales");
    }
}
