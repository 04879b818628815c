/*
 * Registers one fluid product prototype for the mod. Its display strings and graphics are built
 * first, then a fertilizer parameter is attached, and the finished prototype goes into the
 * prototype database.
 */
using Mafi;
using Mafi.Core;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD
{
    public class AdvancedOrganicFertilizerData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var stringsStr = Proto.CreateStr(ModIds.Products.AdvancedOrganicFertilizer,
                ModTranslation.Get("Advanced Organic Fertilizer"), null,
                ModTranslation.Get("High-efficiency fertilizer made from fish byproducts"));
            // Only a sprite is supplied for the icon, since the asset path is set to Option.None.
            var gfx =
                new ProductProto.Gfx(assetPath: Option.None, spritePath: "LivestockAndAgricultureMOD/AOF.png",
                    meshColor: new ColorRgba(9280808), upImageColor: new ColorRgba(8096325),
                    downImageColor: new ColorRgba(2769152));
            // The strings and the prototype share the same product id.
            var productProto = new FluidProductProto(ModIds.Products.AdvancedOrganicFertilizer, stringsStr,
                hasStone: true, hasIron: false, hasCopper: false, gfx: gfx);
            var fertilizerProtoParam = new FertilizerProductParam(3.Percent(),
                150.Percent()
            );
            // The parameter is attached before the product is added, so it is already on the
            // prototype when it is registered.
            productProto.AddParam(fertilizerProtoParam);
            registrator.PrototypesDb.Add(productProto);
        }
    }
}
