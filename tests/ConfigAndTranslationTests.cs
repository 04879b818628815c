using System.IO;
using System.Linq;
using System.Reflection;
using Mafi.Base;
using Mafi.Core.Mods;
using Mafi.Core.Population;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Localization;
using Xunit;

namespace LivestockAndAgricultureMOD.Tests {
  public class ConfigAndTranslationTests {
    /// <summary>Does the host's part: base data, then the mod from the folder and its RegisterPrototypes.</summary>
    private static ProtosDb Register(string modFolder) {
      var db = new ProtosDb();
      var registrator = new ProtoRegistrator(db);
      BaseData.Register(registrator);
      new LivestockAndAgricultureMOD(new ModManifest(modFolder)).RegisterPrototypes(registrator);
      return db;
    }

    private static string ModFolderWith(params (string Path, string Text)[] files) {
      string folder = Path.Combine(Path.GetTempPath(), "livestock-" + Path.GetRandomFileName());
      Directory.CreateDirectory(Path.Combine(folder, "translations"));
      foreach (var (path, text) in files) {
        File.WriteAllText(Path.Combine(folder, path), text);
      }
      return folder;
    }

    [Fact]
    public void Mod_json_values_reach_the_food_protos_and_a_missing_key_keeps_its_default() {
      string folder = ModFolderWith(("mod.json", "{ \"milk_consumption_rate\": 250, \"milk_upoints\": 3, \"clothing_consumption_rate\": 70 }"));
      try {
        var foods = Register(folder).All<FoodProto>().Where(f => f.Id.Value.StartsWith("Livestock_"))
          .Select(f => $"{f.Product.Id.Value.Replace("Livestock_", "")}:{f.ConsumptionRate}/{f.FoodProvided.Value}");
        Assert.Equal("MilkFluid:250/3 FoodCanPack:250/3 Clothing:70/1 FoodCanFish:70/1 FoodCanFruit:70/1 FoodCanVegetables:70/1",
          string.Join(" ", foods));
      } finally {
        Directory.Delete(folder, true);
        Register(ModTestHost.ModFolder);
      }
    }

    [Theory]
    [InlineData("de-DE", true, "Milch", "Cowhide")]
    [InlineData("fr-FR", true, "Fresh milk", "Hide")]
    [InlineData("de-DE", false, "Milk", "Cowhide")]
    public void Names_come_from_the_language_file_else_en_json_else_the_key(string language, bool withFiles, string milk, string cowhide) {
      void reset() {
        const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
        typeof(ModTranslation).GetField("s_initialized", flags).SetValue(null, false);
        ((System.Collections.IDictionary)typeof(ModTranslation).GetField("s_translations", flags).GetValue(null)).Clear();
      }
      string folder = withFiles
        ? ModFolderWith(("translations/de.json", "{ \"Milk\": \"Milch\" }"), ("translations/en.json", "{ \"Milk\": \"Fresh milk\", \"Cowhide\": \"Hide\" }"))
        : ModFolderWith();
      try {
        reset();
        LocalizationManager.SetCurrentLanguage(language);
        var db = Register(folder);
        Assert.Equal(milk, db.GetOrThrow<ProductProto>(ModIds.Products.MilkFluid).Strings.Name.TranslatedString);
        Assert.Equal(cowhide, db.GetOrThrow<ProductProto>(ModIds.Products.Cowhide).Strings.Name.TranslatedString);
      } finally {
        Directory.Delete(folder, true);
        reset();
        LocalizationManager.SetCurrentLanguage("en-US");
        Register(ModTestHost.ModFolder);
      }
    }
  }
}
