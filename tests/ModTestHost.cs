using System.IO;
using LivestockExample;

namespace LivestockAndAgricultureMOD.Tests {
  /// <summary>Loads the mod through the example's loader from the mod folder that the build copied beside the tests.</summary>
  internal static class ModTestHost {
    public static string ModFolder => Path.GetDirectoryName(typeof(LivestockAndAgricultureMOD).Assembly.Location);

    public static ModLoader Load(bool gameWasLoaded = false, System.Action<Mafi.DependencyResolver> loadSave = null) => ModLoader.Load(ModFolder, gameWasLoaded, loadSave);
  }
}
