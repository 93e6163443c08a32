// Stands in for the enum extension methods of LordeVan.Utilities.General.Extensions in the maker's utility library
// (not published): the description of an enum value, and EnumUtility's look-ups in extension form.
using System;

namespace LordeVan.Utilities.General.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>The value's [Description], or its name when it has none; null for null.</summary>
        public static string GetDescription(this Enum value)
        {
            return value == null ? null : EnumUtility.Description(value);
        }

        /// <summary>The enum value related to this one by the given relation.</summary>
        public static TRelated GetRelatedEnum<TEnum, TRelated>(this TEnum value, Func<TEnum, TRelated> relation) where TEnum : struct
        {
            return relation(value);
        }

        public static T? GetByName<T>(this string name, bool ignoreCase = false) where T : struct
        {
            return EnumUtility.GetByName<T>(name, ignoreCase);
        }

        public static T? GetByDescription<T>(this string description) where T : struct
        {
            return EnumUtility.GetByDescription<T>(description);
        }

        public static T GetByDescription<T>(this string description, T defaultValue) where T : struct
        {
            return EnumUtility.GetByDescription<T>(description, defaultValue);
        }

        public static T? GetByIndex<T>(this int index) where T : struct
        {
            return EnumUtility.GetByIndex<T>(index);
        }

        public static T GetByIndex<T>(this int index, T defaultValue) where T : struct
        {
            return EnumUtility.GetByIndex<T>(index, defaultValue);
        }

        public static T? GetByIndex<T>(this int? index) where T : struct
        {
            return EnumUtility.GetByIndex<T>(index);
        }

        public static T GetByIndex<T>(this int? index, T defaultValue) where T : struct
        {
            return EnumUtility.GetByIndex<T>(index, defaultValue);
        }

        public static T? GetByIndex<T>(this byte index) where T : struct
        {
            return EnumUtility.GetByIndex<T>(index);
        }

        public static T GetByIndex<T>(this byte index, T defaultValue) where T : struct
        {
            return EnumUtility.GetByIndex<T>(index, defaultValue);
        }

        public static T? GetByIndex<T>(this byte? index) where T : struct
        {
            return EnumUtility.GetByIndex<T>(index);
        }

        public static T GetByIndex<T>(this byte? index, T defaultValue) where T : struct
        {
            return EnumUtility.GetByIndex<T>(index, defaultValue);
        }

        public static T? GetByIndex<T>(this short index) where T : struct
        {
            return EnumUtility.GetByIndex<T>(index);
        }

        public static T GetByIndex<T>(this short index, T defaultValue) where T : struct
        {
            return EnumUtility.GetByIndex<T>(index, defaultValue);
        }

        public static T? GetByIndex<T>(this short? index) where T : struct
        {
            return EnumUtility.GetByIndex<T>(index);
        }

        public static T GetByIndex<T>(this short? index, T defaultValue) where T : struct
        {
            return EnumUtility.GetByIndex<T>(index, defaultValue);
        }
    }
}
