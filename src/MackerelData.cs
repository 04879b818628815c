/*
 * Registers the mackerel countable product under MackerelIds.Mackerel. It uses a base-game prefab
 * and an icon from the mod folder.
 */
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD {
  public class MackerelData : IModData {
    public void RegisterData(ProtoRegistrator registrator) {
      // The same "Mackerel" key is translated for both the name and the description.
      Proto.Str strings = Proto.CreateStr(
        MackerelIds.Mackerel,
        ModTranslation.Get("Mackerel"),
        null,
        ModTranslation.Get("Mackerel")
      );

      var gfx = new CountableProductProto.Gfx(
        "Assets/Base/Products/Countable/IronScrapPressed.prefab",
        "LivestockAndAgricultureMOD/Mackerel.png".SomeOption()
      );

      registrator.PrototypesDb.Add(new CountableProductProto(
        MackerelIds.Mackerel, strings, 3.Quantity(), true, gfx));
    }
  }
}
