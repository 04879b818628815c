/*
 * Pins the mod's registered protos to exact expected values. These cover product kinds and params,
 * machine ports, costs, power, categories and graphics, every recipe, foods per category, the
 * settlement market, animal farm tiers and the Settlement2 trades. Small formatters turn protos
 * into compact strings so one Assert.Equal compares a whole table, which makes both contents and
 * registration order part of the check.
 */
using System.Linq;
using LivestockAndAgricultureMOD.World;
using Mafi;
using Mafi.Base;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Buildings.Settlements;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Factory.Machines;
using Mafi.Core.Factory.Recipes;
using Mafi.Core.Mods;
using Mafi.Core.Population;
using Mafi.Core.Ports.Io;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Core.World.Entities;
using Xunit;

namespace LivestockAndAgricultureMOD.Tests {
  public class RegistrationTests {
    /// <summary>
    /// Replace removes the two prefixes anywhere in the text, so for example Livestock_Cannery
    /// becomes Cannery.
    /// </summary>
    private static string Short(object id) => id.ToString().Replace("Livestock_", "").Replace("ToolbarCategory_", "");

    /// <summary>
    /// Ports are sorted by name and each is written as name, layout char, then '&gt;' for input or
    /// '&lt;' for output. For example, input port A with char '#' reads A#&gt;.
    /// </summary>
    private static string Ports(LayoutEntityProto p) =>
      string.Join(" ", p.Layout.Ports.OrderBy(x => x.Name).Select(x => $"{x.Name}{x.Spec.Shape.LayoutChar}{(x.Type == IoPortType.Input ? '>' : '<')}"));

    /// <summary>
    /// Price.Single() throws unless the price has exactly one product, so each proto checked here
    /// must cost one product. The market, for example, reads 40 ConstructionParts 2 2.
    /// </summary>
    private static string Costs(LayoutEntityProto p) => $"{p.Costs.Price.Single()} {p.Costs.Workers} {p.Costs.Maintenance.MaintenancePerMonth.Value}";

    [Fact]
    public void Products_have_their_kind_flags_icon_and_fertilizer_param() {
      var db = ModTestHost.Load().ProtosDb;
      // Each row pairs a proto type with space-separated names; each name, prefixed with
      // Livestock_, must have exactly that type.
      foreach (var (kind, ids) in new[] {
          (typeof(FluidProductProto), "MilkFluid FishOil Pesticide AdvancedOrganicFertilizer"),
          (typeof(LooseProductProto), "FishScales AdvancedAnimalFeed"),
          (typeof(CountableProductProto), "Anchovies Sardines Mackerel Cod Tuna Swordfish RawFish FoodCanEmpty FoodCanFish FoodCanFruit " +
            "FoodCanVegetables FoodCanPack Clothing Cowhide CattleByproducts"),
          (typeof(VirtualProductProto), "Cow DairyCow") }) {
        foreach (string id in ids.Split(' ')) {
          Assert.IsType(kind, db.GetOrThrow<ProductProto>(new Proto.ID("Livestock_" + id)));
        }
      }
      // Milk and fish oil must be storable, not discardable and not waste, with icons under the
      // mod's folder.
      foreach (var (id, icon) in new[] { (ModIds.Products.MilkFluid, "milk"), (FishOilId.FishOil, "FishOil") }) {
        var fluid = db.GetOrThrow<FluidProductProto>(id);
        Assert.Equal((true, false, false), (fluid.IsStorable, fluid.CanBeDiscarded, fluid.IsWaste));
        Assert.Equal($"LivestockAndAgricultureMOD/{icon}.png", fluid.Graphics.IconPath.Value);
      }
      var param = db.GetOrThrow<ProductProto>(ModIds.Products.AdvancedOrganicFertilizer).GetParam<FertilizerProductParam>().Value;
      Assert.Equal((3.Percent(), 150.Percent()), (param.FertilityPerQuantity, param.MaxFertility));
    }

