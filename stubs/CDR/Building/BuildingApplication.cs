// Stand-in for the CDR building application business object (Welririx.CDR.Building): loads a row of
// Application and carries out the fee jobs' operations on the rows of Fee, FeePayment, FeeTransaction,
// EscrowAccount and the application's overpayment credit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources;

namespace Welririx.CDR.Building
{
	public class BuildingApplicationType
	{
		public int ApplicationTypeKey { get; set; }
		public string ApplicationType { get; set; } = "";
	}

	public class ApplicationStatus
	{
		public string Code { get; set; } = "";
	}

	public interface IBuildingApplicationBase : ICommonApplication
	{
		int BuildingApplicationKey { get; set; }
	}

	public interface IBuildingApplication : IBuildingApplicationBase, IComponent
	{
		string ApplicationNumber { get; set; }
		BuildingApplicationType ApplicationType { get; }
		ApplicationStatus BuildingApplicationStatus { get; }
		DateTime LastActivityDateTime { get; set; }
		Result LoadByID();
		Result Update();
		Result BeginTransaction(string name);
		Result CommitTransaction(string name);
		Result RollBackTransaction(string name);
		Result ProcessNextState();
		Result VoidPayment(IFeePayment payment);
		Result ReversePayment(IFeePayment payment, IFeeTransaction transaction);
		Result ReversePaymentBilling(IPayment payment);
		Result ConfirmPayment(IFeePayment payment);
		Result WaiveFees(ArrayList feeKeys, string memo, bool hideInApplication);
		Result RecalculateFees(ArrayList feeKeys);
		Result RefundFee(IFee fee, IFeeTransaction transaction, ISupervisorApproval approval);
		Result RefundDeposits(ArrayList deposits, ref ArrayList transactionNumbers, IApplicant applicant, IFeeTransaction transaction, ISupervisorApproval approval);
		Result RefundOverpayments(ref IRefundTransaction refund, IApplicant applicant, IFeeTransaction transaction, ISupervisorApproval approval);
		Result TransferOverPayments(IBuildingApplication to, IFeeTransaction transaction);
		Result ApplyRegularPayments(IApplicant applicant, ComponentList payments, ComponentList fees, ISupervisorApproval approval);
		Result PaySelectedAtCostFees(IApplicant applicant, ComponentList fees);
		Result AddFee(IFee fee, string feeGroup);
		Result GetFeeTypeInfo(ref IFee fee);
	}

	public class BuildingApplication : Component, IBuildingApplication
	{
		private readonly Application m_Application = new Application();

		public int BuildingApplicationKey { get; set; }
		public string ApplicationNumber { get; set; } = "";
		public IApplication Application { get { return m_Application; } }
		public BuildingApplicationType ApplicationType { get; } = new BuildingApplicationType();
		public ApplicationStatus BuildingApplicationStatus { get; } = new ApplicationStatus();
		public string CommonApplicationType { get { return ApplicationType.ApplicationType; } }
		public DateTime LastActivityDateTime { get; set; }

		#region Load and save
		public override Result LoadByKey()
		{
			return Load(Store.Row("Application", "ApplicationKey", BuildingApplicationKey), "key " + BuildingApplicationKey);
		}

		public Result LoadByID()
		{
			return Load(Store.Row("Application", "ApplicationNumber", ApplicationNumber), "number " + ApplicationNumber);
		}

		private Result Load(DataRow row, string which)
		{
			if (row == null)
				return Result.Failed("No building application found with " + which);
			BuildingApplicationKey = m_Application.ApplicationKey = Store.Int(row, "ApplicationKey");
			ApplicationNumber = Store.Str(row, "ApplicationNumber");
			ApplicationType.ApplicationTypeKey = Store.Int(row, "ApplicationTypeKey");
			ApplicationType.ApplicationType = Store.Str(row, "ApplicationType");
			BuildingApplicationStatus.Code = Store.Str(row, "StatusCode");
			LastActivityDateTime = Store.Date(row, "LastActivityDateTime");
			return Result.Success;
		}

