using System;
using System.Collections.Generic;
using System.IO;
using Mafi;
using Mafi.Localization;

namespace LivestockAndAgricultureMOD {
  /// <summary>
  /// Translation helper for Livestock and Agriculture mod.
  /// Uses JSON files for translations: translations/{language}.json
  ///
  /// JSON format:
  /// {"English Key": "Translated Value", ...}
  ///
  /// IMPORTANT: You must call ModTranslation.Initialize() first to load translations from JSON files.
  /// </summary>
  internal static class ModTranslation {
    /// <summary>
    /// The flag is set before loading, so if the load fails, later calls do not try again and
    /// lookups keep falling back to the English text.
    /// </summary>
    private static bool s_initialized = false;
    private static readonly Dictionary<string, string> s_translations = new Dictionary<string, string>();

    /// <summary>
    /// Initializes the translation system by loading JSON translations.
    /// Must be called before any other methods in this class.
    /// </summary>
    public static void Initialize(string modRootPath) {
      if (s_initialized) {
        return;
      }

      s_initialized = true;

      try {
        string currentLang = LocalizationManager.CurrentLangInfo.CultureInfoId;
        // Only the first two letters of the culture id are used, so a culture like zh-CN looks for
        // zh.json. An id shorter than that uses en.json.
        string langCode = currentLang.Length >= 2 ? currentLang.Substring(0, 2) : "en";
        string translationsDir = Path.Combine(modRootPath, "translations");
        string jsonPath = Path.Combine(translationsDir, $"{langCode}.json");

        // If there is no file for the current language, en.json is used. If that is missing as
        // well, the table stays empty and Get returns its key.
        if (!File.Exists(jsonPath)) {
          jsonPath = Path.Combine(translationsDir, "en.json");
        }

        if (File.Exists(jsonPath)) {
          s_translations.Clear();
          string jsonContent = File.ReadAllText(jsonPath);
          var translations = ParseJson(jsonContent);
          s_translations.AddRange(translations);
        } else {
          Log.Warning($"[LivestockAndAgricultureMOD] Translation file not found: {jsonPath}");
        }
      } catch (Exception ex) {
        Log.Warning($"[LivestockAndAgricultureMOD] Failed to load translations: {ex.Message}");
      }
    }

    /// <summary>
    /// Gets the localized string for the given English text, falling back to the English text itself.
    /// </summary>
    public static string Get(string englishText) {
      if (s_translations.TryGetValue(englishText, out string localizedText)) {
        return localizedText;
      }
      return englishText;
    }

    /// <summary>
    /// Gets the localized string and applies formatting if it contains format placeholders.
    /// Example: GetFmt("Hello {0}", "World") -> "你好 World" (in Chinese) or "Hello World" (in English)
    /// </summary>
    public static string GetFmt(string template, params object[] args) {
      // If the translated template is badly formatted, Format throws, and the English template is
      // formatted instead. If the English template is also malformed, that exception is not
      // caught.
      string localized = Get(template);
      try {
        return string.Format(localized, args);
      } catch {
        return string.Format(template, args);
      }
    }

    /// <summary>
    /// Creates a localized string object with runtime translation.
    /// Use this for UI strings that need to be localized.
    /// </summary>
    public static LocStrFormatted Loc(string text) {
      string localized = Get(text);
      return new LocStrFormatted(localized);
    }

    /// <summary>
    /// Creates a localized formatted string with runtime translation.
    /// Use this for UI strings with format placeholders ({0}, {1}, etc.)
    /// </summary>
    public static LocStrFormatted LocFmt(string template, params object[] args) {
      string localized = GetFmt(template, args);
      return new LocStrFormatted(localized);
    }

    /// <summary>
    /// Returns the translated string for a translation key.
    /// </summary>
    public static string Tr(string key) {
      return Get(key);
    }

    /// <summary>
    /// Parses a JSON string into a Dictionary.
    /// </summary>
    private static Dictionary<string, string> ParseJson(string json) {
      var dict = new Dictionary<string, string>();
      // This regex picks out only flat string-to-string pairs. It ignores nesting, numbers and
      // unicode escapes, and if a key appears twice, the last value wins.
      var pattern = @"""((?:[^""\\]|\\.)*)""\s*:\s*""((?:[^""\\]|\\.)*)""";
      var matches = System.Text.RegularExpressions.Regex.Matches(json, pattern);
      
      foreach (System.Text.RegularExpressions.Match match in matches) {
        string key = Unescape(match.Groups[1].Value);
        string value = Unescape(match.Groups[2].Value);
        dict[key] = value;
      }
      return dict;
    }

    private static string Unescape(string s) {
      // One pass over the escapes, so an escaped backslash followed by n, as in \\n, stays a
      // backslash and an n.
      return System.Text.RegularExpressions.Regex.Replace(s, @"\\([""\\nt])",
          m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
    }

    private static void AddRange(this Dictionary<string, string> dict, Dictionary<string, string> other) {
      foreach (var kvp in other) {
        dict[kvp.Key] = kvp.Value;
      }
    }

    public static class LocCompat {
      public const string NAME_SUFFIX = "__name";
      public const string DESC_SUFFIX = "__desc";

      /// <summary>
      /// The translated text is passed as the default English, so if the game has no entry for the
      /// id, the mod's translation is shown instead.
      /// </summary>
      public static LocStr Str(string id, string enUs, string comment = "") {
        string translated = Get(enUs);
        return LocalizationManager.GetLocalizedString0Arg(id, translated, comment);
      }

      public static LocStr1 Str1(string id, string enUs, string comment = "") {
        string translated = Get(enUs);
        return LocalizationManager.GetLocalizedString1Arg(id, translated, comment);
      }

      public static LocStr2 Str2(string id, string enUs, string comment = "") {
        string translated = Get(enUs);
        return LocalizationManager.GetLocalizedString2Arg(id, translated, comment);
      }

      public static LocStr3 Str3(string id, string enUs, string comment = "") {
        string translated = Get(enUs);
        return LocalizationManager.GetLocalizedString3Arg(id, translated, comment);
      }

      public static LocStr4 Str4(string id, string enUs, string comment = "") {
        string translated = Get(enUs);
        return LocalizationManager.GetLocalizedString4Arg(id, translated, comment);
      }

      public static LocStr1Plural Str1Plural(string id, string enUs, string plural, string comment = "") {
        string translated = Get(enUs);
        return LocalizationManager.GetLocalizedString1Arg(id, translated, plural, comment);
      }
    }
  }
}
