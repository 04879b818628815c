/*
 * Registers a transportable countable tuna product in the same way as the swordfish registration,
 * with its own id, translation key and icon.
 */
using LivestockAndAgricultureMOD;
using Mafi;
using Mafi.Core;
using Mafi.Core.Entities;
using Mafi.Core.Factory.Transports;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Products
{
    public class TunaData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var strings = Proto.CreateStr(
                ModIds.Products.Tuna,
                ModTranslation.Get("Tuna"),
                null,
                ModTranslation.Get("Tuna")
            );
            
            // The one-argument overload keeps the default transport colors and shares the same
            // textures as the other box products.
            var gfx = ProductGfxHelper.CreateBoxGfx("LivestockAndAgricultureMOD/Tuna.png");
            
            // The prototype is added under the same id used for its strings, with a quantity
            // argument of 1 and transport enabled.
            registrator.PrototypesDb.Add(
                new CountableProductProto(
                    ModIds.Products.Tuna,
                    strings,
                    gfx,
                    1.Quantity().AsNullable(),
                    isTransportable: true
                )
            );
        }
    }
}
