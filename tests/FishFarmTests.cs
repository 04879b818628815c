using System.Linq;
using LivestockAndAgricultureMOD.Buildings.FishFarm;
using Mafi;
using Mafi.Base;
using Mafi.Core;
using Mafi.Core.Economy;
using Mafi.Core.Entities;
using Mafi.Core.Game;
using Mafi.Core.Input;
using Mafi.Core.Ports;
using Mafi.Core.Ports.Io;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Core.Simulation;
using Mafi.Serialization;
using Xunit;
using Farm = LivestockAndAgricultureMOD.Buildings.FishFarm.FishFarm;
using Slot = LivestockAndAgricultureMOD.Buildings.FishFarm.FishFarm.FishOutputSlot;

namespace LivestockAndAgricultureMOD.Tests {
  public class FishFarmTests {
    private readonly LivestockExample.ModLoader m_loader = ModTestHost.Load();

    private T Get<T>() => m_loader.Resolver.Resolve<T>();
    private ProductProto P(ProductProto.ID id) => m_loader.ProtosDb.GetOrThrow<ProductProto>(id);
    private Farm Build(Proto.ID id) => (Farm)Get<EntitiesManager>().Build(m_loader.ProtosDb.GetOrThrow<FishFarmProto>(id));

    private void Days(int count) {
      Get<SimLoop>().Update();
      for (int i = 0; i < count; i++) {
        Get<Calendar>().AdvanceDay();
      }
    }

    // Another building's port, connected to the farm's port, offers the products.
    private static int Offer(Farm farm, char port, ProductProto product, int quantity) {
      var sender = new IoPort(farm.Prototype.Layout.Ports[0]);
      sender.ConnectTo(farm, port);
      return new IoPortData(sender).SendAsMuchAs(product.WithQuantity(quantity)).Value;
    }

    private sealed class Sink(int room) : IEntityWithPorts {
      public int Room = room;
      public Quantity ReceiveAsMuchAsFromPort(ProductQuantity pq, IoPortToken sourcePort) {
        Quantity taken = pq.Quantity.Min(new Quantity(Room));
        Room -= taken.Value;
        return pq.Quantity - taken;
      }
    }

    [Fact]
    public void A_built_farm_catches_fish_by_day_with_and_without_bait() {
      var t1 = m_loader.ProtosDb.GetOrThrow<FishFarmProto>(ModIds.Buildings.FishFarmT1);
      Assert.Same(m_loader.ProtosDb.GetOrThrow<FishFarmProto>(ModIds.Buildings.FishFarmT2), t1.TierData.NextTier.Value);
      Assert.Equal(3, m_loader.ProtosDb.GetOrThrow<FishFarmProto>(ModIds.Buildings.FishFarmT3).TierData.TierNumberForUi);
      Assert.Equal(2, P(CodIds.Cod).GetParam<FishingProductParam>().Value.MinimumTier);

      Farm plain = Build(ModIds.Buildings.FishFarmT1), baited = Build(ModIds.Buildings.FishFarmT1), shared = Build(ModIds.Buildings.FishFarmT1);
      baited.ToggleBaitUsage();
      Assert.Equal(10, Offer(baited, 'A', P(Ids.Products.AnimalFeed), 40));
      shared.SetNewFishType(P(Anchovy.Anchovies), Slot.TypeB);
      Days(30);

      Assert.Equal(Farm.State.LowCatchRate, plain.CurrentState);
      Assert.Equal(Farm.State.Working, baited.CurrentState);
      // 7.25 a month; with animal feed 25 % more; both slots on one fish 70 % of it.
      Assert.Equal((7, 7), (plain.FishTypeAStock.Value, plain.FishTypeBStock.Value));
      Assert.Equal((9, 9), (baited.FishTypeAStock.Value, baited.FishTypeBStock.Value));
      Assert.Equal((5, 5), (shared.FishTypeAStock.Value, shared.FishTypeBStock.Value));
      Assert.Equal(15, baited.BaitInputBuffer.Quantity.Value);

      var sink = new Sink(3);
      plain.GetPort(plain.Prototype.FishTypeAOutputPortName).ConnectTo(sink, 'A');
      Get<SimLoop>().Update();
      Assert.Equal((0, 4, 7), (sink.Room, plain.FishTypeAStock.Value, plain.FishTypeBStock.Value));
    }

