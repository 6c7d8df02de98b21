// Stand-in for the CDR payment business objects (Welririx.CDR): payments are rows of FeePayment, and every
// money event (payment on a fee, void, reversal, refund, adjustment, deposit, overpayment) a row of FeeTransaction.
using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.CDR
{
	public enum ApplicationPaymentMethod { None, Cash, Check, CreditCard, DebitCard, Escrow, Miscellaneous }

	public interface IFeePaymentBase
	{
		int PaymentKey { get; set; }
		ApplicationPaymentMethod PaymentMethod { get; set; }
		decimal PaymentAmount { get; set; }
		decimal AmountConfirmed { get; set; }
	}

	public interface IFeePayment : IFeePaymentBase, IComponent
	{
		DateTime PaymentDateTime { get; set; }
		IApplication Application { get; set; }
		IContact Contact { get; set; }
		IEscrowAccount EscrowAccount { get; set; }
		IEmployee TakenBy { get; set; }
		string CheckNumber { get; set; }
		string CheckIssuingBank { get; set; }
		string CheckAccountholderName { get; set; }
		string CheckwriterID { get; set; }
		string CardType { get; set; }
		string CardNumber { get; set; }
		string CardholderName { get; set; }
		string CardBank { get; set; }
		string CardAuthorization { get; set; }
		DateTime CardExpirationDate { get; set; }
		string Comments { get; set; }
		DataProvider GetProvider();
		Result GetFeesPaidByPaymentKey(out DataSet fees);
	}

	public class FeePayment : Component, IFeePayment
	{
		public int PaymentKey { get; set; }
		public ApplicationPaymentMethod PaymentMethod { get; set; }
		public decimal PaymentAmount { get; set; }
		public decimal AmountConfirmed { get; set; }
		public DateTime PaymentDateTime { get; set; }
		public IApplication Application { get; set; } = new Application();
		public IContact Contact { get; set; } = new Contact();
		public IEscrowAccount EscrowAccount { get; set; } = new EscrowAccount();
		public IEmployee TakenBy { get; set; }
		public string CheckNumber { get; set; } = "";
		public string CheckIssuingBank { get; set; } = "";
		public string CheckAccountholderName { get; set; } = "";
		public string CheckwriterID { get; set; } = "";
		public string CardType { get; set; } = "";
		public string CardNumber { get; set; } = "";
		public string CardholderName { get; set; } = "";
		public string CardBank { get; set; } = "";
		public string CardAuthorization { get; set; } = "";
		public DateTime CardExpirationDate { get; set; }
		public string Comments { get; set; } = "";

		public override object PrimaryKey
		{
			get { return PaymentKey; }
			set { PaymentKey = (int)value; }
		}

		internal DataRow Row { get { return Store.Row("FeePayment", "PaymentKey", PaymentKey); } }

		internal static readonly string[] Columns = { "PaymentMethod", "PaymentAmount", "AmountConfirmed", "PaymentDateTime",
			"CheckNumber", "CheckIssuingBank", "CheckAccountholderName", "CheckwriterID", "CardType", "CardNumber",
			"CardholderName", "CardBank", "CardAuthorization", "CardExpirationDate", "Comments" };

		public override Result LoadByKey()
		{
			DataRow row = Row;
			if (row == null)
				return NotFound("payment", PaymentKey);
			Store.Fill(this, row);
			Application = new Application { ApplicationKey = Store.Int(row, "ApplicationKey") };
			Contact = new Contact { ContactKey = Store.Int(row, "ContactKey") };
			EscrowAccount = new EscrowAccount { AccountNumber = Store.Str(row, "EscrowAccountNumber") };
			return Result.Success;
		}

		public DataProvider GetProvider()
		{
			return new DataProvider();
		}

		/// <summary>The fees this payment paid: fee key, description, budget number, amount paid on it.</summary>
		public Result GetFeesPaidByPaymentKey(out DataSet fees)
		{
			DataTable table = new DataTable();
			table.Columns.Add("ApplicationFeeKey", typeof(int));
			table.Columns.Add("FeeDescription", typeof(string));
			table.Columns.Add("BudgetNumber", typeof(string));
			table.Columns.Add("Amount", typeof(decimal));
			foreach (DataRow txn in Store.Rows("FeeTransaction", r => Store.Int(r, "PaymentKey") == PaymentKey && Store.Str(r, "TransactionType") == "Payment"))
			{
				Fee fee = new Fee { ApplicationFeeKey = Store.Int(txn, "ApplicationFeeKey") };
				fee.LoadByKey();
				table.Rows.Add(fee.ApplicationFeeKey, fee.FeeDescription, fee.BudgetNumber.Code, Store.Dec(txn, "Amount"));
			}
			fees = new DataSet();
			fees.Tables.Add(table);
			return Result.Success;
		}
	}

	public interface IFeeTransaction : IComponent
	{
		int TransactionNumber { get; set; }
		decimal Amount { get; set; }
		DateTime TransactionDateTime { get; set; }
		IApplication Application { get; set; }
	}

	public class FeeTransaction : Component, IFeeTransaction
	{
		public int TransactionNumber { get; set; }
		public string TransactionType { get; set; } = "";
		public decimal Amount { get; set; }
		public DateTime TransactionDateTime { get; set; }
		public IApplication Application { get; set; } = new Application();
		public string AdjustmentReason { get; set; } = "";
		public string Authorization { get; set; } = "";
		public string Comments { get; set; } = "";
		public string BudgetNumber { get; set; } = "";

		public override Result LoadByKey()
		{
			DataRow row = Store.Row("FeeTransaction", "TransactionNumber", TransactionNumber);
			if (row == null)
				return NotFound("fee transaction", TransactionNumber);
			Store.Fill(this, row);
			return Result.Success;
		}

		/// <summary>Records a money event of the application, with the reason, authorization, comments and budget number given.</summary>
		internal static DataRow Record(int applicationKey, string type, decimal amount, IFeeTransaction details)
		{
			DataRow row = Store.Insert("FeeTransaction", "TransactionNumber");
			Store.Set(row, "ApplicationKey", applicationKey);
			Store.Set(row, "TransactionType", type);
			Store.Set(row, "Amount", amount);
			Store.Set(row, "TransactionDateTime", ServerApplication.GetDateNow());
			if (details != null)
				Store.Write(row, details, "AdjustmentReason", "Authorization", "Comments", "BudgetNumber");
			return row;
		}
	}

	public interface IRefundTransaction : IComponent
	{
		int RefundTransactionNumber { get; set; }
		decimal RefundAmount { get; set; }
		DateTime TransactionDateTime { get; set; }
		IContact Contact { get; set; }
	}

	/// <summary>A refund to a payer: the FeeTransaction row of that number.</summary>
	public class RefundTransaction : Component, IRefundTransaction
	{
		public int RefundTransactionNumber { get; set; }
		public decimal RefundAmount { get; set; }
		public DateTime TransactionDateTime { get; set; }
		public IContact Contact { get; set; } = new Contact();

		public override Result LoadByKey()
		{
			DataRow row = Store.Row("FeeTransaction", "TransactionNumber", RefundTransactionNumber);
			if (row == null)
				return NotFound("refund transaction", RefundTransactionNumber);
			RefundAmount = Store.Dec(row, "Amount");
			TransactionDateTime = Store.Date(row, "TransactionDateTime");
			Contact = new Contact { ContactKey = Store.Int(row, "ContactKey") };
			return Result.Success;
		}
	}
}
