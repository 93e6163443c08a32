// Stands in for LordeVan.Utilities.General.ExceptionUtility of the maker's utility library (not published).
using System;

namespace LordeVan.Utilities.General
{
    public static class ExceptionUtility
    {
        /// <summary>Returns the exception itself, typed as given, for the caller to log and throw.</summary>
        public static T GetExceptionForLogging<T>(this T exception) where T : Exception
        {
            return exception;
        }
    }
}
