/*
 * A data-only attribute for fields, constructors, methods and classes that records a corresponding
 * type, the types it is shown for or a show-for-all flag, and a TYPE_SELECTOR it is compatible
 * with. Nothing here reads these values.
 */
using System;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.Utilities
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Class)]
	public class AdditionalDataAttribute : Attribute
	{
		public Type correspondingType;
		public Type[] displayFor;
		public bool displayForAll;
        public TopLevelEnums.TYPE_SELECTOR compatibleWith;
	}
}
