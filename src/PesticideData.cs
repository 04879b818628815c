/*
 * Registers a fluid product under the mod's pesticide ID. It builds translated display strings and
 * a graphics set with a custom icon and three colours, combines them into a fluid prototype, and
 * adds that prototype to the prototype database.
 */
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Pesticide product data registration
    /// </summary>
    public class PesticideData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var pesticideStr = Proto.CreateStr(
                ModIds.Products.Pesticide,
                ModTranslation.Get("Pesticide"),
                null,
                ModTranslation.Get("Chemical agent used to control pests and diseases in farms")
            );

            // The first argument is left empty while the icon path is supplied, so only the custom
            // image is set explicitly.
            var pesticideGfx = new ProductProto.Gfx(
                default(Option<string>),
                "LivestockAndAgricultureMOD/Insecticide.png".SomeOption(),
                new ColorRgba(0x808080, 255),
                new ColorRgba(0x500000, 255),
                new ColorRgba(0xA00000, 255)
            );

            var pesticideProduct = new FluidProductProto(
                ModIds.Products.Pesticide,
                pesticideStr,
                true,
                false,
                false,
                pesticideGfx,
                false,
                default(Quantity?),
                null
            );

            registrator.PrototypesDb.Add(pesticideProduct, false);
        }
    }
}
