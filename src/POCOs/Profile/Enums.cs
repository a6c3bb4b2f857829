/*
 * Holds the coded profile answers as enums and turns any value into display text.
 * GetEnumDescription prefers a [Description] attribute, which only the Preferences members carry,
 * and otherwise falls back to the member's name.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace SELMELIN.POCOs.Profile
{
    /// <summary>The coded profile answers (person.skin_type, favorite, preferences, interestedin).</summary>
    public static class Enums
    {
        public enum SkinType
        {
            None = 0,
            Normal = 1,
            Dry = 2,
            Oily = 3,
            Combination = 4,
            Sensitive = 5
        }

        public enum Favorite
        {
            None = 0,
            Skincare = 1,
            Haircare = 2,
            Makeup = 3,
            Suncare = 4
        }

        /// <summary>
        /// Unlike the other enums this one has no None member, so the value 0 has no name here.
        /// </summary>
        public enum Preferences
        {
            [Description("Anti-ageing")]
            AntiAgeing = 1,
            [Description("Hydration")]
            Hydration = 2,
            [Description("Sun protection")]
            SunProtection = 3,
            [Description("Natural products")]
            NaturalProducts = 4
        }

        public enum InterestedIn
        {
            None = 0,
            Women = 1,
            Men = 2,
            Kids = 3
        }

        /// <summary>The value's [Description], else its name.</summary>
        public static string GetEnumDescription(Enum value)
        {
            // If a value has no named member, for example (SkinType)9, ToString gives "9".
            // GetField then finds nothing, and "9" is returned.
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            // Preferences.SunProtection gives "Sun protection". SkinType.Dry has no attribute and
            // gives "Dry".
            return description != null ? description.Description : value.ToString();
        }
    }
}
