using HarmonyLib;
using LivestockAndAgricultureMOD.World;
using Mafi;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Applies the mod's Harmony patches through one Harmony instance.
    /// </summary>
    internal static class HarmonyPatches
    {
        private static Harmony s_harmony;
        /// <summary>
        /// Set by the first Initialize; the host patches stay in place for the whole process, so
        /// later calls do nothing.
        /// </summary>
        private static bool s_initialized = false;

        public static void Initialize()
        {
            if (s_initialized)
            {
                return;
            }
            s_initialized = true;
            FarmPatches.Apply(GetHarmony());
            FarmPortProductResolverPatch.Apply(GetHarmony());
            AnimalFarmInspectorPatch.Apply(GetHarmony());
            CanneryVisualPatch.Apply(GetHarmony());
            CowTradeMigrationPatch.Apply(GetHarmony());
            Log.Info("[LivestockMOD] Harmony patches applied");
        }

        /// <summary>
        /// The icons are read from the mod folder's Assets, so this runs once the folder is known.
        /// </summary>
        public static void InitializeCustomIcons(string modRootPath)
        {
            CustomIconPatch.Apply(GetHarmony(), modRootPath);
        }

        private static Harmony GetHarmony()
        {
            return s_harmony ??= new Harmony("LivestockAndAgricultureMOD");
        }
    }
}
