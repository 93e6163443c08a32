/*
 * Defines a credit card type record and a list of such records that can start empty or be filled
 * from a sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
	public class CreditCardTypes : SyradexList<CreditCardType>
	{
		public CreditCardTypes() : base()
		{}

		public CreditCardTypes(IEnumerable<CreditCardType> creditCardTypes) : base(creditCardTypes)
		{}

	}

	public class CreditCardType : SyradexBase
	{
		public CreditCardType()
		{}

		// card type id sent for a card whose type is not known
		public const int UNKNOWN = 0;

		public int id { get; set; }
		/// <summary>
		/// The validation attribute caps the description at 50 characters and reports the given
		/// message when it is exceeded.
		/// </summary>
		[StringLength(50, ErrorMessage = "Description cannot exceed 50 characters.")]
		public String description { get; set; }
		public bool isDisabled { get; set; }
		public byte[] rowVersion { get; set; }
	}
}
