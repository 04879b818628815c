/*
 * Serves as the mod's entry point for the game's mod interface. The constructor stores the
 * manifest, creates the JSON config, loads translations and sets up Harmony patches.
 * RegisterPrototypes first reads the config values, then registers every data class in a fixed
 * order, and links farm tiers last. RegisterDependencies registers FoodSystemInitializer and
 * patches greenhouse ports. Initialize stores whether the game was loaded and resolves services,
 * logging any failure instead of throwing. ModTranslation.Initialize is called from several
 * places, but only the first call loads files because of its s_initialized guard.
 */
using System;
using LivestockAndAgricultureMOD.Buildings;
using LivestockAndAgricultureMOD.Categories;
using LivestockAndAgricultureMOD.Products;
using LivestockAndAgricultureMOD.World;
using Mafi;
using Mafi.Base;
using Mafi.Collections;
using Mafi.Core;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Entities;
using Mafi.Core.Game;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD {

  [UsedImplicitly]
  public sealed class LivestockAndAgricultureMOD : IMod, IDisposable {
    
    /// <summary>
    /// Gets whether the game was loaded from a save (vs. new game).
    /// If true, entities already exist and need special handling.
    /// </summary>
    public bool GameWasLoaded { get; private set; }

    /// <summary>
    /// This static value is separate from the Version property, which reports the integer 1.
    /// </summary>
    public static Version ModVersion = new Version(1, 0, 0);
    public string Name => "LivestockAndAgricultureMOD";
    public int Version => 1;
    public bool IsUiOnly => false;
    /// <summary>
    /// Settings come from JsonConfig through LivestockConfig.Load rather than from an IConfig.
    /// </summary>
    public Option<IConfig> ModConfig => Option.None;
    public ModManifest Manifest { get; }
    public ModJsonConfig JsonConfig { get; }

    public LivestockAndAgricultureMOD(ModManifest manifest) {
      Manifest = manifest;
      // The config is bound to this mod instance, and RegisterPrototypes later reads values from
      // it.
      JsonConfig = new ModJsonConfig(this);
      // Translations load here, at construction, so the ModTranslation.Initialize calls that come
      // later return immediately.
      ModTranslation.Initialize(Manifest.RootDirectoryPath);
      HarmonyPatches.Initialize();
    }

    public void RegisterPrototypes(ProtoRegistrator registrator) {
      // Load config values from mod.json
      LivestockConfig.Load(JsonConfig);
      
      // Initialize translations before registering any protos
      ModTranslation.Initialize(Manifest.RootDirectoryPath);
      // Register data for all features
      registrator.RegisterData<MilkFluidRegister>();
      registrator.RegisterData<CattleByproductsData>();
      registrator.RegisterData<CowhideData>();
      // Fish mod data registrations
      registrator.RegisterData<AnchovyData>();
      registrator.RegisterData<SardineData>();
      registrator.RegisterData<MackerelData>();
      registrator.RegisterData<CodData>();
      registrator.RegisterData<TunaData>();
      registrator.RegisterData<SwordfishData>();
      registrator.RegisterData<RawFishData>();
      registrator.RegisterData<FoodCanEmptyData>();
      registrator.RegisterData<FoodCanFishData>();
      registrator.RegisterData<FoodCanFruitData>();
      registrator.RegisterData<FoodCanVegetablesData>();
      registrator.RegisterData<FoodCanPackData>();
      registrator.RegisterData<FishScalesData>();
      registrator.RegisterData<FishOilRegister>();
      registrator.RegisterData<ClothingData>();
      registrator.RegisterData<AdvancedAnimalFeedData>();
      registrator.RegisterData<PesticideData>();
      registrator.RegisterData<AdvancedOrganicFertilizerData>();
      // The four farm registrations that start here have to run before RegisterFarmUpgrades, which
      // looks up their protos by ID.
      registrator.RegisterData<CattleFarmsData>();
      registrator.RegisterData<CattleFarmsT2Data>();
      registrator.RegisterData<DairyCowData>();
      registrator.RegisterData<DairyCowT2Data>();
      registrator.RegisterData<MeatworksData>();
      registrator.RegisterData<GarmentFactoryData>();
      registrator.RegisterData<BeverageCategoryData>();
      registrator.RegisterData<ApparelData>();
      registrator.RegisterData<CowTradeWorldData>();
      registrator.RegisterData<DairyCowTradeWorldData>();
      registrator.RegisterData<SettlementFoodModuleData>();
      registrator.RegisterData<FishFarmsData>();
      registrator.RegisterData<CanneryData>();
      registrator.RegisterData<FuelRefineryData>();

      // Called after every RegisterData call, so the cattle and dairy farm protos it fetches have
      // already been registered.
      RegisterFarmUpgrades(registrator.PrototypesDb);
    }
    
    /// <summary>
    /// Links each tier 1 farm to its tier 2 version and sets the tier numbers shown in the UI. An
    /// exception is logged and swallowed, so prototype registration goes on, possibly with some
    /// links set and others not.
    /// </summary>
    private void RegisterFarmUpgrades(ProtosDb protosDb) {
      try {
        // If any of these four lookups fails, control jumps to the catch below before any tier is
        // linked.
        var t1Cow = protosDb.GetOrThrow<AnimalFarmProto>(ModIds.Buildings.CattleFarm);
        var t2Cow = protosDb.GetOrThrow<AnimalFarmProto>(ModIds.Buildings.CattleFarmT2);
        var t1Dairy = protosDb.GetOrThrow<AnimalFarmProto>(ModIds.Buildings.DairyCowFarm);
        var t2Dairy = protosDb.GetOrThrow<AnimalFarmProto>(ModIds.Buildings.DairyCowFarmT2);
        // Only the cattle and dairy pairs are linked, each as one step from tier 1 to tier 2.
        t1Cow.SetNextTier(t2Cow);
        t1Dairy.SetNextTier(t2Dairy);
        t1Cow.TierData.TierNumberForUi = 1;
        t2Cow.TierData.TierNumberForUi = 2;
        t1Dairy.TierData.TierNumberForUi = 1;
        t2Dairy.TierData.TierNumberForUi = 2;
        Log.Info("[LivestockMOD] Farm upgrades registered");
      }
      catch (Exception ex) {
        // Only the message is logged here, not the stack trace.
        Log.Error("[LivestockMOD] Failed to register farm upgrades: " + ex.Message);
      }
    }

    /// <summary>
    /// FoodSystemInitializer is registered under its own concrete type, which is the type
    /// Initialize asks for when resolving it. The greenhouse port patch receives the same protosDb
    /// that this call gets.
    /// </summary>
    public void RegisterDependencies(
      DependencyResolverBuilder depBuilder,
      ProtosDb protosDb,
      bool gameWasLoaded
    ) {
      // Register FoodSystemInitializer as a dependency to hook into settlement building lifecycle
      depBuilder.RegisterDependency<FoodSystemInitializer>().AsSelf();
      
      // Add greenhouse port support via reflection
      FarmPatches.PatchGreenhousePorts(protosDb);
    }

    public void ChangeConfigs(Lyst<IConfig> configs) {
      // No config modifications needed
    }

    /// <summary>
    /// The flag is stored before anything else, so GameWasLoaded is already set even when a later
    /// resolve fails.
    /// </summary>
    public void Initialize(DependencyResolver resolver, bool gameWasLoaded) {
      // Store the load state for later use
      GameWasLoaded = gameWasLoaded;
      
      // Custom icons are set up on every start, whether the game is new or loaded.
      HarmonyPatches.InitializeCustomIcons(this.Manifest.RootDirectoryPath);
      
      // Resolve FoodSystemInitializer to hook into settlement building lifecycle
      // MUST be in Initialize() with try-catch to prevent mod initialization failures
      if (gameWasLoaded) {
        // FoodSystemInitializer is resolved here only for loaded saves; on a new game this method
        // does not resolve it.
        try {
          resolver.Resolve<FoodSystemInitializer>();
          Log.Info("[LivestockMOD] FoodSystemInitializer resolved for loaded save");
        }
        catch (System.Exception ex) {
          Log.Error("[LivestockMOD] Failed to initialize food system for loaded save: " + ex.Message);
          // The stack trace is logged as well, and Initialize still goes on to the
          // IEntitiesManager step below.
          Log.Error("[LivestockMOD] Stack trace: " + ex.StackTrace);
        }
      }

      // Try to resolve IEntitiesManager
      try {
        // The resolved instance is thrown away; this call only checks that resolving works and
        // logs the outcome.
        resolver.Resolve<IEntitiesManager>();
        Log.Info("[LivestockMOD] IEntitiesManager resolved successfully");
      }
      catch (System.Exception ex) {
        Log.Warning("[LivestockMOD] Failed to get IEntitiesManager: " + ex.Message);
      }
    }

    /// <summary>
    /// Calls Initialize again, which is a no-op if the constructor has already loaded the
    /// translations.
    /// </summary>
    public void EarlyInit(DependencyResolver resolver) {
      ModTranslation.Initialize(Manifest.RootDirectoryPath);
    }

    public void MigrateJsonConfig(VersionSlim savedVersion, Dict<string, object> savedValues) {
      // For future compatibility
    }

    public void Dispose() {
      // Cleanup resources if needed
    }
  }
}
