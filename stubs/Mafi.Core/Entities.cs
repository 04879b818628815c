// Stand-in of the host game, so that the mod can run here: entities and their manager, buffers,
// logistics, maintenance, animation, the calendar and the simulation loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Buildings;
using Mafi.Core.Economy;
using Mafi.Core.Entities;
using Mafi.Core.Entities.Static;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Ports.Io;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Core.Vehicles;
using Mafi.Localization;
using Mafi.Serialization;

namespace Mafi {
  /// <summary>Marks a class whose instances may be used as dictionary keys.</summary>
  public interface IIsSafeAsHashKey { }
}

namespace Mafi.Core {

  public readonly record struct EntityId(int Value) {
    public override string ToString() => Value.ToString();
    public static void Serialize(EntityId value, BlobWriter writer) => writer.WriteInt(value.Value);
    public static EntityId Deserialize(BlobReader reader) => new EntityId(reader.ReadInt());
  }

  /// <summary>Callbacks kept with their owners; an owner can remove its own callback again. A save keeps them with their owners.</summary>
  public sealed class Event {
    private readonly List<(object Owner, Action Callback)> m_callbacks = new List<(object, Action)>();
    internal IEnumerable<(object Owner, Action Callback)> Callbacks => m_callbacks;
    public void Add<T>(T owner, Action callback) where T : class => m_callbacks.Add((owner, callback));
    public void Remove<T>(T owner, Action callback) where T : class => m_callbacks.Remove((owner, callback));
    public void Invoke() {
      foreach (var (_, callback) in m_callbacks.ToArray()) {
        callback();
      }
    }
  }

  public interface IObjectWithTitle { }
}

namespace Mafi.Core.Game {

  public interface ICalendar {
    Event NewDay { get; }
  }

  [GlobalDependency(RegistrationMode.AsEverything)]
  public sealed class Calendar : ICalendar {
    public Event NewDay { get; } = new Event();

    /// <summary>The host's step to the next day.</summary>
    public void AdvanceDay() => NewDay.Invoke();
  }
}

namespace Mafi.Core.Simulation {

  public interface IEntityWithSimUpdate {
    void SimUpdate();
  }

  public interface ISimLoopEvents { }

  /// <summary>The host's simulation step: each entity with a sim update is updated.</summary>
  [GlobalDependency(RegistrationMode.AsEverything)]
  public sealed class SimLoop : ISimLoopEvents {
    private readonly EntitiesManager m_entitiesManager;
    public SimLoop(EntitiesManager entitiesManager) { m_entitiesManager = entitiesManager; }

    public void Update() {
      foreach (var entity in m_entitiesManager.Entities.OfType<IEntityWithSimUpdate>().ToArray()) {
        entity.SimUpdate();
      }
    }
  }
}

namespace Mafi.Core.Buildings {

  public enum EntityLogisticsMode { Default, Off }

  public interface IEntityWithLogisticsControl {
    bool CanDisableLogisticsInput { get; }
    bool CanDisableLogisticsOutput { get; }
    EntityLogisticsMode LogisticsInputMode { get; }
    EntityLogisticsMode LogisticsOutputMode { get; }
    void SetLogisticsInputMode(EntityLogisticsMode mode);
    void SetLogisticsOutputMode(EntityLogisticsMode mode);
  }
}

namespace Mafi.Core.Entities.Priorities {

  public interface IEntityWithGeneralPriority { }

  public sealed class EntityGeneralPriorityProvider {
    public EntityGeneralPriorityProvider(IEntity entity) { }
  }
}

namespace Mafi.Core.Maintenance {

  public sealed record MaintenanceCosts(ProductProto Product, PartialQuantity MaintenancePerMonth);

  public interface IMaintainedEntity : IEntity {
    MaintenanceCosts MaintenanceCosts { get; }
    bool IsIdleForMaintenance { get; }
    IEntityMaintenanceProvider Maintenance { get; }
  }

  public interface IEntityMaintenanceProvider {
    bool CanWork();
  }

  public interface IEntityMaintenanceProvidersFactory {
    IEntityMaintenanceProvider CreateFor(IMaintainedEntity entity);
  }

  /// <summary>Maintenance is always supplied here, so every maintained entity can work.</summary>
  [GlobalDependency(RegistrationMode.AsEverything)]
  public sealed class EntityMaintenanceProvidersFactory : IEntityMaintenanceProvidersFactory {
    public IEntityMaintenanceProvider CreateFor(IMaintainedEntity entity) => new Provider();

