/*
 * Adds a fuel refinery machine and two recipes for it to the game's prototype database.
 * RegisterData adds the machine before its recipes. The recipe step fetches the machine by id with
 * GetOrThrow, which throws if that id is not yet in the database. Recipes attach their inputs and
 * outputs to the layout's ports by letter.
 */
using System.Linq;
using Mafi;
using Mafi.Core.Mods;  // IModData, ProtoRegistrator
using Mafi.Core.Prototypes;
using Mafi.Core.Factory.Machines;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD.Buildings
{
    internal class FuelRefineryData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            ProtosDb db = registrator.PrototypesDb;
            RegisterFuelRefineryMachine(registrator, db);
            RegisterFuelRefineryRecipes(registrator, db);
        }
        /// <summary>
        /// The port letters in the layout ("A", "B", "D", "E") are the strings the recipes pass to
        /// AddInput and AddOutput, so renaming a port here breaks those recipes.
        /// </summary>
        private void RegisterFuelRefineryMachine(ProtoRegistrator registrator, ProtosDb db)
        {
            MachineProto proto = registrator
                .MachineProtoBuilder.Start(ModTranslation.Get("Fuel Refinery"), ModIds.Buildings.FuelRefinery, "name of a machine")
                .Description(ModTranslation.Get("Converts fish oil and ethanol into diesel fuel"), ModTranslation.Get("Utilizes bio-based materials to produce clean diesel"))
                .SetCost(Mafi.Base.Costs.Machines.ChemicalPlant)
                .SetElectricityConsumption(200.Kw())
                .SetCategories(Mafi.Base.Ids.ToolbarCategories.Production)
                .SetLayout("   [3][3][3][3][3][3]   ",
                              "A@>[4][4][4][4][4][4]>D@",
                              "   [4][4][4][4][4][4]   ",
                              "B@>[4][4][4][4][4][4]>E#",
                              "   [3][3][3][3][3][3]   ")

                .SetPrefabPath("Assets/Base/Machines/Infrastructure/BricksMaker.prefab") 
                .SetCustomIconPath("LivestockAndAgricultureMOD/AFR.png")
                .BuildAndAdd();
        }
        private void RegisterFuelRefineryRecipes(ProtoRegistrator registrator, ProtosDb db)
        {
            // Each of these lookups throws if its id is absent. The fish oil product and the
            // advanced fertilizer must already be in the database when this runs.
            MachineProto FuelRefinery = db.GetOrThrow<MachineProto>(ModIds.Buildings.FuelRefinery);
            ProductProto fishOil = db.GetOrThrow<ProductProto>(FishOilId.FishOil);
            ProductProto ethanol = db.GetOrThrow<ProductProto>(Mafi.Base.Ids.Products.Ethanol);
            ProductProto diesel = db.GetOrThrow<ProductProto>(Mafi.Base.Ids.Products.Diesel);
            // One cycle turns 4 fish oil and 2 ethanol into 3 diesel in 30 seconds, so a machine
            // running nonstop makes 6 diesel per minute.
            registrator.RecipeProtoBuilder.Start(ModTranslation.Get("Diesel from Fish Oil"), ModIds.Recipes.DieselFromFishOil, FuelRefinery)
                .AddInput("A", fishOil, 4.Quantity())
                .AddInput("B", ethanol, 2.Quantity())
                .SetDuration(30.Seconds())
                .AddOutput("D", diesel, 3.Quantity())
                .BuildAndAdd();
            ProductProto fertilizerOrganic = db.GetOrThrow<ProductProto>(Mafi.Base.Ids.Products.FertilizerOrganic);
            ProductProto advancedOrganicFertilizer = db.GetOrThrow<ProductProto>(ModIds.Products.AdvancedOrganicFertilizer);
            ProductProto fertilizerChemical = db.GetOrThrow<ProductProto>(Mafi.Base.Ids.Products.FertilizerChemical);
            // One cycle turns 8 organic and 4 advanced fertilizer into 12 chemical fertilizer in
            // 20 seconds. That is 36 per minute, and the output equals the combined input
            // quantity.
            registrator.RecipeProtoBuilder.Start(ModTranslation.Get("Fertilizer from Organic Mix"), ModIds.Recipes.FertilizerFromOrganicMix, FuelRefinery)
                .AddInput("A", fertilizerOrganic, 8.Quantity())
                .AddInput("B", advancedOrganicFertilizer, 4.Quantity())
                .SetDuration(20.Seconds())
                .AddOutput("D", fertilizerChemical, 12.Quantity())
                .BuildAndAdd();
        }
    }
}
