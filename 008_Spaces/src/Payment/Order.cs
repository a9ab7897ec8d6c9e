/*
 * Holds one payment order as a set of plain properties. GetOrderByResult builds an order from a
 * name/value collection, such as request parameters, and fills only three of its fields.
 * Everything else keeps its default: Price is 0, the dates are DateTime.MinValue and Status is the
 * enum's zero value.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Specialized;

namespace Spaces.Payment
{
    public class Order
    {
        private Guid orderID;
        private string account;
        private string ipAddress;
        private OrderStatus status;
        private PaymentType paymentType;
        private float price;
        private ServiceType service;
        private DateTime orderDated;
        private string _IFOrderID;
        private DateTime payDated;

        public string IFOrderID
        {
            get { return _IFOrderID; }
            set { _IFOrderID = value; }
        }
        public Guid OrderID { get { return orderID; } set { orderID = value; } }
        public string Account { get { return account; } set { account = value; } }
        public string IP { get { return ipAddress; } set { ipAddress = value; } }
        public OrderStatus Status { get { return status; } set { status = value; } }
        public PaymentType PaymentType { get { return paymentType; } set { paymentType = value; } }
        public float Price { get { return price; } set { price = value; } }
        public ServiceType Service { get { return service; } set { service = value; } }
        public DateTime OrderDated { get { return orderDated; } set { orderDated = value; } }
        public DateTime PayDated { get { return payDated; } set { payDated = value; } }

        /// <summary>
        /// Reads the keys "iforder", "OrderID" and "ptype". A missing "iforder" leaves IFOrderID
        /// null, but a missing or malformed "OrderID" or "ptype" makes the Guid constructor or
        /// int.Parse throw.
        /// </summary>
        public static Order GetOrderByResult(NameValueCollection values)
        {
            Order o = new Order();
            o.IFOrderID = values["iforder"];
            o.OrderID = new Guid(values["OrderID"]);
            // The cast accepts any integer, so a "ptype" of 99 yields PaymentType 99 even if no
            // member has that value.
            o.PaymentType = (PaymentType)int.Parse(values["ptype"]);
            return o;
        }
    }
}
