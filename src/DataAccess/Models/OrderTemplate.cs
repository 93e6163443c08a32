/*
 * Models saved order templates. Each OrderTemplate holds a customer's origin and destination
 * addresses, ready and due times, references, service and load details, and notification settings.
 * OrderTemplates collects them, and OrderTemplatesPaged pairs a list with a totalResultCount.
 * readyTimeFrom and dueTimeFrom expose only the time of day of readyTime and dueTime. Setting them
 * rebuilds the full value on the date reported by TimezoneService.GetSyradexNow, so the stored
 * date part moves to that day.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class OrderTemplates : List<OrderTemplate>
    {
        public OrderTemplates() : base() { }

        public OrderTemplates(IEnumerable<OrderTemplate> orderTemplates) : base(orderTemplates) { }

        /// <summary>
        /// Templates are added in argument order, and calling with a list uses the IEnumerable
        /// overload instead. A lone null argument binds to this array form, and the foreach then
        /// throws NullReferenceException.
        /// </summary>
        public OrderTemplates(params OrderTemplate[] orderTemplates)
        {
            foreach (OrderTemplate orderTemplate in orderTemplates)
            {
                Add(orderTemplate);
            }
        }

    }

    public class OrderTemplatesPaged : SyradexBase
    {
        public OrderTemplatesPaged() : base()
        {

        }

        public OrderTemplates orderTemplates { get; set; }
        public int totalResultCount { get; set; }
    }

    public class OrderTemplate : SyradexBase
    {
        public OrderTemplate() : base() { }

        public int id { get; set; }
        public int custId { get; set; }
        public string inetUserName { get; set; }
        public string templateName { get; set; }
        public Address origin { get; set; }
        public Address destination { get; set; }
        public DateTime? readyTime { get; set; }

        /// <summary>Provides readyTime as a TimeSpan  object</summary>
        public TimeSpan? readyTimeFrom
        {
            // Only the time part is returned: readyTime at 14:30 gives 14:30:00, and a null
            // readyTime gives null.
            get => readyTime?.TimeOfDay;
            set
            {
                // The date comes from GetSyradexNow, not from the old readyTime, so assigning
                // 08:00 gives that day at 08:00 even if readyTime held another day. A span of a
                // day or more rolls forward, so 1.02:00 lands on the next day at 02:00. Null
                // clears readyTime.
                readyTime = value.HasValue ? TimezoneService.GetSyradexNow().Date.Add(value.Value) : (DateTime?) null;
            }
        }

        public DateTime? dueTime { get; set; }


        /// <summary>Provides dueTime as a TimeSpan  object</summary>
        public TimeSpan? dueTimeFrom
        {
            get => dueTime?.TimeOfDay;
            // The same rule as readyTimeFrom applies, so reading dueTimeFrom and writing it back
            // can change dueTime's date while keeping its time.
            set => dueTime = value.HasValue ? TimezoneService.GetSyradexNow().Date.Add(value.Value) : (DateTime?) null;
        }
        public string reference1 { get; set; }
        public string reference2 { get; set; }
        public string customerBillingGroup { get; set; }
        public int? serviceType { get; set; }
        public int? pieces { get; set; }
        public int? weight { get; set; }
        public DateTime? lastUsed { get; set; }
        public string contact { get; set; }
        public string attentionTo { get; set; }
        public int? orderTypeId { get; set; }

        /// <summary>Semicolon delimited list of email addresses and/or phone numbers to be notified of pod</summary>
        [StringLength(1200)]
        [MultiEmailOrPhone]
        public string emailPod { get; set; }

        /// <summary>Flag indicating whether or not notification of order confirmation is enabled</summary>
        public bool confirmedNotif { get; set; }

        /// <summary>Flag indicating whether or not notification of order pickup is enabled</summary>
        public bool pickedUpNotif { get; set; }

        /// <summary>Flag indicating whether or not notification of order delivery is enabled</summary>
        public bool deliveredNotif { get; set; }

        public bool? originIdIsValid { get; set; }
        public bool? destIdIsValid { get; set; }
        public bool? serviceTypeIdIsValid { get; set; }
        public byte[] rowVersion { get; set; }
    }
}
