/*
 * Registers a production building and its single recipe. Animation timings are computed first, so
 * that a looping robot animation plus a one-shot sewing animation fill the 30-second recipe. The
 * machine prototype is then built from a text layout with ports, a cost and a prefab. Finally a
 * recipe bound to that machine is registered. The port letters in the layout must match the
 * arg_name values on the recipe inputs and output.
 */
using LivestockAndAgricultureMOD.Products;
using Mafi;
using Mafi.Base;
using Mafi.Core.Entities.Animations;
using Mafi.Core.Factory.Machines;
using Mafi.Core.Factory.Recipes;
using Mafi.Core.Maintenance;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Core.Syncers;

namespace LivestockAndAgricultureMOD
{
    class GarmentFactoryData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            Duration recipeDuration = 30.Seconds();
            var SewingMachineAnimationPeriodBase = Duration.FromKeyframes(600);
            Percent SewingMachineAnimationSpeedMod = 150.Percent();
            // The sewing animation runs at 150%, so its length in ticks is the base ticks divided
            // by 1.5 and rounded. For example, a 600-tick base would give 400 ticks.
            var SewingMachineAnimationTime = (SewingMachineAnimationPeriodBase.Ticks / SewingMachineAnimationSpeedMod.ToFix32()).ToIntRounded().Ticks();
            var RobotAnimationPeriod = Duration.FromKeyframes(240);

            var InputOutputAnimationTime = 3.Seconds();

            // This takes the time left for the robot loop (recipe length minus sewing time, plus
            // the 3-second input/output time, minus one second) and divides it by the robot
            // period. It is rounded up, so the loop count is always a whole number.
            var numCycles = ((recipeDuration - SewingMachineAnimationTime + InputOutputAnimationTime - 1.Seconds()).Ticks / RobotAnimationPeriod.Ticks.ToFix32()).ToIntCeiled();
            // The ratio of the rounded-up count to the exact count is at least 100%. Playing that
            // many whole loops at this speed fills the same span. For example, 4.5 exact cycles
            // become 5 cycles played at about 111%.
            var animationSpeedMod = Percent.FromRatio(numCycles.ToFix32(),
                (recipeDuration - SewingMachineAnimationTime + InputOutputAnimationTime - 1.Seconds()).Ticks / RobotAnimationPeriod.Ticks.ToFix32(), false);

            // In the layout, letters A and B mark the left inputs, C the top input and X the right
            // output. Each letter matches an arg_name in the recipe below.
            var machine = registrator.MachineProtoBuilder
            .Start(ModTranslation.Get("clothing factory"), ModIds.Buildings.GarmentFactory, "name of a machine")
            .Description(ModTranslation.Get("Make clothes with cowhide and iron"), ModTranslation.Get("clothing factory"))
            .SetCost(GetBaseMachineCost())
            .SetElectricityConsumption(1.Kw())
            .SetComputingConsumption(Computing.FromTFlops(0))
            .SetCategories(Ids.ToolbarCategories.Production_General)
            .SetLayout(
                "            C@v      ",
                "   [3][3][3][3][3]   ",
                "A#>[3][3][3][3][3]   ",
                "B#>[3][3][3][3][3]>#X",
                "   [3][3][3][3][3]   ",
                "   [3][3][3][3][3]   ")
            .SetPrefabPath("Assets/Base/Machines/Electronics/LensMaker.prefab")
            .SetCustomIconPath("LivestockAndAgricultureMOD/CowFZC.png")
            .SetAnimationParams(
                AnimationParams.RepeatTimes(
                    RobotAnimationPeriod,
                    numCycles,
                    false,
                    animationSpeedMod,
                Duration.FromKeyframes(242) - InputOutputAnimationTime,
                    "Polisher"))
            .SetAnimationParams(
                    AnimationParams.PlayOnceAndPauseAt(
                        SewingMachineAnimationPeriodBase,
                        AnimationWithPauseParams.Mode.PauseAtFirstFrameAtEnd,
                        Duration.FromKeyframes(242),
                        default(Duration),
                        SewingMachineAnimationSpeedMod,
                        "Robot"))
            .BuildAndAdd();
            // Each 30-second cycle consumes 2 of the cowhide product, 1 iron and 1 fuel gas, and
            // yields 1 clothing product.
            registrator.RecipeProtoBuilder.Start(ModTranslation.Get("Clothing production"), ModIds.Recipes.GarmentRecipe, machine)
                .AddInput<RecipeProtoBuilder.State>(2, Cowhide.CowhideId, arg_name: "A")
                .AddInput<RecipeProtoBuilder.State>(1, Ids.Products.Iron,  arg_name: "B")
                .AddInput<RecipeProtoBuilder.State>(1, Ids.Products.FuelGas, arg_name: "C")
                .AddOutput<RecipeProtoBuilder.State>(1, Clothing.ClothingId, arg_name: "X")
                .SetDuration(recipeDuration)
                .BuildAndAdd();
        }

        /// <summary>
        /// The builder is returned directly, which relies on its implicit conversion to
        /// EntityCostsTpl.
        /// </summary>
        private EntityCostsTpl GetBaseMachineCost()
        {
            return new EntityCostsTpl.Builder()
                .CP(6)
                .MaintenanceT1(3)
                .Priority(9)
                .Workers(1);
        }
    }
}
