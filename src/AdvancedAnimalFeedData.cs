/*
 * Registers a single loose product under ModIds.Products.AdvancedAnimalFeed. Its name and
 * description pass through ModTranslation, and its graphics combine a base-game pile prefab and
 * material with an icon from the mod folder.
 */
using LivestockAndAgricultureMOD;
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD {
  /// <summary>
  /// Advanced animal feed product for mod animal farms.
  /// Provides higher productivity boost than regular AnimalFeed.
  /// </summary>
  public class AdvancedAnimalFeedData : IModData {
    public void RegisterData(ProtoRegistrator registrator) {
      // Each English text is used as the lookup key, so it comes back unchanged when the loaded
      // translation file has no entry for it.
      var name = ModTranslation.Get("Advanced Animal Feed");

      var desc = ModTranslation.Get("High-quality animal feed that improves livestock production");

      var strings = Proto.CreateStr(
        ModIds.Products.AdvancedAnimalFeed,
        name,
        null,
        desc
      );

      // The last argument points at the mod's own icon image, while the prefab and material are
      // reused from the base game.
      var gfx = new LooseProductProto.Gfx(
        "Assets/Base/Products/Loose/Piles/Conveyor/SandLike01.prefab",
        "Assets/Base/Products/Loose/AnimalFeed.mat",
        false,
        ColorRgba.Empty,
        null,
        "LivestockAndAgricultureMOD/AAF.png"
      );

      var proto = new LooseProductProto(
        ModIds.Products.AdvancedAnimalFeed,
        strings,
        false,
        true,
        gfx,
        false,
        false,
        false,
        false,
        null,
        null,
        1.Quantity()
      );

      // The proto is built in full before being added, so it goes into the database with its ID,
      // strings and graphics in place.
      registrator.PrototypesDb.Add(proto, false);
    }
  }
}
