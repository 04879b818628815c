/*
 * Adds an extension that starts a recipe builder and then names it by reflection, writing a
 * localized string into the builder state's non-public Name field.
 */
using Mafi;
using Mafi.Core.Factory.Recipes;
using Mafi.Core.Prototypes;
using Mafi.Localization;
using System.Reflection;

namespace LivestockAndAgricultureMOD
{
    internal static class RecipeBuilderHelper
    {
        /// <summary>
        /// Looked up once, when the class is initialized; if no non-public instance field named
        /// Name exists, this is null and the SetValue call below throws.
        /// </summary>
        private static readonly FieldInfo NameField = typeof(ProtoBuilderState<RecipeProtoBuilder.State>)
            .GetField("Name", BindingFlags.NonPublic | BindingFlags.Instance);

        public static RecipeProtoBuilder.State StartWithName(
            this RecipeProtoBuilder builder, string englishName, RecipeProto.ID recipeId)
        {
            RecipeProtoBuilder.State state = builder.Start(recipeId);
            LocStr locStr = ModTranslation.LocCompat.Str(recipeId.Value + ModTranslation.LocCompat.NAME_SUFFIX, englishName);
            NameField.SetValue(state, locStr);
            return state;
        }
    }
}
