/*
 * Reads typed values from the application's appSettings section through ConfigurationManager, with
 * one GetValue overload per result type. Each overload checks that the key exists before reading
 * it, so a missing key returns the caller's default, or null for the bool? form, instead of
 * failing. A value that is present is parsed with int.Parse or bool.Parse, so a malformed setting
 * throws rather than falling back to the default.
 */
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using log4net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace LordeVan.MiddleTier.Utilities
{
    public static class AppSettingsUtility
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(AppSettingsUtility));

        private static Dictionary<string, string> appSettingsStrings = new StringKeyDictionary<string>(true);
        private static Dictionary<string, int> appSettingsInts = new StringKeyDictionary<int>(true);
        private static Dictionary<string, bool> appSettingsBools = new StringKeyDictionary<bool>(true);
        private static Dictionary<string, bool?> appSettingsNullableBools = new StringKeyDictionary<bool?>(true);

        private const string LOG_RETRIEVED_VALUE = "App Settings Key: {0}, Value: {1} - pulled from settings file";
        private const string LOG_REVERT_TO_DEFAULT = "Exception while obtaining config data: {0}. Reverting to default";

        private static ILog Log => _log;

        public static string GetValue(string key, string defaultValue = null)
        {
            if (ConfigurationManager.AppSettings.AllKeys.Contains(key))
            {
                return ConfigurationManager.AppSettings[key];
            }
            else
            {
                return defaultValue;
            }
        }

        public static int GetValue(string key, int defaultValue, Tuple<int,int> range = null )
        {
            // Only this int overload matches keys ignoring case; the string and bool overloads use
            // the default comparer, so key casing matters there.
            if (ConfigurationManager.AppSettings.AllKeys.Contains(key, StringComparer.OrdinalIgnoreCase))
            {
                int value = int.Parse(ConfigurationManager.AppSettings[key]);
                // Both bounds are inclusive, and an out-of-range value is replaced by the default
                // rather than clamped: with range (1, 10), a setting of 0 or 11 returns
                // defaultValue, while 10 is returned as is.
                if (range != null && (value < range.Item1 || value > range.Item2))
                {
                    return defaultValue;
                }
                return value;
            }
            else
            {
                return defaultValue;
            }
        }

        public static bool GetValue(string key, bool defaultValue)
        {
            if (ConfigurationManager.AppSettings.AllKeys.Contains(key))
            {
                return bool.Parse(ConfigurationManager.AppSettings[key]);
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Unlike the bool overload, an absent key yields null, so callers can tell an unset key
        /// from false.
        /// </summary>
        public static bool? GetValue(string key)
        {
            if (ConfigurationManager.AppSettings.AllKeys.Contains(key))
            {
                return bool.Parse(ConfigurationManager.AppSettings[key]);
            }
            else
            {
                return null;
            }
        }
    }
}
