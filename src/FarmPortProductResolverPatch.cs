using System;
using HarmonyLib;
using Mafi;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Resolves output port product for greenhouses so the pesticide IO port is accepted
    /// without defining fertilizer recipes or outputs.
    /// Works whether or not Recipes++ is loaded by defaulting to the pesticide port.
    /// </summary>
    public static class FarmPortProductResolverPatch
    {
        /// <summary>
        /// Set by FarmPatches.PatchGreenhousePorts. The default 'D' is only right when Recipes++ is
        /// absent.
        /// </summary>
        public static char s_pesticidePortName = 'D';
        /// <summary>
        /// Null until FarmPatches sets it; the prefix falls back to the original resolver until
        /// then.
        /// </summary>
        public static ProductProto s_pesticideProduct;

        public static void Apply(HarmonyLib.Harmony harmony)
        {
            // Found by name because the resolver type is not referenced directly. If it is missing
            // the patch is skipped and the game resolves the port on its own.
            var resolverType = Type.GetType("Mafi.Core.Buildings.Farms.FarmPortProductResolver, Mafi.Core");
            if (resolverType == null) return;

            var method = resolverType.GetMethod("getOutputPortProduct",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (method != null)
            {
                harmony.Patch(method,
                    prefix: new HarmonyMethod(typeof(FarmPortProductResolverPatch).GetMethod(nameof(GetOutputPortProductPrefix)))
                );
            }
        }

        /// <summary>
        /// Answers queries for the added pesticide port, which the original resolver has no product
        /// for.
        /// </summary>
        public static bool GetOutputPortProductPrefix(FarmProto proto, char portName, ref ImmutableArray<ProductProto> __result)
        {
            // Non-greenhouse farms always use the original resolver.
            if (!proto.IsGreenhouse) return true;

            if (portName == s_pesticidePortName && s_pesticideProduct != null)
            {
                // A one-product array lets the port accept pesticide only.
                __result = ImmutableArray.Create(s_pesticideProduct);
                return false; // skip original always for pesticide port
            }

            // If port isn't the pesticide port, fall back to original resolver
            return true;
        }
    }
}