    private sealed class Provider : IEntityMaintenanceProvider {
      public bool CanWork() => true;
    }
  }
}

namespace Mafi.Core.Entities.Animations {

  public interface IAnimatedEntity : IEntity {
    ImmutableArray<AnimationParams> AnimationParams { get; }
  }

  public sealed class AnimationStatesProvider {
    /// <summary>
    /// Step and Pause do nothing in this stub, so no animation state is kept or advanced; in the
    /// game they advance and stop the entity's animation.
    /// </summary>
    public void Step(Percent speed, Percent offset) { }

    public void Pause() { }

    public static void Serialize(AnimationStatesProvider value, BlobWriter writer) => writer.TryStartClassSerialization(value);

    public static AnimationStatesProvider Deserialize(BlobReader reader) {
      reader.TryStartClassDeserialization(out AnimationStatesProvider value);
      return value;
    }
  }

  public interface IAnimationStateFactory {
    AnimationStatesProvider CreateProviderFor(IAnimatedEntity entity);
  }

  [GlobalDependency(RegistrationMode.AsEverything)]
  public sealed class AnimationStateFactory : IAnimationStateFactory {
    public AnimationStatesProvider CreateProviderFor(IAnimatedEntity entity) => new AnimationStatesProvider();
  }
}

namespace Mafi.Core.Vehicles {

  public interface IVehicleBuffersRegistry {
    void RegisterBuffer(IProductBuffer buffer);
    void UnregisterBuffer(IProductBuffer buffer);
  }

  /// <summary>The buffers that trucks deliver to or pick up from.</summary>
  [GlobalDependency(RegistrationMode.AsEverything)]
  public sealed class VehicleBuffersRegistry : IVehicleBuffersRegistry {
    private readonly HashSet<IProductBuffer> m_buffers = new HashSet<IProductBuffer>();
    public void RegisterBuffer(IProductBuffer buffer) => m_buffers.Add(buffer);
    public void UnregisterBuffer(IProductBuffer buffer) => m_buffers.Remove(buffer);
  }
}

namespace Mafi.Core.Factory.InstalledProducts {
  using Mafi.Core.Entities.Priorities;

  /// <summary>Offers an entity's buffers to trucks, as its logistics modes allow.</summary>
  public sealed class AutoBufferLogisticsHelper {
    private IVehicleBuffersRegistry m_registry;
    private List<IProductBuffer> m_inputBuffers = new List<IProductBuffer>();
    private List<IProductBuffer> m_outputBuffers = new List<IProductBuffer>();
    public EntityLogisticsMode LogisticsInputMode { get; private set; }
    public EntityLogisticsMode LogisticsOutputMode { get; private set; }

    public AutoBufferLogisticsHelper(IEntity entity, EntityGeneralPriorityProvider inputPriority, EntityGeneralPriorityProvider outputPriority, IVehicleBuffersRegistry registry) {
      m_registry = registry;
    }

    public void AddOutputBuffer(IProductBuffer buffer) => add(m_outputBuffers, buffer, LogisticsOutputMode);
    public bool TryRemoveOutputBuffer(IProductBuffer buffer) => remove(m_outputBuffers, buffer);
    public bool TryAddInputBuffer(IProductBuffer buffer) => !m_inputBuffers.Contains(buffer) && add(m_inputBuffers, buffer, LogisticsInputMode);
    public bool TryRemoveInputBuffer(IProductBuffer buffer) => remove(m_inputBuffers, buffer);
    public void OnProductSentToPort(IProductBuffer buffer) { }
    public void OnProductReceivedFromPort(IProductBuffer buffer) { }

    public void SetLogisticsInputMode(EntityLogisticsMode mode) {
      LogisticsInputMode = mode;
      m_inputBuffers.ForEach(b => update(b, mode));
    }

    public void SetLogisticsOutputMode(EntityLogisticsMode mode) {
      LogisticsOutputMode = mode;
      m_outputBuffers.ForEach(b => update(b, mode));
    }

    private bool add(List<IProductBuffer> buffers, IProductBuffer buffer, EntityLogisticsMode mode) {
      buffers.Add(buffer);
      update(buffer, mode);
      return true;
    }

    private bool remove(List<IProductBuffer> buffers, IProductBuffer buffer) {
      m_registry.UnregisterBuffer(buffer);
      return buffers.Remove(buffer);
    }

