// Stand-in for the CDR application business object (Welririx.CDR): the queries and money operations
// of one application over the rows of Application (ApplicationKey, ApplicationNumber, ApplicationTypeKey,
// ApplicationType, StatusCode, Overpayment), Fee, FeePayment and FeeTransaction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;

namespace Welririx.CDR
{
	public interface ICommonApplicant
	{
	}

	public interface ICommonApplication
	{
		IApplication Application { get; }
		string CommonApplicationType { get; }
	}

	public interface IApplication : IComponent
	{
		int ApplicationKey { get; set; }
		CDRProductFamily CDRProductFamily { get; set; }
		int Account { get; set; }
		int BillTypeKey { get; set; }
		string RefundKeysBilling { get; set; }
		decimal TotalDeposits { get; }
		decimal TotalOverpayments { get; }
		IFeeCollection Deposits { get; }
		Result GetAwaitingFeePayments(out DataSetPager payments, CDRProductFamily family);
		Result GetPaidFeePayments(out DataSetPager payments, CDRProductFamily family);
		Result GetUnpaidFees(out DataSet fees, CDRProductFamily family);
		Result GetUnpaidFees(out DataSet fees, CDRProductFamily family, bool includeAtCost, bool includeHidden);
		Result GetUnpaidFees(out IFeeCollection fees, CDRProductFamily family);
		Result GetUnpaidAtCostFees(ref DataSet fees, CDRProductFamily family);
		Result GetWaivableFees(out DataSetPager fees, CDRProductFamily family);
		Result GetPaidFees(out DataSet fees, CDRProductFamily family);
		Result GetAllBalances(decimal[] balances, APFeeBalanceFlags flags, int[] feeKeys, CDRProductFamily family);
		Result GetOverpaymentBalance(ref decimal balance, CDRProductFamily family);
		Result ClearDeposits(ArrayList feeKeys, IFeeTransaction transaction);
	}

	public class Application : Component, IApplication
	{
		public int ApplicationKey { get; set; }
		public CDRProductFamily CDRProductFamily { get; set; }
		public int Account { get; set; }
		public int BillTypeKey { get; set; }
		public string RefundKeysBilling { get; set; } = "";

		internal DataRow Row { get { return Store.Row("Application", "ApplicationKey", ApplicationKey); } }

		/// <summary>The overpayment credit of the application, a positive amount.</summary>
		public decimal TotalOverpayments { get { return Store.Dec(Row, "Overpayment"); } }

		public decimal TotalDeposits { get { return DepositFees().Sum(f => f.DepositBalance); } }

		/// <summary>The deposits: deposit fees with a balance left, with what is left of each.</summary>
		public IFeeCollection Deposits
		{
			get
			{
				FeeCollection deposits = new FeeCollection();
				DepositFees().ToList().ForEach(deposits.Add);
				return deposits;
			}
		}

		public override Result LoadByKey()
		{
			return Row == null ? NotFound("application", ApplicationKey) : Result.Success;
		}

		internal List<Fee> Fees(Func<Fee, bool> where)
		{
			return Store.Rows("Fee", r => Store.Int(r, "ApplicationKey") == ApplicationKey).Select(r => new Fee().Load(r)).Where(where).ToList();
		}

		internal IEnumerable<Fee> DepositFees()
		{
			return Fees(f => f.IsDeposit && f.DepositBalance > 0.0M);
		}

		private List<Fee> Unpaid(bool atCost)
		{
			return Fees(f => f.FeeStatus == FeeStatus.Unpaid && f.IsAtCost == atCost);
		}

		internal void AddOverpayment(decimal amount)
		{
			Store.Set(Row, "Overpayment", TotalOverpayments + amount);
		}

		private static DataSet Wrap(DataTable table)
		{
			DataSet set = new DataSet();
			set.Tables.Add(table);
			return set;
		}

		private static DataTablePager FeeTable(IEnumerable<Fee> fees)
		{
			DataTablePager table = new DataTablePager();
			table.Columns.Add("Fee.ApplicationFeeKey", typeof(int));
			table.Columns.Add("Fee.FeeCode", typeof(string));
			table.Columns.Add("Fee.FeeDescription", typeof(string));
			table.Columns.Add("Fee.FeeStatus", typeof(string));
			table.Columns.Add("Fee.FeeType", typeof(int));
			table.Columns.Add("Fee.BudgetNumber", typeof(string));
			table.Columns.Add("Fee.Quantity", typeof(double));
			table.Columns.Add("Fee.Value", typeof(decimal));
			table.Columns.Add("Fee.TotalAmount", typeof(decimal));
			table.Columns.Add("Fee.TotalPaidAmount", typeof(decimal));
			table.Columns.Add("Fee.UnpaidAmount", typeof(decimal));
			foreach (Fee f in fees)
			{
				table.Rows.Add(f.ApplicationFeeKey, f.FeeCode, f.FeeDescription, Fee.StatusText(f.FeeStatus), f.FeeType,
					f.BudgetNumber.Code, f.Quantity, f.Value, f.TotalCharged, f.TotalPaidAmount, f.UnpaidAmount);
			}
			return table;
		}

