/*
 * Describes pickup and delivery windows. TimeWindow has a required pickup from and to, and a
 * delivery from and to that may be null. TimeWindows is a List of them with empty, enumerable and
 * params constructors, and nothing here checks that a from time comes before its to time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DataAnnotationsValidator;
using System.Collections.Generic;
using LordeVan.MiddleTier.Utilities.Attributes;
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class TimeWindows : List<TimeWindow>
    {
        public TimeWindows() : base() { }
        public TimeWindows(IEnumerable<TimeWindow> timeWindows) : base(timeWindows) { }
        public TimeWindows(params TimeWindow[] timeWindows) : this()
        {
            foreach (var tw in timeWindows)
                this.Add(tw);
        }
    }
    public class TimeWindow : SyradexBase
    {
        public TimeWindow()
        {
        }

        public DateTime pickupTimeFrom { get; set; }
        public DateTime pickupTimeTo { get; set; }
        /// <summary>
        /// Only the delivery bounds are nullable, so a window can have a pickup range and no
        /// delivery range.
        /// </summary>
        public DateTime? deliveryTimeFrom { get; set; }
        public DateTime? deliveryTimeTo { get; set; }
    }
}
