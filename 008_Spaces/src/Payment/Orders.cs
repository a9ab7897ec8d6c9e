/*
 * Passes order create, update, status change and lookup straight to the data provider, keyed by
 * the order's Guid.
 */
using System;

namespace Spaces.Payment
{
    public static class Orders
    {
        public static Guid CreateOrder(Order o)
        {
            return SpacesDataProvider.Instance().Pay_CreateOrder(o);
        }
        public static bool ExistsOrder(Guid orderID)
        {
            // Existence is decided by loading the whole order and testing it for null, so each
            // check costs a full GetOrder read.
            Order o = GetOrder(orderID);
            if (o == null)
                return false;
            else
                return true;
        }
        public static int UpdateOrder(Order o)
        {
            return SpacesDataProvider.Instance().Pay_UpdateOrder(o);
        }
        public static int UpdateOrderStatus(Guid orderID, OrderStatus status)
        {
            return SpacesDataProvider.Instance().Pay_UpdateOrderStatus(orderID, status);
        }
        public static Order GetOrder(Guid orderID)
        {
            return SpacesDataProvider.Instance().Pay_GetOrder(orderID);
        }
    }
}
