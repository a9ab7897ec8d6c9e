/*
 * Static entry point for bank records and accounts. Each call fetches the data provider afresh
 * through Provider and forwards its arguments to it unchanged, adding no checks or caching.
 */
using System.Collections.Generic;

namespace Spaces.Bank
{
	/// <summary>
	///银行体系
	/// </summary>
	public class Banks
	{
		public static IBankDataProvider Provider
		{
			get
			{
				return SpacesDataProvider.Instance();
			}
		}
 
		#region 记录

		public static void AddRecord(BankRecord r)
		{
			Provider.Bank_AddRecord(r);
		}

		public static List<BankRecord> GetRecords(string account)
		{
			return Provider.Bank_GetRecords(account);
		}

		#endregion

		#region 账户

		public static BankAccount GetAccount(string account)
		{
			return Provider.GetAccount(account);
		} 

		#endregion
	}
}
