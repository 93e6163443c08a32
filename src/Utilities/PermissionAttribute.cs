/*
 * A data-only attribute that records a parent name, description, help text, hyperlink and default
 * value for fields, constructors, methods or classes.
 */
using System;

namespace LordeVan.MiddleTier.Utilities
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Class)]
	public class PermissionAttribute : Attribute
	{
		public string parent;
		public string description;
		public string helpText;
        public string hyperlink;
		/// <summary>
		/// As an attribute argument, defaultValue can take only a constant, a typeof expression or
		/// an array.
		/// </summary>
		public object defaultValue;
	}
}
