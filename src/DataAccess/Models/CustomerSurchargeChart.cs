/*
 * Links a customer to a surcharge chart with a priority and makes the links sortable by customer
 * and then by priority. CustomerSurchargeCharts can be built from a sequence or from individual
 * charts passed through params.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class CustomerSurchargeCharts : SyradexList<CustomerSurchargeChart>
    {
        public CustomerSurchargeCharts() : base() { }
        public CustomerSurchargeCharts(IEnumerable<CustomerSurchargeChart> charts) : base(charts) { }
        public CustomerSurchargeCharts(params CustomerSurchargeChart[] charts) : base(charts) { }
    }

    public class CustomerSurchargeChart : SyradexBase, IComparable<CustomerSurchargeChart>
    {
        public CustomerSurchargeChart() : base() { }
        /// <summary>
        /// Optional priority and id default to 0, so new CustomerSurchargeChart(7, 12) gives
        /// customer 7, chart 12 and priority 0.
        /// </summary>
        public CustomerSurchargeChart(int custId, int chartId, int priority = 0, int id = 0)
        {
            this.custId = custId;
            surchargeChartId = chartId;
            this.priority = priority;
            this.id = id;
        }
        public int id { get; set; }
        public int custId { get; set; }
        public int surchargeChartId { get; set; }
        public int priority { get; set; }
        /// <summary>
        /// Orders by custId first and compares priority only within the same customer. For example,
        /// (5, priority 2) against (5, priority 1) gives 1, while (3, priority 9) against (5,
        /// priority 0) gives -1.
        /// </summary>
        public int CompareTo(CustomerSurchargeChart other)
        {
            if (custId == other.custId) return priority.CompareTo(other.priority);
            else return custId.CompareTo(other.custId);
        }
    }
}
