/*
 * Extension methods read and write a fish farm's settings in an EntityConfigData under fixed
 * string keys: the bait flag, the bait product and the fish for slots A and B. Product IDs are
 * stored as their string value.
 */
using Mafi.Core.Entities;
using Mafi.Core.Products;

namespace LivestockAndAgricultureMOD.Buildings.FishFarm
{
    public static class FishFarmConfigExtensions
    {
        public static bool? GetIsBaitEnabled(this EntityConfigData data)
        {
            return data.GetBool("IsBaitEnabled");
        }

        /// <summary>
        /// Takes a nullable bool, whereas the product setters take a non-nullable ID and always
        /// write a value.
        /// </summary>
        public static void SetIsBaitEnabled(this EntityConfigData data, bool? value)
        {
            data.SetBool("IsBaitEnabled", value);
        }

        /// <summary>
        /// Returns null when no string is stored under the key. Otherwise it wraps the stored
        /// string back into a ProductProto.ID, reversing SetBaitProduct.
        /// </summary>
        public static ProductProto.ID? GetBaitProduct(this EntityConfigData data)
        {
            var value = data.GetString("BaitProduct");
            if (!value.HasValue) return null;
            return new ProductProto.ID(value.Value);
        }

        public static void SetBaitProduct(this EntityConfigData data, ProductProto.ID value)
        {
            data.SetString("BaitProduct", value.Value);
        }

        /// <summary>
        /// Follows the same pattern as GetBaitProduct. Slots A and B use separate keys, so the two
        /// fish choices are saved and restored independently.
        /// </summary>
        public static ProductProto.ID? GetFishTypeA(this EntityConfigData data)
        {
            var value = data.GetString("FishTypeA");
            if (!value.HasValue) return null;
            return new ProductProto.ID(value.Value);
        }

        public static void SetFishTypeA(this EntityConfigData data, ProductProto.ID value)
        {
            data.SetString("FishTypeA", value.Value);
        }

        public static ProductProto.ID? GetFishTypeB(this EntityConfigData data)
        {
            var value = data.GetString("FishTypeB");
            if (!value.HasValue) return null;
            return new ProductProto.ID(value.Value);
        }

        public static void SetFishTypeB(this EntityConfigData data, ProductProto.ID value)
        {
            data.SetString("FishTypeB", value.Value);
        }
    }
}
