// Stand-in of the host game, so that the mod can run here: the mod interfaces, the manifest, the
// mod's json settings and the registrator that the mod's data classes fill.
using System.IO;
using System.Linq;
using System.Text.Json;
using Mafi.Collections;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Factory.Machines;
using Mafi.Core.Factory.Recipes;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace Mafi.Core.Mods {

  public interface IConfig { }

  public interface IModData {
    void RegisterData(ProtoRegistrator registrator);
  }

  public interface IMod {
    string Name { get; }
    int Version { get; }
    bool IsUiOnly { get; }
    Option<IConfig> ModConfig { get; }
    ModManifest Manifest { get; }
    ModJsonConfig JsonConfig { get; }
    void RegisterPrototypes(ProtoRegistrator registrator);
    void RegisterDependencies(DependencyResolverBuilder depBuilder, ProtosDb protosDb, bool gameWasLoaded);
    void EarlyInit(DependencyResolver resolver);
    void Initialize(DependencyResolver resolver, bool gameWasLoaded);
    void ChangeConfigs(Lyst<IConfig> configs);
    void MigrateJsonConfig(VersionSlim savedVersion, Dict<string, object> savedValues);
  }

  public sealed class ModManifest {
    public string RootDirectoryPath { get; }
    public ModManifest(string rootDirectoryPath) { RootDirectoryPath = rootDirectoryPath; }
  }

  /// <summary>The values of mod.json in the mod folder; a missing file or key gives the default.</summary>
  public sealed class ModJsonConfig {
    private readonly JsonElement? m_root;

    public ModJsonConfig(IMod mod) {
      string path = Path.Combine(mod.Manifest.RootDirectoryPath, "mod.json");
      if (File.Exists(path)) {
        m_root = JsonDocument.Parse(File.ReadAllText(path)).RootElement.Clone();
      }
    }

    public int GetInt(string key, int defaultValue) {
      if (m_root is JsonElement root && root.ValueKind == JsonValueKind.Object
          && root.TryGetProperty(key, out JsonElement value) && value.TryGetInt32(out int result)) {
        return result;
      }
      return defaultValue;
    }
  }

  public sealed class ProtoRegistrator {
    public ProtosDb PrototypesDb { get; }
    public MachineProtoBuilder MachineProtoBuilder { get; }
    public RecipeProtoBuilder RecipeProtoBuilder { get; }
    public FluidProductProtoBuilder FluidProductProtoBuilder { get; }
    public EntityLayoutParser LayoutParser { get; }

    public ProtoRegistrator(ProtosDb protosDb) {
      PrototypesDb = protosDb;
      MachineProtoBuilder = new MachineProtoBuilder(this);
      RecipeProtoBuilder = new RecipeProtoBuilder(this);
      FluidProductProtoBuilder = new FluidProductProtoBuilder(this);
      LayoutParser = new EntityLayoutParser(protosDb);
    }

    public void RegisterData<T>() where T : IModData, new() => new T().RegisterData(this);

    public ImmutableArray<ToolbarEntryData> GetCategoriesProtos(params Proto.ID[] ids) {
      return ids.Select(id => new ToolbarEntryData(PrototypesDb.GetOrThrow<ToolbarCategoryProto>(id))).ToImmutableArray();
    }
  }
}
