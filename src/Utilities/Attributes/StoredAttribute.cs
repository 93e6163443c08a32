using System;

namespace LordeVan.MiddleTier.Utilities.Attributes
{
    /// <summary>
    /// Marks a property whose value is kept (stored) with the result it belongs to, e.g. the new values of a re-rate
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class StoredAttribute : Attribute
    {
    }
}
