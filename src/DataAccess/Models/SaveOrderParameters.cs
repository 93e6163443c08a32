/*
 * Packages what saving an on-demand order needs: the user, the order, its accessorial items, an
 * optional credit card, a parent order id, a template id and rating flags. Every constructor first
 * checks that the order and the user are not null. The first constructor builds accessorials from
 * the order's own items and clears the order id only for new orders. The others take an
 * accessorial list as given and always clear the id. The longer constructors chain through them to
 * add a card, parent id or template.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.NextstopServices.Proxies.Requests;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class SaveOrderParameters : SyradexBase {
        public SaveOrderParameters(User user, OnDemandOrder onDemandOrder, bool isNew)
        {
            ValidationUtility.ValidateArgumentNonNull(onDemandOrder, nameof(onDemandOrder));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));

            // Keeps only items whose itemId is above 4; for example, ids 3, 5 and 7 give 5 and 7.
            // The result is null when items is null.
            List<OrderItem> items1 = onDemandOrder?.items?.FindAll((Predicate<OrderItem>)(i => i.itemId > 4));

            accessorialList = AccessorialItemSimplifiedList.Convert(items1);
            this.onDemandOrder = onDemandOrder;

            // new decimal?() is null, so a new order carries no id; this changes the caller's
            // order object itself.
            if (isNew) this.onDemandOrder.id = new decimal?();
            this.user = user;
        }

        public SaveOrderParameters(User user, OnDemandOrder onDemandOrder, AccessorialItemSimplifiedList accessorialList) {
            ValidationUtility.ValidateArgumentNonNull(onDemandOrder, nameof(onDemandOrder));
            ValidationUtility.ValidateArgumentNonNull(user, nameof(user));
            this.accessorialList = accessorialList;
            this.onDemandOrder = onDemandOrder;
            // This clears the id unconditionally, so every constructor chained through it also
            // clears it.
            this.onDemandOrder.id = new decimal?();
            this.user = user;
        }

        public SaveOrderParameters(User user, OnDemandOrder onDemandOrder, AccessorialItemSimplifiedList accessorialList, CreditCard cc)
          : this(user, onDemandOrder, accessorialList)
        {
            creditCard = cc;
        }

        public SaveOrderParameters(User currentUser, OnDemandOrder order, AccessorialItemSimplifiedList accessorials, decimal? parentOrderID)
          : this(currentUser, order, accessorials)
        {
            parentOrderId = parentOrderID;
        }

        public SaveOrderParameters(
          User currentUser,
          OnDemandOrder order,
          AccessorialItemSimplifiedList accessorials,
          CreditCard cc,
          decimal? parentOrderID,
          int? templateId = null)
          : this(currentUser, order, accessorials, parentOrderID)
        {
            creditCard = cc;
            // orderTemplateId is still 0 at this point, so a null templateId leaves 0, while a
            // templateId of 12 sets 12.
            orderTemplateId = templateId.GetValueOrDefault(orderTemplateId);
        }

        public OnDemandOrder onDemandOrder { get; }

        public User user { get; }

        public decimal? parentOrderId { get; set; }

        public AccessorialItemSimplifiedList accessorialList { get; set; }

        public CreditCard creditCard { get; set; }

        /// <summary>
        /// True only while creditCard is non-null, so assigning null later turns card use off.
        /// </summary>
        public bool useCreditCard => creditCard != null;

        public int orderTemplateId { get; set; }


        /// <summary>
        /// No constructor sets flags, so it is null until it is assigned.
        /// </summary>
        public RateOrderFlags flags { get; set; }

    }
}
