/*
 * Holds four integer settings as static properties. They start at their defaults and are replaced
 * when Load reads the mod's JSON config, which the entry point does at the start of
 * RegisterPrototypes, so any read before then sees the defaults.
 */
using Mafi;
using Mafi.Core.Mods;

namespace LivestockAndAgricultureMOD {
  /// <summary>
  /// Livestock and Agriculture mod configuration.
  /// Loads values from mod.json for easy modification.
  /// </summary>
  public static class LivestockConfig {
    public static int MilkConsumptionRate { get; private set; } = 100;
    public static int MilkUpoints { get; private set; } = 1;
    public static int ClothingConsumptionRate { get; private set; } = 100;
    public static int ClothingUpoints { get; private set; } = 1;

    /// <summary>
    /// Each fallback passed to GetInt matches the property's initializer, for example 100 for
    /// milk_consumption_rate.
    /// </summary>
    public static void Load(ModJsonConfig jsonConfig) {
      MilkConsumptionRate = jsonConfig.GetInt("milk_consumption_rate", 100);
      MilkUpoints = jsonConfig.GetInt("milk_upoints", 1);
      ClothingConsumptionRate = jsonConfig.GetInt("clothing_consumption_rate", 100);
      ClothingUpoints = jsonConfig.GetInt("clothing_upoints", 1);
    }
  }
}
