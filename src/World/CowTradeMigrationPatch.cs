/*
 * Adds missing quick trades for animal products to world map villages when a save loads. Apply
 * patches WorldMapVillage.initAfterLoad with Harmony. After each village loads, the postfix
 * compares the quick trade pairs in the village prototype with the village's existing
 * QuickTradeProviders. It creates a provider for each pair that buys a virtual product managed by
 * AnimalQuickTradeHandler and has no provider yet. Each new provider is registered both in the
 * village's list and with the WorldMapManager.
 */
using System;
using System.Reflection;
using HarmonyLib;
using Mafi;
using Mafi.Core;
using Mafi.Core.Buildings.Cargo;
using Mafi.Core.Economy;
using Mafi.Core.Population;
using Mafi.Core.Products;
using Mafi.Core.PropertiesDb;
using Mafi.Core.Simulation;
using Mafi.Core.World;
using Mafi.Core.World.Entities;
using Mafi.Core.World.QuickTrade;
using Mafi.Collections;
using Mafi.Collections.ImmutableCollections;

namespace LivestockAndAgricultureMOD.World
{
    /// <summary>
    /// Patches WorldMapVillage.InitAfterLoad to inject missing AnimalQuickTradeHandler
    /// quick trades when loading an old save that doesn't have cow trades defined.
    /// </summary>
    public static class CowTradeMigrationPatch
    {
        /// <summary>
        /// Stops Apply from patching twice when it is called more than once. It is set only after a
        /// successful patch, so a failed lookup lets a later call try again.
        /// </summary>
        private static bool s_applied = false;

        public static void Apply(Harmony harmony)
        {
            if (s_applied) return;
            try
            {
                // The lookup uses the lowercase method name and the single DependencyResolver
                // parameter type. A null result only logs a warning and leaves the method
                // unpatched.
                MethodInfo? method = AccessTools.Method(
                    typeof(Mafi.Core.World.Entities.WorldMapVillage),
                    "initAfterLoad",
                    new Type[] { typeof(DependencyResolver) });
                if (method != null)
                {
                    // The postfix is private, which is why the lookup needs the NonPublic and
                    // Static flags.
                    HarmonyMethod postfix = new HarmonyMethod(
                        typeof(CowTradeMigrationPatch).GetMethod("InitAfterLoadPostfix", BindingFlags.NonPublic | BindingFlags.Static));
                    harmony.Patch(method, postfix: postfix);
                    s_applied = true;
                    Log.Info("[LivestockMOD] CowTradeMigrationPatch applied - will inject cow trades on old save load");
                }
                else
                {
                    Log.Warning("[LivestockMOD] Could not find WorldMapVillage.initAfterLoad method");
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[LivestockMOD] Failed to apply CowTradeMigrationPatch: {ex.Message}");
            }
        }

        // Called after WorldMapVillage.InitAfterLoad(DependencyResolver)
        private static void InitAfterLoadPostfix(
            WorldMapVillage __instance,
            DependencyResolver resolver)
        {
            // Any exception is logged as a warning and is not rethrown, so it does not propagate
            // out of the village's initAfterLoad.
            try
            {
                InjectMissingVirtualProductTrades(__instance, resolver);
            }
            catch (Exception ex)
            {
                Log.Warning($"[LivestockMOD] CowTradeMigrationPostfix error: {ex.Message}");
            }
        }

        private static void InjectMissingVirtualProductTrades(
            WorldMapVillage village,
            DependencyResolver resolver)
        {
            ImmutableArray<QuickTradePairProto> allPairs = village.Prototype.QuickTrades;
            Lyst<QuickTradeProvider> existingProviders = village.QuickTrades;

            // The handler is first resolved directly. If that throws, the code searches all
            // registered IVirtualProductQuickTradeHandler implementations and takes the first
            // AnimalQuickTradeHandler. If the search also throws, the method returns without
            // injecting anything.
            AnimalQuickTradeHandler? animalHandler = null;
            try
            {
                animalHandler = resolver.Resolve<AnimalQuickTradeHandler>();
            }
            catch
            {
                try
                {
                    AllImplementationsOf<IVirtualProductQuickTradeHandler> all =
                        resolver.Resolve<AllImplementationsOf<IVirtualProductQuickTradeHandler>>();
                    foreach (IVirtualProductQuickTradeHandler handler in all.Implementations)
                    {
                        if (handler is AnimalQuickTradeHandler animal)
                        {
                            animalHandler = animal;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning($"[LivestockMOD] Could not resolve AnimalQuickTradeHandler: {ex.Message}");
                    return;
                }
            }

            // The value is still null here when the fallback search ran but no implementation was
            // an AnimalQuickTradeHandler.
            if (animalHandler == null)
            {
                Log.Warning("[LivestockMOD] AnimalQuickTradeHandler not found, cannot inject cow trades");
                return;
            }

            // These services are resolved once per village and shared by every provider created in
            // the loop below.
            TradeDockManager tradeDockManager = resolver.Resolve<TradeDockManager>();
            ProductsManager productsManager = resolver.Resolve<ProductsManager>();
            ISimLoopEvents simLoopEvents = resolver.Resolve<ISimLoopEvents>();
            IAssetTransactionManager transactionManager = resolver.Resolve<IAssetTransactionManager>();
            IUpointsManager upointsManager = resolver.Resolve<IUpointsManager>();
            IPropertiesDb propertiesDb = resolver.Resolve<IPropertiesDb>();
            WorldMapManager worldMapManager = resolver.Resolve<WorldMapManager>();

            int injections = 0;
            foreach (QuickTradePairProto pair in allPairs)
            {
                // A pair is skipped if its bought product is not a VirtualProductProto, so trades
                // in ordinary products are never touched here.
                VirtualProductProto? vp = pair.ProductToBuy.Product as VirtualProductProto;
                if (vp == null)
                {
                    continue;
                }

                // Check if a provider already exists for this proto
                bool alreadyExists = false;
                // This is a linear scan comparing the pair Id with each provider's prototype Id.
                // For example, 3 virtual pairs and 5 providers take up to 15 comparisons.
                // Providers added earlier in this loop are included in the scan, so a repeated
                // pair Id gets only one provider.
                foreach (QuickTradeProvider existing in existingProviders)
                {
                    if (existing.Prototype.Id == pair.Id)
                    {
                        alreadyExists = true;
                        break;
                    }
                }
                if (alreadyExists)
                {
                    continue;
                }

                // Only inject trades for cow products managed by our handler
                if (!animalHandler.IsProductManaged(vp))
                {
                    continue;
                }

                // The animal handler is passed to the provider wrapped by SomeOption as an
                // IVirtualProductQuickTradeHandler.
                QuickTradeProvider provider = new QuickTradeProvider(
                    pair,
                    village,
                    tradeDockManager,
                    productsManager,
                    simLoopEvents,
                    transactionManager,
                    upointsManager,
                    propertiesDb,
                    animalHandler.SomeOption<IVirtualProductQuickTradeHandler>());

                // Both registrations are made. The village's own list is the one the duplicate
                // check reads, and the world map manager is updated through AddTradeAfterLoad.
                existingProviders.Add(provider);
                worldMapManager.AddTradeAfterLoad(provider);
                injections++;
            }

            // Writes at most one log line per village, and only when at least one trade was
            // injected.
            if (injections > 0)
            {
                Log.Info($"[LivestockMOD] Injected {injections} missing animal trade(s) for village: {village.Prototype.Id}");
            }
        }
    }
}
