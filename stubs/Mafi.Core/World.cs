// Stand-in of the host game, so that the mod can run here: world map villages with their quick
// trades, the animal trade handler, and settlement food modules.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Mafi.Collections;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Buildings.Cargo;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Economy;
using Mafi.Core.Entities;
using Mafi.Core.Entities.Static;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Population;
using Mafi.Core.Products;
using Mafi.Core.PropertiesDb;
using Mafi.Core.Prototypes;
using Mafi.Core.Simulation;
using Mafi.Core.World.Entities;
using Mafi.Core.World.QuickTrade;
using Mafi.Serialization;

namespace Mafi.Core.Buildings.Cargo {
  [GlobalDependency(RegistrationMode.AsSelf)]
  public sealed class TradeDockManager { }
}

namespace Mafi.Core.PropertiesDb {
  public interface IPropertiesDb { }

  [GlobalDependency(RegistrationMode.AsEverything)]
  public sealed class PropertiesDb : IPropertiesDb { }
}

namespace Mafi.Core.World.QuickTrade {

  public sealed class QuickTradePairProto : Proto {
    public readonly ProductQuantity ProductToBuy;
    public readonly ProductQuantity ProductToPayWith;

    public QuickTradePairProto(ID id, ProductQuantity productToBuy, ProductQuantity productToPayWith, Upoints upointsPerTrade, int maxStepsPerLevel,
        int minReputationRequired, int tradesPerStep, Duration cooldownPerStep, Percent costMultiplierPerStep, Percent profitMultiplier, bool ignoreTradeMultipliers)
        : base(id, CreateStr(id, id.Value)) {
      ProductToBuy = productToBuy;
      ProductToPayWith = productToPayWith;
    }
  }

  public interface IVirtualProductQuickTradeHandler {
    bool IsProductManaged(VirtualProductProto product);
  }

  /// <summary>Delivers bought animals; it manages each animal that some animal farm keeps.</summary>
  [GlobalDependency(RegistrationMode.AsEverything)]
  public sealed class AnimalQuickTradeHandler : IVirtualProductQuickTradeHandler {
    private readonly ProtosDb m_protosDb;
    public AnimalQuickTradeHandler(ProtosDb protosDb) { m_protosDb = protosDb; }

    public bool IsProductManaged(VirtualProductProto product) => m_protosDb.All<AnimalFarmProto>().Any(f => f.Animal == product);
  }

  public sealed class QuickTradeProvider {
    public readonly QuickTradePairProto Prototype;
    public readonly WorldMapVillage Village;
    public readonly Option<IVirtualProductQuickTradeHandler> VirtualProductHandler;

    public QuickTradeProvider(QuickTradePairProto prototype, WorldMapVillage village, TradeDockManager tradeDockManager, IProductsManager productsManager,
        ISimLoopEvents simLoopEvents, IAssetTransactionManager assetTransactionManager, IUpointsManager upointsManager, IPropertiesDb propertiesDb,
        Option<IVirtualProductQuickTradeHandler> virtualProductHandler) {
      Prototype = prototype;
      Village = village;
      VirtualProductHandler = virtualProductHandler;
    }
  }
}

namespace Mafi.Core.World.Entities {

  public sealed class WorldMapVillageProto : Proto {
    public ImmutableArray<QuickTradePairProto> QuickTrades;

    public WorldMapVillageProto(ID id, Str strings, ImmutableArray<QuickTradePairProto> quickTrades) : base(id, strings) {
      QuickTrades = quickTrades;
    }
  }

  public sealed class WorldMapVillage {
    public WorldMapVillageProto Prototype { get; private set; }
    public Lyst<QuickTradeProvider> QuickTrades { get; private set; } = new Lyst<QuickTradeProvider>();

    public WorldMapVillage(WorldMapVillageProto prototype) { Prototype = prototype; }

    /// <summary>Runs when a save is loaded, once every village has been read.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void initAfterLoad(DependencyResolver resolver) { }

    public static void Serialize(WorldMapVillage value, BlobWriter writer) {
      if (writer.TryStartClassSerialization(value)) {
        writer.EnqueueDataSerialization(value, (o, w) => {
          var village = (WorldMapVillage)o;
          w.WriteGeneric(village.Prototype);
          w.WriteGeneric(village.QuickTrades.ToImmutableArray());
        });
      }
    }

