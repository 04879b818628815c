/*
 * Defines the product ID for cod and registers cod as a countable product. It reuses a base-game
 * prefab for the model and supplies its own PNG icon path.
 */
using Mafi;
using Mafi.Core;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;
using Mafi.Core.Mods;

namespace LivestockAndAgricultureMOD
{
    public static class CodIds
    {
        public static readonly Mafi.Core.Products.ProductProto.ID Cod =
            new Mafi.Core.Products.ProductProto.ID("Livestock_Cod");
    }

    public class CodData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            Proto.Str name = Proto.CreateStr(CodIds.Cod,
                ModTranslation.Get("Cod"),
                null,
                ModTranslation.Get("Cod"));

            // The icon path uses the MOD_ICON_PREFIX that CustomIconPatch maps to PNGs loaded from
            // the Assets folder, so Cod.png is resolved from there.
            CountableProductProto.Gfx gfx = new CountableProductProto.Gfx(
                "Assets/Base/Products/Countable/IronScrapPressed.prefab",
                "LivestockAndAgricultureMOD/Cod.png".SomeOption<string>(),
                default(CountableProductStackingMode));

            registrator.PrototypesDb.Add(new CountableProductProto(
                CodIds.Cod, name,
                3.Quantity(),
                true,
                gfx));
        }
    }
}