		public Result Update()
		{
			Store.Set(m_Application.Row, "LastActivityDateTime", LastActivityDateTime);
			return Result.Success;
		}

		public Result BeginTransaction(string name)
		{
			Store.Data.AcceptChanges();
			return Result.Success;
		}

		public Result CommitTransaction(string name)
		{
			Store.Data.AcceptChanges();
			return Result.Success;
		}

		public Result RollBackTransaction(string name)
		{
			Store.Data.RejectChanges();
			return Result.Success;
		}

		/// <summary>The workflow step after a payment: this host runs no workflow.</summary>
		public Result ProcessNextState()
		{
			return Result.Success;
		}

		private DataRow Record(string type, decimal amount, IFeeTransaction details, string column = null, object value = null)
		{
			DataRow row = FeeTransaction.Record(BuildingApplicationKey, type, amount, details);
			if (column != null)
				Store.Set(row, column, value);
			return row;
		}
		#endregion

		#region Payments
		public Result VoidPayment(IFeePayment payment)
		{
			return TakeBack(payment, "Voided", "Void", null);
		}

		public Result ReversePayment(IFeePayment payment, IFeeTransaction transaction)
		{
			return TakeBack(payment, "Reversed", "Reversal", transaction);
		}

		/// <summary>The payment is voided or reversed: every fee it paid owes that amount again and the credit it left is removed;
		/// refused when that credit or a deposit it paid has since been used, refunded or transferred.</summary>
		private Result TakeBack(IFeePayment payment, string status, string type, IFeeTransaction details)
		{
			DataRow row = Store.Row("FeePayment", "PaymentKey", payment.PaymentKey);
			if (row == null)
				return NotFound("payment", payment.PaymentKey);
			List<DataRow> paidRows = Store.Rows("FeeTransaction", r => Store.Int(r, "PaymentKey") == payment.PaymentKey && Store.Str(r, "TransactionType") == "Payment").ToList();
			if (Store.Dec(row, "OverpaymentAmount") > m_Application.TotalOverpayments)
				return new Result(this, 0x29FDFB, ResultSeverity.Error, "The overpayment credit of this payment has since been used, refunded or transferred");
			foreach (DataRow paid in paidRows)
			{
				Fee fee = new Fee().Load(Store.Row("Fee", "ApplicationFeeKey", Store.Int(paid, "ApplicationFeeKey")));
				if (fee.IsDeposit && Store.Dec(paid, "Amount") > fee.DepositBalance)
					return new Result(this, 0x29FDFC, ResultSeverity.Error, "Deposit " + fee.ApplicationFeeKey + " paid by this payment has since been used, cleared or refunded");
			}
			Store.Set(row, "Status", status);
			foreach (DataRow paid in paidRows)
			{
				Fee fee = new Fee { ApplicationFeeKey = Store.Int(paid, "ApplicationFeeKey") };
				fee.LoadByKey();
				fee.Pay(-Store.Dec(paid, "Amount"));
			}
			m_Application.AddOverpayment(-Store.Dec(row, "OverpaymentAmount"));
			Record(type, -Store.Dec(row, "PaymentAmount"), details, "PaymentKey", payment.PaymentKey);
			return Result.Success;
		}

		public Result ReversePaymentBilling(IPayment payment)
		{
			return Result.Success;
		}

		public Result ConfirmPayment(IFeePayment payment)
		{
			DataRow row = Store.Row("FeePayment", "PaymentKey", payment.PaymentKey);
			if (row == null)
				return NotFound("payment", payment.PaymentKey);
			Store.Write(row, payment, "AmountConfirmed", "Comments");
			return Result.Success;
		}