    public static WorldMapVillage Deserialize(BlobReader reader) {
      if (reader.TryStartClassDeserialization(out WorldMapVillage value)) {
        reader.EnqueueDataDeserialization(value, (o, r) => {
          var village = (WorldMapVillage)o;
          village.Prototype = r.ReadGenericAs<WorldMapVillageProto>();
          village.QuickTrades = new Lyst<QuickTradeProvider>(r.ReadGenericAs<ImmutableArray<QuickTradeProvider>>());
          r.RegisterInitAfterLoad(village, "initAfterLoad", InitPriority.Normal);
        });
      }
      return value;
    }
  }
}

namespace Mafi.Core.World {

  [GlobalDependency(RegistrationMode.AsSelf)]
  public sealed class WorldMapManager {
    private readonly DependencyResolver m_resolver;
    private readonly List<QuickTradeProvider> m_trades = new List<QuickTradeProvider>();

    public WorldMapManager(DependencyResolver resolver) { m_resolver = resolver; }

    public IReadOnlyList<QuickTradeProvider> Trades => m_trades;

    /// <summary>A new game's village, with a provider for each quick trade of its proto.</summary>
    public WorldMapVillage CreateVillage(WorldMapVillageProto proto) {
      var village = new WorldMapVillage(proto);
      var handlers = m_resolver.Resolve<AllImplementationsOf<IVirtualProductQuickTradeHandler>>().Implementations;
      foreach (QuickTradePairProto pair in proto.QuickTrades) {
        var virtualProduct = pair.ProductToBuy.Product as VirtualProductProto;
        var handler = handlers.FirstOrDefault(h => virtualProduct != null && h.IsProductManaged(virtualProduct));
        var provider = new QuickTradeProvider(pair, village, m_resolver.Resolve<TradeDockManager>(), m_resolver.Resolve<IProductsManager>(),
          m_resolver.Resolve<ISimLoopEvents>(), m_resolver.Resolve<IAssetTransactionManager>(), m_resolver.Resolve<IUpointsManager>(),
          m_resolver.Resolve<IPropertiesDb>(), handler == null ? Option.None : Option<IVirtualProductQuickTradeHandler>.Some(handler));
        village.QuickTrades.Add(provider);
        m_trades.Add(provider);
      }
      return village;
    }

    public void AddTradeAfterLoad(QuickTradeProvider provider) => m_trades.Add(provider);
  }
}

namespace Mafi.Core.Buildings.Settlements {

  public sealed class SettlementFoodModuleProto : LayoutEntityProto {
    public readonly int SlotsCount;
    public readonly Quantity CapacityPerBuffer;

    public SettlementFoodModuleProto(ID id, Str strings, EntityLayout layout, EntityCosts costs, int slotsCount, Quantity capacityPerBuffer, Gfx graphics)
        : base(id, strings, layout, costs, graphics) {
      SlotsCount = slotsCount;
      CapacityPerBuffer = capacityPerBuffer;
    }
  }

  /// <summary>A settlement's food market; it accepts the foods known when it was built, and a save keeps them.</summary>
  public sealed class SettlementFoodModule : LayoutEntity {
    private HashSet<ProductProto> m_acceptedProducts;

    public SettlementFoodModule(EntityId id, SettlementFoodModuleProto proto, TileTransform transform, EntityContext context, ProtosDb protosDb)
        : base(id, proto, transform, context) {
      m_acceptedProducts = protosDb.All<FoodProto>().Select(f => f.Product).ToHashSet();
    }

    public bool AcceptsProduct(ProductProto product) => m_acceptedProducts.Contains(product);

    /// <summary>Answers false when the product was accepted already.</summary>
    public bool AddAcceptedProduct(ProductProto product) => m_acceptedProducts.Add(product);

    protected override void SerializeData(BlobWriter writer) {
      base.SerializeData(writer);
      writer.WriteInt(m_acceptedProducts.Count);
      foreach (ProductProto product in m_acceptedProducts) {
        writer.WriteGeneric(product);
      }
    }

    protected override void DeserializeData(BlobReader reader) {
      base.DeserializeData(reader);
      m_acceptedProducts = new HashSet<ProductProto>();
      for (int count = reader.ReadInt(); count > 0; count--) {
        m_acceptedProducts.Add(reader.ReadGenericAs<ProductProto>());
      }
    }

    public static void Serialize(SettlementFoodModule value, BlobWriter writer) {
      if (writer.TryStartClassSerialization(value)) {
        writer.EnqueueDataSerialization(value, (o, w) => ((SettlementFoodModule)o).SerializeData(w));
      }
    }

    public static SettlementFoodModule Deserialize(BlobReader reader) {
      if (reader.TryStartClassDeserialization(out SettlementFoodModule value)) {
        reader.EnqueueDataDeserialization(value, (o, r) => ((SettlementFoodModule)o).DeserializeData(r));
      }
      return value;
    }
  }
}
