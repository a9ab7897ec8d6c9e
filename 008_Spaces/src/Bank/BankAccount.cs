/*
 * Holds one bank record as plain get/set properties: an account string, two int amounts PieMoney
 * and Balance, a consumption password, a Freeze flag and two timestamps, with no validation or
 * logic of its own.
 */
using System;

namespace Spaces.Bank
{
    public class BankAccount
    {
        private string _Account;

        public string Account
        {
            get { return _Account; }
            set { _Account = value; }
        }
        private int _PieMoney;

        public int PieMoney
        {
            get { return _PieMoney; }
            set { _PieMoney = value; }
        }
        private int _Balance;

        public int Balance
        {
            get { return _Balance; }
            set { _Balance = value; }
        }
        private string _ConsumptionPassword;

        /// <summary>
        /// The setter stores the value exactly as given, with no hashing or checking.
        /// </summary>
        public string ConsumptionPassword
        {
            get { return _ConsumptionPassword; }
            set { _ConsumptionPassword = value; }
        }
        private bool _Freeze;

        public bool Freeze
        {
            get { return _Freeze; }
            set { _Freeze = value; }
        }

        private DateTime _LastConsumeTime;

        /// <summary>
        /// Left unset, this and DateCreated read as DateTime.MinValue.
        /// </summary>
        public DateTime LastConsumeTime
        {
            get { return _LastConsumeTime; }
            set { _LastConsumeTime = value; }
        }
        private DateTime _DateCreated;

        public DateTime DateCreated
        {
            get { return _DateCreated; }
            set { _DateCreated = value; }
        }
    }
}
