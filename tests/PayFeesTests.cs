/*
 * Drives the fee payment applet through selecting fees, adding payments in the detail window and
 * confirming, then checks the stored fees, payments, transactions, credit and escrow balance. Fees
 * builds the shared data and PaymentAdded does the usual start, where fees 5001 and 5002 (150.00)
 * less the 20.00 credit leave 130.00 owed. Under- and over-payments wait for an answer before
 * anything is stored, and an escrow payment beyond the available balance waits for a supervisor.
 */
using Welririx.UI.Web;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class PayFeesTests
	{
		/// <summary>Fees 5001 (100.00) and 5002 (50.00), a deposit, an at-cost fee and an escrow account.</summary>
		private static TestData Fees(string more = "Overpayment=20.00")
		{
			// Deposit 5006 is fully paid, so it can cover the at-cost fee 5008. The escrow account
			// belongs to contact 3001, the first applicant, and applicant 2002 is there to test a
			// change of who pays.
			return TestData.Application(more)
				.Row("FeeType", "FeeTypeKey=101; FeeCode=BP01; FeeDescription=Plan Review Fee")
				.Row("FeeType", "FeeTypeKey=105; FeeCode=DP01; IsDeposit=true")
				.Row("FeeType", "FeeTypeKey=106; FeeCode=AC01; IsAtCost=true")
				.Fee(5001, 101, 100.00M, 0M).Fee(5002, 101, 50.00M, 0M)
				.Fee(5006, 105, 100.00M, 100.00M).Fee(5008, 106, 40.00M, 0M)
				.Row("EscrowAccount", "AccountNumber=E-7001; AccountHolder=3001; AccountBalance=400.00; MinimumAccountBalanceValue=300.00; AccountStatus=Active")
				.Row("Config", "Name=PayWithEscrowRequiresApproval; Value=true")
				.Row("Contact", "ContactKey=3002; FirstName=John; LastName=Smith")
				.Row("Applicant", "ApplicantKey=2002; ApplicationKey=1001; ContactKey=3002");
		}

		/// <summary>Fees 5001 and 5002 selected, a 20.00 credit, and a payment of the amount added.</summary>
		private static AppletHost PaymentAdded(string method, string amount)
		{
			var host = Fees().Host();
			host.Open("BldgFeePayApplet", 1001);
			host.Select("gFeePayGrid", "5001", "5002");
			host.Click("OnFeeSelect");
			Assert.Contains("  ebAmountOwed: 130.00", host.Log);
			AddPayment(host, method, amount);
			return host;
		}

		private static void AddPayment(AppletHost host, string method, string amount)
		{
			// Each payment gets a new detail row: first the method, then its select event, then
			// the amount. Only an escrow payment also picks account E-7001 before saving.
			host.Click("OnFeePaymentAddRow");
			host.Set("ddbPaymentMethod", method);
			host.Click("OnPaymentMethodSelect");
			host.Set("ebPaymentAmount", amount);
			if (method == "Escrow")
				host.Select("gEscrowAccount", "E-7001");
			host.Click("OnFeePaymentDetailSave");
		}

		[Fact]
		public void AnExactPaymentPaysTheFeesAndTheAtCostFeeFromTheDeposit()
		{
			var host = PaymentAdded("Cash", "130.00");
			// 130.00 paid exactly uses up the 20.00 credit, leaving 0.00, and the 40.00 at-cost
			// fee is taken from the deposit, so its DepositUsed becomes 40.00.
			host.Select("gAtCostFees", "5008");
			host.Click("OnAtCostFeeSelect");

			host.Click("ConfirmPayment");

			Assert.Equal("Paid", TestData.Value("Fee", "ApplicationFeeKey", 5001, "Status"));
			Assert.Equal("Paid", TestData.Value("Fee", "ApplicationFeeKey", 5002, "Status"));
			Assert.Equal("0.00", TestData.Value("Application", "ApplicationKey", 1001, "Overpayment"));
			var payment = Assert.Single(TestData.Rows("FeePayment", "PaymentMethod", "Cash"));
			Assert.Equal("130.00", payment["PaymentAmount"]);
			Assert.Equal(2, TestData.Rows("FeeTransaction", "PaymentKey", (string)payment["PaymentKey"]).Length);
			Assert.Equal("Paid", TestData.Value("Fee", "ApplicationFeeKey", 5008, "Status"));
			Assert.Equal("40.00", TestData.Value("Fee", "ApplicationFeeKey", 5006, "DepositUsed"));
			Assert.Null(host.Current);
		}

		/// <summary>
		/// 100.00 plus the 20.00 credit gives 120.00, which pays 5002 in full and leaves 70.00 for
		/// 5001. 150.00 plus the credit gives 170.00, which covers the 150.00 of fees and keeps
		/// 20.00 as credit.
		/// </summary>
		[Theory]
		[InlineData("100.00", "message: The payments are less than the fees owed; the fees stay partly unpaid. Pay? (waiting for answer: OK | Cancel | Cancel2)", "70.00", "0.00")]
		[InlineData("150.00", "message: The payments are more than the fees owed; the rest is kept as an overpayment. Pay? (waiting for answer: OK | Cancel | Cancel2)", "100.00", "20.00")]
		public void AnUnderOrOverPaymentIsConfirmedFirst(string amount, string question, string paidOnFirstFee, string credit)
		{
			var host = PaymentAdded("Cash", amount);

			host.Click("ConfirmPayment");
			Assert.Contains(question, host.Log);
			// Nothing is stored while the question waits for an answer.
			Assert.Empty(TestData.Rows("FeePayment", "PaymentMethod", "Cash"));
			host.Answer("OK");

			Assert.Equal(paidOnFirstFee, TestData.Value("Fee", "ApplicationFeeKey", 5001, "TotalPaidAmount"));
			Assert.Equal("Paid", TestData.Value("Fee", "ApplicationFeeKey", 5002, "Status"));
			Assert.Equal(credit, TestData.Value("Application", "ApplicationKey", 1001, "Overpayment"));
		}

		[Fact]
		public void ACashPaymentBesideOnlyAnAtCostFeeIsConfirmedAndKeptAsCredit()
		{
			var host = Fees().Host();
			host.Open("BldgFeePayApplet", 1001);
			host.Select("gAtCostFees", "5008");
			host.Click("OnAtCostFeeSelect");
			// No regular fee is selected, so nothing is owed and all 20.00 is excess. It joins the
			// existing 20.00 credit to make 40.00, and the at-cost fee is still paid.
			AddPayment(host, "Cash", "20.00");

			host.Click("ConfirmPayment");
			Assert.Contains(host.Log, l => l.StartsWith("message: The payments are more than the fees owed"));
			host.Answer("OK");

			Assert.Equal("20.00", Assert.Single(TestData.Rows("FeePayment", "PaymentMethod", "Cash"))["PaymentAmount"]);
			Assert.Equal("40.00", TestData.Value("Application", "ApplicationKey", 1001, "Overpayment"));
			Assert.Equal("Paid", TestData.Value("Fee", "ApplicationFeeKey", 5008, "Status"));
		}

		[Fact]
		public void ADiscountFeeNoLongerSelectedPaysNothing()
		{
			// Fees("") leaves the credit at 0. The -10.00 discount 5011 is selected and then
			// dropped, and no payment is added, so answering OK only reports that nothing was
			// entered and the applet stays open.
			var host = Fees("").Fee(5011, 101, -10.00M, 0M).Host();
			host.Open("BldgFeePayApplet", 1001);
			host.Select("gFeePayGrid", "5001", "5011");
			host.Click("OnFeeSelect");
			host.Select("gFeePayGrid", "5001");
			host.Click("OnFeeSelect");

			host.Click("ConfirmPayment");
			host.Answer("OK");

			Assert.Contains("message: There are no payments entered", host.Log);
			Assert.NotNull(host.Current);
		}

		[Fact]
		public void AnEscrowPaymentBeyondTheAvailableBalanceNeedsASupervisor()
		{
			// The account holds 400.00 with a 300.00 minimum, so only 100.00 is available and
			// 130.00 goes beyond it. The balance stays 400.00 through the missing user name and
			// the wrong password, and falls to 270.00 only on approval.
			var host = PaymentAdded("Escrow", "130.00");
			host.Click("ConfirmPayment");
			Assert.Contains("== BldgFeeSupervisor.aspx: Supervisor Approval (modal)", host.Log);
			host.Set("ebPassword", "S3cret!");
			host.Click("OnApproval");
			Assert.Contains("validation ebUserName: a value is required", host.Log);
			host.Set("ebUserName", "super");
			host.Set("ebPassword", "wrong");
			host.Click("OnApproval");
			Assert.Contains("validation ebPassword: Invalid Password", host.Log);
			Assert.Equal("400.00", TestData.Value("EscrowAccount", "AccountNumber", "E-7001", "AccountBalance"));

			host.Set("ebPassword", "S3cret!");
			host.Click("OnApproval");

			Assert.Equal("270.00", TestData.Value("EscrowAccount", "AccountNumber", "E-7001", "AccountBalance"));
			Assert.Equal("Paid", TestData.Value("Fee", "ApplicationFeeKey", 5001, "Status"));
			var escrow = Assert.Single(TestData.Rows("FeePayment", "PaymentMethod", "Escrow"));
			host.Open("BldgFeeConfirmApplet", 1001);
			// After approval the escrow payment is not listed in the confirm applet's window.
			Assert.False(TestData.Listed(host, escrow["PaymentKey"]));
		}

		[Fact]
		public void CancellingTheApplicantChangeKeepsThePaymentWithTheFirstApplicant()
		{
			var host = PaymentAdded("Escrow", "100.00");
			host.Select("gApplicants", "2002");
			host.Click("OngApplicantsSelect");

			// Cancel answers the applicant-change question, so the payment keeps contact 3001
			// rather than 3002.
			host.Answer("Cancel");
			host.Click("ConfirmPayment");
			host.Answer("OK");

			Assert.Equal("3001", TestData.Rows("FeePayment", "PaymentMethod", "Escrow")[0]["ContactKey"]);
		}

		[Theory]
		[InlineData("Cash")]
		[InlineData("Miscellaneous")]
		public void AnEscrowAccountServesOnePaymentWhetherAddedOrEdited(string method)
		{
			var host = PaymentAdded("Escrow", "50.00");
			// Moving the saved payment in row 2 off Escrow frees E-7001 for a new escrow payment.
			// Turning row 2 back to Escrow with the same account is then refused.
			host.Click("OnFeePaymentChangeRow", "2");
			host.Set("ddbPaymentMethod", method);
			host.Click("OnPaymentMethodSelect");
			host.Click("OnFeePaymentDetailSave");

			AddPayment(host, "Escrow", "60.00");
			Assert.DoesNotContain("message: Escrow account already used for payment.", host.Log);
			Assert.Contains(host.Log, l => l.Contains("| Escrow |") && l.Contains("| 60.00 |"));

			host.Click("OnFeePaymentChangeRow", "2");
			host.Set("ddbPaymentMethod", "Escrow");
			host.Click("OnPaymentMethodSelect");
			host.Select("gEscrowAccount", "E-7001");
			host.Click("OnFeePaymentDetailSave");
			Assert.Contains("message: Escrow account already used for payment.", host.Log);
		}

		[Fact]
		public void AMistypedPaymentAmountKeepsTheDetailPageOpen()
		{
			// The amount has the letter O in place of zeros, so it is not a number. The detail
			// page stays open and no check payment is stored.
			var host = PaymentAdded("Check", "1OO.00");

			Assert.DoesNotContain("[closed BldgFeePaymentDetail.aspx]", host.Log);
			Assert.Empty(TestData.Rows("FeePayment", "PaymentMethod", "Check"));
		}

		[Fact]
		public void AnApplicantChosenAfterTheSelectionWasClearedIsStillAChange()
		{
			var host = PaymentAdded("Escrow", "100.00");
			// Selecting nothing clears the applicant choice, yet picking 2002 afterwards must
			// still count as a change.
			host.Select("gApplicants");
			host.Click("OngApplicantsSelect");
			host.Select("gApplicants", "2002");
			host.Click("OngApplicantsSelect");

			Assert.Contains(host.Log, l => l.StartsWith("message: Applicant has changed"));
		}
	}
}
