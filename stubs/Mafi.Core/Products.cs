// Stand-in of the host game, so that the mod can run here: products, their builders, quantities
// of products, the products manager with its stats, global storage and foods.
using System;
using System.Collections.Generic;
using Mafi.Base.Prototypes.Products;
using Mafi.Core.Entities;
using Mafi.Core.Entities.Static;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Localization;

namespace Mafi.Core.Products {

  public abstract class ProductProto : Proto {
    public new readonly record struct ID(string Value) {
      public static implicit operator Proto.ID(ID id) => new Proto.ID(id.Value);
      public override string ToString() => Value;
    }

    public new ID Id => new ID(base.Id.Value);
    public readonly Gfx Graphics;
    public bool IsStorable { get; protected set; } = true;
    public bool CanBeDiscarded { get; protected set; } = true;
    public bool IsWaste { get; protected set; }

    protected ProductProto(ID id, Str strings, Gfx graphics) : base(id, strings) {
      Graphics = graphics;
    }

    public ProductQuantity WithQuantity(int quantity) => new ProductQuantity(this, new Quantity(quantity));
    public ProductQuantity WithQuantity(Quantity quantity) => new ProductQuantity(this, quantity);

    public class Gfx {
      public readonly Option<string> IconPath;

      /// <summary>
      /// Only spritePath is kept, as the icon; the asset path and the three colors are dropped,
      /// though the game uses them to draw the product.
      /// </summary>
      public Gfx(Option<string> assetPath, Option<string> spritePath, ColorRgba meshColor = default, ColorRgba upImageColor = default, ColorRgba downImageColor = default) {
        IconPath = spritePath;
      }
    }
  }

  public enum CountableProductStackingMode { }

  public sealed class CountableProductProto : ProductProto {
    public CountableProductProto(ID id, Str strings, Quantity maxQuantityPerTransportedProduct, bool isStorable, Gfx graphics,
        int sortingPriority = 0, bool isWaste = false, bool canBeOwnedByQuest = false, bool isLink = false,
        ProductProto.ID? bulkId = null, PartialQuantity? unitVolume = null, IEnumerable<Tag> tags = null) : base(id, strings, graphics) {
      IsStorable = isStorable;
      IsWaste = isWaste;
    }

    public CountableProductProto(ID id, Str strings, Gfx graphics, Quantity? maxQuantityPerTransportedProduct = null, bool isTransportable = true)
        : base(id, strings, graphics) { }

    public new sealed class Gfx : ProductProto.Gfx {
      public Gfx(string prefabPath, Option<string> customIconPath, CountableProductStackingMode stackingMode = default, bool useInstancedRendering = false, bool hideInUi = false)
          : base(prefabPath, customIconPath) { }

      public Gfx(string iconPath, string prefabPath, ProductTextures textures) : base(prefabPath, iconPath) { }
    }
  }

  public sealed class LooseProductProto : ProductProto {
    public LooseProductProto(ID id, Str strings, bool isStorable, bool isDiscardable, Gfx gfx, bool canBeOwnedByQuest, bool isLink,
        bool isWaste, bool showExtraRemovalConfirmation, ProductProto.ID? bulkId, Quantity? maxTransportBundle, Quantity unitVolume)
        : base(id, strings, gfx) {
      IsStorable = isStorable;
      CanBeDiscarded = isDiscardable;
      IsWaste = isWaste;
    }

    public new sealed class Gfx : ProductProto.Gfx {
      public Gfx(string pilePrefabPath, string materialPath, bool useRoughPile, ColorRgba pileColor, string pileMaterialOverride, Option<string> customIconPath)
          : base(pilePrefabPath, customIconPath) { }
    }
  }

  public sealed class FluidProductProto : ProductProto {
    public FluidProductProto(ID id, Str strings, bool hasStone, bool hasIron, bool hasCopper, Gfx gfx, bool isWaste = false,
        Quantity? maxTransportBundle = null, IEnumerable<Tag> tags = null) : base(id, strings, gfx) {
      IsWaste = isWaste;
    }

