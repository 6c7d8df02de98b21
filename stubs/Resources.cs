// Stand-in for the Welririx resources escrow accounts (Welririx.Resources): rows of EscrowAccount
// (AccountNumber, AccountHolder as a contact key, AccountBalance, MinimumAccountBalanceValue, AccountStatus).
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Resources
{
	public enum EscrowAccountStatus { Active, Inactive, Closed }

	public interface IEscrowAccount : IComponent
	{
		string AccountNumber { get; set; }
		decimal AccountBalance { get; set; }
		decimal MinimumAccountBalanceValue { get; set; }
		decimal AvailableBalance { get; }
		EscrowAccountStatus AccountStatus { get; set; }
		Result LoadByID();
	}

	public class EscrowAccount : Component, IEscrowAccount
	{
		public string AccountNumber { get; set; } = "";
		public decimal AccountBalance { get; set; }
		public decimal MinimumAccountBalanceValue { get; set; }
		public decimal AvailableBalance { get { return AccountBalance - MinimumAccountBalanceValue; } }
		public EscrowAccountStatus AccountStatus { get; set; }

		public Result LoadByID()
		{
			DataRow row = Store.Row("EscrowAccount", "AccountNumber", AccountNumber);
			if (row == null)
				return NotFound("escrow account", AccountNumber);
			Store.Fill(this, row);
			return Result.Success;
		}

		internal static void Debit(string accountNumber, decimal amount)
		{
			DataRow row = Store.Row("EscrowAccount", "AccountNumber", accountNumber);
			Store.Set(row, "AccountBalance", Store.Dec(row, "AccountBalance") - amount);
		}
	}

	public interface IEscrowAccountCollection : IComponent, IEnumerable
	{
		int Count { get; }
		Result Load(DBOperativeCollection operatives, DBOperativeCollection filters);
		Result Add(IEscrowAccount account);
	}

	public class EscrowAccountCollection : Component, IEscrowAccountCollection
	{
		private readonly List<IEscrowAccount> m_Accounts = new List<IEscrowAccount>();

		public int Count { get { return m_Accounts.Count; } }

		/// <summary>Loads the accounts of the account holder that the filters name.</summary>
		public Result Load(DBOperativeCollection operatives, DBOperativeCollection filters)
		{
			string holder = Converter.CastToString(filters.ValueOf("EscrowAccount.AccountHolder"));
			m_Accounts.Clear();
			foreach (DataRow row in Store.Rows("EscrowAccount", r => Store.Str(r, "AccountHolder") == holder))
			{
				EscrowAccount account = new EscrowAccount();
				Store.Fill(account, row);
				m_Accounts.Add(account);
			}
			return Result.Success;
		}

		public override void Clear()
		{
			m_Accounts.Clear();
		}

		public Result Add(IEscrowAccount account)
		{
			m_Accounts.Add(account);
			return Result.Success;
		}

		public IEnumerator GetEnumerator()
		{
			return m_Accounts.GetEnumerator();
		}
	}
}
