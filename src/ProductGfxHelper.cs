using Mafi;
using Mafi.Base.Prototypes.Products;
using Mafi.Core.Products;
using System.Reflection;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Shared texture paths used by all box products.
    /// </summary>
    internal static class ProductGfxHelper
    {
        /// <summary>
        /// One texture set is shared by every box product, so changing these paths changes the look
        /// of all of them; only the icon differs per product.
        /// </summary>
        private static readonly ProductTextures SharedTextures = new ProductTextures(
            "Assets/Base/Products/Countable/IronScrapPressed/IronScrapPressed-1024-albedo.png",
            "Assets/Base/Products/Countable/IronScrapPressed/IronScrapPressed-1024-normals.png",
            "Assets/Base/Products/Countable/IronScrapPressed/IronScrapPressed-1024-smoothmetal.png"
        );

        /// <summary>
        /// Creates a Gfx instance for a product with default transport colors.
        /// </summary>
        public static CountableProductProto.Gfx CreateBoxGfx(string iconPath)
        {
            return new CountableProductProto.Gfx(iconPath, ProductBuilder.Box, SharedTextures);
        }

        /// <summary>
        /// Creates a Gfx instance with custom transport colors.
        /// Uses reflection to set the color fields after creation.
        /// </summary>
        public static CountableProductProto.Gfx CreateBoxGfx(string iconPath, ColorRgba transportColor, ColorRgba transportAccentColor)
        {
            // Same construction as the default overload, so both paths yield identical boxes apart
            // from the colours set below.
            var gfx = new CountableProductProto.Gfx(iconPath, ProductBuilder.Box, SharedTextures);
            
            // Set the transport colors using reflection since they're read-only fields
            SetTransportColors(gfx, transportColor, transportAccentColor);
            
            return gfx;
        }

        /// <summary>
        /// Sets transport colors on Gfx using reflection.
        /// </summary>
        private static void SetTransportColors(ProductProto.Gfx gfx, ColorRgba transportColor, ColorRgba transportAccentColor)
        {
            // Any reflection failure is swallowed, leaving the default colours; the caller always
            // gets the Gfx back and registration proceeds.
            try
            {
                // The runtime type is used rather than the declared one, so lookups start at the
                // most derived Gfx class.
                var gfxType = gfx.GetType();
                
                // Get fields - they may be in Gfx or ProductProto.Gfx base class
                var transportColorField = gfxType.GetField("TransportColor", 
                    BindingFlags.Public | BindingFlags.Instance);
                var transportAccentColorField = gfxType.GetField("TransportAccentColor", 
                    BindingFlags.Public | BindingFlags.Instance);

                // If not found in derived class, check base class
                if (transportColorField == null)
                {
                    // GetField with Instance does not see public fields declared on the base type
                    // here only if hidden, so the base is checked once; deeper ancestors are not
                    // searched.
                    transportColorField = gfxType.BaseType?.GetField("TransportColor", 
                        BindingFlags.Public | BindingFlags.Instance);
                }
                if (transportAccentColorField == null)
                {
                    transportAccentColorField = gfxType.BaseType?.GetField("TransportAccentColor", 
                        BindingFlags.Public | BindingFlags.Instance);
                }

                // Remove InitOnly attribute if present and set value
                if (transportColorField != null && transportColorField.FieldType == typeof(ColorRgba))
                {
                    // This private runtime field marks a field readonly; clearing it lets SetValue
                    // write the colour after construction. If the runtime lacks it, SetValue is
                    // still attempted.
                    var isInitOnlyField = typeof(FieldInfo).GetField("m_isInitOnly", 
                        BindingFlags.NonPublic | BindingFlags.Instance);
                    if (isInitOnlyField != null)
                    {
                        isInitOnlyField.SetValue(transportColorField, false);
                    }
                    transportColorField.SetValue(gfx, transportColor);
                }

                // Each colour is handled on its own, so one may be set while the other keeps its
                // default if only one field is found or its type differs.
                if (transportAccentColorField != null && transportAccentColorField.FieldType == typeof(ColorRgba))
                {
                    var isInitOnlyField = typeof(FieldInfo).GetField("m_isInitOnly", 
                        BindingFlags.NonPublic | BindingFlags.Instance);
                    if (isInitOnlyField != null)
                    {
                        isInitOnlyField.SetValue(transportAccentColorField, false);
                    }
                    transportAccentColorField.SetValue(gfx, transportAccentColor);
                }
            }
            catch
            {
                // If reflection fails, fall back to default (no color modification)
                // This ensures the product still registers even if color setting fails
            }
        }
    }
}
