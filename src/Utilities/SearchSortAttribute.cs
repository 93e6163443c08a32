/*
 * Marks fields or properties with a propertyName and an isExcluded flag, and is inherited by
 * derived members.
 */
using System;

namespace LordeVan.MiddleTier.Utilities
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property,Inherited = true)]
	public class SearchSortAttribute: Attribute
	{
		public string propertyName;
        public bool isExcluded;
	}
}