    private void update(IProductBuffer buffer, EntityLogisticsMode mode) {
      if (mode == EntityLogisticsMode.Off) {
        m_registry.UnregisterBuffer(buffer);
      } else {
        m_registry.RegisterBuffer(buffer);
      }
    }

    public static void Serialize(AutoBufferLogisticsHelper value, BlobWriter writer) {
      if (writer.TryStartClassSerialization(value)) {
        writer.EnqueueDataSerialization(value, (o, w) => {
          var helper = (AutoBufferLogisticsHelper)o;
          w.WriteGeneric(helper.m_registry);
          w.WriteInt((int)helper.LogisticsInputMode);
          w.WriteInt((int)helper.LogisticsOutputMode);
          ImmutableArray<IProductBuffer>.Serialize(helper.m_inputBuffers.ToImmutableArray(), w);
          ImmutableArray<IProductBuffer>.Serialize(helper.m_outputBuffers.ToImmutableArray(), w);
        });
      }
    }

    public static AutoBufferLogisticsHelper Deserialize(BlobReader reader) {
      if (reader.TryStartClassDeserialization(out AutoBufferLogisticsHelper value)) {
        reader.EnqueueDataDeserialization(value, (o, r) => {
          var helper = (AutoBufferLogisticsHelper)o;
          helper.m_registry = r.ReadGenericAs<IVehicleBuffersRegistry>();
          helper.LogisticsInputMode = (EntityLogisticsMode)r.ReadInt();
          helper.LogisticsOutputMode = (EntityLogisticsMode)r.ReadInt();
          helper.m_inputBuffers = ImmutableArray<IProductBuffer>.Deserialize(r).ToList();
          helper.m_outputBuffers = ImmutableArray<IProductBuffer>.Deserialize(r).ToList();
        });
      }
      return value;
    }
  }
}

namespace Mafi.Core.Entities {

  public interface IEntity : IIsSafeAsHashKey {
    EntityId Id { get; }
  }

  public interface IEntityWithWorkers : IEntity {
    int WorkersNeeded { get; }
    bool HasWorkersCached { get; set; }
  }

  public interface IUpgradableEntity : IEntity {
    IProtoWithUpgrade UpgradableProto { get; }
    bool TryReplaceSelf(IProtoWithUpgrade newProto, bool dryRun, out LocStrFormatted errorMessage);
  }

  public interface IStaticEntity : IEntity { }
  public interface IEntityWithPosition : IEntity { }
  public interface IAreaSelectableEntity : IEntity { }
  public interface IRenderedEntity : IEntity { }
  public interface IEntityWithReplaceVerification : IEntity { }

  /// <summary>The services that every entity can reach.</summary>
  [GlobalDependency(RegistrationMode.AsSelf)]
  public sealed class EntityContext {
    public readonly IAssetTransactionManager AssetTransactionManager;

    public EntityContext(IAssetTransactionManager assetTransactionManager) {
      AssetTransactionManager = assetTransactionManager;
    }
  }

  public abstract class Entity : IEntity {
    public EntityId Id { get; private set; }
    public Proto Prototype { get; protected set; }
    public EntityContext Context { get; private set; }
    public bool IsDestroyed { get; private set; }
    private bool m_isPaused;

    protected Entity(EntityId id, Proto prototype, EntityContext context) {
      Id = id;
      Prototype = prototype;
      Context = context;
    }

    public virtual bool CanBePaused => false;
    public bool IsEnabled => !m_isPaused && !IsDestroyed;
    public bool IsNotEnabled => !IsEnabled;
    protected virtual bool IsEnabledNow => IsEnabled;
    public bool IsEnabledNowIgnoreUpgrade => IsEnabledNow;

    /// <summary>The player's pause switch.</summary>
    public void SetPaused(bool isPaused) {
      if (CanBePaused) {
        m_isPaused = isPaused;
      }
    }

    public static bool IsMissingWorkers(IEntityWithWorkers entity) => entity.WorkersNeeded > 0 && !entity.HasWorkersCached;

    internal void Destroy() {
      OnDestroy();
      IsDestroyed = true;
    }

    protected virtual void OnDestroy() { }

    protected virtual void SerializeData(BlobWriter writer) {
      EntityId.Serialize(Id, writer);
      writer.WriteGeneric(Prototype);
      writer.WriteGeneric(Context);
      writer.WriteBool(m_isPaused);
    }

