using Mafi;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Entities;
using Mafi.Core.Entities.Animations;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD.Buildings.FishFarm
{
    /// <summary>
    /// A fish farm tier: two bait input ports, two fish output ports, the bait it can use and the
    /// two fish it catches by default.
    /// </summary>
    public class FishFarmProto : LayoutEntityProto, IProtoWithUpgrade
    {
        /// <summary>
        /// CatchMultiplier is a bonus on top of 100 %, applied while this bait is on and in stock.
        /// </summary>
        public class BaitOption
        {
            public readonly ProductProto Product;
            public readonly Percent CatchMultiplier;

            public BaitOption(ProductProto product, Percent catchMultiplier)
            {
                Product = product;
                CatchMultiplier = catchMultiplier;
            }
        }

        public readonly char BaitInputPortLoose;
        public readonly char BaitInputPortUnit;
        public readonly char FishTypeAOutputPortName;
        public readonly char FishTypeBOutputPortName;
        public readonly ImmutableArray<BaitOption> BaitOptions;
        public readonly PartialQuantity BaitPerDay;
        public readonly Quantity BaitBufferCapacity;
        public readonly ProductProto FishTypeA;
        public readonly ProductProto FishTypeB;
        public readonly Quantity FishTypeABufferCapacity;
        public readonly Quantity FishTypeBBufferCapacity;
        /// <summary>
        /// Fish caught per month into each slot before bait and the shared-fish cut.
        /// </summary>
        public readonly PartialQuantity FishTypeABaseCatch;
        public readonly PartialQuantity FishTypeBBaseCatch;
        public readonly ImmutableArray<AnimationParams> AnimationParams;
        public TierData TierData { get; } = new TierData();

        public FishFarmProto(ID id, Str strings, EntityLayout layout, EntityCosts costs, Gfx graphics,
            char baitInputPortLoose, char baitInputPortUnit, char fishTypeAOutputPortName, char fishTypeBOutputPortName,
            ImmutableArray<BaitOption> baitOptions, PartialQuantity baitPerDay, Quantity baitBufferCapacity,
            ProductProto fishTypeA, Quantity fishTypeABufferCapacity, PartialQuantity fishTypeABaseCatch,
            ProductProto fishTypeB, Quantity fishTypeBBufferCapacity, PartialQuantity fishTypeBBaseCatch,
            ImmutableArray<AnimationParams> animationParams)
            : base(id, strings, layout, costs, graphics)
        {
            BaitInputPortLoose = baitInputPortLoose;
            BaitInputPortUnit = baitInputPortUnit;
            FishTypeAOutputPortName = fishTypeAOutputPortName;
            FishTypeBOutputPortName = fishTypeBOutputPortName;
            BaitOptions = baitOptions;
            BaitPerDay = baitPerDay;
            BaitBufferCapacity = baitBufferCapacity;
            FishTypeA = fishTypeA;
            FishTypeABufferCapacity = fishTypeABufferCapacity;
            FishTypeABaseCatch = fishTypeABaseCatch;
            FishTypeB = fishTypeB;
            FishTypeBBufferCapacity = fishTypeBBufferCapacity;
            FishTypeBBaseCatch = fishTypeBBaseCatch;
            AnimationParams = animationParams;
        }

        public void SetNextTier(FishFarmProto next)
        {
            TierData.SetNextTier(this, next);
        }
    }

    /// <summary>
    /// Marks a product as a fish that fish farms of MinimumTier or higher can catch.
    /// </summary>
    public class FishingProductParam : IProtoParam
    {
        public readonly int MinimumTier;

        public FishingProductParam(int minimumTier)
        {
            MinimumTier = minimumTier;
        }
    }

    public partial class FishFarm
    {
        public enum State
        {
            Paused,
            MissingWorkers,
            FullOutput,
            Working,
            LowCatchRate
        }
    }
}