    [Fact]
    public void The_state_follows_pause_workers_and_full_outputs_in_that_order() {
      Farm farm = Build(ModIds.Buildings.FishFarmT1);
      Days(640);
      Assert.Equal((150, 150), (farm.FishTypeAStock.Value, farm.FishTypeBStock.Value));
      Get<SimLoop>().Update();
      Assert.Equal(Farm.State.FullOutput, farm.CurrentState);
      Days(10);
      Assert.Equal(150, farm.FishTypeAStock.Value);

      ((IEntityWithWorkers)farm).HasWorkersCached = false;
      Get<SimLoop>().Update();
      Assert.Equal(Farm.State.MissingWorkers, farm.CurrentState);
      farm.SetPaused(true);
      Get<SimLoop>().Update();
      Assert.Equal(Farm.State.Paused, farm.CurrentState);
      farm.SetPaused(false);
      ((IEntityWithWorkers)farm).HasWorkersCached = true;
      farm.GetPort(farm.Prototype.FishTypeBOutputPortName).ConnectTo(new Sink(1), 'A');
      Days(0);
      Days(0);
      Assert.Equal(Farm.State.LowCatchRate, farm.CurrentState);
    }

    [Fact]
    public void Bait_comes_only_through_the_bait_ports_while_bait_is_on_and_the_farm_enabled() {
      Farm farm = Build(ModIds.Buildings.FishFarmT1);
      ProductProto feed = P(Ids.Products.AnimalFeed);
      Assert.Equal(5, Offer(farm, 'A', feed, 5));
      farm.ToggleBaitUsage();
      Assert.Equal(5, Offer(farm, 'X', feed, 5));
      Assert.Equal(5, Offer(farm, 'A', P(ModIds.Products.AdvancedAnimalFeed), 5));
      farm.SetPaused(true);
      Assert.Equal(5, Offer(farm, 'B', feed, 5));
      farm.SetPaused(false);
      Assert.Equal(0, Offer(farm, 'B', feed, 5));
      Assert.Equal(0, Offer(farm, 'A', feed, 2));
      Assert.Equal(7, farm.BaitInputBuffer.Quantity.Value);
    }

    [Fact]
    public void Commands_change_the_farm_and_each_error_leaves_it_as_it_was() {
      Farm farm = Build(ModIds.Buildings.FishFarmT1);
      var scheduler = Get<InputScheduler>();
      var storage = Get<AssetTransactionManager>();
      ProductProto feed = P(Ids.Products.AnimalFeed), advanced = P(ModIds.Products.AdvancedAnimalFeed);
      var unknown = new CountableProductProto(new ProductProto.ID("NoSuchFish"), Proto.CreateStr(new Proto.ID("NoSuchFish"), "x"), (CountableProductProto.Gfx)null);

      var toggle = new FishFarmToggleBaitCmd(farm.Id);
      scheduler.ScheduleInputCmd(toggle);
      Assert.True(toggle.IsProcessed && !toggle.HasError && farm.IsBaitEnabled);
      Offer(farm, 'A', feed, 12);
      Days(16);
      int feedStored = storage.GetStoredQuantity(feed).Value;
      scheduler.ScheduleInputCmd(new FishFarmSetBaitProductCmd(farm.Id, advanced));
      Assert.Equal((advanced, 0, feedStored + 4), (farm.BaitInputBuffer.Product, farm.BaitInputBuffer.Quantity.Value, storage.GetStoredQuantity(feed).Value));
      int anchovies = farm.FishTypeAStock.Value;
      var oldBuffer = farm.FishTypeABuffer;
      scheduler.ScheduleInputCmd(new FishFarmSetFishTypeCmd(farm.Id, P(Sardine.Sardines), FishFarmSetFishTypeCmd.FishOutputSlot.TypeA));
      Assert.Equal((P(Sardine.Sardines), 0, anchovies), (farm.FishTypeABuffer.Product, farm.FishTypeAStock.Value, storage.GetStoredQuantity(P(Anchovy.Anchovies)).Value));
      Assert.DoesNotContain(oldBuffer, Get<ProductsManager>().AssetManager.GlobalOutputs);

      InputCommand[] errors = {
        new FishFarmToggleBaitCmd(new EntityId(-1)),
        new FishFarmSetBaitProductCmd(new EntityId(-1), feed),
        new FishFarmSetFishTypeCmd(new EntityId(-1), P(Anchovy.Anchovies), FishFarmSetFishTypeCmd.FishOutputSlot.TypeB),
        new FishFarmSetBaitProductCmd(farm.Id, P(Anchovy.Anchovies)),
        new FishFarmSetFishTypeCmd(farm.Id, unknown, FishFarmSetFishTypeCmd.FishOutputSlot.TypeB),
        new FishFarmSetFishTypeCmd(farm.Id, feed, FishFarmSetFishTypeCmd.FishOutputSlot.TypeB),
      };
      foreach (InputCommand cmd in errors) {
        scheduler.ScheduleInputCmd(cmd);
        Assert.True(cmd.IsProcessed && cmd.HasError, cmd.GetType().Name);
      }
      Assert.True(farm.IsBaitEnabled);
      Assert.Equal((advanced, P(Sardine.Sardines), P(Sardine.Sardines)), (farm.BaitInputBuffer.Product, farm.FishTypeABuffer.Product, farm.FishTypeBBuffer.Product));
    }