    protected virtual void DeserializeData(BlobReader reader) {
      Id = EntityId.Deserialize(reader);
      Prototype = reader.ReadGenericAs<Proto>();
      Context = reader.ReadGenericAs<EntityContext>();
      m_isPaused = reader.ReadBool();
    }
  }

  public interface IEntitiesManager {
    IEnumerable<IEntity> Entities { get; }
    event Action<IEntity> EntityAdded;
    bool TryGetEntity<T>(EntityId id, out T entity) where T : class, IEntity;
  }

  /// <summary>The host's entities; it builds an entity for a proto with the class that takes that proto.</summary>
  [GlobalDependency(RegistrationMode.AsEverything)]
  public sealed class EntitiesManager : IEntitiesManager {
    private readonly DependencyResolver m_resolver;
    private readonly List<IEntity> m_entities = new List<IEntity>();
    /// <summary>Ids are unique in the whole process, as they are in one game.</summary>
    private static int s_lastId;

    public EntitiesManager(DependencyResolver resolver) { m_resolver = resolver; }

    public IEnumerable<IEntity> Entities => m_entities;
    public event Action<IEntity> EntityAdded;

    public bool TryGetEntity<T>(EntityId id, out T entity) where T : class, IEntity {
      entity = m_entities.FirstOrDefault(e => e.Id == id) as T;
      return entity != null;
    }

    /// <summary>Builds an entity of the proto.</summary>
    public LayoutEntity Build(LayoutEntityProto proto) {
      Type entityType = AppDomain.CurrentDomain.GetAssemblies()
        .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return Type.EmptyTypes; } })
        .First(t => !t.IsAbstract && typeof(LayoutEntity).IsAssignableFrom(t)
          && t.GetConstructors().Any(c => c.GetParameters().Any(p => p.ParameterType == proto.GetType())));
      var entity = (LayoutEntity)m_resolver.Instantiate(entityType, new EntityId(System.Threading.Interlocked.Increment(ref s_lastId)), proto, new TileTransform(default));
      Add(entity);
      return entity;
    }

    /// <summary>Adds a built or loaded entity; its workers are there at once.</summary>
    public void Add(IEntity entity) {
      if (entity is IEntityWithWorkers withWorkers) {
        withWorkers.HasWorkersCached = true;
      }
      m_entities.Add(entity);
      EntityAdded?.Invoke(entity);
    }

    public void Remove(Entity entity) {
      m_entities.Remove(entity);
      entity.Destroy();
    }
  }

  /// <summary>Settings of an entity kept by key, such as those copied between buildings.</summary>
  public sealed class EntityConfigData {
    private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    public bool? GetBool(string key) => m_values.TryGetValue(key, out object value) ? (bool?)value : null;
    public void SetBool(string key, bool? value) => set(key, value);
    public Option<string> GetString(string key) => m_values.TryGetValue(key, out object value) ? (string)value : Option<string>.None;
    public void SetString(string key, string value) => set(key, value);

    private void set(string key, object value) {
      if (value == null) {
        m_values.Remove(key);
      } else {
        m_values[key] = value;
      }
    }
  }
}

namespace Mafi.Core.Entities.Static {

  public readonly record struct TileTransform(RelTile3i Position);

  public interface ILayoutEntity : IEntity {
    LayoutEntityProto Prototype { get; }
  }

  public abstract class LayoutEntity : Entity, ILayoutEntity {
    public new LayoutEntityProto Prototype { get => (LayoutEntityProto)base.Prototype; protected set => base.Prototype = value; }
    public ImmutableArray<IoPort> Ports { get; private set; }

    protected LayoutEntity(EntityId id, LayoutEntityProto proto, TileTransform transform, EntityContext context) : base(id, proto, context) {
      Ports = proto.Layout.Ports.Select(p => new IoPort(p)).ToImmutableArray();
    }

    public IoPort GetPort(char name) => Ports.First(p => p.Name == name);

    public IEnumerable<IoPortData> ConnectedOutputPorts => Ports.Where(p => p.Type == IoPortType.Output && p.IsConnected).Select(p => new IoPortData(p));

    protected override void SerializeData(BlobWriter writer) {
      base.SerializeData(writer);
      writer.WriteGeneric(Ports);
    }

    protected override void DeserializeData(BlobReader reader) {
      base.DeserializeData(reader);
      Ports = reader.ReadGenericAs<ImmutableArray<IoPort>>();
    }
  }

