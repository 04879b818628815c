/*
 * Hooks building creation with a Harmony postfix on the layout entity factory's Create method.
 * When the created entity's prototype ID matches the Cannery or the Fuel Refinery, the postfix
 * adds the matching tinter component to its game object. If the factory type or its Create method
 * cannot be found by name, nothing is patched and no error is raised.
 */
using HarmonyLib;
using Mafi.Core.Entities.Static;
using Mafi.Unity.Entities;
using Mafi.Unity.Entities.Static;
using System;
using System.Reflection;
using UnityEngine;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Harmony patch: when a building (entity) is created through the UI,
    /// check if it's our Cannery or Fuel Refinery and attach the matching tinter component.
    /// </summary>
    public static class CanneryVisualPatch
    {
        public static void Apply(HarmonyLib.Harmony harmony)
        {
            // Patch LayoutEntityMbFactory.Create(ILayoutEntity) to hook into building creation
            Type factoryType = Type.GetType(
                "Mafi.Unity.Entities.Static.LayoutEntityMbFactory, Mafi.Unity");
            if (factoryType != null)
            {
                MethodInfo createMethod = factoryType.GetMethod("Create");
                if (createMethod != null)
                {
                    harmony.Patch(createMethod,
                        postfix: new HarmonyMethod(typeof(CanneryVisualPatch)
                            .GetMethod(nameof(BuildingCreatePostfix))));
                }
            }
        }

        /// <summary>
        /// Harmony supplies the original's argument by its parameter name, entity, and the
        /// original's return value as __result.
        /// </summary>
        public static void BuildingCreatePostfix(ILayoutEntity entity, EntityMb __result)
        {
            if (entity == null || __result == null) return;
            GameObject go = __result.gameObject;
            if (go == null) return;

            // IDs are compared by their string Value. The GetComponent checks stop a repeated call
            // for the same object from adding a second tinter.
            if (entity.Prototype.Id.Value == ModIds.Buildings.Cannery.Value
                && go.GetComponent<CanneryTinter>() == null)
            {
                go.AddComponent<CanneryTinter>();
            }
            else if (entity.Prototype.Id.Value == ModIds.Buildings.FuelRefinery.Value
                && go.GetComponent<FuelRefineryTinter>() == null)
            {
                go.AddComponent<FuelRefineryTinter>();
            }
        }
    }
}
