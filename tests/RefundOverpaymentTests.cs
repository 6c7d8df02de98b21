/*
 * Refunds an application's 75.00 credit, and the refund amount starts at the whole credit.
 * RefundOverpaymentsRequiresApproval decides whether the detail page leads to a supervisor step or
 * refunds at once.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class RefundOverpaymentTests
	{
		private static Welririx.UI.Web.AppletHost DetailPage(string approval)
		{
			var host = TestData.Application("Overpayment=75.00")
				.Row("Config", "Name=RefundOverpaymentsRequiresApproval; Value=" + approval)
				.Host();
			host.Open("BldgFeeRefundOverpaymentApplet", 1001);
			host.Click("OnRefundOverpaymentApplicantNext");
			Assert.Contains("  ebRefundAmt: 75.00", host.Log);
			return host;
		}

		[Fact]
		public void AnApprovedRefundLowersTheCreditAndShowsTheReceipt()
		{
			var host = DetailPage("true");
			// One cent above the credit is refused.
			host.Set("ebRefundAmt", "75.01");
			host.Click("OnFeeRefundDetailOverpaymentNext");
			Assert.Contains("validation ebRefundAmt: Invalid refund amount", host.Log);

			host.Set("ebRefundAmt", "40.00");
			host.Click("OnFeeRefundDetailOverpaymentNext");
			host.Click("OnFeeRefund");
			// The supervisor user name is checked before anything is refunded.
			Assert.Contains("validation ebUserName: Supervisor user name is required", host.Log);
			host.Set("ebUserName", "super");
			host.Set("ebPassword", "S3cret!");
			host.Click("OnFeeRefund");

			// 75.00 less the 40.00 refund; the receipt shows the transaction number and the
			// amount.
			Assert.Equal("35.00", TestData.Value("Application", "ApplicationKey", 1001, "Overpayment"));
			var refund = Assert.Single(TestData.Rows("FeeTransaction", "TransactionType", "OverpaymentRefund"));
			Assert.Equal("3001", refund["ContactKey"]);
			Assert.Contains("  lbTransNo: " + refund["TransactionNumber"], host.Log);
			Assert.Contains("  lbRefundAmt: 40.00", host.Log);
		}

		[Fact]
		public void WithoutApprovalTheRefundIsDoneAtOnce()
		{
			var host = DetailPage("false");
			// Without approval the navigation bar offers Refund directly, and the untouched 75.00
			// is refunded in full.
			Assert.Contains("  nbBldgRefundOverpaymentDetail: [btnPrevious] [btnRefund]", host.Log);

			host.Click("OnFeeRefundDetailOverpaymentNext");

			Assert.Equal("0.00", TestData.Value("Application", "ApplicationKey", 1001, "Overpayment"));
			Assert.Contains("  lbRefundAmt: 75.00", host.Log);
		}
	}
}