    internal void SetFlags(bool isStorable, bool canBeDiscarded) {
      IsStorable = isStorable;
      CanBeDiscarded = canBeDiscarded;
    }
  }

  /// <summary>A product that has no physical form, such as animals.</summary>
  public class VirtualProductProto : ProductProto {
    public VirtualProductProto(ID id, Str strings, Gfx graphics) : base(id, strings, graphics) { }
  }

  public sealed class FluidProductProtoBuilder {
    private readonly ProtoRegistrator m_registrator;
    public FluidProductProtoBuilder(ProtoRegistrator registrator) { m_registrator = registrator; }

    public State Start(string name, ProductProto.ID id, string description) => new State(m_registrator, name, id, description);

    public sealed class State : ProtoBuilderState<State> {
      private readonly ProductProto.ID m_id;
      private bool m_isStorable = true;
      private bool m_canBeDiscarded = true;
      private bool m_isWaste;
      private Option<string> m_iconPath;

      internal State(ProtoRegistrator registrator, string name, ProductProto.ID id, string description)
          : base(registrator, new LocStr(name)) {
        m_id = id;
      }

      public State SetIsStorable(bool value) { m_isStorable = value; return this; }
      public State SetCanBeDiscarded(bool value) { m_canBeDiscarded = value; return this; }
      public State SetIsWaste(bool value) { m_isWaste = value; return this; }
      /// <summary>
      /// The three color setters store nothing, so the fluid keeps no color, unlike the game, which
      /// shows it in these colors.
      /// </summary>
      public State SetColor(ColorRgba color) => this;
      public State SetTransportColor(ColorRgba color) => this;
      public State SetTransportAccentColor(ColorRgba color) => this;
      public State SetCustomIconPath(string path) { m_iconPath = path; return this; }

      public FluidProductProto BuildAndAdd() {
        var gfx = new ProductProto.Gfx(Option.None, m_iconPath);
        var proto = new FluidProductProto(m_id, Proto.CreateStr(m_id, NameText), false, false, false, gfx, m_isWaste);
        proto.SetFlags(m_isStorable, m_canBeDiscarded);
        return Registrator.PrototypesDb.Add(proto);
      }
    }
  }

  public readonly struct ProductQuantity : IEquatable<ProductQuantity> {
    public readonly ProductProto Product;
    public readonly Quantity Quantity;
    public ProductQuantity(ProductProto product, Quantity quantity) { Product = product; Quantity = quantity; }
    public bool IsEmpty => Product == null || Quantity.IsNotPositive;
    public bool IsNotEmpty => !IsEmpty;
    public bool Equals(ProductQuantity other) => Product == other.Product && Quantity == other.Quantity;
    public override bool Equals(object obj) => obj is ProductQuantity pq && Equals(pq);
    public override int GetHashCode() => HashCode.Combine(Product, Quantity);
    public override string ToString() => $"{Quantity} {Product?.Id}";
  }

  public enum CreateReason { ManualProduction }

  public enum DestroyReason { Spoiled }

  public sealed class ProductStats {
    public Quantity StoredAvailableQuantity { get; private set; }

    public void StoredAvailableQuantityChange(Quantity change, bool isIncrease) {
      StoredAvailableQuantity = isIncrease ? StoredAvailableQuantity + change : StoredAvailableQuantity - change;
    }
  }

  /// <summary>Knows the buffers that offer their products to the whole world.</summary>
  public sealed class AssetManager {
    private readonly List<IProductBuffer> m_globalOutputs = new List<IProductBuffer>();
    public IReadOnlyList<IProductBuffer> GlobalOutputs => m_globalOutputs;

    public void AddGlobalOutput(IProductBuffer buffer, int priority, Option<IEntity> owner) => m_globalOutputs.Add(buffer);
    public void RemoveGlobalOutput(IProductBuffer buffer) => m_globalOutputs.Remove(buffer);
  }

