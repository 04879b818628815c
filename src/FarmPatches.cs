using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using Mafi;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Entities;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Ports.Io;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;
using Mafi.Core.Syncers;
using Mafi.Localization;
using Mafi.Unity.Ui.Inspectors;
using Mafi.Unity.Ui.Library.Inspectors;
using Mafi.Unity.UiToolkit.Component;
using Mafi.Unity.UiToolkit.Library;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Harmony patches for Farm (includes both field farms and greenhouses)
    /// Includes pesticide integration for greenhouses
    /// </summary>
    public static class FarmPatches
    {
        // Pesticide product reference (resolved at DB setup time)
        // Recipes++ compatibility: when Recipes++ is loaded, pesticide is on 'E' with Y+3
        // Vanilla: pesticide is on 'D' with Y+1
        public static char s_pesticidePortName = 'D';
        /// <summary>
        /// Null until PatchGreenhousePorts runs; ReceivePrefix then returns the whole quantity on
        /// the pesticide port without buffering it.
        /// </summary>
        public static ProductProto s_pesticideProduct;
        
        /// <summary>
        /// Keyed by entity id. Lives only in memory, so toggles, buffers and pest levels start from
        /// defaults on every load. A missing key reads as off.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<int, bool> s_pestControlStates = 
            new System.Collections.Generic.Dictionary<int, bool>();
        
        /// <summary>
        /// Pesticide units held per greenhouse, from 0 to PESTICIDE_BUFFER_MAX. A missing key reads
        /// as 0.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<int, int> s_pesticideBuffer = 
            new System.Collections.Generic.Dictionary<int, int>();

        // Slider step 0..14; target capacity is PESTICIDE_BUFFER_MAX * step / 14
        private static readonly System.Collections.Generic.Dictionary<int, int> s_pesticideSliderStep = 
            new System.Collections.Generic.Dictionary<int, int>();
        
        /// <summary>
        /// Pest level per greenhouse, clamped to 0..1 by OnNewDayPostfix. A missing key reads as
        /// Fix32 zero.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<int, Fix32> s_pestLevels = 
            new System.Collections.Generic.Dictionary<int, Fix32>();
        
        /// <summary>
        /// Unseeded, so pest events differ between runs and are not reproducible from a save.
        /// </summary>
        private static readonly System.Random s_random = new System.Random();
        
        // Track farms that received pest damage this harvest
        private static readonly System.Collections.Generic.Dictionary<int, Fix32> s_harvestPestPenalties = 
            new System.Collections.Generic.Dictionary<int, Fix32>();
        
        // Pesticide constants
        private const int PESTICIDE_BUFFER_MAX = 40;
        /// <summary>
        /// Pesticide is only used when the buffer holds at least this much; a smaller remainder
        /// counts as empty.
        /// </summary>
        private const int PESTICIDE_CONSUMPTION_PER_DAY = 1;
        
        // Pest constants
        private const float PEST_CHANCE_WITHOUT_PESTICIDE = 0.25f;
        /// <summary>
        /// Lower than the chance with no control at all, so switching control on still helps after
        /// the buffer runs dry.
        /// </summary>
        private const float PEST_CHANCE_WITH_PESTICIDE_EMPTY = 0.15f;
        /// <summary>
        /// Each event adds 0.2, so five events take a clean greenhouse to the 1.0 cap.
        /// </summary>
        private const float PEST_INCREASE_PER_EVENT = 0.20f;
        /// <summary>
        /// The same step as an event, so one stocked day cancels one pest event.
        /// </summary>
        private const float PEST_DECREASE_PER_DAY_WITH_PESTICIDE = 0.20f;

        /// <summary>
        /// Each patch is skipped when its target cannot be found. The mod then loads without that
        /// feature, and only the success log line is missing.
        /// </summary>
        public static void Apply(Harmony harmony)
        {
            // Patch FarmInspector constructor to add pesticide UI
            ConstructorInfo inspectorCtor = typeof(FarmInspector).GetConstructors(BindingFlags.Public | BindingFlags.Instance)[0];
            // GetConstructors()[0] throws on an empty array rather than returning null, so this
            // check only guards later edits.
            if (inspectorCtor != null)
            {
                harmony.Patch(
                    inspectorCtor,
                    postfix: new HarmonyMethod(typeof(FarmPatches), nameof(CtorPostfix))
                );
                Log.Info("[LivestockMOD] Patched FarmInspector constructor");
            }

            // Patch Farm port receive for pesticide intake
            var interfaceMap = typeof(Farm).GetInterfaceMap(typeof(Mafi.Core.Ports.IEntityWithPorts));
            // Found through the interface map because the Farm implementation may be explicit and
            // not reachable by name.
            MethodInfo receiveMethod = null;
            for (int i = 0; i < interfaceMap.InterfaceMethods.Length; i++)
            {
                // The first interface method with this name wins. An overload would make the pick
                // depend on order.
                if (interfaceMap.InterfaceMethods[i].Name == "ReceiveAsMuchAsFromPort")
                {
                    // TargetMethods lines up with InterfaceMethods by index, giving the Farm
                    // method that implements it.
                    receiveMethod = interfaceMap.TargetMethods[i];
                    break;
                }
            }

            // If this is not found, pesticide is never buffered, and the slider and stored value
            // stay at zero.
            if (receiveMethod != null)
            {
                harmony.Patch(
                    receiveMethod,
                    prefix: new HarmonyMethod(typeof(FarmPatches), nameof(ReceivePrefix))
                );
                Log.Info("[LivestockMOD] Patched Farm.ReceiveAsMuchAsFromPort");
            }

            // Patch onNewDay for pesticide consumption and pest logic
            MethodInfo onNewDayMethod = typeof(Farm).GetMethod("onNewDay",
                BindingFlags.NonPublic | BindingFlags.Instance);
            // Without this patch pest levels never change, so harvests are never penalised.
            if (onNewDayMethod != null)
            {
                harmony.Patch(
                    onNewDayMethod,
                    postfix: new HarmonyMethod(typeof(FarmPatches), nameof(OnNewDayPostfix))
                );
                Log.Info("[LivestockMOD] Patched Farm.onNewDay");
            }
            
            // Patch Crop.Harvest for pest damage
            MethodInfo harvestMethod = typeof(Crop).GetMethod("Harvest",
                BindingFlags.Instance | BindingFlags.Public);
            // The prefix and postfix work as a pair; the penalty is stored in one and read in the
            // other.
            if (harvestMethod != null)
            {
                harmony.Patch(
                    harvestMethod,
                    prefix: new HarmonyMethod(typeof(FarmPatches), nameof(CropHarvestPrefix)),
                    postfix: new HarmonyMethod(typeof(FarmPatches), nameof(CropHarvestPostfix))
                );
                Log.Info("[LivestockMOD] Patched Crop.Harvest");
            }

            Log.Info("[LivestockMOD] All farm patches applied");
        }

        /// <summary>
        /// Called from mod initialization - adds fluid input port to greenhouses in prototype
        /// Uses the FluidPortShape prototype from base game
        /// </summary>
        public static void PatchGreenhousePorts(ProtosDb protosDb)
        {
            // Runs once per game, so a save loaded later in the session does not get the per-id
            // values of the game before it.
            s_pestControlStates.Clear();
            s_pesticideBuffer.Clear();
            s_pesticideSliderStep.Clear();
            s_pestLevels.Clear();
            // Resolve pesticide product by string ID here (now registered in ProductsRegister phase)
            s_pesticideProduct = protosDb.GetOrThrow<ProductProto>(ModIds.Products.Pesticide);
            // The resolver patch keeps its own copy, so both must be set here before any port
            // query.
            FarmPortProductResolverPatch.s_pesticideProduct = s_pesticideProduct; // share with resolver patch
            // Find the FluidPortShape prototype from base game
            IoPortShapeProto fluidPortShape = null;
            // Takes the last shape with layout char '@' if more than one matches.
            foreach (var shape in protosDb.All<IoPortShapeProto>())
            {
                if (shape.LayoutChar == '@')
                {
                    fluidPortShape = shape;
                }
            }
            
            if (fluidPortShape == null)
            {
                Log.Error("[LivestockMOD] Failed to find fluid port shape");
                return;
            }

            // Get the Ports field from EntityLayout
            FieldInfo portsField = typeof(EntityLayout).GetField("Ports", 
                BindingFlags.Instance | BindingFlags.Public);

            // Also get and update the InputPorts field directly
            FieldInfo inputPortsField = typeof(LayoutEntityProto).GetField("InputPorts",
                BindingFlags.Instance | BindingFlags.Public);
            if (portsField == null || inputPortsField == null)
            {
                Log.Error("[LivestockMOD] Failed to find Ports fields");
                return;
            }

            // Check if Recipes++ is loaded by checking for the assembly
            bool recipesPlusPlusLoaded = IsRecipesPlusPlusLoaded();
            
            // Recipes++ port assignment: Pesticide on 'E' with Y offset 3
            // Vanilla port assignment: Pesticide on 'D' with Y offset 1
            char portName = recipesPlusPlusLoaded ? 'E' : 'D';
            // Recipes++ uses the slots nearer the main port, so the pesticide port goes three
            // tiles further along Y.
            int yOffset = recipesPlusPlusLoaded ? 3 : 1;

            // Store pesticide port name for receive logic
            s_pesticidePortName = portName;
            // Must match the port name added below, or the resolver and the receive prefix miss
            // the port.
            FarmPortProductResolverPatch.s_pesticidePortName = portName;

            Log.Info($"[LivestockMOD] Recipes++ {(recipesPlusPlusLoaded ? "is" : "is NOT")} loaded. Pesticide port: {portName}, Y offset: {yOffset}");

            // Create port for each greenhouse FarmProto
            foreach (var proto in protosDb.All<FarmProto>())
            {
                // Field farms get no port, and every patch below also returns early for them.
                if (!proto.IsGreenhouse) continue;

                var existingPorts = proto.Layout.Ports;
                
                // Find existing 'A' port (main fluid input) for position reference
                RelTile3i mainPortPosition = default;
                Direction90 mainPortDirection = default;
                bool isTransportPort = false;
                // A greenhouse without an 'A' port has no position to copy and is left unchanged.
                bool foundMainPort = false;
                
                foreach (var p in existingPorts)
                {
                    if (p.Spec.Name == 'A')
                    {
                        mainPortPosition = p.RelativePosition;
                        mainPortDirection = p.RelativeDirection;
                        isTransportPort = p.Spec.CanOnlyConnectToTransports;
                        foundMainPort = true;
                        break;
                    }
                }
                
                // The new port is only placed relative to port 'A'.
                if (!foundMainPort) continue;

                // Check if target port already exists
                var existingTargetPort = existingPorts.FirstOrDefault(p => p.Spec.Name == portName);
                // Makes this safe to call twice, and avoids clashing with a port that already uses
                // this letter.
                if (existingTargetPort != null)
                {
                    Log.Info($"[LivestockMOD] Port {portName} already exists for greenhouse {proto.Id.Value}, skipping");
                    continue;
                }

                // Create new port with Y offset - use same shape and direction as main port
                var newPortPosition = new RelTile3i(
                    mainPortPosition.X,
                    mainPortPosition.Y + yOffset, // Offset based on Recipes++ flag
                    mainPortPosition.Z
                );

                // The transport flag is copied from 'A', so the new port accepts the same kind of
                // connection.
                var newPort = new IoPortTemplate(
                    new PortSpec(portName, IoPortType.Input, fluidPortShape, isTransportPort),
                    newPortPosition,
                    mainPortDirection // Use same direction as main port
                );

                // Create new immutable arrays with the added port
                var newPortsArray = existingPorts.AddRange(new[] { newPort });
                // Layout.Ports is written by reflection because no public setter is used here.
                portsField.SetValue(proto.Layout, newPortsArray);

                // Also directly update InputPorts property
                var newInputPortsArray = proto.InputPorts.AddRange(new[] { newPort });
                // InputPorts is held apart from the layout, so both lists need the new port or
                // they disagree.
                inputPortsField.SetValue(proto, newInputPortsArray);

                Log.Info($"[LivestockMOD] Added port {portName} to greenhouse {proto.Id.Value} at Y+{yOffset}");
            }
        }

        /// <summary>
        /// Check if Recipes++ mod is loaded by checking for its assembly
        /// </summary>
        private static bool IsRecipesPlusPlusLoaded()
        {
            try
            {
                // Try to find the Recipes++ assembly
                var recipesPlusPlusAssembly = System.Reflection.Assembly.Load("Recipes++");
                // Load throws when the assembly is missing instead of returning null, so the
                // catches decide the result.
                return recipesPlusPlusAssembly != null;
            }
            catch (System.IO.FileNotFoundException)
            {
                // Assembly not found, Recipes++ is not loaded
                return false;
            }
            catch (Exception)
            {
                // Other errors, assume not loaded
                return false;
            }
        }



        /// <summary>
        /// Runs once per inspector. The lambdas read __instance.Entity each time, so one inspector
        /// serves whichever farm is selected.
        /// </summary>
        private static void CtorPostfix(FarmInspector __instance)
        {
            // Pesticide toggle button - only for greenhouses
            var pesticideButton = new ButtonIconText("LivestockAndAgricultureMOD/Insecticide.png",
                    new LocStrFormatted(ModTranslation.Get("Pesticide")))
                .Toggleable()
                .Tooltip(new LocStrFormatted(ModTranslation.Get("When enabled, this greenhouse consumes pesticide to prevent pest damage.")))
                .OnClick(() =>
                {
                    var entity = __instance.Entity;
                    if (entity is Farm farm)
                    {
                        int farmId = farm.Id.Value;
                        bool currentState = false;
                        // TryGetValue leaves currentState false when the key is missing, so the
                        // first click turns control on.
                        s_pestControlStates.TryGetValue(farmId, out currentState);
                        s_pestControlStates[farmId] = !currentState;
                    }
                })
                .ObserveSelected(() =>
                {
                    var entity = __instance.Entity;
                    if (entity is Farm farm)
                    {
                        bool enabled;
                        s_pestControlStates.TryGetValue(farm.Id.Value, out enabled);
                        return enabled;
                    }
                    return false;
                });

            // Starts hidden, then the observer shows it only for greenhouses.
            pesticideButton.Visible(false);
            pesticideButton.ObserveVisible(__instance.TopRightButtons, () =>
            {
                var entity = __instance.Entity;
                return entity is Farm farm && farm.Prototype.IsGreenhouse;
            });

            __instance.TopRightButtons.Add(pesticideButton);

            // Add pesticide buffer slider and pest level bar side-by-side
            var pesticideBufferUi = new BufferWithSlider(false, false);
            pesticideBufferUi.ProductName(new LocStrFormatted(ModTranslation.Get("Stored Pesticide")));
            // 14 slider steps map onto a 0..40 target, the same scale ReceivePrefix uses.
            var pesticideSlider = new BufferSlider(
                true, false, true,
                (int newStep) => new LocStrFormatted(ModTranslation.Get("Pesticide Target") + ":"),
                14, null)
                .StyleAsSoilFertility()
                .ProductIcon("LivestockAndAgricultureMOD/Insecticide.png")
                .OnValueChanged((newStep) =>
                {
                    var entity = __instance.Entity;
                    if (entity is Farm farm)
                    {
                        s_pesticideSliderStep[farm.Id.Value] = newStep;
                    }
                });

            // Add the slider to the buffer's sliders column via reflection
            var slidersColumnField = pesticideBufferUi.GetType().GetField("m_slidersColumn", BindingFlags.NonPublic | BindingFlags.Instance);
            // The buffer exposes no public way to add a slider. If the field is renamed the slider
            // is silently left out, but the target is still kept.
            var slidersColumn = slidersColumnField?.GetValue(pesticideBufferUi);
            if (slidersColumn != null)
            {
                var addMethod = slidersColumn.GetType().GetMethod("Add", new[] { typeof(BufferSlider) })
                                ?? slidersColumn.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);
                addMethod?.Invoke(slidersColumn, new object[] { pesticideSlider });
            }

            var pestLevelUi = new BufferWithSlider(false, false);
            pestLevelUi.ProductName(new LocStrFormatted(ModTranslation.Get("Pest Level")));

            // Row that keeps the pesticide slider and pest level bar centered together
            var pesticideRow = new Row(null, null, null);
            pesticideRow.AlignItemsStretch();
            // Each half takes 50% so the two bars have equal width.
            pesticideBufferUi.FlexBasis(50.Percent());
            pestLevelUi.FlexBasis(50.Percent());
            pesticideRow.Add(pesticideBufferUi);
            pesticideRow.Add(pestLevelUi);

            // The panel shows for every farm inspector but is hidden below for field farms.
            var pesticidePanel = __instance.AddPanel(pesticideRow);
            pesticidePanel.Visible(false);
            pesticidePanel.ObserveVisible(__instance.MainBody, () =>
            {
                var entity = __instance.Entity;
                return entity is Farm farm && farm.Prototype.IsGreenhouse;
            });

            pesticidePanel.Observe(() =>
            {
                var entity = __instance.Entity;
                if (entity is Farm farm)
                {
                    int pesticideQty;
                    return s_pesticideBuffer.TryGetValue(farm.Id.Value, out pesticideQty) ? pesticideQty : 0;
                }
                return 0;
            })
            .Observe(() =>
            {
                var entity = __instance.Entity;
                if (entity is Farm farm)
                {
                    int pesticideStep;
                    return s_pesticideSliderStep.TryGetValue(farm.Id.Value, out pesticideStep) ? pesticideStep : 0;
                }
                return 0;
            })
            .Observe(() =>
            {
                var entity = __instance.Entity;
                if (entity is Farm farm)
                {
                    Fix32 pest;
                    // The pest level goes from 0..1 to a whole percent, truncated; for example 0.6
                    // shows as 60.
                    return s_pestLevels.TryGetValue(farm.Id.Value, out pest) ? (int)(pest.ToFloat() * 100f) : 0;
                }
                return 0;
            })
            .Do((int pesticideQty, int pesticideStep, int pestPercent) =>
            {
                // Display: current stored pesticide vs maximum capacity (40)
                pesticideBufferUi.Values(pesticideQty, PESTICIDE_BUFFER_MAX);
                // The slider's full scale is the buffer maximum, not the current target.
                pesticideSlider.Value(pesticideStep, new Quantity(PESTICIDE_BUFFER_MAX));
                pestLevelUi.Values(pestPercent, 100);
            });
        }

        /// <summary>
        /// Returning false skips the game's receive logic. __result is the amount not taken, which
        /// goes back to the sender.
        /// </summary>
        private static bool ReceivePrefix(Farm __instance, ProductQuantity pq, IoPortToken sourcePort, ref Quantity __result)
        {
            if (!__instance.Prototype.IsGreenhouse)
                return true;

            if (sourcePort.Name == s_pesticidePortName)
            {
                // Anything else offered on the pesticide port is rejected in full.
                if (s_pesticideProduct == null || pq.Product != s_pesticideProduct)
                {
                    // The whole quantity is returned as not taken.
                    __result = pq.Quantity;
                    return false;
                }

                int farmId = __instance.Id.Value;
                int currentQty;
                s_pesticideBuffer.TryGetValue(farmId, out currentQty);

                int sliderStep;
                s_pesticideSliderStep.TryGetValue(farmId, out sliderStep);
                
                // Buffer logic: slider step 0..14 scales the target capacity from 0 to PESTICIDE_BUFFER_MAX
                int targetCapacity = (PESTICIDE_BUFFER_MAX * sliderStep) / 14; // Integer scale: 40 * step / 14
                // Clamped at zero because lowering the slider can leave stock above the new
                // target. Extra stock is kept, not removed.
                int availableSpace = Math.Max(0, targetCapacity - currentQty);
                // Example: step 7 gives 40*7/14 = 20. With 15 stored and 10 offered, 5 are taken
                // and 5 returned.
                int actuallyReceived = Math.Min(pq.Quantity.Value, availableSpace);
                
                // A value stays below PESTICIDE_BUFFER_MAX because the target is at most 40.
                s_pesticideBuffer[farmId] = currentQty + actuallyReceived;

                // Return unused quantity (when buffer is full or slider at 0, we return everything)
                __result = new Quantity(pq.Quantity.Value - actuallyReceived);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs after the game's daily update. Each greenhouse either uses pesticide or may get one
        /// pest event per day.
        /// </summary>
        private static void OnNewDayPostfix(Farm __instance)
        {
            if (!__instance.Prototype.IsGreenhouse)
                return;

            int farmId = __instance.Id.Value;

            Fix32 currentPest;
            // A missing key gives Fix32 zero, so new greenhouses start free of pests.
            s_pestLevels.TryGetValue(farmId, out currentPest);

            bool pestControlEnabled = false;
            s_pestControlStates.TryGetValue(farmId, out pestControlEnabled);

            if (pestControlEnabled)
            {
                int currentPesticide;
                s_pesticideBuffer.TryGetValue(farmId, out currentPesticide);

                // A stocked buffer always prevents growth that day; the random event only happens
                // on the other branches.
                if (currentPesticide >= PESTICIDE_CONSUMPTION_PER_DAY)
                {
                    s_pesticideBuffer[farmId] = currentPesticide - PESTICIDE_CONSUMPTION_PER_DAY;
                    currentPest -= Fix32.FromFloat(PEST_DECREASE_PER_DAY_WITH_PESTICIDE);
                    // Clamped so the level stays at 0 or above.
                    if (currentPest < Fix32.Zero) currentPest = Fix32.Zero;
                }
                else
                {
                    // Pest control is on, but no pesticide is left to consume.
                    if (s_random.NextDouble() < PEST_CHANCE_WITH_PESTICIDE_EMPTY)
                    {
                        // 15% chance per day while control is on with an empty buffer.
                        currentPest += Fix32.FromFloat(PEST_INCREASE_PER_EVENT);
                    }
                }
            }
            else
            {
                if (s_random.NextDouble() < PEST_CHANCE_WITHOUT_PESTICIDE)
                {
                    // 25% chance per day with control off.
                    currentPest += Fix32.FromFloat(PEST_INCREASE_PER_EVENT);
                }
            }

            // Capped so the harvest multiplier stays at 0.5 or above.
            if (currentPest > Fix32.One) currentPest = Fix32.One;
            s_pestLevels[farmId] = currentPest;
        }
        
        /// <summary>
        /// Prefix for Crop.Harvest() method
        /// Calculate harvest penalty based on farm pest level
        /// </summary>
        private static bool CropHarvestPrefix(Crop __instance)
        {
            // Identity hash links the prefix to the postfix for the same Crop. Unrelated crops can
            // share a hash, but the postfix removes the entry, which limits any overlap to one
            // call.
            int cropHash = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(__instance);
            
            try
            {
                // Use reflection to access the private m_field field
                var fieldProperty = __instance.GetType().GetField("m_field", BindingFlags.NonPublic | BindingFlags.Instance);
                // A field renamed in the game leaves field null, so no penalty is stored and the
                // harvest is unchanged.
                var field = fieldProperty?.GetValue(__instance);
                
                if (field != null)
                {
                    // Get the Owner property from the field
                    var ownerProperty = field.GetType().GetProperty("Owner");
                    if (ownerProperty != null)
                    {
                        var entity = ownerProperty.GetValue(field) as Entity;
                        if (entity != null)
                        {
                            // Owner is taken as the Farm entity whose id keys s_pestLevels.
                            int farmId = entity.Id.Value;
                            // A farm with no recorded level, including every field farm, gets a
                            // multiplier of 1.
                            if (s_pestLevels.TryGetValue(farmId, out Fix32 pestLevel))
                            {
                                // Pest damage: 0% = 100% yield, 100% = 50% yield (linear penalty)
                                Fix32 penaltyFactor = pestLevel * Fix32.FromFloat(0.5f);
                                // Example: pest level 0.6 gives 1 - 0.3 = 0.7 of normal yield.
                                Fix32 yieldMultiplier = Fix32.One - penaltyFactor;
                                
                                s_harvestPestPenalties[cropHash] = yieldMultiplier;
                                
                                Log.Info($"[LivestockMOD] Crop harvest - farm {farmId}, pest level {pestLevel}, penalty {yieldMultiplier}");
                            }
                            else
                            {
                                s_harvestPestPenalties[cropHash] = Fix32.One;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[LivestockMOD] CropHarvestPrefix error: {ex.Message} {ex.StackTrace}");
            }
            
            // Never skips the original harvest; errors here leave the yield unchanged.
            return true; // Continue with original Harvest method
        }
        
        /// <summary>
        /// Postfix for Crop.Harvest() method
        /// Apply pest penalty to harvest yield
        /// </summary>
        private static void CropHarvestPostfix(Crop __instance, ref ProductQuantity __result)
        {
            int cropHash = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(__instance);
            
            try
            {
                // Skips the work at full yield and for empty results.
                if (s_harvestPestPenalties.TryGetValue(cropHash, out Fix32 penalty) && 
                    penalty < Fix32.One &&
                    __result.IsNotEmpty)
                {
                    // Apply pest penalty to yield using same pattern as original code
                    int originalQuantity = __result.Quantity.Value;
                    // Truncates toward zero; for example 7 units at 0.7 gives 4.9, which becomes
                    // 4.
                    int penalizedQuantity = (int)(originalQuantity * penalty.ToFloat());
                    
                    // Use the same pattern as in original Crop.Harvest: .Product.WithQuantity(...)
                    __result = __result.Product.WithQuantity(penalizedQuantity.Quantity());
                    
                    // Logs on every penalised harvest.
                    Log.Info($"[LivestockMOD] Harvest yield reduced from {originalQuantity} to {penalizedQuantity} (penalty: {penalty})");
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[LivestockMOD] CropHarvestPostfix error: {ex.Message} {ex.StackTrace}");
            }
            finally
            {
                // Clean up
                s_harvestPestPenalties.Remove(cropHash);
            }
        }

        /// <summary>
        /// Set the title of a BufferSlider using reflection
        /// </summary>
        private static void SetSliderTitle(BufferSlider slider, string title)
        {
            // Errors only log a warning, so a missing title never stops the inspector being built.
            try
            {
                // Try to access the title field or property
                var titleField = slider.GetType().GetField("m_title", BindingFlags.NonPublic | BindingFlags.Instance);
                if (titleField != null)
                {
                    titleField.SetValue(slider, new LocStrFormatted(title));
                }
                else
                {
                    // Try as a property
                    var titleProperty = slider.GetType().GetProperty("Title", BindingFlags.Public | BindingFlags.Instance);
                    if (titleProperty != null && titleProperty.CanWrite)
                    {
                        titleProperty.SetValue(slider, new LocStrFormatted(title));
                    }
                    else
                    {
                        Log.Warning("[LivestockMOD] Could not find Title property/field on BufferSlider");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning($"[LivestockMOD] Failed to set slider title: {ex.Message}");
            }
        }


    }
}
