/*
 * Carries the fields of one bank record: an account, an integer amount, its MoneyType, the
 * AccountAction, a description, an IP address and the time it was added. Every property is a bare
 * get and set over its private field, so nothing is validated. Amounts may be zero or negative,
 * strings may be null, and DateAdded stays DateTime.MinValue until it is set.
 */
namespace Spaces.Bank
{
    using System;

    public class BankRecord
    {
        private string _Account;
        /// <summary>
        /// Whole-number amount with no unit or scale applied here; MoneyType is stored separately
        /// and is not checked against it.
        /// </summary>
        private int _Amount;
        private MoneyType _MoneyType;
        private AccountAction _Action;

        private string _Description;
        private string _IPAddresss;
        private DateTime _DateAdded;

        public string Account
        {
            get
            {
                return this._Account;
            }
            set
            {
                this._Account = value;
            }
        }

        public int Amount
        {
            get
            {
                return this._Amount;
            }
            set
            {
                this._Amount = value;
            }
        }

        public MoneyType MoneyType
        {
            get
            {
                return this._MoneyType;
            }
            set
            {
                this._MoneyType = value;
            }
        }

        public AccountAction Action
        {
            get
            {
                return this._Action;
            }
            set
            {
                this._Action = value;
            }
        }

        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this._Description = value;
            }
        }

        /// <summary>
        /// Reads and writes the _IPAddresss field; the string is kept as given, with no format
        /// check.
        /// </summary>
        public string IPAddress
        {
            get
            {
                return this._IPAddresss;
            }
            set
            {
                this._IPAddresss = value;
            }
        }


        public DateTime DateAdded
        {
            get
            {
                return this._DateAdded;
            }
            set
            {
                this._DateAdded = value;
            }
        }
    }
}
