// Stands in for LordeVan.Utilities.General.Extensions.StringKeyDictionary<TValue> of the maker's utility library
// (not published): a dictionary with string keys whose case may be ignored. Callers name the constructor's flag
// both "isIgnoreCaseKeys" and "ignoreCase", hence the second constructor.
using System;
using System.Collections.Generic;

namespace LordeVan.Utilities.General.Extensions
{
    public class StringKeyDictionary<TValue> : Dictionary<string, TValue>
    {
        public StringKeyDictionary(bool isIgnoreCaseKeys)
            : base(isIgnoreCaseKeys ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
        {
        }

        public StringKeyDictionary(bool ignoreCase, int capacity = 0)
            : base(capacity, ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
        {
        }
    }
}