		/// <summary>Stores the payments (an escrow payment is drawn from its account at once, so it awaits no confirmation), applies
		/// the overpayment credit and then the payments to the fees' unpaid balances, records what each paid on each fee, and keeps
		/// what is left over as overpayment credit.</summary>
		public Result ApplyRegularPayments(IApplicant applicant, ComponentList payments, ComponentList fees, ISupervisorApproval approval)
		{
			applicant.LoadByKey();
			Dictionary<IFeePayment, decimal> left = new Dictionary<IFeePayment, decimal>();
			foreach (IFeePayment payment in payments.ToList().OfType<IFeePayment>())
			{
				DataRow row = Store.Insert("FeePayment", "PaymentKey");
				payment.PaymentKey = Store.Int(row, "PaymentKey");
				Store.Set(row, "ApplicationKey", BuildingApplicationKey);
				Store.Write(row, payment, FeePayment.Columns);
				Store.Set(row, "ContactKey", applicant.Contact.ContactKey);
				Store.Set(row, "TakenBy", payment.TakenBy == null ? "" : payment.TakenBy.UserName);
				if (payment.PaymentMethod == ApplicationPaymentMethod.Escrow)
				{
					Store.Set(row, "EscrowAccountNumber", payment.EscrowAccount.AccountNumber);
					Store.Set(row, "AmountConfirmed", payment.PaymentAmount);
					EscrowAccount.Debit(payment.EscrowAccount.AccountNumber, payment.PaymentAmount);
				}
				left[payment] = payment.PaymentAmount;
			}
			foreach (Fee fee in fees.ToList().OfType<IFee>().Select(f => new Fee().Load(Store.Row("Fee", "ApplicationFeeKey", f.ApplicationFeeKey))).OrderBy(f => f.UnpaidAmount))
			{
				decimal due = fee.UnpaidAmount;
				if (due < 0.0M)
				{
					m_Application.AddOverpayment(-due);
					Record("Discount", due, null, "ApplicationFeeKey", fee.ApplicationFeeKey);
					fee.Pay(due);
					continue;
				}
				decimal fromCredit = Math.Min(due, m_Application.TotalOverpayments);
				if (fromCredit > 0.0M)
				{
					m_Application.AddOverpayment(-fromCredit);
					Record("OverpaymentApplied", fromCredit, null, "ApplicationFeeKey", fee.ApplicationFeeKey);
					fee.Pay(fromCredit);
					due -= fromCredit;
				}
				foreach (IFeePayment payment in left.Keys.ToList())
				{
					decimal amount = Math.Min(due, left[payment]);
					if (amount <= 0.0M)
						continue;
					Store.Set(Record("Payment", amount, null, "PaymentKey", payment.PaymentKey), "ApplicationFeeKey", fee.ApplicationFeeKey);
					fee.Pay(amount);
					left[payment] -= amount;
					due -= amount;
				}
			}
			foreach (KeyValuePair<IFeePayment, decimal> rest in left.Where(p => p.Value > 0.0M))
			{
				m_Application.AddOverpayment(rest.Value);
				Store.Set(Store.Row("FeePayment", "PaymentKey", rest.Key.PaymentKey), "OverpaymentAmount", rest.Value);
				Record("Overpayment", rest.Value, null, "PaymentKey", rest.Key.PaymentKey);
			}
			return Result.Success;
		}

		/// <summary>Pays the selected at-cost fees from what is left of the application's deposits.</summary>
		public Result PaySelectedAtCostFees(IApplicant applicant, ComponentList fees)
		{
			foreach (IFee selected in fees.ToList().OfType<IFee>())
			{
				Fee fee = new Fee().Load(Store.Row("Fee", "ApplicationFeeKey", selected.ApplicationFeeKey));
				foreach (Fee deposit in m_Application.DepositFees())
				{
					decimal amount = Math.Min(fee.UnpaidAmount, deposit.DepositBalance);
					if (amount <= 0.0M)
						continue;
					Store.Set(deposit.Row, "DepositUsed", deposit.DepositUsed + amount);
					Store.Set(Record("DepositPayment", amount, null, "ApplicationFeeKey", fee.ApplicationFeeKey), "DepositFeeKey", deposit.ApplicationFeeKey);
					fee.Pay(amount);
				}
			}
			return Result.Success;
		}
		#endregion

