/*
 * Storage contract for bank records and accounts, keyed by an account string.
 */
using System.Collections.Generic;

namespace Spaces
{
    public interface IBankDataProvider
    {
        void Bank_AddRecord(Bank.BankRecord r);
        List<Bank.BankRecord> Bank_GetRecords(string account);
        Bank.BankAccount GetAccount(string account);
    }
}
