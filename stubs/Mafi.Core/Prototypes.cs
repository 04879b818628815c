// Stand-in of the host game, so that the mod can run here: protos, the proto database, tiers,
// costs and the builders' common state.
using System;
using System.Collections.Generic;
using System.Linq;
using Mafi.Base;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Entities;
using Mafi.Core.Maintenance;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Localization;

namespace Mafi.Core.Prototypes {

  /// <summary>Extra data attached to a proto.</summary>
  public interface IProtoParam { }

  public abstract class Proto {
    public readonly record struct ID(string Value) {
      public override string ToString() => Value;
    }

    public readonly struct Str {
      public readonly LocStr Name;
      public Str(LocStr name) { Name = name; }
    }

    /// <summary>
    /// Wraps the name untranslated and drops the short description and translation comment, unlike
    /// the game, which builds localized strings for them from the id.
    /// </summary>
    public static Str CreateStr(ID id, string name, string descShort = null, string translationComment = "") {
      return new Str(new LocStr(name));
    }

    private readonly List<IProtoParam> m_params = new List<IProtoParam>();
    public ID Id { get; }
    public Str Strings { get; }

    protected Proto(ID id, Str strings) {
      Id = id;
      Strings = strings;
    }

    public void AddParam(IProtoParam param) => m_params.Add(param);

    public Option<T> GetParam<T>() where T : class, IProtoParam => m_params.OfType<T>().FirstOrDefault();

    public override string ToString() => Id.Value;
  }

  public sealed class ProtosDb {
    private readonly Dictionary<Proto.ID, Proto> m_protos = new Dictionary<Proto.ID, Proto>();
    private readonly List<Proto> m_ordered = new List<Proto>();

    /// <summary>Throws when a proto with the same id is already there.</summary>
    public T Add<T>(T proto, bool lockOnInit = false) where T : Proto {
      if (m_protos.ContainsKey(proto.Id)) {
        throw new InvalidOperationException($"Proto '{proto.Id}' is already registered.");
      }
      m_protos.Add(proto.Id, proto);
      m_ordered.Add(proto);
      return proto;
    }

    public Option<T> Get<T>(Proto.ID id) where T : class {
      if (m_protos.TryGetValue(id, out Proto proto) && proto is T typed) {
        return typed;
      }
      return Option.None;
    }

    public T GetOrThrow<T>(Proto.ID id) where T : class {
      return Get<T>(id).ValueOrNull ?? throw new InvalidOperationException($"Proto '{id}' of type {typeof(T).Name} was not found.");
    }

    public IEnumerable<T> All<T>() where T : class => m_ordered.OfType<T>().ToArray();
  }

  /// <summary>Where a proto stands in its chain of upgrades.</summary>
  public sealed class TierData {
    public int TierNumberForUi { get; set; } = 1;
    public Option<IProtoWithUpgrade> NextTier { get; private set; }
    public Option<IProtoWithUpgrade> PreviousTier { get; private set; }

    public void SetNextTier(IProtoWithUpgrade owner, IProtoWithUpgrade next) {
      NextTier = Option<IProtoWithUpgrade>.Some(next);
      next.TierData.PreviousTier = Option<IProtoWithUpgrade>.Some(owner);
    }
  }

  public interface IProtoWithUpgrade {
    TierData TierData { get; }
  }

  /// <summary>What a building costs to build and to run, before its products are looked up.</summary>
  public sealed class EntityCostsTpl {
    public readonly int ConstructionParts;
    public readonly int MaintenancePerMonth;
    public readonly int Workers;

    public EntityCostsTpl(int constructionParts, int maintenancePerMonth, int workers) {
      ConstructionParts = constructionParts;
      MaintenancePerMonth = maintenancePerMonth;
      Workers = workers;
    }

    public EntityCosts MapToEntityCosts(ProtoRegistrator registrator) {
      ProtosDb db = registrator.PrototypesDb;
      var price = ConstructionParts > 0
        ? ImmutableArray.Create(db.GetOrThrow<ProductProto>(Ids.Products.ConstructionParts).WithQuantity(ConstructionParts))
        : ImmutableArray<ProductQuantity>.Empty;
      var maintenance = new MaintenanceCosts(db.GetOrThrow<ProductProto>(Ids.Products.MaintenanceT1), MaintenancePerMonth.Quantity().AsPartial);
      return new EntityCosts(price, Workers, maintenance);
    }

    public sealed class Builder {
      private int m_constructionParts;
      private int m_maintenance;
      private int m_workers;

      public Builder CP(int count) { m_constructionParts = count; return this; }
      public Builder MaintenanceT1(int perMonth) { m_maintenance = perMonth; return this; }
      public Builder Priority(int priority) => this;
      public Builder Workers(int workers) { m_workers = workers; return this; }

      public static implicit operator EntityCostsTpl(Builder builder) =>
        new EntityCostsTpl(builder.m_constructionParts, builder.m_maintenance, builder.m_workers);
    }
  }

  /// <summary>State shared by the proto builders between Start and BuildAndAdd.</summary>
  public abstract class ProtoBuilderState<TState> where TState : ProtoBuilderState<TState> {
    protected readonly ProtoRegistrator Registrator;
    private LocStr Name;
    protected string NameText => Name.TranslatedString;

    protected ProtoBuilderState(ProtoRegistrator registrator, LocStr name) {
      Registrator = registrator;
      Name = name;
    }
  }
}

namespace Mafi.Core.Entities {
  using Mafi.Core.Maintenance;

  public sealed class EntityCosts {
    public readonly ImmutableArray<ProductQuantity> Price;
    public readonly int Workers;
    public readonly MaintenanceCosts Maintenance;

    public EntityCosts(ImmutableArray<ProductQuantity> price, int workers, MaintenanceCosts maintenance) {
      Price = price;
      Workers = workers;
      Maintenance = maintenance;
    }
  }
}
