using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD.Products
{
    /// <summary>
    /// Static constants for Milk as a fluid product.
    /// </summary>
    public static class MilkFluid
    {
        /// <summary>
        /// Alias of ModIds.Products.MilkFluid. RegisterData passes it to the builder and to the
        /// lookup, so both use the same id.
        /// </summary>
        public static readonly ProductProto.ID MilkFluidId = ModIds.Products.MilkFluid;
    }

    /// <summary>
    /// Registers Milk as a fluid product in the game database.
    /// </summary>
    public class MilkFluidRegister : IModData
    {
        /// <summary>
        /// Adds milk through the fluid builder, then reads it back with GetOrThrow. If BuildAndAdd
        /// did not register the id, the throw happens here, during registration.
        /// </summary>
        public void RegisterData(ProtoRegistrator registrator)
        {
            // Create Milk fluid product with required strings
            registrator.FluidProductProtoBuilder.Start(
                    ModTranslation.Get("Milk"),
                    MilkFluid.MilkFluidId,
                    ModTranslation.Get("Milk as a fluid product")
                )
                .SetIsStorable(true)
                .SetCanBeDiscarded(false)
                .SetIsWaste(false)
                .SetColor((ColorRgba)0xFFFFFF) // White fluid milk
                .SetTransportColor((ColorRgba)0xFFD700) // Golden transport color
                .SetTransportAccentColor((ColorRgba)0xFFFFF0) // Ivory accent color
                .SetCustomIconPath("LivestockAndAgricultureMOD/milk.png") // Use custom milk icon
                .BuildAndAdd();

            // Verify the product was actually registered
            registrator.PrototypesDb.GetOrThrow<ProductProto>(MilkFluid.MilkFluidId);
        }
    }
}
