/*
 * Data holder for a domain-binding order. It links an account and a domain to a BindDomainType, an
 * Order object and an active flag. The properties read and write their fields directly.
 */
using System;

namespace Spaces.Payment
{
    public class DomainOrder
    {
        /// <summary>
        /// ID is an int key kept apart from OrderID, a Guid that starts as Guid.Empty.
        /// </summary>
        int id;
        Guid orderID;
        string account;
        string domain;
        BindDomainType bindDomainType;
        /// <summary>
        /// Holds a reference to a whole Order object; the getter hands back that same reference.
        /// </summary>
        Order order;
        bool active;

        public Guid OrderID
        {
            get { return orderID; }
            set { orderID = value; }
        }
        public string Account
        {
            get { return account; }
            set { account = value; }
        }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Domain
        {
            get { return domain; }
            set { domain = value; }
        }

        public BindDomainType BindDomainType
        {
            get { return bindDomainType; }
            set { bindDomainType = value; }
        }

        public Order Order
        {
            get { return order; }
            set { order = value; }
        }

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }
    }
}