    [Fact]
    public void A_fish_above_the_tier_is_ignored_until_the_farm_is_upgraded_and_a_removed_farm_stops() {
      Farm farm = Build(ModIds.Buildings.FishFarmT1);
      var t3 = m_loader.ProtosDb.GetOrThrow<FishFarmProto>(ModIds.Buildings.FishFarmT3);
      farm.SetNewFishType(P(TunaIds.Tuna), Slot.TypeA);
      Assert.Same(P(Anchovy.Anchovies), farm.FishTypeABuffer.Product);
      var upgradable = (IUpgradableEntity)farm;
      Assert.True(upgradable.TryReplaceSelf(t3, true, out _) && farm.Prototype.TierData.TierNumberForUi == 1);
      Assert.True(upgradable.TryReplaceSelf(t3, false, out _));
      farm.SetNewFishType(P(TunaIds.Tuna), Slot.TypeA);
      Assert.Same(P(TunaIds.Tuna), farm.FishTypeABuffer.Product);

      Days(10);
      Assert.Equal(2, farm.FishTypeAStock.Value);
      Get<EntitiesManager>().Remove(farm);
      Days(30);
      Assert.Equal((0, 0), (farm.FishTypeAStock.Value, farm.FishTypeBStock.Value));
    }

    [Fact]
    public void A_saved_farm_loads_into_a_new_game_and_goes_on_working_there() {
      Farm farm = Build(ModIds.Buildings.FishFarmT1);
      farm.ToggleBaitUsage();
      Offer(farm, 'A', P(Ids.Products.AnimalFeed), 20);
      Days(12);
      var writer = new BlobWriter();
      Farm.Serialize(farm, writer);
      Farm loaded = null;
      var game = ModTestHost.Load(gameWasLoaded: true, resolver => {
        var reader = new BlobReader(writer, resolver);
        loaded = Farm.Deserialize(reader);
        reader.FinishLoading();
        resolver.Resolve<EntitiesManager>().Add(loaded);
      });

      Assert.NotSame(farm, loaded);
      Assert.Equal((farm.Id, farm.Prototype.Id, farm.CurrentState, true), (loaded.Id, loaded.Prototype.Id, loaded.CurrentState, loaded.IsBaitEnabled));
      Assert.Equal((3, 3, 14), (loaded.FishTypeAStock.Value, loaded.FishTypeBStock.Value, loaded.BaitInputBuffer.Quantity.Value));
      var outputs = game.Resolver.Resolve<ProductsManager>().AssetManager.GlobalOutputs;
      Assert.Single(outputs, b => b == loaded.FishTypeABuffer);
      Assert.Single(outputs, b => b == loaded.FishTypeBBuffer);
      Assert.Equal(new[] { loaded.FishTypeABuffer, loaded.FishTypeBBuffer }, loaded.OutputBuffers.ToArray());

      // Days of the new game: the loaded farm works there once a day, and the first game's farm does not.
      game.Resolver.Resolve<SimLoop>().Update();
      for (int i = 0; i < 10; i++) {
        game.Resolver.Resolve<Calendar>().AdvanceDay();
      }
      Assert.Equal(Farm.State.Working, loaded.CurrentState);
      Assert.Equal((6, 6, 3), (loaded.FishTypeAStock.Value, loaded.FishTypeBStock.Value, farm.FishTypeAStock.Value));
    }

    [Fact]
    public void Settings_keys_read_back_what_was_set_and_null_when_unset() {
      var data = new EntityConfigData();
      Assert.Equal((null, null, null, null), (data.GetIsBaitEnabled(), data.GetBaitProduct(), data.GetFishTypeA(), data.GetFishTypeB()));
      data.SetIsBaitEnabled(true);
      data.SetBaitProduct(Ids.Products.AnimalFeed);
      data.SetFishTypeA(CodIds.Cod);
      data.SetFishTypeB(TunaIds.Tuna);
      Assert.Equal((true, Ids.Products.AnimalFeed, CodIds.Cod, TunaIds.Tuna), (data.GetIsBaitEnabled(), data.GetBaitProduct(), data.GetFishTypeA(), data.GetFishTypeB()));
    }
  }
}