  public interface IProductBuffer {
    ProductProto Product { get; }
    Quantity Quantity { get; }
    Quantity Clear();
  }

  public class ProductBuffer : IProductBuffer {
    public ProductProto Product { get; private set; }
    public Quantity Capacity { get; private set; }
    public Quantity Quantity { get; private set; }

    public ProductBuffer(Quantity capacity, ProductProto product) {
      Capacity = capacity;
      Product = product;
    }

    public bool IsFull => Quantity >= Capacity;
    public bool IsEmpty => Quantity.IsZero;
    public Quantity UsableCapacity => Capacity - Quantity;
    public bool CanStore(Quantity quantity) => quantity <= UsableCapacity;

    /// <summary>Answers the quantity stored.</summary>
    public Quantity StoreAsMuchAs(Quantity quantity) {
      Quantity stored = quantity.Min(UsableCapacity).Max(Quantity.Zero);
      change(stored, true);
      return stored;
    }

    /// <summary>Answers the quantity that did not fit.</summary>
    public Quantity StoreAsMuchAs(ProductQuantity productQuantity) {
      if (productQuantity.Product != Product) {
        return productQuantity.Quantity;
      }
      return productQuantity.Quantity - StoreAsMuchAs(productQuantity.Quantity);
    }

    /// <summary>Answers the quantity removed.</summary>
    public Quantity RemoveAsMuchAs(Quantity quantity) {
      Quantity removed = quantity.Min(Quantity).Max(Quantity.Zero);
      change(removed, false);
      return removed;
    }

    public void RemoveExactly(Quantity quantity) {
      if (quantity > Quantity) {
        throw new InvalidOperationException($"Cannot remove {quantity} from {Quantity} of {Product.Id}.");
      }
      change(quantity, false);
    }

    /// <summary>Empties the buffer and answers what it held.</summary>
    public Quantity Clear() => RemoveAsMuchAs(Quantity);

    private void change(Quantity quantity, bool isIncrease) {
      Quantity = isIncrease ? Quantity + quantity : Quantity - quantity;
      OnQuantityChanged(quantity, isIncrease);
    }

    protected virtual void OnQuantityChanged(Quantity change, bool isIncrease) { }

    protected virtual void SerializeData(BlobWriter writer) {
      writer.WriteGeneric(Product);
      Quantity.Serialize(Capacity, writer);
      Quantity.Serialize(Quantity, writer);
    }

    protected virtual void DeserializeData(BlobReader reader) {
      Product = reader.ReadGenericAs<ProductProto>();
      Capacity = Quantity.Deserialize(reader);
      Quantity = Quantity.Deserialize(reader);
    }

    public static void Serialize(ProductBuffer value, BlobWriter writer) {
      if (writer.TryStartClassSerialization(value)) {
        writer.EnqueueDataSerialization(value, (o, w) => ((ProductBuffer)o).SerializeData(w));
      }
    }

    public static ProductBuffer Deserialize(BlobReader reader) {
      if (reader.TryStartClassDeserialization(out ProductBuffer value)) {
        reader.EnqueueDataDeserialization(value, (o, r) => ((ProductBuffer)o).DeserializeData(r));
      }
      return value;
    }
  }

  /// <summary>A buffer whose products count in the world's stats and can be taken by anyone.</summary>
  public class GlobalOutputBuffer : ProductBuffer {
    private ProductStats m_productStats;

    public GlobalOutputBuffer(Quantity capacity, ProductProto product, IProductsManager productsManager, int priority, IEntity owner, bool isVirtual = false)
        : base(capacity, product) {
      m_productStats = productsManager.GetStatsFor(product);
      productsManager.AssetManager.AddGlobalOutput(this, priority, Option<IEntity>.Some(owner));
    }

    protected override void OnQuantityChanged(Quantity change, bool isIncrease) => m_productStats.StoredAvailableQuantityChange(change, isIncrease);

    protected override void SerializeData(BlobWriter writer) {
      base.SerializeData(writer);
      writer.WriteGeneric(m_productStats);
    }

    protected override void DeserializeData(BlobReader reader) {
      base.DeserializeData(reader);
      m_productStats = reader.ReadGenericAs<ProductStats>();
    }

    public static void Serialize(GlobalOutputBuffer value, BlobWriter writer) => ProductBuffer.Serialize(value, writer);

    public static new GlobalOutputBuffer Deserialize(BlobReader reader) => (GlobalOutputBuffer)ProductBuffer.Deserialize(reader);
  }
}
