// Stand-in of the host game, so that the mod can run here: crop farms (fields and greenhouses),
// their crops, the farm port resolver, and animal farms with their commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Entities;
using Mafi.Core.Entities.Static;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Game;
using Mafi.Core.Input;
using Mafi.Core.Ports;
using Mafi.Core.Ports.Io;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace Mafi.Core.Buildings.Farms {

  public sealed class FarmProto : LayoutEntityProto {
    public readonly bool IsGreenhouse;
    /// <summary>The product that the farm takes on its port A.</summary>
    public readonly ProductProto WaterProduct;

    public FarmProto(ID id, Str strings, EntityLayout layout, EntityCosts costs, Gfx graphics, bool isGreenhouse, ProductProto waterProduct)
        : base(id, strings, layout, costs, graphics) {
      IsGreenhouse = isGreenhouse;
      WaterProduct = waterProduct;
    }
  }

  /// <summary>Tells which products a farm's port takes.</summary>
  [GlobalDependency(RegistrationMode.AsSelf)]
  public sealed class FarmPortProductResolver {
    public ImmutableArray<ProductProto> GetPortProducts(FarmProto proto, char portName) => getOutputPortProduct(proto, portName);

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ImmutableArray<ProductProto> getOutputPortProduct(FarmProto proto, char portName) {
      return portName == 'A' ? ImmutableArray.Create(proto.WaterProduct) : ImmutableArray<ProductProto>.Empty;
    }
  }

  public sealed class FarmField {
    public Farm Owner { get; }
    public FarmField(Farm owner) { Owner = owner; }

    public Crop Plant(ProductProto product, Quantity yield) => new Crop(this, product, yield);
  }

  public sealed class Crop {
    private readonly FarmField m_field;
    private readonly ProductProto m_product;
    private readonly Quantity m_yield;

    public Crop(FarmField field, ProductProto product, Quantity yield) {
      m_field = field;
      m_product = product;
      m_yield = yield;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ProductQuantity Harvest() => m_product.WithQuantity(m_yield);
  }

  public class Farm : LayoutEntity, IEntityWithPorts {
    private readonly FarmPortProductResolver m_portProductResolver;
    private readonly Dictionary<ProductProto, Quantity> m_received = new Dictionary<ProductProto, Quantity>();
    public new FarmProto Prototype => (FarmProto)base.Prototype;
    public FarmField Field { get; }

    public Farm(EntityId id, FarmProto proto, TileTransform transform, EntityContext context, ICalendar calendar, FarmPortProductResolver portProductResolver)
        : base(id, proto, transform, context) {
      m_portProductResolver = portProductResolver;
      Field = new FarmField(this);
      calendar.NewDay.Add(this, onNewDay);
    }

    public Quantity GetReceivedQuantity(ProductProto product) => m_received.TryGetValue(product, out Quantity q) ? q : Quantity.Zero;

    /// <summary>Takes what the port's products allow, all of it; refuses anything else.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    Quantity IEntityWithPorts.ReceiveAsMuchAsFromPort(ProductQuantity pq, IoPortToken sourcePort) {
      if (!m_portProductResolver.GetPortProducts(Prototype, sourcePort.Name).Contains(pq.Product)) {
        return pq.Quantity;
      }
      m_received[pq.Product] = GetReceivedQuantity(pq.Product) + pq.Quantity;
      return Quantity.Zero;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void onNewDay() { }
  }

  public sealed class AnimalFarmProto : LayoutEntityProto, IProtoWithUpgrade {
    public readonly VirtualProductProto Animal;
    public readonly int AnimalsCapacity;
    public readonly ImmutableArray<ProductProto> FoodProducts;
    public readonly ProductProto OutputProduct;
    public TierData TierData { get; } = new TierData();

    public AnimalFarmProto(ID id, Str strings, EntityLayout layout, EntityCosts costs, Gfx graphics, VirtualProductProto animal, int animalsCapacity,
        ImmutableArray<ProductProto> foodProducts, ProductProto outputProduct, PartialQuantity outputPerAnimalPerMonth) : base(id, strings, layout, costs, graphics) {
      Animal = animal;
      AnimalsCapacity = animalsCapacity;
      FoodProducts = foodProducts;
      OutputProduct = outputProduct;
    }

    public void SetNextTier(AnimalFarmProto next) => TierData.SetNextTier(this, next);
  }

  public sealed class AnimalFarm : LayoutEntity {
    public enum State { Paused, Working, NoWorkers, NoFood, NoWater, NoAnimals, FullOutput }

    public new AnimalFarmProto Prototype => (AnimalFarmProto)base.Prototype;
    public int AnimalsCount { get; private set; }
    public bool IsGrowthPaused { get; set; }
    public bool IsSlaughteringEnabled { get; set; }
    public int SlaughterStep { get; set; }
    public Fix32 AnimalsBornPerMonth => IsGrowthPaused ? Fix32.Zero : Fix32.FromInt(AnimalsCount) / 10;
    public override bool CanBePaused => true;

    public AnimalFarm(EntityId id, AnimalFarmProto proto, TileTransform transform, EntityContext context) : base(id, proto, transform, context) { }

    /// <summary>
    /// This stub reports only Paused, NoAnimals or Working, and never NoWorkers, NoFood, NoWater or
    /// FullOutput, unlike the game's animal farm, which also shows those states when it lacks
    /// workers, food or water or its output is full.
    /// </summary>
    public State CurrentState => !IsEnabled ? State.Paused : AnimalsCount == 0 ? State.NoAnimals : State.Working;

    /// <summary>Adds up to the farm's capacity (a negative count takes animals away); answers how many were added.</summary>
    public int AddAnimals(int count) {
      int added = Math.Max(-AnimalsCount, Math.Min(count, Prototype.AnimalsCapacity - AnimalsCount));
      AnimalsCount += added;
      return added;
    }
  }

  public sealed class MoveAnimalsCmd : InputCommand {
    public readonly EntityId FarmId;
    public readonly int Count;
    public MoveAnimalsCmd(AnimalFarm farm, int count) { FarmId = farm.Id; Count = count; }
  }

  public sealed class AnimalFarmToggleGrowthPauseCmd : InputCommand {
    public readonly EntityId FarmId;
    public AnimalFarmToggleGrowthPauseCmd(AnimalFarm farm) { FarmId = farm.Id; }
  }

  public sealed class AnimalFarmSetSlaughterLimitCmd : InputCommand {
    public readonly int? SlaughterStep;
    public AnimalFarmSetSlaughterLimitCmd(AnimalFarm farm, int? slaughterStep) { SlaughterStep = slaughterStep; }
  }
}
