/*
 * Checks with one mod load that protos of each kind reach the ProtosDb: a fluid product, the
 * cannery's ports, a recipe bound to its machine, a food, an animal farm's animal, and an entry in
 * the loader's list of mod protos.
 */
using System.Linq;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Factory.Machines;
using Mafi.Core.Factory.Recipes;
using Mafi.Core.Population;
using Mafi.Core.Ports.Io;
using Mafi.Core.Products;
using Xunit;

namespace LivestockAndAgricultureMOD.Tests {
  public class LoadTests {
    [Fact]
    public void Loading_the_mod_registers_its_protos() {
      var loader = ModTestHost.Load();
      var db = loader.ProtosDb;

      Assert.IsType<FluidProductProto>(db.GetOrThrow<ProductProto>(ModIds.Products.MilkFluid));
      var cannery = db.GetOrThrow<MachineProto>(ModIds.Buildings.Cannery);
      // Joining the port names checks both which ports exist and their order: inputs A to D and
      // outputs E to H.
      Assert.Equal("ABCD", string.Concat(cannery.InputPorts.Select(p => p.Name)));
      Assert.Equal("EFGH", string.Concat(cannery.OutputPorts.Select(p => p.Name)));
      Assert.Equal('@', cannery.Layout.Ports.Single(p => p.Name == 'D').Spec.Shape.LayoutChar);
      var recipe = db.GetOrThrow<RecipeProto>(ModIds.Recipes.GarmentRecipe);
      Assert.Same(db.GetOrThrow<MachineProto>(ModIds.Buildings.GarmentFactory), recipe.Machine);
      Assert.Contains(db.All<FoodProto>(), f => f.Product.Id == ModIds.Products.Clothing);
      Assert.Equal(ModIds.Products.Cow, db.GetOrThrow<AnimalFarmProto>(ModIds.Buildings.CattleFarm).Animal.Id);
      Assert.Contains(loader.ModProtos, p => p.Id == ModIds.Buildings.FuelRefinery);
    }
  }
}
