// Stand-in of the host game, so that the mod can run here: localized strings and the current
// language, which the host can set.
namespace Mafi.Localization {

  public readonly struct LocStr {
    public readonly string TranslatedString;
    public LocStr(string translatedString) { TranslatedString = translatedString; }
    public override string ToString() => TranslatedString;
  }

  public readonly struct LocStr1 { }

  public readonly struct LocStr2 { }

  public readonly struct LocStr3 { }

  public readonly struct LocStr4 { }

  public readonly struct LocStr1Plural { }

  public readonly struct LocStrFormatted {
    public static readonly LocStrFormatted Empty = new LocStrFormatted("");
    public readonly string Value;
    public LocStrFormatted(string value) { Value = value; }
    public static implicit operator LocStrFormatted(LocStr str) => new LocStrFormatted(str.TranslatedString);
    public override string ToString() => Value;
  }

  public sealed class LangInfo {
    public readonly string CultureInfoId;
    public LangInfo(string cultureInfoId) { CultureInfoId = cultureInfoId; }
  }

  /// <summary>The host has no translation tables here, so each string is its English text.</summary>
  public static class LocalizationManager {
    public static LangInfo CurrentLangInfo { get; private set; } = new LangInfo("en-US");

    public static void SetCurrentLanguage(string cultureInfoId) => CurrentLangInfo = new LangInfo(cultureInfoId);

    /// <summary>
    /// Returns the English text as given and ignores the id and comment, so the language set above
    /// changes nothing here, whereas the game looks the id up in the current language's
    /// translations.
    /// </summary>
    public static LocStr GetLocalizedString0Arg(string id, string enUs, string comment) => new LocStr(enUs);
    /// <summary>
    /// This getter and those below return an empty default struct that holds no text at all, unlike
    /// the game, whose versions carry the translated format string.
    /// </summary>
    public static LocStr1 GetLocalizedString1Arg(string id, string enUs, string comment) => default;
    public static LocStr1Plural GetLocalizedString1Arg(string id, string enUs, string plural, string comment) => default;
    public static LocStr2 GetLocalizedString2Arg(string id, string enUs, string comment) => default;
    public static LocStr3 GetLocalizedString3Arg(string id, string enUs, string comment) => default;
    public static LocStr4 GetLocalizedString4Arg(string id, string enUs, string comment) => default;
  }

  public static class LocalizationExtensions {
    public static LocStrFormatted AsLoc(this string text) => new LocStrFormatted(text);
    public static LocStrFormatted AppendPer60(this LocStr str) => new LocStrFormatted(str.TranslatedString + " / 60");
  }
}

namespace Mafi.Core {
  using Mafi.Localization;

  /// <summary>The host's own strings that the mod shows.</summary>
  public static class Tr {
    public static readonly LocStr EntityStatus__AnimalFarm_NoFood = new LocStr("No food");
    public static readonly LocStr EntityStatus__Farm_NoWater = new LocStr("No water");
    public static readonly LocStr EntityStatus__AnimalFarm_NoAnimals = new LocStr("No animals");
    public static readonly LocStr AnimalFarm_AnimalsBornEst = new LocStr("Animals born (estimate)");
    public static readonly LocStr AnimalFarm_AddAnimals_Tooltip = new LocStr("Add animals");
    public static readonly LocStr AnimalFarm_RemoveAnimals_Tooltip = new LocStr("Remove animals");
    public static readonly LocStr AnimalFarm_RemoveAllAnimals = new LocStr("Remove all");
    public static readonly LocStr AnimalFarm_PauseGrowth__Tooltip = new LocStr("Pause growth");
    public static readonly LocStr AnimalSlaughtering__Title = new LocStr("Slaughtering");
    public static readonly LocStr AnimalSlaughtering__Tooltip = new LocStr("Slaughter animals above the limit");
    public static readonly LocStr AnimalFarm_Title = new LocStr("Animals");
    public static readonly LocStr AnimalFarm_TitleTooltip = new LocStr("Animals in the farm");
  }
}
