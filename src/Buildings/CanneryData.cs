/*
 * Registers a cannery machine and the recipes around it. Base assembly machines turn metals into
 * empty cans. The cannery fills those cans with fish, fruit or vegetables, and it also splits
 * whole fish into raw fish, scales and oil. Those byproducts feed further cannery and chemical
 * plant recipes. Assembly machines then bundle the three canned foods into packs. RegisterData
 * runs the steps in a fixed order because the later steps look up the cannery prototype by id in
 * the shared prototype database. Cannery recipes name the machine's lettered layout ports, while
 * recipes on base machines use "*".
 */
using Mafi;
using Mafi.Base;
using Mafi.Core.Factory.Machines;
using Mafi.Core.Mods;

namespace LivestockAndAgricultureMOD.Buildings
{
    /// <summary>
    /// Holds no state. Each helper receives the same registrator and prototype database from
    /// RegisterData and adds its protos directly through the registrator's builders.
    /// </summary>
    internal class CanneryData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            var db = registrator.PrototypesDb;

            // This must run first: RegisterFishProcessingRecipes and RegisterFishByproductRecipes
            // fetch ModIds.Buildings.Cannery with GetOrThrow, so the machine has to be in the
            // database before they run.
            RegisterCanneryMachine(registrator, db);
            RegisterEmptyCanRecipes(registrator, db);
            RegisterFishProcessingRecipes(registrator, db);
            RegisterFishByproductRecipes(registrator, db);
            RegisterCanPackRecipes(registrator, db);
        }

        private void RegisterCanneryMachine(ProtoRegistrator registrator, Mafi.Core.Prototypes.ProtosDb db)
        {
            var protoBuilderState = registrator.MachineProtoBuilder
                .Start(ModTranslation.Get("Cannery"), ModIds.Buildings.Cannery, "name of a machine");

            // Cost is taken from the base Shredder's cost. The layout places input ports A–D on
            // the left edge and output ports E–H on the right, with the arrows pointing into and
            // out of the body. The cannery recipes below address these letters, so renaming or
            // removing a port letter here breaks them. The display model reuses the base bricks
            // maker prefab, and the icon is a custom image.
            protoBuilderState.Description(
                    ModTranslation.Get("Processes fresh fish and seals them in cans"),
                    ModTranslation.Get("Provides sustainable and storable food source for your population")
                )
                .SetCost(Mafi.Base.Costs.Machines.Shredder, false)
                .SetElectricityConsumption(100.Kw())
                .SetCategories(
                    Mafi.Base.Ids.ToolbarCategories.MachinesFood
                )
                .SetLayout(
                    "   [3][3][3][3][3][3]   ",
                    "A#>[4][4][4][4][4][4]>E#",
                    "B#>[4][4][4][4][4][4]>F#",
                    "C~>[4][4][4][4][4][4]>G~",
                    "D@>[4][4][4][4][4][4]>H@",
                    "   [3][3][3][3][3][3]   "
                )
                .SetPrefabPath("Assets/Base/Machines/Infrastructure/BricksMaker.prefab")
                .SetCustomIconPath("LivestockAndAgricultureMOD/Cannery.png")
                .BuildAndAdd();
        }

        private void RegisterEmptyCanRecipes(ProtoRegistrator registrator, Mafi.Core.Prototypes.ProtosDb db)
        {
            // Each tier of empty-can recipe is bound to a different base assembly machine: manual,
            // electrified T2 and robotic T2.
            var t1 = db.GetOrThrow<MachineProto>(Mafi.Base.Ids.Machines.AssemblyManual);
            var t3 = db.GetOrThrow<MachineProto>(Mafi.Base.Ids.Machines.AssemblyElectrifiedT2);
            var t5 = db.GetOrThrow<MachineProto>(Mafi.Base.Ids.Machines.AssemblyRoboticT2);

            // "*" lets the recipe use any suitable port of the base machine, because this code
            // defines no port letters for that machine.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Empty Can Production T1 (Iron)"),
                ModIds.Recipes.EmptyCanProductionIron, t1)
                .AddInput("*", Mafi.Base.Ids.Products.Iron, 1.Quantity())
                .SetDuration(40.Seconds())
                .AddOutput("*", FoodCanEmptyIds.FoodCanEmpty, 1.Quantity())
                .BuildAndAdd();

            // All three can recipes turn one unit of metal into one can. Only the metal and the
            // duration change: 40, 30 and 20 seconds give 1.5, 2 and 3 cans per minute.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Empty Can Production T3 (Steel)"),
                ModIds.Recipes.EmptyCanProductionSteel, t3)
                .AddInput("*", Mafi.Base.Ids.Products.Steel, 1.Quantity())
                .SetDuration(30.Seconds())
                .AddOutput("*", FoodCanEmptyIds.FoodCanEmpty, 1.Quantity())
                .BuildAndAdd();

            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Empty Can Production T5 (Aluminum)"),
                ModIds.Recipes.EmptyCanProductionAluminum, t5)
                .AddInput("*", Mafi.Base.Ids.Products.Aluminum, 1.Quantity())
                .SetDuration(20.Seconds())
                .AddOutput("*", FoodCanEmptyIds.FoodCanEmpty, 1.Quantity())
                .BuildAndAdd();
        }

        private void RegisterFishProcessingRecipes(ProtoRegistrator registrator, Mafi.Core.Prototypes.ProtosDb db)
        {
            // The empty-can and raw-fish product protos are fetched up front, so both must already
            // be registered, like the cannery itself.
            var cannery = db.GetOrThrow<MachineProto>(ModIds.Buildings.Cannery);

            var foodCanEmpty = db.GetOrThrow<Mafi.Core.Products.ProductProto>(FoodCanEmptyIds.FoodCanEmpty);
            var rawFish = db.GetOrThrow<Mafi.Core.Products.ProductProto>(RawFishIds.RawFish);

            // Fish enters on port A and empty cans on port B, and the filled can leaves on E.
            // Twelve anchovies fill one can, while the sardine recipe below needs only seven.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Canning Anchovies"),
                ModIds.Recipes.CannedFishFromAnchovies, cannery)
                .AddInput("A", Anchovy.Anchovies, 12.Quantity())
                .AddInput("B", foodCanEmpty, 1.Quantity())
                .SetDuration(15.Seconds())
                .AddOutput("E", FoodCanFishIds.FoodCanFish, 1.Quantity())
                .BuildAndAdd();

            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Canning Sardines"),
                ModIds.Recipes.CannedFishFromSardines, cannery)
                .AddInput("A", Sardine.Sardines, 7.Quantity())
                .AddInput("B", foodCanEmpty, 1.Quantity())
                .SetDuration(15.Seconds())
                .AddOutput("E", FoodCanFishIds.FoodCanFish, 1.Quantity())
                .BuildAndAdd();

            // Raw fish is both an output of the processing recipes below and an input here, so the
            // two chains link inside the same machine type: ten raw fish plus one can give one
            // fish can in 20 seconds.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Canning Raw Fish"),
                ModIds.Recipes.CannedFishFromRawFish, cannery)
                .AddInput("A", rawFish, 10.Quantity())
                .AddInput("B", foodCanEmpty, 1.Quantity())
                .SetDuration(20.Seconds())
                .AddOutput("E", FoodCanFishIds.FoodCanFish, 1.Quantity())
                .BuildAndAdd();

            // Processing recipes take no cans. Raw fish leaves on E and scales on G, so the two
            // streams come out of separate ports.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Processing Mackerel"),
                ModIds.Recipes.RawFishFromMackerel, cannery)
                .AddInput("A", MackerelIds.Mackerel, 10.Quantity())
                .SetDuration(15.Seconds())
                .AddOutput("E", rawFish, 10.Quantity())
                .AddOutput("G", FishScalesId.FishScales, 4.Quantity())
                .BuildAndAdd();

            // Cod yields raw fish one for one, plus an equal count of scales.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Processing Cod"),
                ModIds.Recipes.RawFishFromCod, cannery)
                .AddInput("A", CodIds.Cod, 5.Quantity())
                .SetDuration(15.Seconds())
                .AddOutput("E", rawFish, 5.Quantity())
                .AddOutput("G", FishScalesId.FishScales, 5.Quantity())
                .BuildAndAdd();

            // Tuna is the first recipe to produce oil, on port H. Two tuna give ten raw fish,
            // which is exactly one "Canning Raw Fish" batch, plus six scales and three oil.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Processing Tuna"),
                ModIds.Recipes.RawFishFromTuna, cannery)
                .AddInput("A", TunaIds.Tuna, 2.Quantity())
                .SetDuration(15.Seconds())
                .AddOutput("E", rawFish, 10.Quantity())
                .AddOutput("G", FishScalesId.FishScales, 6.Quantity())
                .AddOutput("H", FishOilId.FishOil, 3.Quantity())
                .BuildAndAdd();

            // One swordfish gives eight raw fish, eight scales and four oil, so it is short of a
            // full ten-fish canning batch.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Processing Swordfish"),
                ModIds.Recipes.RawFishFromSwordfish, cannery)
                .AddInput("A", SwordfishIds.Swordfish, 1.Quantity())
                .SetDuration(15.Seconds())
                .AddOutput("E", rawFish, 8.Quantity())
                .AddOutput("G", FishScalesId.FishScales, 8.Quantity())
                .AddOutput("H", FishOilId.FishOil, 4.Quantity())
                .BuildAndAdd();

            // Despite its name, this variable holds the base game's Fruit product, which is the
            // raw input to the fruit canning recipe.
            var foodCanFruit = db.GetOrThrow<Mafi.Core.Products.ProductProto>(Mafi.Base.Ids.Products.Fruit);
            // Unlike the fish recipes, this batch uses three empty cans: ten fruit plus three cans
            // give three fruit cans in 30 seconds.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Canning Fruit"),
                ModIds.Recipes.CannedFruitProduction, cannery)
                .AddInput("A", foodCanFruit, 10.Quantity())
                .AddInput("B", foodCanEmpty, 3.Quantity())
                .SetDuration(30.Seconds())
                .AddOutput("E", FoodCanFruitIds.FoodCanFruit, 3.Quantity())
                .BuildAndAdd();

            var vegetables = db.GetOrThrow<Mafi.Core.Products.ProductProto>(Mafi.Base.Ids.Products.Vegetables);
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Canning Vegetables"),
                ModIds.Recipes.CannedVegetablesProduction, cannery)
                .AddInput("A", vegetables, 10.Quantity())
                .AddInput("B", foodCanEmpty, 3.Quantity())
                .SetDuration(30.Seconds())
                .AddOutput("E", FoodCanVegetablesId.FoodCanVegetables, 3.Quantity())
                .BuildAndAdd();
        }

        private void RegisterFishByproductRecipes(ProtoRegistrator registrator, Mafi.Core.Prototypes.ProtosDb db)
        {
            // The antibiotics recipe runs on the base chemical plant 2, while the other byproduct
            // recipes run on the cannery.
            var chemicalPlant2 = db.GetOrThrow<MachineProto>(Mafi.Base.Ids.Machines.ChemicalPlant2);

            var cannery = db.GetOrThrow<MachineProto>(ModIds.Buildings.Cannery);

            // Six fish oil plus two biomass give two antibiotics every 60 seconds. The "*" ports
            // leave port choice to the chemical plant.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Antibiotics from Fish Oil"),
                ModIds.Recipes.AntibioticsFromFishOil, chemicalPlant2)
                .AddInput("*", FishOilId.FishOil, 6.Quantity())
                .AddInput("*", Mafi.Base.Ids.Products.Biomass, 2.Quantity())
                .SetDuration(60.Seconds())
                .AddOutput("*", Mafi.Base.Ids.Products.Antibiotics, 2.Quantity())
                .BuildAndAdd();

            var fishOil = db.GetOrThrow<Mafi.Core.Products.ProductProto>(FishOilId.FishOil);
            var fishScale = db.GetOrThrow<Mafi.Core.Products.ProductProto>(FishScalesId.FishScales);
            var animalFeed = db.GetOrThrow<Mafi.Core.Products.ProductProto>(Mafi.Base.Ids.Products.AnimalFeed);

            // Fish oil enters on D and base animal feed on C. Two oil and five feed give six
            // advanced feed, one more unit than the feed put in.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Advanced Animal Feed Production"),
                ModIds.Recipes.AdvancedAnimalFeedProduction, cannery)
                .AddInput("D", fishOil, 2.Quantity())
                .AddInput("C", animalFeed, 5.Quantity())
                .SetDuration(30.Seconds())
                .AddOutput("G", ModIds.Products.AdvancedAnimalFeed, 6.Quantity())
                .BuildAndAdd();

            // Pesticide needs only fish oil: three oil give two pesticide on port H in 20 seconds.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Pesticide Production"),
                ModIds.Recipes.PesticideProduction, cannery)
                .AddInput("D", fishOil, 3.Quantity())
                .SetDuration(20.Seconds())
                .AddOutput("H", ModIds.Products.Pesticide, 2.Quantity())
                .BuildAndAdd();

            // Combines both fish byproducts: five scales on C and two oil on D give four
            // fertilizer on H. Together with the two recipes above, this is where fish oil from
            // tuna and swordfish is consumed.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Advanced Organic Fertilizer Production"),
                ModIds.Recipes.AdvancedFertilizerProduction, cannery)
                .AddInput("C", fishScale, 5.Quantity())
                .AddInput("D", fishOil, 2.Quantity())
                .SetDuration(40.Seconds())
                .AddOutput("H", ModIds.Products.AdvancedOrganicFertilizer, 4.Quantity())
                .BuildAndAdd();

        }

        private void RegisterCanPackRecipes(ProtoRegistrator registrator, Mafi.Core.Prototypes.ProtosDb db)
        {
            // The variable names do not match the machines: the T1 pack uses electrified T2, the
            // T2 pack uses robotic T1, and the T3 pack uses robotic T2.
            var t1 = db.GetOrThrow<MachineProto>(Mafi.Base.Ids.Machines.AssemblyElectrifiedT2);
            var t3 = db.GetOrThrow<MachineProto>(Mafi.Base.Ids.Machines.AssemblyRoboticT1);
            var t5 = db.GetOrThrow<MachineProto>(Mafi.Base.Ids.Machines.AssemblyRoboticT2);

            // Needs five of each canned food, fifteen cans in all, for one pack in 40 seconds.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Food Can Pack T1"),
                ModIds.Recipes.FoodCanPackT1, t1)
                .AddInput("*", FoodCanFishIds.FoodCanFish, 5.Quantity())
                .AddInput("*", FoodCanFruitIds.FoodCanFruit, 5.Quantity())
                .AddInput("*", FoodCanVegetablesId.FoodCanVegetables, 5.Quantity())
                .SetDuration(40.Seconds())
                .AddOutput("*", FoodCanPackId.FoodCanPack, 1.Quantity())
                .BuildAndAdd();

            // Takes five fish and five fruit cans but only one vegetable can, and gives five packs
            // in 20 seconds: eleven cans in, five packs out.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Food Can Pack T2"),
                ModIds.Recipes.FoodCanPackT2, t3)
                .AddInput("*", FoodCanFishIds.FoodCanFish, 5.Quantity())
                .AddInput("*", FoodCanFruitIds.FoodCanFruit, 5.Quantity())
                .AddInput("*", FoodCanVegetablesId.FoodCanVegetables, 1.Quantity())
                .SetDuration(20.Seconds())
                .AddOutput("*", FoodCanPackId.FoodCanPack, 5.Quantity())
                .BuildAndAdd();

            // Same fifteen-can input as T1 for one pack, but in 10 seconds, so it is four times
            // faster than T1 per pack.
            registrator.RecipeProtoBuilder.Start(
                ModTranslation.Get("Food Can Pack T3"),
                ModIds.Recipes.FoodCanPackT3, t5)
                .AddInput("*", FoodCanFishIds.FoodCanFish, 5.Quantity())
                .AddInput("*", FoodCanFruitIds.FoodCanFruit, 5.Quantity())
                .AddInput("*", FoodCanVegetablesId.FoodCanVegetables, 5.Quantity())
                .SetDuration(10.Seconds())
                .AddOutput("*", FoodCanPackId.FoodCanPack, 1.Quantity())
                .BuildAndAdd();
        }
    }
}
