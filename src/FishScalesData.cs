/*
 * Registers fish scales as a loose product by building its text strings, graphics and prototype by
 * hand and adding it straight to the prototype database.
 */
using Mafi.Core.Mods;
using Mafi;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD
{
    public class FishScalesData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            // The translated name is given twice, with null between them.
            var strings = Mafi.Core.Prototypes.Proto.CreateStr(
                FishScalesId.FishScales,
                ModTranslation.Get("Fish scales"),
                null,
                ModTranslation.Get("Fish scales")
            );

            // Graphics reuse the base game's sand-like conveyor pile prefab and sand material,
            // with the icon taken from the mod's own path.
            var gfx = new Mafi.Core.Products.LooseProductProto.Gfx(
                "Assets/Base/Products/Loose/Piles/Conveyor/SandLike01.prefab",
                "Assets/Base/Products/Loose/Sand.mat",
                false,
                Mafi.ColorRgba.Empty,
                null,
                "LivestockAndAgricultureMOD/FishScales.png");

            // Fish scales are not storable but can be discarded, and each unit takes one unit of
            // volume.
            var proto = new LooseProductProto(
                FishScalesId.FishScales,
                strings,
                isStorable: false,
                isDiscardable: true,
                gfx,
                canBeOwnedByQuest: false,
                isLink: false,
                isWaste: false,
                showExtraRemovalConfirmation: false,
                bulkId: null,
                maxTransportBundle: null,
                unitVolume: 1.Quantity());

            registrator.PrototypesDb.Add<LooseProductProto>(proto);

        }
    }
}
