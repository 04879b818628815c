using UnityEngine;

namespace LivestockAndAgricultureMOD
{
    public partial class CanneryTinter
    {
        /// <summary>
        /// Tints every material of the object's renderers, children included. Returns true if any
        /// material was changed.
        /// </summary>
        private static bool TintRenderers(GameObject root)
        {
            bool tinted = false;
            foreach (Renderer renderer in root.GetComponentsInChildren<Renderer>(true))
            {
                foreach (Material mat in renderer.sharedMaterials)
                {
                    if (mat != null && TintMaterial(mat))
                    {
                        tinted = true;
                    }
                }
            }
            return tinted;
        }
    }

    /// <summary>
    /// Tints the fuel refinery the same way the cannery is tinted.
    /// </summary>
    public class FuelRefineryTinter : CanneryTinter
    {
    }
}