  public interface IProductsManager {
    AssetManager AssetManager { get; }
    ProductStats GetStatsFor(ProductProto product);
    void ProductCreated(ProductProto product, Quantity quantity, CreateReason reason);
    void ProductDestroyed(ProductProto product, Quantity quantity, DestroyReason reason);
  }

  [GlobalDependency(RegistrationMode.AsEverything)]
  public sealed class ProductsManager : IProductsManager {
    private readonly Dictionary<ProductProto, ProductStats> m_stats = new Dictionary<ProductProto, ProductStats>();
    public AssetManager AssetManager { get; } = new AssetManager();

    public ProductStats GetStatsFor(ProductProto product) {
      if (!m_stats.TryGetValue(product, out ProductStats stats)) {
        stats = new ProductStats();
        m_stats.Add(product, stats);
      }
      return stats;
    }

    /// <summary>
    /// Both methods are empty in this stub, so created and destroyed quantities reach no
    /// statistics, unlike the game, which records them.
    /// </summary>
    public void ProductCreated(ProductProto product, Quantity quantity, CreateReason reason) { }
    public void ProductDestroyed(ProductProto product, Quantity quantity, DestroyReason reason) { }
  }
}

namespace Mafi.Core.Economy {
  using Mafi.Core.Products;

  public interface IAssetTransactionManager {
    void StoreProduct(ProductQuantity productQuantity, IEntity origin = null);
    void ClearAndDestroyBuffer(IProductBuffer buffer);
  }

  /// <summary>The world's global storage: stored products are kept here by product.</summary>
  [GlobalDependency(RegistrationMode.AsEverything)]
  public sealed class AssetTransactionManager : IAssetTransactionManager {
    private readonly Dictionary<ProductProto, Quantity> m_stored = new Dictionary<ProductProto, Quantity>();

    public Quantity GetStoredQuantity(ProductProto product) => m_stored.TryGetValue(product, out Quantity q) ? q : Quantity.Zero;

    public void StoreProduct(ProductQuantity productQuantity, IEntity origin = null) {
      if (productQuantity.IsNotEmpty) {
        m_stored[productQuantity.Product] = GetStoredQuantity(productQuantity.Product) + productQuantity.Quantity;
      }
    }

    public void ClearAndDestroyBuffer(IProductBuffer buffer) => buffer.Clear();
  }
}

namespace Mafi.Core.Population {
  using Mafi.Core.Products;

  public sealed class FoodCategoryProto : Proto {
    /// <summary>
    /// The hasHealthBenefit argument is dropped in this stub, though the game keeps it on the
    /// category.
    /// </summary>
    public FoodCategoryProto(ID id, Str strings, bool hasHealthBenefit) : base(id, strings) { }
  }

  public sealed class FoodProto : Proto {
    public readonly ProductProto Product;
    public readonly FoodCategoryProto Category;
    public readonly Fix32 ConsumptionRate;
    public readonly Upoints FoodProvided;

    public FoodProto(ID id, ProductProto product, FoodCategoryProto category, Fix32 consumptionRate, Upoints foodProvided)
        : base(id, CreateStr(id, product.Strings.Name.TranslatedString)) {
      Product = product;
      Category = category;
      ConsumptionRate = consumptionRate;
      FoodProvided = foodProvided;
    }
  }

  public interface IUpointsManager { }

  [GlobalDependency(RegistrationMode.AsEverything)]
  public sealed class UpointsManager : IUpointsManager { }
}

namespace Mafi.Core.Buildings.Farms {
  using Mafi.Core.Prototypes;

  /// <summary>How much a unit of a fertilizer raises a farm's fertility, and up to which fertility.</summary>
  public sealed class FertilizerProductParam : IProtoParam {
    public readonly Percent FertilityPerQuantity;
    public readonly Percent MaxFertility;
    public FertilizerProductParam(Percent fertilityPerQuantity, Percent maxFertility) {
      FertilityPerQuantity = fertilityPerQuantity;
      MaxFertility = maxFertility;
    }
  }
}
