// Stand-in for the CDR fee business objects (Welririx.CDR): a fee is a row of the Fee table
// (ApplicationFeeKey, ApplicationKey, FeeType, Quantity, Value, TotalCharged, TotalPaidAmount, RefundedAmount,
// DepositUsed, Status, IsWaived, IsHiddenInApplication, Comments, WaiveMemo) read with its row of FeeType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Billing;
using Welririx.CDR.Building;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR
{
	public enum CDRProductFamily { Building, BLDG = Building, ProductFamilyBuilding = Building, CR_PRODUCT_BLDG = Building }

	[Flags]
	public enum APFeeBalanceFlags { Budget = 1, APFB_FEEREL = 2, APFB_REFUNDDISCOUNTAMT = 4 }

	public enum FeeStatus { Unpaid, OPEN = Unpaid, NotPaid = Unpaid, Paid, Waived, WAIVED = Waived, Issued }

	public enum ApplicationFeeType { REGULAR, PENALTY, INTEREST }

	public class BudgetNumber
	{
		public int BudgetNumberKey { get; set; }
		public string Code { get; set; } = "";
	}

	public class FeeTypeVersion
	{
		public IFeeType FeeType { get; set; } = new FeeType();
		public decimal UnitValue { get; set; }
		public double DefaultQuantity { get; set; }
		public bool UseMinimumFeeAmount { get; set; }
		public decimal MinimumFeeAmount { get; set; }
		public bool UseMaximumFeeAmount { get; set; }
		public decimal MaximumFeeAmount { get; set; }

		/// <summary>The amount for the value and quantity, rounded to cents and kept within the minimum and maximum in use.</summary>
		public decimal Amount(decimal value, double quantity)
		{
			decimal amount = Math.Round(value * (decimal)quantity, 2);
			if (UseMinimumFeeAmount && amount < MinimumFeeAmount)
				amount = MinimumFeeAmount;
			if (UseMaximumFeeAmount && amount > MaximumFeeAmount)
				amount = MaximumFeeAmount;
			return amount;
		}
	}

	public interface IFee : IComponent
	{
		int ApplicationFeeKey { get; set; }
		IApplication Application { get; set; }
		int FeeType { get; set; }
		FeeTypeVersion FeeTypeVersion { get; set; }
		string FeeCode { get; set; }
		string FeeDescription { get; set; }
		double Quantity { get; set; }
		decimal Value { get; set; }
		decimal TotalAmount { get; set; }
		decimal TotalCharged { get; set; }
		decimal TotalPaidAmount { get; set; }
		decimal TotalPaidAtCost { get; set; }
		bool IsRefundable { get; set; }
		bool IsWaivable { get; set; }
		bool IsWaived { get; set; }
		bool IsHiddenInApplication { get; set; }
		string Comments { get; set; }
		FeeStatus FeeStatus { get; set; }
		BudgetNumber BudgetNumber { get; set; }
		BudgetNumber SourceBudgetNumber { get; set; }
		CDRProductFamily CDRProductFamily { get; set; }
		decimal TotalDepositAmount { get; set; }
		decimal RefundDepositAmount { get; set; }
		int AccountKey { get; set; }
		decimal TotalUnpaidPenaltyAmount { get; set; }
		int LineItemKey { get; set; }
		int AdjLineItemSetupKey { get; set; }
		bool IsBillLiened { get; set; }
		Result ModifyFee(IFee oldFee, string reason);
	}

	public class Fee : Component, IFee
	{
		public int ApplicationFeeKey { get; set; }
		public IApplication Application { get; set; } = new Application();
		public int FeeType { get; set; }
		public FeeTypeVersion FeeTypeVersion { get; set; } = new FeeTypeVersion();
		public string FeeCode { get; set; } = "";
		public string FeeDescription { get; set; } = "";
		public double Quantity { get; set; }
		public decimal Value { get; set; }
		public decimal TotalAmount { get; set; }
		public decimal TotalCharged { get; set; }
		public decimal TotalPaidAmount { get; set; }
		public decimal TotalPaidAtCost { get; set; }
		public decimal RefundedAmount { get; set; }
		public decimal DepositUsed { get; set; }
		public bool IsRefundable { get; set; }
		public bool IsWaivable { get; set; }
		public bool IsWaived { get; set; }
		public bool IsHiddenInApplication { get; set; }
		public string Comments { get; set; } = "";
		public FeeStatus FeeStatus { get; set; }
		public BudgetNumber BudgetNumber { get; set; } = new BudgetNumber();
		public BudgetNumber SourceBudgetNumber { get; set; } = new BudgetNumber();
		public CDRProductFamily CDRProductFamily { get; set; }
		public decimal TotalDepositAmount { get; set; }
		public decimal RefundDepositAmount { get; set; }
		/// <summary>What is left of a deposit: paid in, less what was spent, cleared or refunded.</summary>
		public decimal DepositBalance { get { return TotalPaidAmount - DepositUsed; } }
		public decimal UnpaidAmount { get { return FeeStatus == FeeStatus.Waived ? 0.0M : TotalCharged - TotalPaidAmount - RefundedAmount; } }
		public int AccountKey { get; set; }
		public decimal TotalUnpaidPenaltyAmount { get; set; }
		public int LineItemKey { get; set; }
		public int AdjLineItemSetupKey { get; set; }
		public bool IsBillLiened { get; set; }
		public Bill BillingBill { get; set; } = new Bill();
		internal bool IsDeposit;
		internal bool IsAtCost;

		internal DataRow Row { get { return Store.Row("Fee", "ApplicationFeeKey", ApplicationFeeKey); } }

		public override Result LoadByKey()
		{
			DataRow row = Row;
			if (row == null)
				return NotFound("fee", ApplicationFeeKey);
			Load(row);
			return Result.Success;
		}

		internal Fee Load(DataRow row)
		{
			Store.Fill(this, row);
			Application = new Application { ApplicationKey = Store.Int(row, "ApplicationKey") };
			FeeStatus = Store.Str(row, "Status").Length == 0 ? FeeStatus.Unpaid : (FeeStatus)Enum.Parse(typeof(FeeStatus), Store.Str(row, "Status"));
			TotalAmount = TotalCharged;
			TotalDepositAmount = TotalPaidAmount;
			SetType(Store.Row("FeeType", "FeeTypeKey", FeeType));
			return this;
		}

		/// <summary>Takes the fee type row's version, code, description, flags and budget number.</summary>
		internal void SetType(DataRow type)
		{
			FeeTypeVersion = new FeeTypeVersion();
			Store.Fill(FeeTypeVersion, type);
			Store.Fill(FeeTypeVersion.FeeType, type);
			FeeCode = FeeTypeVersion.FeeType.FeeCode;
			FeeDescription = FeeTypeVersion.FeeType.FeeDescription;
			IsWaivable = Store.Bool(type, "IsWaivable");
			IsRefundable = Store.Bool(type, "IsRefundable");
			IsDeposit = Store.Bool(type, "IsDeposit");
			IsAtCost = Store.Bool(type, "IsAtCost");
			BudgetNumber = new BudgetNumber { Code = Store.Str(type, "BudgetNumber") };
		}

		internal static string StatusText(FeeStatus status)
		{
			return status == FeeStatus.Paid ? "Paid" : status == FeeStatus.Waived ? "Waived" : status == FeeStatus.Issued ? "Issued" : "Unpaid";
		}

		/// <summary>The status the fee row's amounts give: Waived if waived, Paid once what was paid covers the total, else Unpaid.</summary>
		internal static void SetStatus(DataRow row, bool waived)
		{
			decimal unpaid = Store.Dec(row, "TotalCharged") - Store.Dec(row, "TotalPaidAmount") - Store.Dec(row, "RefundedAmount");
			Store.Set(row, "Status", StatusText(waived ? FeeStatus.Waived : unpaid <= 0.0M ? FeeStatus.Paid : FeeStatus.Unpaid));
		}

		/// <summary>Adds the amount to what was paid on the fee; a waived fee stays waived.</summary>
		internal void Pay(decimal amount)
		{
			DataRow row = Row;
			Store.Set(row, "TotalPaidAmount", Store.Dec(row, "TotalPaidAmount") + amount);
			SetStatus(row, Store.Str(row, "Status") == StatusText(FeeStatus.Waived));
			Load(row);
		}

		public Result ModifyFee(IFee oldFee, string reason)
		{
			DataRow row = Row;
			if (row == null)
				return NotFound("fee", ApplicationFeeKey);
			Store.Write(row, this, "Quantity", "Value", "IsWaived", "IsHiddenInApplication", "Comments");
			Store.Set(row, "TotalCharged", TotalAmount);
			SetStatus(row, IsWaived);
			DataRow txn = FeeTransaction.Record(Application.ApplicationKey, "Adjustment", TotalAmount - oldFee.TotalAmount, null);
			Store.Set(txn, "ApplicationFeeKey", ApplicationFeeKey);
			Store.Set(txn, "OldAmount", oldFee.TotalAmount);
			Store.Set(txn, "NewAmount", TotalAmount);
			Store.Set(txn, "AdjustmentReason", reason);
			return Result.Success;
		}
	}

	public interface IFeeCollection : IEnumerable
	{
		int Count { get; }
		void Add(IFee fee);
	}

	public class FeeCollection : Component, IFeeCollection
	{
		private readonly List<IFee> m_Fees = new List<IFee>();

		public int Count { get { return m_Fees.Count; } }

		public void Add(IFee fee)
		{
			m_Fees.Add(fee);
		}

		public IEnumerator GetEnumerator()
		{
			return m_Fees.GetEnumerator();
		}
	}
}
