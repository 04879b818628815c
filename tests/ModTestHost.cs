using System.IO;
using LivestockExample;

namespace LivestockAndAgricultureMOD.Tests {
  /// <summary>Loads the mod through the example's loader from the mod folder that the build copied beside the tests.</summary>
  internal static class ModTestHost {
    public static string ModFolder => Path.GetDirectoryName(typeof(LivestockAndAgricultureMOD).Assembly.Location);

    public static ModLoader Load(bool gameWasLoaded = false) => ModLoader.Load(ModFolder, gameWasLoaded);
  }
}