		private DataSetPager PaymentTable(Func<DataRow, bool> where)
		{
			DataTablePager table = new DataTablePager();
			table.Columns.Add("FeePayment.PaymentKey", typeof(int));
			table.Columns.Add("FeePayment.PaymentMethod", typeof(string));
			table.Columns.Add("FeePayment.PaymentDateTime", typeof(DateTime));
			table.Columns.Add("FeePayment.PaymentAmount", typeof(decimal));
			table.Columns.Add("FeePayment.AmountConfirmed", typeof(decimal));
			foreach (DataRow r in Store.Rows("FeePayment", r => Store.Int(r, "ApplicationKey") == ApplicationKey && Store.Str(r, "Status").Length == 0 && where(r)))
			{
				table.Rows.Add(Store.Int(r, "PaymentKey"), Store.Str(r, "PaymentMethod"), Store.Date(r, "PaymentDateTime"),
					Store.Dec(r, "PaymentAmount"), Store.Dec(r, "AmountConfirmed"));
			}
			return new DataSetPager(table);
		}

		/// <summary>Payments neither voided nor reversed and not fully confirmed.</summary>
		public Result GetAwaitingFeePayments(out DataSetPager payments, CDRProductFamily family)
		{
			payments = PaymentTable(r => Store.Dec(r, "AmountConfirmed") < Store.Dec(r, "PaymentAmount"));
			return Result.Success;
		}

		/// <summary>Payments neither voided nor reversed.</summary>
		public Result GetPaidFeePayments(out DataSetPager payments, CDRProductFamily family)
		{
			payments = PaymentTable(r => true);
			return Result.Success;
		}

		public Result GetUnpaidFees(out DataSet fees, CDRProductFamily family)
		{
			fees = Wrap(FeeTable(Unpaid(false)));
			return Result.Success;
		}

		public Result GetUnpaidFees(out DataSet fees, CDRProductFamily family, bool includeAtCost, bool includeHidden)
		{
			fees = Wrap(FeeTable(Fees(f => f.FeeStatus == FeeStatus.Unpaid && (includeAtCost || !f.IsAtCost) && (includeHidden || !f.IsHiddenInApplication))));
			return Result.Success;
		}

		public Result GetUnpaidFees(out IFeeCollection fees, CDRProductFamily family)
		{
			FeeCollection unpaid = new FeeCollection();
			Unpaid(false).ForEach(unpaid.Add);
			fees = unpaid;
			return Result.Success;
		}

		public Result GetUnpaidAtCostFees(ref DataSet fees, CDRProductFamily family)
		{
			fees = Wrap(FeeTable(Unpaid(true)));
			return Result.Success;
		}

		public Result GetWaivableFees(out DataSetPager fees, CDRProductFamily family)
		{
			fees = new DataSetPager(FeeTable(Fees(f => f.FeeStatus == FeeStatus.Unpaid && f.IsWaivable)));
			return Result.Success;
		}

		/// <summary>Fees with money paid on them (deposits are refunded as deposits).</summary>
		public Result GetPaidFees(out DataSet fees, CDRProductFamily family)
		{
			fees = Wrap(FeeTable(Fees(f => f.TotalPaidAmount > 0.0M && !f.IsDeposit)));
			return Result.Success;
		}

		/// <summary>For the fee feeKeys[1]: [4] its unpaid balance; [1] with APFB_REFUNDDISCOUNTAMT, the paid discount fees held back (negative, or zero).</summary>
		public Result GetAllBalances(decimal[] balances, APFeeBalanceFlags flags, int[] feeKeys, CDRProductFamily family)
		{
			Fee fee = new Fee { ApplicationFeeKey = feeKeys[1] };
			Result result = fee.LoadByKey();
			if (result.IsSuccess)
			{
				balances[4] = fee.UnpaidAmount;
				if ((flags & APFeeBalanceFlags.APFB_REFUNDDISCOUNTAMT) != 0)
					balances[1] = Fees(f => f.FeeStatus == FeeStatus.Paid && f.TotalCharged < 0.0M).Sum(f => f.TotalCharged);
			}
			return result;
		}

		public Result GetOverpaymentBalance(ref decimal balance, CDRProductFamily family)
		{
			balance = -TotalOverpayments;
			return Result.Success;
		}

		/// <summary>Each selected deposit's balance goes to zero, recorded as a DepositClear transaction of that amount.</summary>
		public Result ClearDeposits(ArrayList feeKeys, IFeeTransaction transaction)
		{
			foreach (Fee deposit in DepositFees().Where(f => feeKeys.Contains(f.ApplicationFeeKey)))
			{
				DataRow txn = FeeTransaction.Record(ApplicationKey, "DepositClear", deposit.DepositBalance, transaction);
				Store.Set(txn, "ApplicationFeeKey", deposit.ApplicationFeeKey);
				Store.Set(deposit.Row, "DepositUsed", deposit.TotalPaidAmount);
			}
			return Result.Success;
		}
	}
}
