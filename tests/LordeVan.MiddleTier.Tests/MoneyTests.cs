/*
 * Tests of the money-related middle-tier services: sales tax calculation and rate editing, card
 * pre-authorisation and stored cards, settlements and their deductions, invoices and the invoice
 * PDF, billing cycles, driver pay, item pays, deduction items and GL accounts. Each test calls the
 * services as an elevated dispatcher. It then checks returned values, the exception type thrown,
 * or the stored-procedure calls that CallLog records between a Mark and a later Since. The static
 * PlugNPayCreditCard.ApproveForTests flag is state shared across tests. One test sets it and
 * resets it in a finally block, and the decline test depends on it being off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HttpStandIns;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.NextstopServices;
using LordeVan.MiddleTier.NextstopServices.Payments;
using LordeVan.MiddleTier.NextstopServices.Proxies.Requests;
using LordeVan.Utilities.PaymentProcessing;
using LordeVan.Utilities.General.Exceptions;
using Xunit;
using DriverPay = LordeVan.MiddleTier.NextstopServices.RatingServices.DriverPayService;
using StoredCards = LordeVan.MiddleTier.NextstopServices.Payments.Models.CreditCards;
using RatingSalesTaxService = LordeVan.MiddleTier.NextstopServices.RatingServices.SalesTaxService;

namespace LordeVan.MiddleTier.Tests
{
    /// <summary>Sales tax, invoices and billing cycles, settlements, driver pay and card pre-authorisation.</summary>
    public class MoneyTests
    {
        /// <summary>
        /// Expression-bodied, so every read calls CreateXdUser and ElevatePrivilege again rather
        /// than reusing one stored value.
        /// </summary>
        private static User Dispatcher => User.CreateXdUser("area10", false).ElevatePrivilege();

        /// <summary>
        /// Builds an order with both ends in AZ, matching the AZ-to-AZ rates the tax tests expect,
        /// with a fixed id, order type and due time; the given items are appended in order.
        /// </summary>
        private static OnDemandOrder AzOrder(int custId, params OrderItem[] items)
        {
            var order = new OnDemandOrder { id = 710001, custId = custId, orderType = 7201, dueTimeTo = new DateTime(2026, 3, 4, 17, 0, 0) };
            // origin and destination are written to without being assigned first, so OnDemandOrder
            // must create them itself.
            order.origin.state = "AZ";
            order.destination.state = "AZ";
            order.items.AddRange(items);
            return order;
        }

        [Fact]
        public void SalesTaxIsAddedPerRateOnTheTaxableItemsOnly()
        {
            // items 11 and 12 are taxable, 13 is not: 40.10 + 10.00 taxable; 5% and 2.5%, truncated to cents
            var order = AzOrder(7101, new OrderItem { id = 1, itemId = 11, price = 40.10m }, new OrderItem { id = 2, itemId = 12, price = 10.00m },
                new OrderItem { id = 3, itemId = 13, price = 99m });

            // Three items go in and five come back, so the two tax lines (items 901 and 902) are
            // appended after the input items rather than replacing any.
            OrderItems items = new RatingSalesTaxService().CalculateSalesTax(order, order.items, Dispatcher);

            Assert.Equal(5, items.Count);
            // Item 13's 99.00 is left out of the base, otherwise 5% would be taken on 149.10.
            Assert.Equal(2.50m, items.Single(i => i.itemId == 901).price);   // 50.10 * 5% = 2.505
            Assert.Equal(1.25m, items.Single(i => i.itemId == 902).price);   // 50.10 * 2.5% = 1.2525
            Assert.Equal("Phoenix city tax", items.Single(i => i.itemId == 902).itemDescription);

            // the order's sales tax is the sum of its tax lines only
            var again = AzOrder(7101, new OrderItem { id = 1, itemId = 11, price = 40.10m }, new OrderItem { id = 2, itemId = 12, price = 10.00m },
                new OrderItem { id = 3, itemId = 13, price = 99m });
            // A separate order with the same items is built for the total, so the list returned
            // above does not feed into it; 2.50 + 1.25 = 3.75.
            Assert.Equal(3.75m, new RatingSalesTaxService().UpdateSalesTax(again, Dispatcher, false, false));
        }

        [Fact]
        public void SalesTaxIsNotAddedForATaxExemptCustomer()
        {
            // Same taxable items as above, but customer 7102 is expected to get no tax lines at
            // all.
            var order = AzOrder(7102, new OrderItem { id = 1, itemId = 11, price = 40m }, new OrderItem { id = 2, itemId = 12, price = 10m });

            OrderItems items = new RatingSalesTaxService().CalculateSalesTax(order, order.items, Dispatcher);

            // Only the two input item ids remain, in input order.
            Assert.Equal(new int?[] { 11, 12 }, items.Select(i => i.itemId));
        }

        [Fact]
        public void SalesTaxRatesAreListedAndAnEditOfAMissingOrChangedRateIsRefused()
        {
            var service = new SalesTaxService();

            // The rates come back in the listed order, and all[1] is the Phoenix rate used below.
            SalesTaxes all = service.Get(Dispatcher);
            Assert.Equal(new[] { "AZ state 5%", "Phoenix 2.5%" }, all.Select(t => t.description));
            Assert.Equal(2.5m, all[1].taxRate);

            // Id 3 is not among the listed rates, so Edit must fail on existence before any other
            // check.
            var missing = new SalesTax { id = 3, fromState = "AZ", toState = "AZ", description = "Tempe", itemId = 903, taxRate = 1m,
                beginDate = new DateTime(2026, 1, 1), endDate = new DateTime(2030, 1, 1), rowVersion = new byte[8] };
            Assert.Throws<EntityDoesNotExistException>(() => service.Edit(missing, Dispatcher, false));
            var changed = all[1];
            // all[1] is sent back exactly as read and is still refused with SyncException, which
            // the test name puts down to the stored rate having changed since it was read.
            Assert.Throws<SyncException>(() => service.Edit(changed, Dispatcher, false));
        }

        /// <summary>
        /// The expiry year is always two years past the current one, so the card does not expire
        /// whenever the tests run.
        /// </summary>
        private static CreditCard Visa => new CreditCard { name = "Ada Ortiz", number = "4111111111111111", expMonth = TopLevelEnums.MONTH.JAN,
            expYear = DateTime.Now.Year + 2, securityCode = "123", address = "1 N Central Ave", zip = "85004" };

        [Fact]
        public void CardIsPreAuthorisedForTheOrderTotalAndStored()
        {
            var order = AzOrder(7101, new OrderItem { itemId = 11, price = 41.50m }, new OrderItem { itemId = 12, price = 20m });
            // A static switch: the finally below turns it off again so the decline test, which
            // never sets it, still sees a decline.
            PlugNPayCreditCard.ApproveForTests = true;
            try
            {
                // The order total here is 41.50 + 20.00 = 61.50.
                CreditCardDTO auth = PaymentProcessor.PreAuthorize(order, Visa);

                Assert.Equal("1111", auth.LastFour);
                Assert.StartsWith("VISA", auth.CardDescription);
                Assert.False(string.IsNullOrEmpty(auth.Token));
                // 88 is the id the backend returns for the stored authorisation of this customer
                // and order.
                Assert.Equal(88, new CreditCardService().InsertCreditCardAuth(order.custId, Dispatcher, auth, order.id));
            }
            finally
            {
                PlugNPayCreditCard.ApproveForTests = false;
            }
        }

        [Fact]
        public void ADeclinedCardIsReportedWithTheOrderTotal()
        {
            var order = AzOrder(7101, new OrderItem { itemId = 11, price = 41.50m }, new OrderItem { itemId = 12, price = 20m });

            // With approval off, PreAuthorize throws RemoteTransactionException rather than
            // returning a declined result.
            var declined = Assert.Throws<RemoteTransactionException>(() => PaymentProcessor.PreAuthorize(order, Visa));

            // Formatting with "C" makes the check follow the current culture's currency format, as
            // the message is expected to.
            Assert.Contains(61.50m.ToString("C"), declined.Message);
            var free = AzOrder(7101, new OrderItem { itemId = 11, price = 0m });
            // An order totalling 0.00 is refused with a validation error, not a remote one.
            Assert.Throws<DataValidationException>(() => PaymentProcessor.PreAuthorize(free, Visa));
        }

        [Fact]
        public void SettlementOverSeveralOrdersIsTotalledPerDayLessItsDeductions()
        {
            // Settlement 7501 of worker 7401; the null argument is passed through as given.
            SettlementDetailRollup rollup = new SettlementService().GetSettlementDetails(7501, 7401, null, Dispatcher);

            Assert.Equal(new[] { "710101", "710102", "710103" }, rollup.settlementDetails.Select(d => d.displayId));
            // Two day totals, 65.50 and 30.00, whose sum gives the gross of 95.50.
            Assert.Equal(new[] { 65.50m, 30.00m }, rollup.dateTotals.Select(t => t.total));
            Assert.Equal(95.50m, rollup.settlementGross);
            // 10% of the 03/03 total (6.55) and a flat 15.00
            Assert.Equal(new[] { -6.55m, -15m }, rollup.deductions.Select(d => d.amount));
            // 95.50 − 6.55 − 15.00 = 73.95.
            Assert.Equal(73.95m, rollup.settlementNet);
            Assert.Equal("Base", rollup.settlementDetails[1].settlementDetailItems.Single().description);
            // A settlement id of 0 is refused as invalid input rather than treated as not found.
            Assert.Throws<DataValidationException>(() => new SettlementService().GetSettlementDetails(0, 7401, null, Dispatcher));

            // an estimate takes the 10% of 03/03 off the driver's own line as well as off the total
            SettlementDetailRollup estimate = new SettlementService().GetEstimatedSettlementDetails(7401, new DateTime(2026, 3, 2), new DateTime(2026, 3, 8),
                null, SettlementEnums.SETTLEMENT_DATE_BASIS.DUE_BY, Dispatcher);
            // The estimate's single detail line and the rollup net agree, because the percent
            // deduction is taken off both.
            Assert.Equal(36.00m, estimate.settlementDetails.Single().settlementNet);
            Assert.Equal(36.00m, estimate.settlementNet);
        }

        [Fact]
        public void APercentDeductionIsRefusedOnADailySchedule()
        {
            var service = new SettlementDeductionService();
            var flat = new DataAccess.Models.SettlementDeduction { workerOrAgentId = 7401, deductionId = 2, amount = 15m, isPercent = false,
                scheduleId = SettlementDeductionEnums.SCHEDULE.EVERY_DAY_WITHIN_SETTLEMENT };
            // A flat amount on the every-day schedule is accepted and gets new id 31.
            Assert.Equal(31, service.Create(flat, Dispatcher));

            var percent = new DataAccess.Models.SettlementDeduction { workerOrAgentId = 7401, deductionId = 1, amount = 10m, isPercent = true,
                scheduleId = SettlementDeductionEnums.SCHEDULE.EVERY_DAY_WITHIN_SETTLEMENT };
            // The same schedule with isPercent true is refused, per the test name.
            Assert.Throws<DataValidationException>(() => service.Create(percent, Dispatcher));
        }

        [Fact]
        public void InvoiceDatesAreGroupedByYearAndTheSummaryTotalsBothParts()
        {
            var service = new InvoiceService();

            // Here the customer id is passed as a string, while GetInvoiceSummaries takes it as an
            // int.
            InvoiceDates dates = service.GetInvoiceDates("7101", Dispatcher);
            Assert.Equal(new[] { 2025, 2026 }, dates.Select(d => d.year));
            // dates[1] is the second year listed (2026), which has invoices in months 1 and 2.
            Assert.Equal(new[] { 1, 2 }, dates[1].months);

            // The partial invoice number narrows the result to exactly one summary.
            PaginatedInvoiceSummaries found = service.GetInvoiceSummaries(7101, Dispatcher, partialInvoiceNum: "7105");
            Assert.Equal(455.20m, found.summaries.Single().invoiceTotal);   // on-demand 145.20 + routed 310.00

            // With no filter at all the call is refused, and month 13 falls outside 1–12.
            Assert.Throws<DataValidationException>(() => service.GetInvoiceSummaries(7101, Dispatcher));
            Assert.Throws<DataValidationException>(() => service.GetInvoiceSummaries(7101, Dispatcher, year: 2026, month: 13));

            // a portal user of other customers sees neither
            User portal = User.CreateInetUser("webshop", false);
            // A portal user belonging to other customers is refused both calls, not given empty
            // results.
            Assert.Throws<PermissionDeniedException>(() => service.GetInvoiceDates("7101", portal));
            Assert.Throws<PermissionDeniedException>(() => service.GetInvoiceSummaries(7101, portal, partialInvoiceNum: "7105"));
        }

        [Fact]
        public void InvoicePdfIsRenderedFromTheInvoiceLinesInItsPrintFormat()
        {
            // ReportStandIns.ActiveReports is read before the PDF is generated; the local is not
            // used again.
            var server = ReportStandIns.ActiveReports;

            (byte[] pdf, string fileName) = new InvoiceService().GenerateInvoicePdf(7101, 7105, Dispatcher);

            // Code page 28591 maps each byte to one character, so the PDF bytes can be searched as
            // text without decoding errors.
            string text = Encoding.GetEncoding(28591).GetString(pdf);
            Assert.StartsWith("%PDF-1.4", text);
            Assert.Contains("Same Day Phoenix-Tempe", text);
            Assert.Contains("Same Day Mesa-Tempe", text);
            Assert.Equal("Invoice7105.pdf", fileName);   // format 2 has no file name of its own
        }

        [Fact]
        public void BillingCyclesAreListedAndDeletingUnknownOnesIsRefused()
        {
            var service = new BillingCycleService();

            // The two cycles are expected in this order.
            Assert.Equal(new[] { "Weekly", "Monthly" }, service.GetAllBillingCycles(Dispatcher).Select(c => c.description));
            // Neither 97 nor 98 exists, and the whole call is refused with
            // EntityDoesNotExistException.
            Assert.Throws<EntityDoesNotExistException>(() => service.DeleteBillingCycle(new List<int> { 97, 98 }, Dispatcher));
        }

        [Fact]
        public void DriverPayAppliesTheOrderTypeItemCommissionAndDriverSplits()
        {
            var order = AzOrder(7101, new OrderItem { id = 1, itemId = 11, price = 40m, quantity = 1 }, new OrderItem { id = 2, itemId = 12, price = 25m, quantity = 1 });
            var driver = new OnDemandDriver { driverId = 7401, driverPercent = 60 };

            // Item 11: 40 × 0.8 × 0.5 × 0.9 × 0.6 = 8.64. Item 12: 25 × 0.8 × 0.6 = 12.00, with no
            // commission cut and no item reduction.
            List<OrderDriverPay> pay = new DriverPay().GetDriverPay(order, driver, Dispatcher, false, null);

            // 40 x 80% order type x 50% item x 90% commission x 60% driver; item 12 ignores the commission
            Assert.Equal(new decimal?[] { 8.64m, 12.00m }, pay.Select(p => p.payAmount.HasValue ? decimal.Round(p.payAmount.Value, 2) : p.payAmount));
            // Adjustments are appended to the comment in the order they are applied, and the
            // driver split comes last.
            Assert.EndsWith("(HR Commission Ignored)(Driver Split 60%)", pay[1].comment);
        }

        [Fact]
        public void ADriverSeesOnlyTheItemPaysOfHisOwnOrderDriverRow()
        {
            var service = new OrderDriversItemPayService();

            // As dispatcher, every item-pay row of order 43001 is returned, including one with no
            // amount and no order item.
            List<OrderDriversItemPay> all = service.GetOrderDriverPay(43001, false, Dispatcher);
            Assert.Equal(new decimal?[] { 18.40m, null, 12.25m }, all.Select(p => p.payAmount));
            Assert.Equal(new int?[] { 43031, null, 43031 }, all.Select(p => p.orderItemId));
            // The row with no amount still carries who last updated it and when.
            Assert.Equal(("money-clerk", new DateTime(2026, 3, 5, 9, 30, 0)), (all[1].updatedBy, all[1].updatedWhen.Value));

            // order driver 43022 is driver 43402's
            Assert.Equal(new[] { 43011, 43012 }, service.GetOrderDriverPay(43001, false, User.CreateDriverUser(4401)).Select(p => p.id));
            // Row 43019 does not exist under order driver 43021, so the update is refused.
            Assert.Throws<EntityDoesNotExistException>(() => service.UpdateOrderDriversItemPay(new OrderDriversItemPay { id = 43019, orderDriversPkid = 43021 }, Dispatcher));
        }

        [Fact]
        public void AWorkersDeductionsAreEditedAddedAndRemovedToMatchTheGivenList()
        {
            // The two deduction items come back in this order, and only the first is linked to a
            // GL account.
            DeductionItems items = new DeductionItemService().GetAllDeductionItems(Dispatcher);
            Assert.Equal(new[] { "Fuel card", "Radio rental" }, items.Select(i => i.description));
            Assert.Equal(new int?[] { 43111, null }, items.Select(i => i.glAccountId));
            var gl = new GlAccountService();
            GlAccount account = gl.GetGlAccountById(43111, Dispatcher);
            Assert.Equal(("6100", "Driver deductions", "Income"), (account.code, account.name, account.glClass));
            // The account is sent back exactly as read and still raises SyncException.
            Assert.Throws<SyncException>(() => gl.UpdateGlAccount(account, Dispatcher));
            // An unknown GL account id throws rather than returning null.
            Assert.Throws<EntityDoesNotExistException>(() => gl.GetGlAccountById(43119, Dispatcher));

            var service = new SettlementDeductionService();
            PaginatedSettlementDeductions page = service.Get(Dispatcher, 1, 10);
            // totalCount is the count across all pages (7), not the size of this page.
            Assert.Equal(7, page.totalCount);
            DataAccess.Models.SettlementDeduction kept = page.settlementDeductions.Single(d => d.id == 43411);
            var percent = page.settlementDeductions.Single(d => d.id == 43412);
            // Checks the percent deduction's minimum and maximum, whose Values are read, along
            // with its schedule.
            Assert.Equal((true, 2m, 40m, SettlementDeductionEnums.SCHEDULE.ONLY_WORKED_DAYS_WITHIN_SETTLEMENT),
                (percent.isPercent, percent.minimum.Value, percent.maximum.Value, percent.scheduleId));

            // worker 43401 holds 43411 and 43412: 43411 is edited, a new one is added and 43412 removed
            kept.amount = 30m;
            // The new deduction has no id or worker id of its own; DelUpsert inserts it with the
            // worker id passed in, as the insert log shows.
            var added = new DataAccess.Models.SettlementDeduction { deductionId = 43102, amount = 8m, scheduleId = SettlementDeductionEnums.SCHEDULE.ONCE_PER_SETTLEMENT };
            long mark = CallLog.Mark();
            // The list is reconciled against worker 43401's deductions: 43411 is updated, the one
            // without an id is inserted, and 43412, absent from the list, is deleted.
            service.DelUpsert(new SettlementDeductions { kept, added }, 43401, false, Dispatcher);
            Assert.Contains("@Amount=30", CallLog.Since(mark, "spWS_UpdateSettlementDeduction").Single());
            Assert.Contains("@WorkerID=43401", CallLog.Since(mark, "spWS_InsertSettlementDeduction").Single());
            // The delete takes the ids as one table-valued argument, logged here as TABLE(...).
            Assert.Contains("TABLE(43412)", CallLog.Since(mark, "spWS_DeleteSettlementDeductionsByIds").Single());
        }

        [Fact]
        public void CardTypesAndACustomersStoredCardsAreListed()
        {
            var types = new CreditCardTypeService();
            // Disabled card types are still listed, with their flag set.
            Assert.Equal(new[] { ("Visa", false), ("Diners Club", true) }, types.GetAllCreditCardTypes(Dispatcher).Select(t => (t.description, t.isDisabled)));
            // An unknown card type id is refused rather than returned as null.
            Assert.Throws<EntityDoesNotExistException>(() => types.GetCreditCardType(43509, Dispatcher));

            StoredCards cards = new CreditCardService().GetCreditCardsByCustId(Dispatcher, 43201);
            Assert.Equal(new[] { "tok-43211", "tok-43212" }, cards.Select(c => c.tokenId));
            // The first card's type value is 0.
            Assert.Equal(("1111", "VISA ending 1111", 0), (cards[0].lastFour, cards[0].description, cards[0].type.Value));
            // The second stored card has only its token: last four digits, description and type
            // are all null.
            Assert.Equal((null, null, null), (cards[1].lastFour, cards[1].description, cards[1].type));
        }
    }
}
