/*
 * A building that fishes two products into its own output buffers, with optional bait that raises
 * the catch. The calendar's NewDay event runs ProcessDailyAccumulation, which adds one day's share
 * of each slot's monthly catch and moves whole units into the buffers. It also burns bait while
 * bait is enabled and stocked. Each simulation tick, SimUpdate recomputes CurrentState, drives the
 * animation and pushes fish out through the output ports whose names match. The daily step only
 * produces when that state is Working or LowCatchRate. Bait comes in through two named input
 * ports, and the automatic logistics helper is told which buffers it may fill or empty. The fields
 * are saved and loaded in a fixed order, and after a load the fish buffers are registered again as
 * global outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mafi;
using Mafi.Base;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core;
using Mafi.Core.Economy;
using Mafi.Core.Entities;
using Mafi.Core.Entities.Animations;
using Mafi.Core.Entities.Static;
using Mafi.Core.Entities.Priorities;
using Mafi.Core.Factory.InstalledProducts;
using Mafi.Core.Game;
using Mafi.Core.Maintenance;
using Mafi.Core.Ports;
using Mafi.Core.Ports.Io;
using Mafi.Core.Population;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;
using Mafi.Core.Vehicles;
using Mafi.Core.Simulation;
using Mafi.Localization;
using Mafi.Serialization;
using Mafi.Core.Mods;
using Mafi.Core.Buildings;
using Mafi.Core.Entities.Static.Layout;

namespace LivestockAndAgricultureMOD.Buildings.FishFarm
{
    public partial class FishFarm : LayoutEntity, IEntityWithWorkers, IEntityWithGeneralPriority, IEntity, IObjectWithTitle, IIsSafeAsHashKey, IUpgradableEntity, IStaticEntity, IEntityWithPosition, IAreaSelectableEntity, IRenderedEntity, IEntityWithReplaceVerification, IAnimatedEntity, IEntityWithSimUpdate, IEntityWithPorts, IEntityWithLogisticsControl, IMaintainedEntity
    {

       /// <summary>
       /// Source of the NewDay event. The constructor subscribes to it and OnDestroy must
       /// unsubscribe, or a destroyed farm would keep getting daily callbacks.
       /// </summary>
       [DoNotSave(0, null)]
       private readonly ICalendar m_calendar;
       /// <summary>
       /// Used to report fish created and bait destroyed, to look up product stats and to reach the
       /// asset manager that holds the global output registrations.
       /// </summary>
       private readonly IProductsManager m_productsManager;
       [DoNotSave(0, null)]
       private readonly IVehicleBuffersRegistry m_vehicleBuffersRegistry;
       /// <summary>
       /// Decides which buffers automatic vehicle logistics may fill or empty. Fish buffers are
       /// added at construction, and the bait buffer is added or removed only through
       /// UpdateBaitLogisticsState.
       /// </summary>
       [DoNotSave(0, null)]
       private readonly AutoBufferLogisticsHelper m_autoLogisticsHelper;

       /// <summary>
       /// Holds one bait product at a time. SetNewBaitType swaps in a new object instead of
       /// changing the product of this one.
       /// </summary>
       private Mafi.Core.Entities.Static.ProductBuffer m_baitInputBuffer;
       /// <summary>
       /// Fractional bait still owed. Only whole units are removed from the buffer, and the
       /// remainder carries into the next consumption step.
       /// </summary>
       private PartialQuantity m_partialBaitConsumed;

       /// <summary>
       /// Built with the products manager, so their stock takes part in the global product
       /// accounting. SetNewFishType replaces these objects outright.
       /// </summary>
       private GlobalOutputBuffer m_fishTypeABuffer;
       private GlobalOutputBuffer m_fishTypeBBuffer;

      /// <summary>
      /// Fractional fish carried between days. Whole units move to the buffer once the value goes
      /// above one.
      /// </summary>
      private PartialQuantity m_fishTypeAPartialAccumulation;
      private PartialQuantity m_fishTypeBPartialAccumulation;

      /// <summary>
      /// Holds references to the two fish buffer objects in A-then-B order, so it is rebuilt each
      /// time either buffer is replaced.
      /// </summary>
      private ImmutableArray<IProductBuffer> m_outputBuffers;

       /// <summary>
       /// Starts false. It gates bait reception from ports, bait consumption and the bait catch
       /// bonus.
       /// </summary>
       private bool m_isBaitEnabled;

       /// <summary>
       /// Animation states provider regulate which states is played at which time.
       /// </summary>
       [DoNotSave(0, null)]
       private AnimationStatesProvider m_animationStatesProvider;

       /// <summary>
       /// Typed copy of the prototype. The Prototype setter keeps it and base.Prototype pointing at
       /// the same object.
       /// </summary>
       private FishFarmProto m_proto;

       public IProtoWithUpgrade UpgradableProto
       {
           get
           {
               return this.Prototype;
           }
       }

       [DoNotSave(0, null)]
       public FishFarmProto Prototype
       {
           get
           {
               return this.m_proto;
           }
           // Writes both fields so that base-class logic and typed access agree after an upgrade
           // through TryReplaceSelf.
           private set
           {
               this.m_proto = value;
               base.Prototype = value;
           }
       }

       public override bool CanBePaused
       {
           get
           {
               return true;
           }
       }

       /// <summary>
       /// Set on every SimUpdate and read by the daily accumulation, so a day's production depends
       /// on the state computed at the most recent tick.
       /// </summary>
       public FishFarm.State CurrentState { get; private set; }

       int IEntityWithWorkers.WorkersNeeded
       {
           get
           {
               return base.Prototype.Costs.Workers;
           }
       }

       [DoNotSave(0, null)]
       bool IEntityWithWorkers.HasWorkersCached { get; set; }

       public ImmutableArray<AnimationParams> AnimationParams
       {
           get
           {
               return this.Prototype.AnimationParams;
           }
       }

       public AnimationStatesProvider AnimationStatesProvider
       {
           get
           {
               return this.m_animationStatesProvider;
           }
           private set
           {
               this.m_animationStatesProvider = value;
           }
       }



       /// <summary>
       /// Returns the current buffer object. A reference held elsewhere stops matching the farm
       /// after SetNewBaitType replaces it.
       /// </summary>
       public Mafi.Core.Entities.Static.IProductBuffer BaitInputBuffer
       {
           get
           {
               return this.m_baitInputBuffer;
           }
       }



       public Mafi.Core.Entities.Static.IProductBuffer FishTypeABuffer
       {
           get
           {
               return this.m_fishTypeABuffer;
           }
       }

       public Mafi.Core.Entities.Static.IProductBuffer FishTypeBBuffer
       {
           get
           {
               return this.m_fishTypeBBuffer;
           }
       }

       public Quantity FishTypeAStock
       {
           get
           {
               return this.m_fishTypeABuffer.Quantity;
           }
       }

       public Quantity FishTypeBStock
       {
           get
           {
               return this.m_fishTypeBBuffer.Quantity;
           }
       }

       /// <summary>
       /// Besides storing the flag, the setter adds or removes the bait buffer from automatic
       /// logistics, so vehicles stop delivering bait when it is switched off.
       /// </summary>
       public bool IsBaitEnabled
       {
           get
           {
               return this.m_isBaitEnabled;
           }
           set
           {
               this.m_isBaitEnabled = value;
               this.UpdateBaitLogisticsState();
           }
       }

       /// <summary>
       /// Logistics toggles are offered only when the layout has at least one port.
       /// </summary>
       public bool CanDisableLogisticsInput
       {
           get
           {
               return base.Ports.Length > 0;
           }
       }

        public bool CanDisableLogisticsOutput
        {
            get
            {
                return base.Ports.Length > 0;
            }
        }

        public EntityLogisticsMode LogisticsInputMode
       {
           get
           {
               // Without ports, the default mode is reported and the helper is not consulted.
               if (base.Ports.Length <= 0)
               {
                   return default(EntityLogisticsMode);
               }
               return this.m_autoLogisticsHelper.LogisticsInputMode;
           }
       }

        public EntityLogisticsMode LogisticsOutputMode
        {
            get
            {
                if (base.Ports.Length <= 0)
                {
                    return default(EntityLogisticsMode);
                }
                return this.m_autoLogisticsHelper.LogisticsOutputMode;
            }
        }

        public ImmutableArray<IProductBuffer> OutputBuffers
       {
           get
           {
               return m_outputBuffers;
           }
           private set
           {
               m_outputBuffers = value;
           }
       }

       MaintenanceCosts IMaintainedEntity.MaintenanceCosts
       {
           get
           {
               return base.Prototype.Costs.Maintenance;
           }
       }

       /// <summary>
       /// A disabled farm counts as idle for maintenance purposes.
       /// </summary>
       bool IMaintainedEntity.IsIdleForMaintenance
       {
           get
           {
               return !base.IsEnabled;
           }
       }

       public IEntityMaintenanceProvider Maintenance { get; private set; }

       /// <summary>
       /// Adds the maintenance provider's CanWork check on top of the base enable conditions.
       /// </summary>
       protected override bool IsEnabledNow
       {
           get
           {
               return base.IsEnabledNow && Maintenance.CanWork();
           }
       }





       /// <summary>
       /// Order matters here. The logistics helper must exist before the fish buffers are added to
       /// it. The bait buffer starts with the first bait option, so BaitOptions needs at least one
       /// entry. The fish buffers are created with the same 15 that is passed wherever they are
       /// registered again.
       /// </summary>
       public FishFarm(EntityId id, FishFarmProto proto, TileTransform transform, EntityContext context, ICalendar calendar, IProductsManager productsManager, IVehicleBuffersRegistry vehicleBuffersRegistry, IEntityMaintenanceProvidersFactory maintenanceProvidersFactory, IAnimationStateFactory animationStateFactory)
           : base(id, proto, transform, context)
       {
           m_proto = proto;
           m_calendar = calendar;
           m_productsManager = productsManager;
           m_vehicleBuffersRegistry = vehicleBuffersRegistry;
           this.Maintenance = maintenanceProvidersFactory.CreateFor(this);
           m_fishTypeAPartialAccumulation = PartialQuantity.Zero;
           m_fishTypeBPartialAccumulation = PartialQuantity.Zero;
           this.AnimationStatesProvider = animationStateFactory.CreateProviderFor(this);
          // Production is driven by this once-per-day callback rather than by the per-tick update.
          m_calendar.NewDay.Add<FishFarm>(this, ProcessDailyAccumulation);

          m_autoLogisticsHelper = new AutoBufferLogisticsHelper(this, new EntityGeneralPriorityProvider(this), new EntityGeneralPriorityProvider(this), vehicleBuffersRegistry);

          // This buffer is not handed to the logistics helper here, because bait starts disabled.
          // UpdateBaitLogisticsState adds it once bait is turned on.
          m_baitInputBuffer = new Mafi.Core.Entities.Static.ProductBuffer(proto.BaitBufferCapacity, proto.BaitOptions[0].Product);
          m_fishTypeABuffer = new Mafi.Core.Entities.Static.GlobalOutputBuffer(proto.FishTypeABufferCapacity, proto.FishTypeA, productsManager, 15, this, false);
          m_fishTypeBBuffer = new Mafi.Core.Entities.Static.GlobalOutputBuffer(proto.FishTypeBBufferCapacity, proto.FishTypeB, productsManager, 15, this, false);

          m_autoLogisticsHelper.AddOutputBuffer(m_fishTypeABuffer);
          m_autoLogisticsHelper.AddOutputBuffer(m_fishTypeBBuffer);

          OutputBuffers = ImmutableArray.Create<IProductBuffer>(m_fishTypeABuffer, m_fishTypeBBuffer);

          m_isBaitEnabled = false;
         }



       /// <summary>
       /// Goes through the property rather than the field, so the logistics state follows the
       /// toggle.
       /// </summary>
       public void ToggleBaitUsage()
       {
           IsBaitEnabled = !IsBaitEnabled;
       }





      /// <summary>
      /// The state is computed first because both the animation choice and the daily accumulation
      /// depend on it. The animation runs in Working and LowCatchRate and is paused in every other
      /// state.
      /// </summary>
      void IEntityWithSimUpdate.SimUpdate()
      {
          CurrentState = UpdateState();
          bool shouldAnimate = CurrentState == State.Working || CurrentState == State.LowCatchRate;
          if (shouldAnimate)
          {
              AnimationStatesProvider.Step(Percent.Hundred, Percent.Zero);
          }
          else
          {
              AnimationStatesProvider.Pause();
          }
          // Fish already in the buffers is pushed out whenever the entity is enabled, even if the
          // state is FullOutput or MissingWorkers.
          if (base.IsEnabled)
          {
              TrySendBuffersToOutput();
          }
      }





      /// <summary>
      /// Checks run in priority order and the first match wins. For example, a paused farm with
      /// both buffers full reports Paused. FullOutput needs both buffers full, so one free slot
      /// keeps the farm producing. Without bait, or with an empty bait buffer, the farm still
      /// produces at LowCatchRate.
      /// </summary>
      private FishFarm.State UpdateState()
      {
          if (!base.IsEnabledNowIgnoreUpgrade)
          {
              return FishFarm.State.Paused;
          }
          if (Entity.IsMissingWorkers(this))
          {
              return FishFarm.State.MissingWorkers;
          }
          if (m_fishTypeABuffer.IsFull && m_fishTypeBBuffer.IsFull)
          {
              return FishFarm.State.FullOutput;
          }
          if (IsBaitEnabled && m_baitInputBuffer.Quantity.IsPositive)
          {
              return FishFarm.State.Working;
          }
          return FishFarm.State.LowCatchRate;
      }





      /// <summary>
      /// Adds monthly catch / 30 / 60 per call. With a monthly catch of 60, that is 2 per day and
      /// about 0.033 per call. Whole units are moved the same way as in the daily version, and bait
      /// is charged at BaitPerDay / 60 per call.
      /// </summary>
      private void ProcessAccumulation()
      {
          if (CurrentState != FishFarm.State.Working && CurrentState != FishFarm.State.LowCatchRate)
          {
              return;
          }

          PartialQuantity hourlyACatch = this.FishTypeAActualCatchPerMonth / 30;
          PartialQuantity hourlyBCatch = this.FishTypeBActualCatchPerMonth / 30;

          this.m_fishTypeAPartialAccumulation += hourlyACatch / 60;
          this.m_fishTypeBPartialAccumulation += hourlyBCatch / 60;

          // The test is strictly greater, so an accumulator of exactly 1.0 waits for more.
          // IntegerPart floors, so 2.7 tries to store 2 and keeps 0.7.
          if (this.m_fishTypeAPartialAccumulation > PartialQuantity.One)
          {
              Quantity stored = this.StoreAsMuchAsReturnStored(this.m_fishTypeABuffer, this.m_fishTypeAPartialAccumulation.IntegerPart);
              if (stored.IsPositive)
              {
                  this.m_fishTypeAPartialAccumulation -= stored.AsPartial;
                  this.m_productsManager.ProductCreated(this.m_fishTypeABuffer.Product, stored, CreateReason.ManualProduction);
              }
              else
              {
                  // When nothing could be stored, the accumulator is clamped to one so it does not
                  // grow without bound while the buffer is blocked.
                  this.m_fishTypeAPartialAccumulation = PartialQuantity.One;
              }
          }

          if (this.m_fishTypeBPartialAccumulation > PartialQuantity.One)
          {
              Quantity stored = this.StoreAsMuchAsReturnStored(this.m_fishTypeBBuffer, this.m_fishTypeBPartialAccumulation.IntegerPart);
              if (stored.IsPositive)
              {
                  this.m_fishTypeBPartialAccumulation -= stored.AsPartial;
                  this.m_productsManager.ProductCreated(this.m_fishTypeBBuffer.Product, stored, CreateReason.ManualProduction);
              }
              else
              {
                  this.m_fishTypeBPartialAccumulation = PartialQuantity.One;
              }
          }

          // Bait is charged only while bait is enabled and the buffer holds some.
          if (this.IsBaitEnabled && this.m_baitInputBuffer.Quantity.IsPositive)
          {
              this.m_partialBaitConsumed += this.Prototype.BaitPerDay / 60;
              if (this.m_partialBaitConsumed >= PartialQuantity.One)
              {
                  Quantity removedBait = this.m_baitInputBuffer.RemoveAsMuchAs(this.m_partialBaitConsumed.IntegerPart);
                  if (removedBait.IsPositive)
                  {
                      this.m_partialBaitConsumed -= removedBait.AsPartial;
                      this.m_productsManager.ProductDestroyed(this.m_baitInputBuffer.Product, removedBait, DestroyReason.Spoiled);
                  }
              }

          }
      }

       /// <summary>
       /// Runs on each NewDay. Example: a monthly catch of 7.25 adds about 0.242 per day. After
       /// five days the total is about 1.208, so 1 unit is stored, the farm reports it as created,
       /// and about 0.208 carries over.
       /// </summary>
       private void ProcessDailyAccumulation()
       {
           if (CurrentState != FishFarm.State.Working && CurrentState != FishFarm.State.LowCatchRate)
           {
               return;
           }
           this.m_fishTypeAPartialAccumulation += this.FishTypeAActualCatchPerMonth / 30;
           this.m_fishTypeBPartialAccumulation += this.FishTypeBActualCatchPerMonth / 30;

           if (this.m_fishTypeAPartialAccumulation > PartialQuantity.One)
           {
               Quantity stored = this.StoreAsMuchAsReturnStored(this.m_fishTypeABuffer, this.m_fishTypeAPartialAccumulation.IntegerPart);
               if (stored.IsPositive)
               {
                   this.m_fishTypeAPartialAccumulation -= stored.AsPartial;
                   this.m_productsManager.ProductCreated(this.m_fishTypeABuffer.Product, stored, CreateReason.ManualProduction);
               }
               else
               {
                   this.m_fishTypeAPartialAccumulation = PartialQuantity.One;
               }
           }

           if (this.m_fishTypeBPartialAccumulation > PartialQuantity.One)
           {
               Quantity stored = this.StoreAsMuchAsReturnStored(this.m_fishTypeBBuffer, this.m_fishTypeBPartialAccumulation.IntegerPart);
               if (stored.IsPositive)
               {
                   this.m_fishTypeBPartialAccumulation -= stored.AsPartial;
                   this.m_productsManager.ProductCreated(this.m_fishTypeBBuffer.Product, stored, CreateReason.ManualProduction);
               }
               else
               {
                   this.m_fishTypeBPartialAccumulation = PartialQuantity.One;
               }
           }

           // The whole BaitPerDay is added each day. Example: with 2.5 per day, day one removes 2
           // and carries 0.5, and day two reaches 3.0 and removes 3. If the buffer holds less than
           // the integer part, RemoveAsMuchAs takes what is there and the rest stays owed.
           if (this.IsBaitEnabled && this.m_baitInputBuffer.Quantity.IsPositive)
           {
               this.m_partialBaitConsumed += this.Prototype.BaitPerDay;
               if (this.m_partialBaitConsumed >= PartialQuantity.One)
               {
                   Quantity removedBait = this.m_baitInputBuffer.RemoveAsMuchAs(this.m_partialBaitConsumed.IntegerPart);
                   if (removedBait.IsPositive)
                   {
                       this.m_partialBaitConsumed -= removedBait.AsPartial;
                       this.m_productsManager.ProductDestroyed(this.m_baitInputBuffer.Product, removedBait, DestroyReason.Spoiled);
                   }
               }
        }
       }

       /// <summary>
       /// Returns zero when CanStore rejects the amount. Callers treat that as blocked output and
       /// clamp their accumulator to one.
       /// </summary>
       private Quantity StoreAsMuchAsReturnStored(GlobalOutputBuffer buffer, Quantity amount)
       {
           if (!buffer.CanStore(amount))
           {
               return Quantity.Zero;
           }
           return buffer.StoreAsMuchAs(amount);
       }





       /// <summary>
       /// When both slots hold the same product, the base rate drops to 70%. A bonus is then added
       /// if the bait in the buffer matches one of the prototype's options. Example: base 10 with
       /// matching slots gives 7, and bait with a 25% multiplier gives 7 × 125% = 8.75. Only the
       /// first matching option counts. Bait that matches no option, or an empty bait buffer, gives
       /// no bonus.
       /// </summary>
       private PartialQuantity ApplyBaitMultiplier(PartialQuantity baseRate)
       {
           if (this.m_fishTypeABuffer.Product == this.m_fishTypeBBuffer.Product)
           {
               baseRate = baseRate.ScaledBy(70.Percent());
           }
           if (!IsBaitEnabled || !this.m_baitInputBuffer.Quantity.IsPositive)
           {
               return baseRate;
           }
           foreach (FishFarmProto.BaitOption baitOption in this.Prototype.BaitOptions)
           {
               if (this.m_baitInputBuffer.Product == baitOption.Product)
               {
                   return baseRate.ScaledBy(100.Percent() + baitOption.CatchMultiplier);
               }
           }
           return baseRate;
       }





       /// <summary>
       /// The old buffer is taken out of logistics before it is replaced, so the helper holds no
       /// stale reference. Its contents go to global storage through the asset transaction manager.
       /// The new buffer starts empty, with the current prototype's capacity, and rejoins logistics
       /// only if bait is enabled.
       /// </summary>
       public void SetNewBaitType(ProductProto product)
       {
           if (product == this.m_baitInputBuffer.Product)
           {
               return;
           }
           this.m_autoLogisticsHelper.TryRemoveInputBuffer(this.m_baitInputBuffer);
           ProductProto oldProduct = this.m_baitInputBuffer.Product;
           Quantity quantity = this.m_baitInputBuffer.Clear();
           Context.AssetTransactionManager.StoreProduct(new ProductQuantity(oldProduct, quantity), null);
           this.m_baitInputBuffer = new Mafi.Core.Entities.Static.ProductBuffer(Prototype.BaitBufferCapacity, product);
           this.UpdateBaitLogisticsState();
       }





       /// <summary>
       /// Each connected output port is matched to a fish buffer by name, and ports with other
       /// names are ignored. SendAsMuchAs returns the part it could not send. For example, a stock
       /// of 20 with 15 returned means 5 were sent, and exactly 5 are removed from the buffer.
       /// </summary>
       private void TrySendBuffersToOutput()
       {
           
           if(m_fishTypeABuffer.IsEmpty && m_fishTypeBBuffer.IsEmpty)
           {
               return;
           }
           foreach (IoPortData ioPortData in this.ConnectedOutputPorts)
           {
               if (ioPortData.Name == this.Prototype.FishTypeAOutputPortName)
               {
                   Quantity stock = this.m_fishTypeABuffer.Quantity;
                   if (stock.IsPositive)
                   {
                       Quantity sent = stock - ioPortData.SendAsMuchAs(this.m_fishTypeABuffer.Product.WithQuantity(stock));
                       if (sent.IsPositive)
                       {
                           this.m_fishTypeABuffer.RemoveExactly(sent);
                           this.m_autoLogisticsHelper.OnProductSentToPort(this.m_fishTypeABuffer);
                       }
                   }
               }
               else if (ioPortData.Name == this.Prototype.FishTypeBOutputPortName)
               {
                   Quantity stock = this.m_fishTypeBBuffer.Quantity;
                   if (stock.IsPositive)
                   {
                       Quantity sent = stock - ioPortData.SendAsMuchAs(this.m_fishTypeBBuffer.Product.WithQuantity(stock));
                       if (sent.IsPositive)
                       {
                           this.m_fishTypeBBuffer.RemoveExactly(sent);
                           this.m_autoLogisticsHelper.OnProductSentToPort(this.m_fishTypeBBuffer);
                       }
                   }
               }
           }
       }

       /// <summary>
       /// The return value is the quantity not accepted, so returning pq.Quantity rejects the
       /// delivery. Bait is accepted only through the two bait port names, only when it matches the
       /// current bait product, and only while the farm is enabled and bait is on.
       /// </summary>
       Quantity IEntityWithPorts.ReceiveAsMuchAsFromPort(ProductQuantity pq, IoPortToken sourcePort)
       {
           if (this.IsNotEnabled || !this.IsBaitEnabled)
           {
               return pq.Quantity;
           }
           if ((sourcePort.Name == this.Prototype.BaitInputPortLoose || sourcePort.Name == this.Prototype.BaitInputPortUnit)
               && pq.Product == this.m_baitInputBuffer.Product)
           {
               this.m_autoLogisticsHelper.OnProductReceivedFromPort(this.m_baitInputBuffer);
               return this.m_baitInputBuffer.StoreAsMuchAs(pq);
           }
           return pq.Quantity;
       }

       /// <summary>
       /// All three buffers are cleared through the asset transaction manager before the NewDay
       /// subscription is dropped and base teardown runs.
       /// </summary>
       protected override void OnDestroy()
       {
           IAssetTransactionManager assetTransactionManager = Context.AssetTransactionManager;
           assetTransactionManager.ClearAndDestroyBuffer(this.m_baitInputBuffer);
           assetTransactionManager.ClearAndDestroyBuffer(this.m_fishTypeABuffer);
           assetTransactionManager.ClearAndDestroyBuffer(this.m_fishTypeBBuffer);
          m_calendar.NewDay.Remove<FishFarm>(this, ProcessDailyAccumulation);
          base.OnDestroy();
       }





       /// <summary>
       /// Any FishFarmProto is accepted. A dry run only reports success without swapping. The
       /// buffers and their capacities stay as they are.
       /// </summary>
       bool IUpgradableEntity.TryReplaceSelf(IProtoWithUpgrade newProto, bool dryRun, out LocStrFormatted errorMessage)
       {
           errorMessage = LocStrFormatted.Empty;
           FishFarmProto fishFarmProto = newProto as FishFarmProto;
           if (fishFarmProto == null)
           {
               return false;
           }
           if (!dryRun)
           {
               this.Prototype = fishFarmProto;
           }
           return true;
       }

       /// <summary>
       /// Changing either mode reapplies the bait rule, so the bait buffer stays out of logistics
       /// while bait is disabled.
       /// </summary>
       public void SetLogisticsInputMode(EntityLogisticsMode mode)
       {
           this.m_autoLogisticsHelper.SetLogisticsInputMode(mode);
           this.UpdateBaitLogisticsState();
       }

        public void SetLogisticsOutputMode(EntityLogisticsMode mode)
        {
            this.m_autoLogisticsHelper.SetLogisticsOutputMode(mode);
            this.UpdateBaitLogisticsState();
        }




        /// <summary>
        /// Keeps the bait buffer's logistics membership in line with IsBaitEnabled. It is called
        /// after any change to the flag, the bait buffer or the logistics modes.
        /// </summary>
        private void UpdateBaitLogisticsState()
       {
           if (!IsBaitEnabled)
           {
               this.m_autoLogisticsHelper.TryRemoveInputBuffer(this.m_baitInputBuffer);
           }
           else
           {
               this.m_autoLogisticsHelper.TryAddInputBuffer(this.m_baitInputBuffer);
           }
       }

      /// <summary>
      /// A product whose FishingProductParam requires a tier above this prototype's UI tier is
      /// ignored, while a product without the param is allowed. The old buffer leaves logistics and
      /// the global outputs before it is cleared, and its stock is moved to global storage. The new
      /// capacity is 12 × the catch rate, rounded, with a floor of 150. For example, a rate of 20
      /// gives 240 and a rate of 7.25 gives 150.
      /// </summary>
      public void SetNewFishType(ProductProto fishProduct, FishFarm.FishOutputSlot outputSlot)
       {
           GlobalOutputBuffer buffer = (outputSlot == FishFarm.FishOutputSlot.TypeA) ? this.m_fishTypeABuffer : this.m_fishTypeBBuffer;
           if (fishProduct == buffer.Product)
           {
               return;
           }

          Option<FishingProductParam> param = fishProduct.GetParam<FishingProductParam>();
          if (param.HasValue && param.Value.MinimumTier > Prototype.TierData.TierNumberForUi)
          {
              return;
          }

          m_autoLogisticsHelper.TryRemoveOutputBuffer(buffer);
          m_productsManager.AssetManager.RemoveGlobalOutput(buffer);
          Quantity quantity = buffer.Clear();
          Context.AssetTransactionManager.StoreProduct(new ProductQuantity(buffer.Product, quantity), null);
          // Called before the buffer is replaced, so a new product matches a slot only if the
          // other slot already holds it. Otherwise the rate comes from FishTypeABaseCatch.
          PartialQuantity catchRate = CalculateScaledCatchRate(fishProduct);
          Quantity capacity = (catchRate * 12).ToQuantityRounded().Max(150.Quantity());
          GlobalOutputBuffer globalOutputBuffer = new GlobalOutputBuffer(capacity, fishProduct, this.m_productsManager, 15, this, false);
           if (outputSlot == FishFarm.FishOutputSlot.TypeA)
           {
               this.m_fishTypeABuffer = globalOutputBuffer;
           }
           else
           {
               this.m_fishTypeBBuffer = globalOutputBuffer;
           }
           this.m_autoLogisticsHelper.AddOutputBuffer(globalOutputBuffer);
          OutputBuffers = ImmutableArray.Create<IProductBuffer>(m_fishTypeABuffer, m_fishTypeBBuffer);
       }

      /// <summary>
      /// Picks the base catch of the slot whose current product matches, and falls back to slot A's
      /// base for an unknown product. A zero result is replaced by 7.25.
      /// </summary>
      private PartialQuantity CalculateScaledCatchRate(ProductProto fishProduct)
      {
          PartialQuantity baseRate;

          if (fishProduct == m_fishTypeABuffer.Product)
          {
              baseRate = Prototype.FishTypeABaseCatch;
          }
          else if (fishProduct == m_fishTypeBBuffer.Product)
          {
              baseRate = Prototype.FishTypeBBaseCatch;
          }
          else
          {
              baseRate = Prototype.FishTypeABaseCatch;
          }

          if (baseRate.IsZero)
          {
              baseRate = 7.25f.Quantity();
          }
          return baseRate;
      }

      /// <summary>
      /// Monthly figure after the same-product and bait adjustments. The daily accumulation adds
      /// one thirtieth of it.
      /// </summary>
      public PartialQuantity FishTypeAActualCatchPerMonth
       {
           get
           {
              PartialQuantity baseRate = CalculateScaledCatchRate(m_fishTypeABuffer.Product);
               return ApplyBaitMultiplier(baseRate);
           }
       }

       public PartialQuantity FishTypeBActualCatchPerMonth
       {
           get
           {
               PartialQuantity baseRate = CalculateScaledCatchRate(m_fishTypeBBuffer.Product);
               return ApplyBaitMultiplier(baseRate);
           }
       }



       /// <summary>
       /// The entity's fields are not written here. They are queued and written later by
       /// SerializeData through the delayed action.
       /// </summary>
       public static void Serialize(FishFarm value, BlobWriter writer)
       {
           if (!writer.TryStartClassSerialization<FishFarm>(value))
           {
               return;
           }
           writer.EnqueueDataSerialization(value, FishFarm.s_serializeDataDelayedAction);
       }

       private static readonly Action<object, BlobWriter> s_serializeDataDelayedAction = delegate (object entity, BlobWriter writer)
       {
           ((FishFarm)entity).SerializeData(writer);
       };




       /// <summary>
       /// When TryStartClassDeserialization returns false, the instance it produced is returned
       /// without queuing field reads.
       /// </summary>
       public static FishFarm Deserialize(BlobReader reader)
       {
          FishFarm fishFarm;
           if (!reader.TryStartClassDeserialization(out fishFarm, null, null, false))
           {
               return fishFarm;
           }
           reader.EnqueueDataDeserialization(fishFarm, FishFarm.s_deserializeDataDelayedAction, null);
           return fishFarm;
       }

       private static readonly Action<object, BlobReader> s_deserializeDataDelayedAction = delegate (object entity, BlobReader reader)
       {
           ((FishFarm)entity).DeserializeData(reader);
       };

      /// <summary>
      /// Every value is written in exactly the order DeserializeData reads it back, so adding or
      /// reordering a field must change both methods together.
      /// </summary>
      protected override void SerializeData(BlobWriter writer)
      {
          base.SerializeData(writer);
          writer.WriteInt((int)this.CurrentState);
          AnimationStatesProvider.Serialize(this.AnimationStatesProvider, writer);
          AutoBufferLogisticsHelper.Serialize(this.m_autoLogisticsHelper, writer);
          writer.WriteGeneric<ICalendar>(this.m_calendar);
          GlobalOutputBuffer.Serialize(this.m_fishTypeABuffer, writer);
          GlobalOutputBuffer.Serialize(this.m_fishTypeBBuffer, writer);
          PartialQuantity.Serialize(this.m_fishTypeAPartialAccumulation, writer);
          PartialQuantity.Serialize(this.m_fishTypeBPartialAccumulation, writer);
          ImmutableArray<IProductBuffer>.Serialize(this.m_outputBuffers, writer);
          Mafi.Core.Entities.Static.ProductBuffer.Serialize(this.m_baitInputBuffer, writer);
          PartialQuantity.Serialize(this.m_partialBaitConsumed, writer);
          writer.WriteBool(this.m_isBaitEnabled);
          writer.WriteGeneric<Mafi.Core.Products.IProductsManager>(this.m_productsManager);
          writer.WriteGeneric<FishFarmProto>(this.m_proto);
          writer.WriteGeneric<IEntityMaintenanceProvider>(this.Maintenance);
      }





       /// <summary>
       /// Readonly fields are assigned through SetField by name, so these strings must match the
       /// field names. initAfterLoad is registered to run once loading finishes.
       /// </summary>
       protected override void DeserializeData(BlobReader reader)
       {
           base.DeserializeData(reader);
           this.CurrentState = (FishFarm.State)reader.ReadInt();
          this.AnimationStatesProvider = AnimationStatesProvider.Deserialize(reader);
           reader.SetField<FishFarm>(this, "m_autoLogisticsHelper", AutoBufferLogisticsHelper.Deserialize(reader));
           reader.SetField<FishFarm>(this, "m_calendar", reader.ReadGenericAs<ICalendar>());
           reader.SetField<FishFarm>(this, "m_fishTypeABuffer", GlobalOutputBuffer.Deserialize(reader));
           reader.SetField<FishFarm>(this, "m_fishTypeBBuffer", GlobalOutputBuffer.Deserialize(reader));
           this.m_fishTypeAPartialAccumulation = PartialQuantity.Deserialize(reader);
           this.m_fishTypeBPartialAccumulation = PartialQuantity.Deserialize(reader);
          this.m_outputBuffers = ImmutableArray<IProductBuffer>.Deserialize(reader);
           reader.SetField<FishFarm>(this, "m_baitInputBuffer", Mafi.Core.Entities.Static.ProductBuffer.Deserialize(reader));
           this.m_partialBaitConsumed = PartialQuantity.Deserialize(reader);
           this.m_isBaitEnabled = reader.ReadBool();
           reader.SetField<FishFarm>(this, "m_productsManager", reader.ReadGenericAs<Mafi.Core.Products.IProductsManager>());
           this.m_proto = reader.ReadGenericAs<FishFarmProto>();
           this.Maintenance = reader.ReadGenericAs<IEntityMaintenanceProvider>();
           reader.RegisterInitAfterLoad<FishFarm>(this, "initAfterLoad", InitPriority.Normal);
       }

      /// <summary>
      /// For each fish buffer, this replaces its global output registration with a fresh one using
      /// priority 15. It then sets the buffer's private m_productStats by reflection to the stats
      /// of its current product, and reports any existing stock as available. If the field cannot
      /// be found, the stats object is not replaced but the stock is still reported.
      /// </summary>
      [InitAfterLoad(InitPriority.Normal)]
      private void initAfterLoad()
      {
          if (m_fishTypeABuffer != null)
          {
              m_productsManager.AssetManager.RemoveGlobalOutput(m_fishTypeABuffer);
              m_productsManager.AssetManager.AddGlobalOutput(m_fishTypeABuffer, 15, this.CreateOption<IEntity>());
              Mafi.Core.Products.ProductStats productStats = this.m_productsManager.GetStatsFor(this.m_fishTypeABuffer.Product);
              System.Reflection.FieldInfo field = typeof(Mafi.Core.Entities.Static.GlobalOutputBuffer).GetField("m_productStats", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
              if (field != null)
              {
                  field.SetValue(this.m_fishTypeABuffer, productStats);
              }
              if (this.m_fishTypeABuffer.Quantity.IsPositive)
              {
                  productStats.StoredAvailableQuantityChange(this.m_fishTypeABuffer.Quantity, true);
              }
          }
          if (this.m_fishTypeBBuffer != null)
          {
              this.m_productsManager.AssetManager.RemoveGlobalOutput(this.m_fishTypeBBuffer);
              this.m_productsManager.AssetManager.AddGlobalOutput(this.m_fishTypeBBuffer, 15, this.CreateOption<IEntity>());
              Mafi.Core.Products.ProductStats productStats = this.m_productsManager.GetStatsFor(this.m_fishTypeBBuffer.Product);
              System.Reflection.FieldInfo field = typeof(Mafi.Core.Entities.Static.GlobalOutputBuffer).GetField("m_productStats", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
              if (field != null)
              {
                  field.SetValue(this.m_fishTypeBBuffer, productStats);
              }
              if (this.m_fishTypeBBuffer.Quantity.IsPositive)
              {
                  productStats.StoredAvailableQuantityChange(this.m_fishTypeBBuffer.Quantity, true);
              }
          }
      }
      
       /// <summary>
       /// Selects which of the two fish buffers SetNewFishType replaces.
       /// </summary>
       public enum FishOutputSlot
       {
           TypeA,
           TypeB
       }
    }
}
