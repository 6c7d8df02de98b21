/*
 * Refunds part of a paid fee through the refund grid, a detail page and, with
 * RefundFeeRequiresApproval set, a supervisor page, checking what each step refuses and the refund
 * transaction it writes. SupervisorPage drives the steps up to the supervisor's sign-in and can
 * add one more fee row, which the discount tests use for a paid discount.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class RefundFeeTests
	{
		private static Welririx.UI.Web.AppletHost SupervisorPage(string refundAmount, string more = "")
		{
			var host = TestData.Application()
				.Row("Config", "Name=RefundFeeRequiresApproval; Value=true")
				.Row("FeeType", "FeeTypeKey=101; FeeCode=BP01; FeeDescription=Plan Review Fee; IsRefundable=true")
				.Row("FeeType", "FeeTypeKey=102; FeeCode=DS01; FeeDescription=Senior Discount; IsRefundable=true")
				.Fee(5001, 101, 125.00M, 125.00M);
			if (more.Length > 0)
				host.Row("Fee", more);
			var h = host.Host();
			h.Open("BldgFeeRefundApplet", 1001);
			h.Select("gFeeRefundGrid", "5001");
			h.Click("OnFeeRefundGridNext");
			h.Set("ebRefundAmount", refundAmount);
			h.Set("ebAdjReason", "Review not needed");
			h.Click("OnFeeRefundDetailNext");
			h.Set("ebUserName", "super");
			h.Set("ebPassword", "S3cret!");
			return h;
		}

		[Fact]
		public void ARefundAmountThatIsNoNumberIsRefused()
		{
			var host = TestData.Application().Row("FeeType", "FeeTypeKey=101; FeeCode=BP01; IsRefundable=true")
				.Fee(5001, 101, 125.00M, 125.00M).Host();
			host.Open("BldgFeeRefundApplet", 1001);
			host.Select("gFeeRefundGrid", "5001");
			host.Click("OnFeeRefundGridNext");

			// The amount has a letter O in place of a zero. No approval is configured here, so the
			// refund button itself refuses it, and the validation is the last log line.
			host.Set("ebRefundAmount", "4O.00");
			host.Click("OnFeeRefund");

			Assert.Equal("validation ebRefundAmount: invalid value 4O.00", host.Log[host.Log.Count - 1]);
			Assert.Equal("125.00", TestData.Value("Fee", "ApplicationFeeKey", 5001, "TotalPaidAmount"));
			Assert.Empty(TestData.Rows("FeeTransaction", "TransactionType", "Refund"));
		}

		[Fact]
		public void ARefundAmountThatIsNoNumberDoesNotReachTheSupervisor()
		{
			var host = SupervisorPage("4O.00");

			Assert.DoesNotContain(host.Log, l => l.StartsWith("== BldgFeeRefundSupervisor.aspx"));
			Assert.Empty(TestData.Rows("FeeTransaction", "TransactionType", "Refund"));
		}

		[Fact]
		public void ARefundApprovedBySupervisorLowersWhatWasPaid()
		{
			var host = SupervisorPage("50.00");

			host.Click("OnFeeRefund");

			// 125.00 paid less the 50.00 refund leaves 75.00. The fee keeps its Paid status, and
			// the transaction records the supervisor and the reason.
			Assert.Equal("75.00", TestData.Value("Fee", "ApplicationFeeKey", 5001, "TotalPaidAmount"));
			Assert.Equal("Paid", TestData.Value("Fee", "ApplicationFeeKey", 5001, "Status"));
			var refund = TestData.Rows("FeeTransaction", "TransactionType", "Refund")[0];
			Assert.Equal("50.00", refund["Amount"]);
			Assert.Equal("super", refund["Supervisor"]);
			Assert.Equal("Review not needed", refund["AdjustmentReason"]);
		}

		[Fact]
		public void AWrongPasswordOrTooLargeAmountRefundsNothing()
		{
			var host = SupervisorPage("50.00");
			host.Set("ebPassword", "wrong");
			host.Click("OnFeeRefund");
			Assert.Contains("validation ebPassword: Invalid Password", host.Log);

			// 125.01 is above the 125.00 paid, so the detail page already refuses it.
			host = SupervisorPage("125.01");
			Assert.Contains("validation ebRefundAmount: Invalid Refund Amount", host.Log);
			host.Click("OnFeeRefund");

			Assert.Empty(TestData.Rows("FeeTransaction", "TransactionType", "Refund"));
			Assert.Equal("125.00", TestData.Value("Fee", "ApplicationFeeKey", 5001, "TotalPaidAmount"));
		}

		[Fact]
		public void ARefundReachingIntoAPaidDiscountAsksFirstAndRefundsWhatIsLeft()
		{
			// The paid -30.00 discount needs 30.00 of the 125.00 paid to remain. Refunding 100.00
			// would leave 25.00, so the user is asked first and the refund is cut to 125.00 −
			// 30.00 = 95.00.
			var host = SupervisorPage("100.00", "ApplicationFeeKey=5002; ApplicationKey=1001; FeeType=102; TotalCharged=-30.00; TotalPaidAmount=-30.00; Status=Paid");

			host.Click("OnFeeRefund");
			Assert.Contains(host.Log, l => l.Contains("tbFeeRefundConfirm: Discount fee(s) have been applied to this fee.  $95.00 can be refunded."));
			Assert.Empty(TestData.Rows("FeeTransaction", "TransactionType", "Refund"));
			host.Click("OnFeeRefundConfirmOK");

			Assert.Equal("95.00", TestData.Rows("FeeTransaction", "TransactionType", "Refund")[0]["Amount"]);
		}

		[Fact]
		public void ARefundLeavingThePaidDiscountCoveredIsNotCut()
		{
			// 10.00 leaves 115.00 paid, still above the 30.00 discount, so nothing is asked and
			// the full amount is refunded.
			var host = SupervisorPage("10.00", "ApplicationFeeKey=5002; ApplicationKey=1001; FeeType=102; TotalCharged=-30.00; TotalPaidAmount=-30.00; Status=Paid");

			host.Click("OnFeeRefund");

			Assert.DoesNotContain(host.Log, l => l.Contains("tbFeeRefundConfirm"));
			Assert.Equal("10.00", TestData.Rows("FeeTransaction", "TransactionType", "Refund")[0]["Amount"]);
		}
	}
}
