/*
 * Declares sales tax operations on an order: update, remove, look up rates by from and to state
 * and optional date, and calculate tax items.
 */
using SyradexGeneral.DataAccess;
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices.RatingServices
{
    public interface ISalesTaxService
    {
        /// <summary>
        /// removeItems defaults to true; returns a decimal.
        /// </summary>
        decimal UpdateSalesTax(OrderBase order, User user, bool clearOut, bool removeItems = true);
        void RemoveSalesTax(List<OrderItem> orderItems, User user, bool clearOut, string state, string toState);
        List<SalesTax> GetSalesTax(string state, string toState, DateTime? date);
        /// <summary>
        /// orderType is optional and defaults to null.
        /// </summary>
        OrderItems CalculateSalesTax(OrderBase order, OrderItems orderItems, User user, OrderType orderType = null);
    }
}