		#region Fees
		public Result WaiveFees(ArrayList feeKeys, string memo, bool hideInApplication)
		{
			foreach (int key in feeKeys)
			{
				DataRow row = Store.Row("Fee", "ApplicationFeeKey", key);
				Store.Set(row, "Status", Fee.StatusText(FeeStatus.Waived));
				Store.Set(row, "IsWaived", true);
				Store.Set(row, "IsHiddenInApplication", hideInApplication);
				Store.Set(row, "WaiveMemo", memo);
			}
			return Result.Success;
		}

		/// <summary>Each fee's amount again from its fee type's current unit value times its quantity, within the type's minimum and maximum.</summary>
		public Result RecalculateFees(ArrayList feeKeys)
		{
			foreach (int key in feeKeys)
			{
				Fee fee = new Fee().Load(Store.Row("Fee", "ApplicationFeeKey", key));
				Store.Set(fee.Row, "Value", fee.FeeTypeVersion.UnitValue);
				Store.Set(fee.Row, "TotalCharged", fee.FeeTypeVersion.Amount(fee.FeeTypeVersion.UnitValue, fee.Quantity));
				Fee.SetStatus(fee.Row, fee.FeeStatus == FeeStatus.Waived);
			}
			return Result.Success;
		}

		public Result GetFeeTypeInfo(ref IFee fee)
		{
			DataRow type = Store.Row("FeeType", "FeeTypeKey", fee.FeeType);
			if (type == null)
				return NotFound("fee type", fee.FeeType);
			((Fee)fee).SetType(type);
			fee.Value = fee.FeeTypeVersion.UnitValue;
			fee.Quantity = fee.FeeTypeVersion.DefaultQuantity;
			fee.TotalAmount = fee.FeeTypeVersion.Amount(fee.Value, fee.Quantity);
			return Result.Success;
		}

		/// <summary>Adds the fee of the fee type of its code to the application, when the group and the type exist and belong together.</summary>
		public Result AddFee(IFee fee, string feeGroup)
		{
			Func<DataRow, string, string, bool> same = (r, column, value) => string.Equals(Store.Str(r, column), value, StringComparison.OrdinalIgnoreCase);
			if (!Store.Rows("FeeType", r => same(r, "FeeGroup", feeGroup)).Any())
				return new Result(this, 0x29FDF9, ResultSeverity.Error, "Unknown fee group " + feeGroup);
			DataRow type = Store.Rows("FeeType", r => same(r, "FeeCode", fee.FeeCode) && Store.Int(r, "ApplicationTypeKey") == ApplicationType.ApplicationTypeKey).FirstOrDefault();
			if (type == null)
				return new Result(this, 0x29FDFA, ResultSeverity.Error, "Unknown fee type " + fee.FeeCode);
			if (!same(type, "FeeGroup", feeGroup))
				return new Result(this, 0x29FDF8, ResultSeverity.Error, "Fee group " + feeGroup + " and fee type " + fee.FeeCode + " are not defined for each other");
			DataRow row = Store.Insert("Fee", "ApplicationFeeKey");
			fee.ApplicationFeeKey = Store.Int(row, "ApplicationFeeKey");
			Store.Set(row, "ApplicationKey", BuildingApplicationKey);
			Store.Set(row, "FeeType", Store.Int(type, "FeeTypeKey"));
			Store.Write(row, fee, "Quantity", "Value", "IsWaived", "IsHiddenInApplication", "Comments");
			Store.Set(row, "TotalCharged", fee.TotalAmount);
			Store.Set(row, "Status", Fee.StatusText(fee.IsWaived ? FeeStatus.Waived : FeeStatus.Unpaid));
			return Result.Success;
		}
		#endregion

