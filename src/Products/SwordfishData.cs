/*
 * Registers a transportable countable swordfish product when mod data is registered. It builds
 * translated strings, box graphics from the shared helper and a prototype, then adds that
 * prototype to the prototypes database.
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
    public class SwordfishData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var strings = Proto.CreateStr(
                ModIds.Products.Swordfish,
                ModTranslation.Get("Swordfish"),
                null,
                ModTranslation.Get("Swordfish")
            );
            
            // The one-argument helper gives the box the shared pressed iron scrap textures and
            // leaves default transport colors, so only the icon path differs between products.
            var gfx = ProductGfxHelper.CreateBoxGfx("LivestockAndAgricultureMOD/Swordfish.png");
            
            registrator.PrototypesDb.Add(
                new CountableProductProto(
                    ModIds.Products.Swordfish,
                    strings,
                    gfx,
                    1.Quantity().AsNullable(),
                    isTransportable: true
                )
            );
        }
    }
}
