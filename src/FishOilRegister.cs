/*
 * Registers fish oil as a storable, non-discardable, non-waste fluid product, giving it colors and
 * a custom icon through the game's fluid product builder.
 */
using Mafi.Core.Mods;
using Mafi.Core;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD
{
    public class FishOilRegister : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            // The same translated text is passed to Start twice, once before and once after the
            // product ID.
            var name = ModTranslation.Get("Fish oil");
            registrator.FluidProductProtoBuilder
                .Start(name, FishOilId.FishOil, name)
                .SetIsStorable(true)
                .SetCanBeDiscarded(false)
                .SetIsWaste(false)
                .SetColor((Mafi.ColorRgba)0xFFD700) // yellowish for fish oil
                .SetTransportColor((Mafi.ColorRgba)0x808000) // olive transport color
                .SetTransportAccentColor((Mafi.ColorRgba)0xC0C0C0) // lighter accent
                .SetCustomIconPath("LivestockAndAgricultureMOD/FishOil.png")
                .BuildAndAdd();
        }
    }
}
