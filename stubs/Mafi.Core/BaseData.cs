// Stand-in of the host game, so that the mod can run here: the game's own ids, costs and
// registrations (base data), which the host runs before the mod.
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Factory.Machines;
using Mafi.Core.Mods;
using Mafi.Core.Population;
using Mafi.Core.Ports.Io;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Core.Terrain;
using Mafi.Core.World.Entities;
using Mafi.Core.World.QuickTrade;
using P = Mafi.Base.Ids.Products;

namespace Mafi.Core.Terrain {
  public sealed class TerrainTileSurfaceProto : Proto {
    public TerrainTileSurfaceProto(ID id, Str strings) : base(id, strings) { }
  }
}

namespace Mafi.Base.Prototypes.Products {

  public static class ProductBuilder {
    /// <summary>The prefab of a box product.</summary>
    public static readonly string Box = "Assets/Base/Products/Countable/Box.prefab";
  }

  public sealed class ProductTextures {
    /// <summary>
    /// This stub drops all three texture paths and keeps nothing, whereas the game's
    /// ProductTextures holds them so that the product is drawn with those textures.
    /// </summary>
    public ProductTextures(string albedoPath, string normalsPath, string smoothMetalPath) { }
  }
}

namespace Mafi.Base {

  public static class Ids {
    public static class Products {
      public static readonly ProductProto.ID Iron = new ProductProto.ID("Iron");
      public static readonly ProductProto.ID Steel = new ProductProto.ID("Steel");
      public static readonly ProductProto.ID Aluminum = new ProductProto.ID("Aluminum");
      public static readonly ProductProto.ID ConstructionParts = new ProductProto.ID("ConstructionParts");
      public static readonly ProductProto.ID ConstructionParts2 = new ProductProto.ID("ConstructionParts2");
      public static readonly ProductProto.ID MaintenanceT1 = new ProductProto.ID("MaintenanceT1");
      public static readonly ProductProto.ID Antibiotics = new ProductProto.ID("Antibiotics");
      public static readonly ProductProto.ID MeatTrimmings = new ProductProto.ID("MeatTrimmings");
      public static readonly ProductProto.ID Fruit = new ProductProto.ID("Fruit");
      public static readonly ProductProto.ID Vegetables = new ProductProto.ID("Vegetables");
      public static readonly ProductProto.ID Biomass = new ProductProto.ID("Biomass");
      public static readonly ProductProto.ID AnimalFeed = new ProductProto.ID("AnimalFeed");
      public static readonly ProductProto.ID Water = new ProductProto.ID("Water");
      public static readonly ProductProto.ID Ethanol = new ProductProto.ID("Ethanol");
      public static readonly ProductProto.ID Diesel = new ProductProto.ID("Diesel");
      public static readonly ProductProto.ID FuelGas = new ProductProto.ID("FuelGas");
      public static readonly ProductProto.ID FertilizerOrganic = new ProductProto.ID("FertilizerOrganic");
      public static readonly ProductProto.ID FertilizerChemical = new ProductProto.ID("FertilizerChemical");
    }

    public static class Machines {
      public static readonly MachineProto.ID AssemblyManual = new MachineProto.ID("AssemblyManual");
      public static readonly MachineProto.ID AssemblyElectrifiedT2 = new MachineProto.ID("AssemblyElectrifiedT2");
      public static readonly MachineProto.ID AssemblyRoboticT1 = new MachineProto.ID("AssemblyRoboticT1");
      public static readonly MachineProto.ID AssemblyRoboticT2 = new MachineProto.ID("AssemblyRoboticT2");
      public static readonly MachineProto.ID ChemicalPlant2 = new MachineProto.ID("ChemicalPlant2");
    }

    public static class FoodCategories {
      public static readonly Proto.ID Vitamins = new Proto.ID("FoodCategory_Vitamins");
    }

    public static class World {
      public static readonly Proto.ID Settlement2 = new Proto.ID("Settlement2");
    }

    public static class ToolbarCategories {
      public static readonly Proto.ID Production = new Proto.ID("ToolbarCategory_Production");
      public static readonly Proto.ID Production_General = new Proto.ID("ToolbarCategory_Production_General");
      public static readonly Proto.ID MachinesFood = new Proto.ID("ToolbarCategory_MachinesFood");
      public static readonly Proto.ID Waste_Solid = new Proto.ID("ToolbarCategory_Waste_Solid");
      public static readonly Proto.ID Housing = new Proto.ID("ToolbarCategory_Housing");
    }

    public static class TerrainTileSurfaces {
      public static readonly Proto.ID SettlementPaths = new Proto.ID("SettlementPaths");
    }
  }

  public static class Costs {
    public static class Machines {
      public static readonly EntityCostsTpl Shredder = new EntityCostsTpl.Builder().CP(20).MaintenanceT1(2).Workers(4);
      public static readonly EntityCostsTpl ChemicalPlant = new EntityCostsTpl.Builder().CP(40).MaintenanceT1(4).Workers(6);
    }
  }

