// Stand-in for Welririx Billing (Welririx.Billing): plain types that the "CDR Billing" branches name.
// Those branches run only under a purchased "CDR Billing" licence, which the licence stand-in never grants.
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.CDR;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Billing
{
	public enum LineItemSetupTypeIndicator { ADJUSTMENTS, LIEN }
	public enum BillingFamily { BILLING }
	public enum PenaltyRunType { Charging, ManualWaiving }

	public class BillRun
	{
		public int BillRunKey { get; set; }
	}

	public class Bill
	{
		public int BillKey { get; set; }
		public BillRun BillRun { get; set; } = new BillRun();
	}

	public interface IAccount : IComponent
	{
		int AccountKey { get; set; }
		string Number { get; set; }
		Result Load();
	}

	public class Account : Component, IAccount
	{
		public int AccountKey { get; set; }
		public string Number { get; set; } = "";

		public Result Load()
		{
			return Result.Success;
		}
	}

	/// <summary>A billing payment: the fee payment's details (key, escrow account, check and card) with the billing names.</summary>
	public interface IPayment : IFeePayment
	{
		string Method { get; set; }
		decimal Amount { get; set; }
		DateTime ReceivedDateTime { get; set; }
		IEmployee ReceivedBy { get; set; }
		IAccount Account { get; set; }
	}

	public class Payment : FeePayment, IPayment
	{
		public string Method { get; set; } = "";
		public decimal Amount { get; set; }
		public DateTime ReceivedDateTime { get; set; }
		public IEmployee ReceivedBy { get; set; }
		public IAccount Account { get; set; } = new Account();
	}

	public interface ILineItemSetup
	{
		int LineItemSetupKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		LineItemSetupTypeIndicator TypeIndicator { get; set; }
	}

	public class LineItemSetup : ILineItemSetup
	{
		public int LineItemSetupKey { get; set; }
		public string Code { get; set; } = "";
		public string Description { get; set; } = "";
		public LineItemSetupTypeIndicator TypeIndicator { get; set; }
	}

	public interface ILineItemSetupCollection : IComponent
	{
		int Count { get; }
		ILineItemSetup this[int index] { get; }
		Result Load(DBOperativeCollection operatives, DBOperativeCollection orderBy);
	}

	public class LineItemSetupCollection : Component, ILineItemSetupCollection
	{
		private readonly List<ILineItemSetup> m_Setups = new List<ILineItemSetup>();

		public int Count { get { return m_Setups.Count; } }
		public ILineItemSetup this[int index] { get { return m_Setups[index]; } }

		public Result Load(DBOperativeCollection operatives, DBOperativeCollection orderBy)
		{
			return Result.Success;
		}
	}

	public interface IBillTypeLineItemSetup
	{
		ILineItemSetup LineItemSetup { get; }
	}

	public interface IBillType : IComponent
	{
		int BillTypeKey { get; set; }
		List<IBillTypeLineItemSetup> BillTypeLineItemSetups { get; }
	}

	public class BillType : Component, IBillType
	{
		public int BillTypeKey { get; set; }
		public List<IBillTypeLineItemSetup> BillTypeLineItemSetups { get; } = new List<IBillTypeLineItemSetup>();
	}

	public interface ILineItem : IComponent
	{
		int LineItemKey { get; set; }
	}

	public class LineItem : Component, ILineItem
	{
		public int LineItemKey { get; set; }
	}

	public interface IDepositTransaction : IComponent
	{
		long DepositTransactionNumber { get; set; }
		DateTime TransactionDateTime { get; set; }
		decimal TransactionAmount { get; set; }
		Result Load();
	}

	public class DepositTransaction : Component, IDepositTransaction
	{
		public long DepositTransactionNumber { get; set; }
		public DateTime TransactionDateTime { get; set; }
		public decimal TransactionAmount { get; set; }

		public Result Load()
		{
			return Result.Success;
		}
	}
}