    [Fact]
    public void Machines_and_recipes_are_registered_and_recipes_use_ports_of_their_machine() {
      var loader = ModTestHost.Load();
      string machine(string id) {
        var m = loader.ProtosDb.GetOrThrow<MachineProto>(new Proto.ID("Livestock_" + id));
        return $"{id}: {Ports(m)}, {Costs(m)}, {m.ElectricityConsumed.Kw} kW, {string.Join(" ", m.Graphics.Categories.Select(c => Short(c.Category.Id)))}, " +
          $"{m.Graphics.PrefabPath.Replace("Assets/Base/Machines/", "")}, {m.Graphics.CustomIconPath.Value}";
      }
      // ReplaceLineEndings normalises the verbatim string to match the newline join below whatever
      // line endings the source file has.
      Assert.Equal(@"Cannery: A#> B#> C~> D@> E#< F#< G~< H@<, 20 ConstructionParts 4 2, 100 kW, MachinesFood, Infrastructure/BricksMaker.prefab, LivestockAndAgricultureMOD/Cannery.png
FuelRefinery: A@> B@> D@< E#<, 40 ConstructionParts 6 4, 200 kW, Production, Infrastructure/BricksMaker.prefab, LivestockAndAgricultureMOD/AFR.png
Meatworks: A#> B#> C#> D#< E#< F~< G@<, 20 ConstructionParts 4 2, 1 kW, Waste_Solid MachinesFood, Infrastructure/BricksMaker.prefab, LivestockAndAgricultureMOD/cattlebyproducts.png
GarmentFactory: A#> B#> C@> X#<, 6 ConstructionParts 1 3, 1 kW, Production_General, Electronics/LensMaker.prefab, LivestockAndAgricultureMOD/CowFZC.png".ReplaceLineEndings("\n"),
        string.Join("\n", new[] { "Cannery", "FuelRefinery", "Meatworks", "GarmentFactory" }.Select(machine)));

      // Each recipe part is written as quantity, short product id and port letters, as in
      // 2Cowhide:A. A whole recipe reads id, machine, duration in seconds, then inputs > outputs.
      string parts(RecipeProto r, bool inputs) => string.Join(" ", (inputs ? r.Inputs : r.Outputs).Select(p => $"{p.Quantity}{Short(p.Product.Id)}:{p.Ports}"));
      var recipes = loader.ModProtos.OfType<RecipeProto>().ToArray();
      // recipes keeps the order of ModProtos, so adding or reordering a recipe registration
      // changes this string.
      Assert.Equal(@"MeatworksRecipe: Meatworks 60 10CattleByproducts:* > 30MeatTrimmings:* 10Cowhide:*
GarmentRecipe: GarmentFactory 30 2Cowhide:A 1Iron:B 1FuelGas:C > 1Clothing:X
EmptyCanProductionIron: AssemblyManual 40 1Iron:* > 1FoodCanEmpty:*
EmptyCanProductionSteel: AssemblyElectrifiedT2 30 1Steel:* > 1FoodCanEmpty:*
EmptyCanProductionAluminum: AssemblyRoboticT2 20 1Aluminum:* > 1FoodCanEmpty:*
CannedFishFromAnchovies: Cannery 15 12Anchovies:A 1FoodCanEmpty:B > 1FoodCanFish:E
CannedFishFromSardines: Cannery 15 7Sardines:A 1FoodCanEmpty:B > 1FoodCanFish:E
CannedFishFromRawFish: Cannery 20 10RawFish:A 1FoodCanEmpty:B > 1FoodCanFish:E
RawFishFromMackerel: Cannery 15 10Mackerel:A > 10RawFish:E 4FishScales:G
RawFishFromCod: Cannery 15 5Cod:A > 5RawFish:E 5FishScales:G
RawFishFromTuna: Cannery 15 2Tuna:A > 10RawFish:E 6FishScales:G 3FishOil:H
RawFishFromSwordfish: Cannery 15 1Swordfish:A > 8RawFish:E 8FishScales:G 4FishOil:H
CannedFruitProduction: Cannery 30 10Fruit:A 3FoodCanEmpty:B > 3FoodCanFruit:E
CannedVegetablesProduction: Cannery 30 10Vegetables:A 3FoodCanEmpty:B > 3FoodCanVegetables:E
AntibioticsFromFishOil: ChemicalPlant2 60 6FishOil:* 2Biomass:* > 2Antibiotics:*
AdvancedAnimalFeedProduction: Cannery 30 2FishOil:D 5AnimalFeed:C > 6AdvancedAnimalFeed:G
PesticideProduction: Cannery 20 3FishOil:D > 2Pesticide:H
AdvancedFertilizerProduction: Cannery 40 5FishScales:C 2FishOil:D > 4AdvancedOrganicFertilizer:H
FoodCanPackT1: AssemblyElectrifiedT2 40 5FoodCanFish:* 5FoodCanFruit:* 5FoodCanVegetables:* > 1FoodCanPack:*
FoodCanPackT2: AssemblyRoboticT1 20 5FoodCanFish:* 5FoodCanFruit:* 1FoodCanVegetables:* > 5FoodCanPack:*
FoodCanPackT3: AssemblyRoboticT2 10 5FoodCanFish:* 5FoodCanFruit:* 5FoodCanVegetables:* > 1FoodCanPack:*
DieselFromFishOil: FuelRefinery 30 4FishOil:A 2Ethanol:B > 3Diesel:D
FertilizerFromOrganicMix: FuelRefinery 20 8FertilizerOrganic:A 4AdvancedOrganicFertilizer:B > 12FertilizerChemical:D".ReplaceLineEndings("\n"),
        string.Join("\n", recipes.Select(r => $"{Short(r.Id)}: {Short(r.Machine.Id)} {r.Duration.Seconds} {parts(r, true)} > {parts(r, false)}")));

      // Each port letter of a part must name a port on the matching side of the recipe's machine,
      // and the value * skips the check. For example, GarmentRecipe's output X passes because
      // GarmentFactory has output port X.
      foreach (RecipeProto r in recipes) {
        foreach (var (part, ports) in r.Inputs.Select(p => (p, r.Machine.InputPorts)).Concat(r.Outputs.Select(p => (p, r.Machine.OutputPorts)))) {
          Assert.True(part.Ports == "*" || part.Ports.All(c => ports.Any(p => p.Name == c)), $"{r.Id} uses port {part.Ports}");
        }
      }
    }

