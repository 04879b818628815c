/*
 * Holds the mod's proto ids as static fields, grouped by kind: products, buildings, recipes and
 * categories. The registration code, such as the farm and fish farm data, adds protos and looks
 * them up by these ids, so a value here must match what is registered; GetOrThrow fails on an id
 * that was never added. The fish ids are copies of ids held in their own classes, and
 * FoodCanFishIds reads its value back from here.
 */
using Mafi.Core.Factory.Machines;
using Mafi.Core.Factory.Recipes;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Ids of the mod's protos. Each is "Livestock_" plus its name; a product that already has an
    /// id under another name shares that value.
    /// </summary>
    public static class ModIds
    {
        /// <summary>
        /// Not every product id lives here: FoodCanFruitIds, FoodCanPackId and FoodCanVegetablesId
        /// hold theirs in their own classes, with the same prefix.
        /// </summary>
        public static class Products
        {
            /// <summary>
            /// These six fish are the ones FishFarmsData tags by tier: anchovies and sardines for
            /// tier 1, mackerel and cod for tier 2, tuna and swordfish for tier 3.
            /// </summary>
            public static readonly ProductProto.ID Anchovies = Anchovy.Anchovies;
            public static readonly ProductProto.ID Sardines = Sardine.Sardines;
            public static readonly ProductProto.ID Mackerel = MackerelIds.Mackerel;
            public static readonly ProductProto.ID Cod = CodIds.Cod;
            public static readonly ProductProto.ID Tuna = TunaIds.Tuna;
            public static readonly ProductProto.ID Swordfish = SwordfishIds.Swordfish;
            /// <summary>
            /// RawFish also copies an id held in its own class, but it is not tagged with a fishing
            /// tier.
            /// </summary>
            public static readonly ProductProto.ID RawFish = RawFishIds.RawFish;
            public static readonly ProductProto.ID FoodCanFish = new ProductProto.ID("Livestock_FoodCanFish");
            /// <summary>
            /// The dairy cow farms output this product on a fluid port of shape '@';
            /// CattleByproducts leaves the cattle farms on a '#' port.
            /// </summary>
            public static readonly ProductProto.ID MilkFluid = new ProductProto.ID("Livestock_MilkFluid");
            public static readonly ProductProto.ID CattleByproducts = new ProductProto.ID("Livestock_CattleByproducts");
            public static readonly ProductProto.ID Cowhide = new ProductProto.ID("Livestock_Cowhide");
            public static readonly ProductProto.ID Clothing = new ProductProto.ID("Livestock_Clothing");
            /// <summary>
            /// Both animal farm kinds eat this beside the base animal feed, and fish farms offer it
            /// as bait with the larger 50 % bonus, so it must be registered before either.
            /// </summary>
            public static readonly ProductProto.ID AdvancedAnimalFeed = new ProductProto.ID("Livestock_AdvancedAnimalFeed");
            public static readonly ProductProto.ID AdvancedOrganicFertilizer = new ProductProto.ID("Livestock_AdvancedOrganicFertilizer");
            public static readonly ProductProto.ID Pesticide = new ProductProto.ID("Livestock_Pesticide");
            /// <summary>
            /// AddAnimal registers Cow and DairyCow as virtual products. AddFarm builds the farm
            /// icon path from the id value, so Cow gives
            /// "LivestockAndAgricultureMOD/Livestock_CowFarm.png"; renaming the id moves the icon
            /// path too.
            /// </summary>
            public static readonly ProductProto.ID Cow = new ProductProto.ID("Livestock_Cow");
            public static readonly ProductProto.ID DairyCow = new ProductProto.ID("Livestock_DairyCow");
        }

        /// <summary>
        /// Machine ids are typed MachineProto.ID. The settlement module, the animal farms and the
        /// fish farms use plain Proto.ID, which is the type AddFarm and AddFishFarm take.
        /// </summary>
        public static class Buildings
        {
            public static readonly MachineProto.ID Cannery = new MachineProto.ID("Livestock_Cannery");
            public static readonly MachineProto.ID FuelRefinery = new MachineProto.ID("Livestock_FuelRefinery");
            public static readonly MachineProto.ID Meatworks = new MachineProto.ID("Livestock_Meatworks");
            public static readonly MachineProto.ID GarmentFactory = new MachineProto.ID("Livestock_GarmentFactory");
            public static readonly Proto.ID SettlementFoodModule = new Proto.ID("Livestock_SettlementFoodModule");
            /// <summary>
            /// Each tier 2 farm is registered by a separate data class that fetches its animal with
            /// GetOrThrow, so the tier 1 class must run first.
            /// </summary>
            public static readonly Proto.ID CattleFarm = new Proto.ID("Livestock_CattleFarm");
            public static readonly Proto.ID CattleFarmT2 = new Proto.ID("Livestock_CattleFarmT2");
            public static readonly Proto.ID DairyCowFarm = new Proto.ID("Livestock_DairyCowFarm");
            public static readonly Proto.ID DairyCowFarmT2 = new Proto.ID("Livestock_DairyCowFarmT2");
            public static readonly Proto.ID FishFarmT1 = new Proto.ID("Livestock_FishFarmT1");
            public static readonly Proto.ID FishFarmT2 = new Proto.ID("Livestock_FishFarmT2");
            public static readonly Proto.ID FishFarmT3 = new Proto.ID("Livestock_FishFarmT3");
        }

        public static class Recipes
        {
            public static readonly RecipeProto.ID EmptyCanProductionIron = new RecipeProto.ID("Livestock_EmptyCanProductionIron");
            public static readonly RecipeProto.ID EmptyCanProductionSteel = new RecipeProto.ID("Livestock_EmptyCanProductionSteel");
            public static readonly RecipeProto.ID EmptyCanProductionAluminum = new RecipeProto.ID("Livestock_EmptyCanProductionAluminum");
            public static readonly RecipeProto.ID CannedFishFromAnchovies = new RecipeProto.ID("Livestock_CannedFishFromAnchovies");
            public static readonly RecipeProto.ID CannedFishFromSardines = new RecipeProto.ID("Livestock_CannedFishFromSardines");
            public static readonly RecipeProto.ID CannedFishFromRawFish = new RecipeProto.ID("Livestock_CannedFishFromRawFish");
            public static readonly RecipeProto.ID RawFishFromMackerel = new RecipeProto.ID("Livestock_RawFishFromMackerel");
            public static readonly RecipeProto.ID RawFishFromCod = new RecipeProto.ID("Livestock_RawFishFromCod");
            public static readonly RecipeProto.ID RawFishFromTuna = new RecipeProto.ID("Livestock_RawFishFromTuna");
            public static readonly RecipeProto.ID RawFishFromSwordfish = new RecipeProto.ID("Livestock_RawFishFromSwordfish");
            public static readonly RecipeProto.ID CannedFruitProduction = new RecipeProto.ID("Livestock_CannedFruitProduction");
            public static readonly RecipeProto.ID CannedVegetablesProduction = new RecipeProto.ID("Livestock_CannedVegetablesProduction");
            public static readonly RecipeProto.ID AntibioticsFromFishOil = new RecipeProto.ID("Livestock_AntibioticsFromFishOil");
            public static readonly RecipeProto.ID AdvancedAnimalFeedProduction = new RecipeProto.ID("Livestock_AdvancedAnimalFeedProduction");
            public static readonly RecipeProto.ID PesticideProduction = new RecipeProto.ID("Livestock_PesticideProduction");
            public static readonly RecipeProto.ID AdvancedFertilizerProduction = new RecipeProto.ID("Livestock_AdvancedFertilizerProduction");
            public static readonly RecipeProto.ID FoodCanPackT1 = new RecipeProto.ID("Livestock_FoodCanPackT1");
            public static readonly RecipeProto.ID FoodCanPackT2 = new RecipeProto.ID("Livestock_FoodCanPackT2");
            public static readonly RecipeProto.ID FoodCanPackT3 = new RecipeProto.ID("Livestock_FoodCanPackT3");
            public static readonly RecipeProto.ID DieselFromFishOil = new RecipeProto.ID("Livestock_DieselFromFishOil");
            public static readonly RecipeProto.ID FertilizerFromOrganicMix = new RecipeProto.ID("Livestock_FertilizerFromOrganicMix");
            public static readonly RecipeProto.ID MeatworksRecipe = new RecipeProto.ID("Livestock_MeatworksRecipe");
            public static readonly RecipeProto.ID GarmentRecipe = new RecipeProto.ID("Livestock_GarmentRecipe");
        }

        public static class Categories
        {
            public static readonly Proto.ID ApparelCategory = new Proto.ID("Livestock_ApparelCategory");
        }
    }
}
