/*
 * Adds a compact icon button to the animal farm inspector panel by patching the inspector's
 * constructor with Harmony at runtime. Apply finds the inspector type by name and attaches
 * CtorPostfix to its constructor. CtorPostfix then runs after each inspector is built and adds a
 * button that schedules an AddAnimalsFromVoidCmd for 20 animals on the inspected farm.
 */
using System;
using System.Reflection;
using HarmonyLib;
using Mafi;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Entities;
using Mafi.Unity.Ui.Library.Inspectors;
using Mafi.Unity.UiToolkit.Component;
using Mafi.Unity.UiToolkit.Library;
using LivestockAndAgricultureMOD.Buildings;
using ModTranslation = LivestockAndAgricultureMOD.ModTranslation;

namespace LivestockAndAgricultureMOD
{
    public static class AnimalFarmInspectorPatch
    {
        public static void Apply(Harmony harmony)
        {
            try
            {
                // The type is looked up by its full name string in the assembly that contains
                // PanelWithHeader, not through typeof; a null result means nothing is patched.
                Type inspectorType = typeof(PanelWithHeader).Assembly
                    .GetType("Mafi.Unity.Ui.Inspectors.AnimalFarmInspector");

                if (inspectorType == null)
                {
                    Log.Warning("[LivestockMOD] Could not find AnimalFarmInspector type");
                    return;
                }

                // Only the first constructor returned, public or non-public, receives the postfix.
                var ctor = inspectorType.GetConstructors(
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?[0];

                if (ctor != null)
                {
                    // A plain GetMethod lookup finds CtorPostfix because it is public and static.
                    harmony.Patch(ctor,
                        postfix: new HarmonyMethod(typeof(AnimalFarmInspectorPatch).GetMethod("CtorPostfix")));
                    Log.Info("[LivestockMOD] Patched AnimalFarmInspector constructor - added Fill from Void button");
                }
                else
                {
                    Log.Warning("[LivestockMOD] Could not find AnimalFarmInspector constructor");
                }
            }
            catch (Exception ex)
            {
                Log.Warning($"[LivestockMOD] Failed to patch AnimalFarmInspector: {ex.Message}");
            }
        }

        public static void CtorPostfix(object __instance)
        {
            try
            {
                // Harmony passes the inspector that was just constructed as __instance, and the
                // cast gives access to its Entity and its command scheduling.
                var inspector = (BaseInspector<AnimalFarm>)__instance;
                int fillCount = 20;

                // The button is enabled only while the farm is enabled and holds 20 animals or
                // fewer; for example, 15 animals leaves it enabled and 21 disables it.
                var button = new ButtonIcon("Assets/Unity/UserInterface/General/KeepFull.svg")
                    .Compact()
                    .Tooltip(ModTranslation.Loc("Add 20 animals from void. Only works when no animals are available from other farms."))
                    .OnClick(() =>
                    {
                        // The click sends only the entity id and the count through the inspector's
                        // command scheduling; it does not change the farm directly.
                        inspector.ScheduleCommand(
                            new AddAnimalsFromVoidCmd(inspector.Entity.Id, fillCount));
                    })
                    .ObserveEnabled(() => inspector.Entity.IsEnabled && inspector.Entity.AnimalsCount <= 20);

                inspector.TopRightButtons.Add(button);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a failure here does not escape the
                // inspector's constructor.
                Log.Warning($"[LivestockMOD] AnimalFarmInspector postfix error: {ex.Message}");
            }
        }
    }
}
