/*
 * One note on an order: who updated it and when, the text, whether to include it in email, a note
 * type id and a row-version array. OnDemandOrderNotes is the list that OnDemandOrder.notes holds.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OnDemandOrderNotes : List<OnDemandOrderNote>
    {
        public OnDemandOrderNotes() : base()
        {
        }

        public OnDemandOrderNotes(IEnumerable<OnDemandOrderNote> notes) : base(notes)
        {
        }
    }

    public class OnDemandOrderNote : SyradexBase
    {
        public OnDemandOrderNote()
        {
        }

        public decimal? orderId { get; set; }
        public int id { get; set; }
        /// <summary>
        /// Non-nullable, so a new note reads DateTime.MinValue until this is set.
        /// </summary>
        public DateTime updatedWhen { get; set; }
        public string updatedBy { get; set; }
        public string note { get; set; }
        public bool includeInEmail { get; set; }
        public string noteTypeId { get; set; }
        public byte[] rowVersion { get; set; }
    }
}