		#region Refunds and transfers
		/// <summary>Refunds fee.TotalAmount of what was paid on the fee; the fee owes nothing more.</summary>
		public Result RefundFee(IFee fee, IFeeTransaction transaction, ISupervisorApproval approval)
		{
			DataRow row = Store.Row("Fee", "ApplicationFeeKey", fee.ApplicationFeeKey);
			if (row == null)
				return NotFound("fee", fee.ApplicationFeeKey);
			Store.Set(row, "TotalPaidAmount", Store.Dec(row, "TotalPaidAmount") - fee.TotalAmount);
			Store.Set(row, "RefundedAmount", Store.Dec(row, "RefundedAmount") + fee.TotalAmount);
			DataRow txn = Record("Refund", fee.TotalAmount, transaction, "ApplicationFeeKey", fee.ApplicationFeeKey);
			Store.Set(txn, "Supervisor", approval.Supervisor.UserName);
			return Result.Success;
		}

		/// <summary>Refunds each deposit's RefundDepositAmount to the applicant, one transaction each; nothing when an amount is not above zero.</summary>
		public Result RefundDeposits(ArrayList deposits, ref ArrayList transactionNumbers, IApplicant applicant, IFeeTransaction transaction, ISupervisorApproval approval)
		{
			if (deposits.Cast<IFee>().Any(d => d.RefundDepositAmount <= 0.0M))
				return new Result(this, 2290993L, ResultSeverity.Error, "The deposit amount to refund is not greater than zero");
			applicant.LoadByKey();
			foreach (IFee selected in deposits)
			{
				Fee deposit = new Fee().Load(Store.Row("Fee", "ApplicationFeeKey", selected.ApplicationFeeKey));
				Store.Set(deposit.Row, "DepositUsed", deposit.DepositUsed + selected.RefundDepositAmount);
				DataRow txn = Record("DepositRefund", selected.RefundDepositAmount, transaction, "ApplicationFeeKey", deposit.ApplicationFeeKey);
				Store.Set(txn, "ContactKey", applicant.Contact.ContactKey);
				Store.Set(txn, "Supervisor", approval.Supervisor.UserName);
				transactionNumbers.Add(Store.Int(txn, "TransactionNumber"));
			}
			return Result.Success;
		}

		/// <summary>Refunds transaction.Amount of the overpayment credit to the applicant's contact.</summary>
		public Result RefundOverpayments(ref IRefundTransaction refund, IApplicant applicant, IFeeTransaction transaction, ISupervisorApproval approval)
		{
			applicant.LoadByKey();
			m_Application.AddOverpayment(-transaction.Amount);
			DataRow txn = Record("OverpaymentRefund", transaction.Amount, transaction, "ContactKey", applicant.Contact.ContactKey);
			Store.Set(txn, "Supervisor", approval.Supervisor.UserName);
			refund.RefundTransactionNumber = Store.Int(txn, "TransactionNumber");
			return refund.LoadByKey();
		}

		/// <summary>Moves transaction.Amount of the overpayment credit to the other application.</summary>
		public Result TransferOverPayments(IBuildingApplication to, IFeeTransaction transaction)
		{
			Application target = (Application)to.Application;
			if (target.Row == null)
				return NotFound("building application", to.BuildingApplicationKey);
			m_Application.AddOverpayment(-transaction.Amount);
			target.AddOverpayment(transaction.Amount);
			Record("TransferOut", transaction.Amount, transaction, "OtherApplicationKey", target.ApplicationKey);
			Store.Set(FeeTransaction.Record(target.ApplicationKey, "TransferIn", transaction.Amount, transaction), "OtherApplicationKey", BuildingApplicationKey);
			return Result.Success;
		}
		#endregion
	}
}
