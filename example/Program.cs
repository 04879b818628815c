using System;
using System.IO;
using Mafi;
using Mafi.Core.Prototypes;

namespace LivestockExample {
  /// <summary>
  /// Loads the mod from its build output folder (or the folder given as the first argument), then
  /// prints the protos it registered and the log.
  /// </summary>
  public static class Program {
    public static int Main(string[] args) {
      string modFolder = args.Length > 0 ? args[0] : findModBuildFolder();
      ModLoader loader = ModLoader.Load(modFolder);
      Console.WriteLine($"Mod '{loader.Mod.Name}' loaded from {modFolder}");
      Console.WriteLine($"Protos registered by the mod ({loader.ModProtos.Length}):");
      foreach (Proto proto in loader.ModProtos) {
        Console.WriteLine($"  {proto.Id.Value} ({proto.GetType().Name})");
      }
      Console.WriteLine("Log:");
      foreach (string line in Log.Lines) {
        Console.WriteLine("  " + line);
      }
      return 0;
    }

    /// <summary>The example's output is example/bin/CONFIG/TFM; the mod's is src/bin/CONFIG/TFM.</summary>
    private static string findModBuildFolder() {
      var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
      string root = output.Parent.Parent.Parent.Parent.FullName;
      return Path.Combine(root, "src", "bin", output.Parent.Name, output.Name);
    }
  }
}
