/*
 * Simulates loading a save made before the mod added its foods and trades. OldGame builds a
 * resolver from base data plus the mod's market, and objects are serialized from it with Save. The
 * mod loader then starts as a loaded game whose callback reads those objects back with Load
 * against the new game's services. The tests check that the loaded village gains the mod's animal
 * trades exactly once, and that loaded markets, including one added after the load, accept every
 * mod food.
 */
using System;
using System.Linq;
using Mafi;
using Mafi.Base;
using Mafi.Core.Buildings.Settlements;
using Mafi.Core.Entities;
using Mafi.Core.Mods;
using Mafi.Core.Population;
using Mafi.Core.Prototypes;
using Mafi.Core.World;
using Mafi.Core.World.Entities;
using Mafi.Serialization;
using Xunit;

namespace LivestockAndAgricultureMOD.Tests {
  public class LoadedSaveTests {
    /// <summary>A game saved before the mod's foods and trades existed: the base data and the mod's market only.</summary>
    private static DependencyResolver OldGame() {
      var db = new ProtosDb();
      var registrator = new ProtoRegistrator(db);
      BaseData.Register(registrator);
      // Only the market data is added, so the market proto exists in the old game while the mod's
      // foods and trades do not.
      registrator.RegisterData<SettlementFoodModuleData>();
      var builder = new DependencyResolverBuilder();
      builder.RegisterInstance(db);
      builder.RegisterGlobalDependencies(typeof(ProtosDb).Assembly);
      return builder.BuildResolver();
    }

    private static BlobWriter Save<T>(Action<T, BlobWriter> serialize, T value) {
      var save = new BlobWriter();
      serialize(value, save);
      return save;
    }

    /// <summary>The host's load: reads the save with the game's services, then runs the init-after-load methods.</summary>
    private static T Load<T>(BlobWriter save, DependencyResolver game, Func<BlobReader, T> deserialize) {
      var reader = new BlobReader(save, game);
      T value = deserialize(reader);
      reader.FinishLoading();
      return value;
    }

    [Fact]
    public void Loading_an_old_save_adds_the_missing_animal_trades_once() {
      var oldGame = OldGame();
      var oldVillage = oldGame.Resolve<WorldMapManager>().CreateVillage(oldGame.Resolve<ProtosDb>().GetOrThrow<WorldMapVillageProto>(Ids.World.Settlement2));
      BlobWriter save = Save(WorldMapVillage.Serialize, oldVillage);
      WorldMapVillage village = null;
      // Passing gameWasLoaded and reading the save in the callback makes the village part of the
      // game the mod loads into.
      var loader = ModTestHost.Load(gameWasLoaded: true, game => village = Load(save, game, WorldMapVillage.Deserialize));

      // The plain iron trade keeps its one saved provider; the cow and dairy cow trades get theirs.
      string[] trades = { "Trade_Iron_For_CP2", "Livestock_Trade_Cow_For_CP2", "Livestock_Trade_DairyCow_For_CP2" };
      Assert.Equal(trades, village.QuickTrades.Select(t => t.Prototype.Id.Value));
      var worldTrades = loader.Resolver.Resolve<WorldMapManager>().Trades;
      // The world manager lists only the two appended trades, not the iron one. Each is tied to
      // the loaded village and has a virtual product handler.
      Assert.Equal(trades.Skip(1), worldTrades.Select(t => t.Prototype.Id.Value));
      Assert.All(worldTrades, t => Assert.Same(village, t.Village));
      Assert.All(worldTrades, t => Assert.True(t.VirtualProductHandler.HasValue));

      // Saved and loaded again, the village keeps one provider per trade.
      var reloaded = Load(Save(WorldMapVillage.Serialize, village), loader.Resolver, WorldMapVillage.Deserialize);
      Assert.Equal(trades, reloaded.QuickTrades.Select(t => t.Prototype.Id.Value));
      // The count is still 2 after the reload, so loading the already upgraded village adds no
      // further trades.
      Assert.Equal(2, worldTrades.Count);
    }

    [Fact]
    public void A_loaded_save_lets_its_markets_and_later_ones_accept_the_mod_foods() {
      var oldGame = OldGame();
      var marketProto = oldGame.Resolve<ProtosDb>().GetOrThrow<SettlementFoodModuleProto>(ModIds.Buildings.SettlementFoodModule);
      var oldEntities = oldGame.Resolve<EntitiesManager>();
      // Two separate markets are built and saved. Only the first is loaded with the game; the
      // second is loaded afterwards.
      BlobWriter[] saves = Enumerable.Range(0, 2).Select(_ => Save(SettlementFoodModule.Serialize, (SettlementFoodModule)oldEntities.Build(marketProto))).ToArray();
      // Log lines are counted first so the checks below look only at lines written by this load.
      int logged = Log.Lines.Count;
      SettlementFoodModule market = null;
      var loader = ModTestHost.Load(gameWasLoaded: true,
        game => game.Resolve<EntitiesManager>().Add(market = Load(saves[0], game, SettlementFoodModule.Deserialize)));

      var foods = loader.ProtosDb.All<FoodProto>().Select(f => f.Product).ToArray();
      Assert.Contains(foods, food => food.Id == ModIds.Products.Clothing);
      Assert.All(foods, food => Assert.True(market.AcceptsProduct(food)));
      Assert.Contains("INFO: [LivestockMOD] FoodSystemInitializer joined 1 settlement food module(s)", Log.Lines.Skip(logged));

      // A market added after the load that lacks the mod's foods; one built now would know them already.
      var later = Load(saves[1], loader.Resolver, SettlementFoodModule.Deserialize);
      loader.Resolver.Resolve<EntitiesManager>().Add(later);
      Assert.All(foods, food => Assert.True(later.AcceptsProduct(food)));
      Assert.Contains($"INFO: [LivestockMOD] FoodSystemInitializer joined settlement food module {later.Id}", Log.Lines.Skip(logged));
    }
  }
}
