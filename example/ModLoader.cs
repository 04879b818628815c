using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Mafi;
using Mafi.Base;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Unity;

namespace LivestockExample {
  /// <summary>
  /// Does the host's part for a mod: the base data, then the mod from its folder through its
  /// constructor, RegisterPrototypes, RegisterDependencies, EarlyInit and Initialize.
  /// </summary>
  public sealed class ModLoader {
    public const string MOD_ASSEMBLY_FILE = "LivestockAndAgricultureMOD.dll";

    public ProtosDb ProtosDb { get; }
    public IMod Mod { get; }
    public DependencyResolver Resolver { get; }
    /// <summary>The protos that the mod registered, in their order.</summary>
    public Proto[] ModProtos { get; }

    private ModLoader(ProtosDb protosDb, IMod mod, DependencyResolver resolver, Proto[] modProtos) {
      ProtosDb = protosDb;
      Mod = mod;
      Resolver = resolver;
      ModProtos = modProtos;
    }

    /// <summary>loadSave reads a saved game with the new game's services; it runs before the mod's Initialize.</summary>
    public static ModLoader Load(string modFolder, bool gameWasLoaded = false, Action<DependencyResolver> loadSave = null) {
      var protosDb = new ProtosDb();
      var registrator = new ProtoRegistrator(protosDb);
      BaseData.Register(registrator);
      var baseProtos = protosDb.All<Proto>().ToHashSet();

      Assembly modAssembly = Assembly.LoadFrom(Path.Combine(modFolder, MOD_ASSEMBLY_FILE));
      Type modType = modAssembly.GetTypes().Single(t => typeof(IMod).IsAssignableFrom(t) && !t.IsAbstract);
      var mod = (IMod)Activator.CreateInstance(modType, new ModManifest(modFolder));
      mod.RegisterPrototypes(registrator);

      var depBuilder = new DependencyResolverBuilder();
      depBuilder.RegisterInstance(protosDb);
      depBuilder.RegisterGlobalDependencies(typeof(ProtosDb).Assembly);
      depBuilder.RegisterGlobalDependencies(typeof(AssetsDb).Assembly);
      depBuilder.RegisterGlobalDependencies(modAssembly);
      mod.RegisterDependencies(depBuilder, protosDb, gameWasLoaded);
      DependencyResolver resolver = depBuilder.BuildResolver();
      mod.EarlyInit(resolver);
      loadSave?.Invoke(resolver);
      mod.Initialize(resolver, gameWasLoaded);
      return new ModLoader(protosDb, mod, resolver, protosDb.All<Proto>().Where(p => !baseProtos.Contains(p)).ToArray());
    }
  }
}
