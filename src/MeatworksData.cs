/*
 * Registers the meat packing machine, then a 60-second recipe for it that turns cattle by-products
 * into base-game meat trimmings and cowhide. The machine is built and added first because the
 * recipe builder takes the returned MachineProto. The machine appears under both the solid waste
 * and the food machine toolbar categories.
 */
using Mafi;
using Mafi.Base;
using Mafi.Core.Entities.Static;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Factory.Machines;
using Mafi.Core.Factory.Recipes;
using Mafi.Core;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Core.Randomness;
using Mafi.Core.Syncers;
using Mafi.Serialization;
using Mafi.Unity.InputControl.Blueprints;
using LivestockAndAgricultureMOD.Products;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Registers the Meatworks building and cattle by-product processing recipe.
    /// </summary>
    internal class MeatworksData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            // Building
            MachineProto machine = registrator.MachineProtoBuilder
                .Start(ModTranslation.Get("meat packing plant"), ModIds.Buildings.Meatworks, "name of a machine")
                .Description(ModTranslation.Get("Used to separate cattle by-products"), ModTranslation.Get("Decompose cattle by-products into minced meat and cowhide"))
                .SetCost(Mafi.Base.Costs.Machines.Shredder)
                .SetElectricityConsumption(1.Kw())
                .SetCategories(new Proto.ID[] { Ids.ToolbarCategories.Waste_Solid, Ids.ToolbarCategories.MachinesFood })
                .SetLayout(new string[] {
                    "   [3][3][3][3][3][3]   ",
                    "D#<[4][4][4][4][4][4]<A#",
                    "E#<[4][4][4][4][4][4]<B#",
                    "F~<[4][4][4][4][4][4]<C#",
                    "   [3][3][3][3][3][3]   ",
                    "G@<[3][3][3][3][3][3]   "})
                .SetPrefabPath("Assets/Base/Machines/Infrastructure/BricksMaker.prefab")
                .SetCustomIconPath("LivestockAndAgricultureMOD/cattlebyproducts.png")
                .BuildAndAdd();

            // At one cycle per 60 seconds, 10 by-products in yield 30 meat trimmings and 10
            // cowhide per minute.
            Duration processDuration = 60.Seconds();

            // Recipe: 10 cattle by-products -> 30 minced meat + 10 cowhide
            registrator.RecipeProtoBuilder
                .Start(ModTranslation.Get("Processing cattle by-products"), ModIds.Recipes.MeatworksRecipe, machine)
                .AddInput(10, CattleByproducts.CattleByproductsId, "*")
                .SetDuration(processDuration)
                .AddOutput(30, Mafi.Base.Ids.Products.MeatTrimmings, "*", false)
                .AddOutput(10, Cowhide.CowhideId, "*", false)
                .BuildAndAdd();
        }
    }
}