  /// <summary>The game's own registrations that the mod builds on.</summary>
  public static class BaseData {
    /// <summary>
    /// This stub registers only the protos below, using each product's id as its name and one
    /// generic prefab per product kind; the game's base data registers its full set of products,
    /// machines and buildings, each with its own strings and graphics.
    /// </summary>
    public static void Register(ProtoRegistrator registrator) {
      ProtosDb db = registrator.PrototypesDb;
      foreach (char shape in "#~@") {
        var id = new Proto.ID("PortShape_" + shape);
        db.Add(new IoPortShapeProto(id, Proto.CreateStr(id, shape.ToString()), shape));
      }
      foreach (Proto.ID id in new[] { Ids.ToolbarCategories.Production, Ids.ToolbarCategories.Production_General, Ids.ToolbarCategories.MachinesFood,
          Ids.ToolbarCategories.Waste_Solid, Ids.ToolbarCategories.Housing }) {
        db.Add(new ToolbarCategoryProto(id, Proto.CreateStr(id, id.Value)));
      }
      db.Add(new TerrainTileSurfaceProto(Ids.TerrainTileSurfaces.SettlementPaths, Proto.CreateStr(Ids.TerrainTileSurfaces.SettlementPaths, "Settlement paths")));

      foreach (var id in new[] { P.Iron, P.Steel, P.Aluminum, P.ConstructionParts, P.ConstructionParts2, P.MaintenanceT1, P.Antibiotics, P.MeatTrimmings }) {
        db.Add(new CountableProductProto(id, Proto.CreateStr(id, id.Value), 1.Quantity(), true, new CountableProductProto.Gfx("Assets/Base/Products/Countable.prefab", Option.None)));
      }
      foreach (var id in new[] { P.Fruit, P.Vegetables, P.Biomass, P.AnimalFeed }) {
        db.Add(new LooseProductProto(id, Proto.CreateStr(id, id.Value), true, true, new LooseProductProto.Gfx("Assets/Base/Products/Loose.prefab", "", false, default, null, Option.None),
          false, false, false, false, null, null, 1.Quantity()));
      }
      foreach (var id in new[] { P.Water, P.Ethanol, P.Diesel, P.FuelGas, P.FertilizerOrganic, P.FertilizerChemical }) {
        db.Add(new FluidProductProto(id, Proto.CreateStr(id, id.Value), false, false, false, new ProductProto.Gfx(Option.None, Option.None)));
      }

      foreach (var id in new[] { Ids.Machines.AssemblyManual, Ids.Machines.AssemblyElectrifiedT2, Ids.Machines.AssemblyRoboticT1, Ids.Machines.AssemblyRoboticT2 }) {
        // Here all four assembly machines share the shredder's costs, the Production category and
        // one layout, whereas in the game each assembly machine has its own costs and layout.
        registrator.MachineProtoBuilder.Start(id.Value, id, "").SetCost(Costs.Machines.Shredder).SetCategories(Ids.ToolbarCategories.Production)
          .SetLayout("A#>[2][2][2]>X#", "B#>[2][2][2]>Y#", "C#>[2][2][2]   ").BuildAndAdd();
      }
      registrator.MachineProtoBuilder.Start("Chemical plant II", Ids.Machines.ChemicalPlant2, "").SetCost(Costs.Machines.ChemicalPlant)
        .SetCategories(Ids.ToolbarCategories.Production).SetLayout("A@>[3][3][3]>X@", "B~>[3][3][3]>Y#", "C@>[3][3][3]>Z@").BuildAndAdd();

      db.Add(new FoodCategoryProto(Ids.FoodCategories.Vitamins, Proto.CreateStr(Ids.FoodCategories.Vitamins, "Vitamins"), true));
      db.Add(new FoodProto(new Proto.ID("Food_Fruit"), db.GetOrThrow<ProductProto>(P.Fruit), db.GetOrThrow<FoodCategoryProto>(Ids.FoodCategories.Vitamins),
        Fix32.FromInt(100), Fix32.One.Upoints()));

      var ironTrade = db.Add(new QuickTradePairProto(new Proto.ID("Trade_Iron_For_CP2"), db.GetOrThrow<ProductProto>(P.Iron).WithQuantity(20),
        db.GetOrThrow<ProductProto>(P.ConstructionParts2).WithQuantity(5), 0.5.Upoints(), 16, 1, 2, 5.Minutes(), 125.Percent(), 100.Percent(), false));
      db.Add(new WorldMapVillageProto(Ids.World.Settlement2, Proto.CreateStr(Ids.World.Settlement2, "Settlement 2"), ImmutableArray.Create(ironTrade)));

      var costs = new EntityCostsTpl.Builder().CP(10).Workers(2);
      addFarm(registrator, "FarmT1", "Farm", false, costs);
      addFarm(registrator, "GreenhouseT1", "Greenhouse", true, costs);
      addFarm(registrator, "GreenhouseT2", "Greenhouse II", true, costs);
    }

    private static void addFarm(ProtoRegistrator registrator, string id, string name, bool isGreenhouse, EntityCostsTpl costs) {
      var protoId = new Proto.ID(id);
      var layout = registrator.LayoutParser.ParseLayoutOrThrow(new EntityLayoutParams(), "A@>[2][2][2][2]", "   [2][2][2][2]", "   [2][2][2][2]");
      registrator.PrototypesDb.Add(new FarmProto(protoId, Proto.CreateStr(protoId, name), layout, costs.MapToEntityCosts(registrator),
        new LayoutEntityProto.Gfx("Assets/Base/Buildings/Farm.prefab"), isGreenhouse, registrator.PrototypesDb.GetOrThrow<ProductProto>(Ids.Products.Water)));
    }
  }
}