    [Fact]
    public void Foods_are_in_vitamins_and_apparel_with_the_config_rates() {
      var loader = ModTestHost.Load();
      // Lists the mod's foods in one category, in registration order, as product:rate/upoints.
      string foods(Proto.ID category) => string.Join(" ", loader.ModProtos.OfType<FoodProto>()
        .Where(f => f.Category == loader.ProtosDb.GetOrThrow<FoodCategoryProto>(category))
        .Select(f => $"{Short(f.Product.Id)}:{f.ConsumptionRate}/{f.FoodProvided.Value}"));
      // The expectations come from LivestockConfig, so changing a rate there needs no edit here.
      // Canned packs share milk's rates and cans share clothing's.
      string milk = $"{LivestockConfig.MilkConsumptionRate}/{LivestockConfig.MilkUpoints}";
      string apparel = $"{LivestockConfig.ClothingConsumptionRate}/{LivestockConfig.ClothingUpoints}";
      Assert.Equal($"MilkFluid:{milk} FoodCanPack:{milk}", foods(Ids.FoodCategories.Vitamins));
      Assert.Equal($"Clothing:{apparel} FoodCanFish:{apparel} FoodCanFruit:{apparel} FoodCanVegetables:{apparel}",
        foods(ModIds.Categories.ApparelCategory));
    }

    [Fact]
    public void Settlement_food_module_has_its_layout_ports_costs_capacity_and_category() {
      var market = ModTestHost.Load().ProtosDb.GetOrThrow<SettlementFoodModuleProto>(ModIds.Buildings.SettlementFoodModule);
      // The market is 11 by 7 by 4 tiles and is placed on settlement paths. It has three buffers
      // of 500 each and sits in the Housing toolbar category.
      Assert.Equal(new RelTile3i(11, 7, 4), market.Layout.Size);
      Assert.Equal(Ids.TerrainTileSurfaces.SettlementPaths, market.Layout.LayoutParams.CustomPlacementSurface);
      Assert.Equal("A~> B#> C@> D@>", Ports(market));
      Assert.Equal("40 ConstructionParts 2 2", Costs(market));
      Assert.Equal((3, 500), (market.SlotsCount, market.CapacityPerBuffer.Value));
      Assert.Equal(Ids.ToolbarCategories.Housing, market.Graphics.Categories.Single().Category.Id);
    }

    [Fact]
    public void Animal_farms_tier_1_upgrade_to_tier_2() {
      // Counting log lines first limits the failure check to lines written by this load.
      int logged = Log.Lines.Count;
      var db = ModTestHost.Load().ProtosDb;
      Assert.DoesNotContain(Log.Lines.Skip(logged), l => l.Contains("Failed to register farm upgrades"));
      foreach (var (t1, t2, animal, output) in new[] {
          (ModIds.Buildings.CattleFarm, ModIds.Buildings.CattleFarmT2, ModIds.Products.Cow, ModIds.Products.CattleByproducts),
          (ModIds.Buildings.DairyCowFarm, ModIds.Buildings.DairyCowFarmT2, ModIds.Products.DairyCow, ModIds.Products.MilkFluid) }) {
        var farm1 = db.GetOrThrow<AnimalFarmProto>(t1);
        var farm2 = db.GetOrThrow<AnimalFarmProto>(t2);
        // Tier links must point both ways between the same proto objects, with UI numbers 1 and 2.
        Assert.Same(farm2, farm1.TierData.NextTier.Value);
        Assert.Same(farm1, farm2.TierData.PreviousTier.Value);
        Assert.Equal((1, 2), (farm1.TierData.TierNumberForUi, farm2.TierData.TierNumberForUi));
        foreach (var farm in new[] { farm1, farm2 }) {
          Assert.Equal((animal, output), (farm.Animal.Id, farm.OutputProduct.Id));
          // Both tiers share the animal, the output and the two feeds, in this order.
          Assert.Equal("AnimalFeed AdvancedAnimalFeed", string.Join(" ", farm.FoodProducts.Select(p => Short(p.Id))));
        }
      }
    }

    [Fact]
    public void Cow_and_dairy_cow_trades_are_appended_to_settlement2_once() {
      var db = ModTestHost.Load().ProtosDb;
      // Registering the trade data a second time on the loaded db must still leave one cow trade
      // and one dairy cow trade after the iron one.
      new ProtoRegistrator(db).RegisterData<DairyCowTradeWorldData>();
      var trades = db.GetOrThrow<WorldMapVillageProto>(Ids.World.Settlement2).QuickTrades
        .Select(t => $"{t.ProductToBuy.Quantity} {Short(t.ProductToBuy.Product.Id)} for {t.ProductToPayWith}");
      Assert.Equal("20 Iron for 5 ConstructionParts2, 10 Cow for 30 ConstructionParts2, 10 DairyCow for 30 ConstructionParts2",
        string.Join(", ", trades));
    }
  }
}
