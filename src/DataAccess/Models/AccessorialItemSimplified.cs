/*
 * Converts accessorial items between two shapes, in both directions. One shape is a list of
 * AccessorialItemSimplified, each holding an id and a qty. The other is OrderItems, a list of
 * OrderItem holding itemId and quantity. The static Convert overload that runs is picked by the
 * argument's element type. Each overload returns null for null input and otherwise builds a new
 * list with one entry per input element, in input order.
 */
using System;
using System.Collections.Generic;
using LordeVan.MiddleTier.DataAccess.MiddleTier;


namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class AccessorialItemSimplifiedList : List<AccessorialItemSimplified>
    {
        public AccessorialItemSimplifiedList() : base()
        {

        }

        public AccessorialItemSimplifiedList(IEnumerable<AccessorialItemSimplified> simplifiedAccessorials) : base(simplifiedAccessorials)
        {

        }


        /// <summary>
        /// Converts List<AccessorialItemSimplified> to OrderItems.
        /// </summary>
        public static OrderItems Convert(List<AccessorialItemSimplified> dtos)
        {
            // Stays null when dtos is null, so callers get null rather than an empty OrderItems,
            // while an empty list yields an empty OrderItems.
            OrderItems retVal = null;

            if (dtos != null)
            {
                retVal = new OrderItems();
            
                foreach (AccessorialItemSimplified dto in dtos)
                {
                    // Each dto's id and qty go straight into itemId and quantity, with no
                    // filtering and no merging of repeated ids, so two entries with id 7 stay two
                    // items.
                    retVal.Add(new OrderItem
                    {
                        itemId = dto.id,
                        quantity = dto.qty
                    });
                }
            }

            return retVal;
        }


        /// <summary>
        /// Converts List<OrderItem> to AccessorialItemSimplifiedList.
        /// </summary>
        public static AccessorialItemSimplifiedList Convert(List<OrderItem> items)
        {
            // Null in gives null out here too, so the two overloads treat a missing list the same
            // way.
            AccessorialItemSimplifiedList retVal = null;

            if (items != null)
            {
                retVal = new AccessorialItemSimplifiedList();

                foreach (var item in items)
                {
                    retVal.Add(new AccessorialItemSimplified
                    {
                        id = item.itemId.GetValueOrDefault(),
                        qty = item.quantity.GetValueOrDefault(),
                    });
                }

            }

            return retVal;
        }
    }



    public class AccessorialItemSimplified : SyradexBase
    {
        public AccessorialItemSimplified() : base()
        {

        }

        /// <summary>
        /// tblAccessorialItems.pkid
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// tblOrderAccessorialItems.Quantity
        /// </summary>
        public int qty { get; set; }

    }
}
