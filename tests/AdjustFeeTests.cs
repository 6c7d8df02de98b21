/*
 * Drives the fee adjustment applet through the test host against seeded store rows and checks what
 * a save writes. A changed quantity recalculates and is recorded, and a fee cut to no more than
 * its paid amount turns Paid. A save without the adjust box keeps the amount, a paid fee's
 * disabled save writes nothing, and fees outside the user's rights stay unlisted.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class AdjustFeeTests
	{
		/// <summary>
		/// Fee 5003 (BP03) is 2 × 85.00 = 170.00 and fee 5004 (TS01) is 6 × 7.50 = 45.00, both with
		/// 0 as the fourth argument. The user's rights string names only the BP03 fee path.
		/// </summary>
		private static TestData TwoFees()
		{
			return TestData.Application()
				.Row("User", "UserName=ann; Rights=CDR>Building>Application Types>Building Permit>Fee>BP03 - Inspection Fee;CDR>Building>Status Codes")
				.Row("FeeType", "FeeTypeKey=103; FeeCode=BP03; FeeDescription=Inspection Fee; IsWaivable=true")
				.Row("FeeType", "FeeTypeKey=104; FeeCode=TS01; FeeDescription=Technology Surcharge")
				.Fee(5003, 103, 170.00M, 0M, "Quantity=2; Value=85.00").Fee(5004, 104, 45.00M, 0M, "Quantity=6; Value=7.50");
		}

		[Fact]
		public void AnAdjustedQuantityChangesTheAmountAndIsRecorded()
		{
			var host = TwoFees().Host("ann");
			// With only the application key passed, fee 5003 is picked in the grid and the next
			// step is clicked before editing.
			host.Open("BldgAdjustFeeApplet", 1001);
			host.Select("gAdjustFeeGrid", "5003");
			host.Click("OnAdjustFeeGridNext");

			host.Set("cbAjustFee", "true");
			host.Click("EnableEditableFields");
			host.Set("ebQtyDecVal", "3");
			host.Click("OnQtyChange");
			// Quantity 3 at the unit value 85.00 gives 3 × 85.00 = 255.00, logged with the amount
			// box disabled.
			Assert.Contains("  ebFeeAmount (disabled): 255.00", host.Log);
			host.Set("ebAdjustmentReason", "Third inspection booked");
			host.Click("OnSave");

			Assert.Equal("255.00", TestData.Value("Fee", "ApplicationFeeKey", 5003, "TotalCharged"));
			Assert.Equal("3", TestData.Value("Fee", "ApplicationFeeKey", 5003, "Quantity"));
			var adjustment = Assert.Single(TestData.Rows("FeeTransaction", "TransactionType", "Adjustment"));
			Assert.Equal("170.00", adjustment["OldAmount"]);
			Assert.Equal("255.00", adjustment["NewAmount"]);
			Assert.Equal("Third inspection booked", adjustment["AdjustmentReason"]);
		}

		[Fact]
		public void AFeeAdjustedToNoMoreThanWasPaidOnItIsPaid()
		{
			var host = TestData.Application()
				.Row("FeeType", "FeeTypeKey=103; FeeCode=BP03; FeeDescription=Inspection Fee")
				.Fee(5003, 103, 170.00M, 100.00M, "Quantity=2; Value=85.00").Host();
			// The fee key comes ahead of the application key here, and no grid selection is made
			// before editing.
			host.Open("BldgAdjustFeeApplet", 5003, 1001);

			host.Set("cbAjustFee", "true");
			host.Click("EnableEditableFields");
			host.Set("ebQtyDecVal", "1");
			// One unit gives 85.00, below the 100.00 passed as the fee's fourth argument, so the
			// status is expected to turn Paid.
			host.Click("OnQtyChange");
			host.Set("ebAdjustmentReason", "One inspection");
			host.Click("OnSave");

			Assert.Equal("85.00", TestData.Value("Fee", "ApplicationFeeKey", 5003, "TotalCharged"));
			Assert.Equal("Paid", TestData.Value("Fee", "ApplicationFeeKey", 5003, "Status"));
		}

		[Fact]
		public void AFeeSavedWithoutAdjustingKeepsItsAmount()
		{
			// Fee 5006 is charged 50.00 though 6 × 7.50 is 45.00. The adjust box is never ticked,
			// so the typed 1.00 is expected to be ignored while the comment is saved.
			var host = TwoFees().Fee(5006, 104, 50.00M, 0M, "Quantity=6; Value=7.50").Host();
			host.Open("BldgAdjustFeeApplet", 5006, 1001);

			host.Set("ebComments", "Minimum charge of the surcharge");
			host.Set("ebFeeAmount", "1.00");
			host.Click("OnSave");

			Assert.Equal("50.00", TestData.Value("Fee", "ApplicationFeeKey", 5006, "TotalCharged"));
			Assert.Equal("Minimum charge of the surcharge", TestData.Value("Fee", "ApplicationFeeKey", 5006, "Comments"));
		}

		[Fact]
		public void TheDisabledSaveOfAPaidFeeDoesNothing()
		{
			var host = TestData.Application().Row("FeeType", "FeeTypeKey=101; FeeCode=BP01")
				.Fee(5001, 101, 125.00M, 125.00M, "Quantity=1; Value=125.00").Host("super");
			// Fee 5001 is charged and paid 125.00 in full, so its save button is expected to be
			// disabled and the click to change nothing.
			host.Open("BldgAdjustFeeApplet", 5001, 1001);

			host.Click("OnSave");

			Assert.Contains("nbbtnSave is disabled", host.Log);
			Assert.Equal("Paid", TestData.Value("Fee", "ApplicationFeeKey", 5001, "Status"));
			Assert.Empty(TestData.Rows("FeeTransaction", "TransactionType", "Adjustment"));
		}

		[Fact]
		public void AFeeOutsideTheUsersRightsIsNotListed()
		{
			var host = TwoFees().Host("ann");

			host.Open("BldgAdjustFeeApplet", 1001);

			// Fee 5004's code TS01 is not in the user's rights string.
			Assert.True(TestData.Listed(host, 5003));
			Assert.False(TestData.Listed(host, 5004));
		}
	}
}
