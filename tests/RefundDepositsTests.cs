/*
 * Refunds part of a deposit through the deposits grid and a supervisor sign-in, checking the
 * balance Application.TotalDeposits reports and the refund transaction written.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class RefundDepositsTests
	{
		private static Welririx.UI.Web.AppletHost DepositsPage()
		{
			// 1000.00 paid less 200.00 used leaves 800.00 refundable.
			var host = TestData.Application()
				.Row("FeeType", "FeeTypeKey=105; FeeCode=DP01; FeeDescription=Plan Check Deposit; IsDeposit=true")
				.Fee(5006, 105, 1000.00M, 1000.00M, "DepositUsed=200.00")
				.Host();
			host.Open("BldgFeeRefundDepositsApplet", 1001);
			return host;
		}

		[Fact]
		public void RefundingADepositLowersItsBalanceWithOneTransaction()
		{
			var host = DepositsPage();

			host.Update("gDepositAccts", "5006", "gcRefundAmt", "300.00");
			host.Select("gDepositAccts", "5006");
			host.Click("OnFeeRefundDetailDepositNext");
			host.Set("ebUserName", "super");
			host.Set("ebPassword", "S3cret!");
			host.Click("OnFeeRefund");

			// 800.00 less the 300.00 refund. The transaction goes to contact 3001, the primary
			// applicant, whose name and transaction number appear on the receipt.
			Assert.Equal(500.00M, new Application { ApplicationKey = 1001 }.TotalDeposits);
			var refund = Assert.Single(TestData.Rows("FeeTransaction", "TransactionType", "DepositRefund"));
			Assert.Equal("300.00", refund["Amount"]);
			Assert.Equal("3001", refund["ContactKey"]);
			Assert.Contains("    Transaction #: " + refund["TransactionNumber"], host.Log);
			Assert.Contains("  lbCustomer: Maria Santos", host.Log);
		}

		[Fact]
		public void AnAmountAboveTheBalanceIsNotKeptAndNothingIsRefunded()
		{
			var host = DepositsPage();

			// 800.01 is one cent above the balance, so the grid refuses it and the row keeps no
			// amount; the refund is later stopped as zero and the balance stays 800.00.
			host.Update("gDepositAccts", "5006", "gcRefundAmt", "800.01");
			Assert.Contains("validation gDepositAccts!gcRefundAmt: Invalid Amount", host.Log);
			host.Select("gDepositAccts", "5006");
			host.Click("OnFeeRefundDetailDepositNext");
			host.Click("OnFeeRefund");

			Assert.Contains("message: The amount to refund must be greater than zero.", host.Log);
			Assert.Empty(TestData.Rows("FeeTransaction", "TransactionType", "DepositRefund"));
			Assert.Equal(800.00M, new Application { ApplicationKey = 1001 }.TotalDeposits);
		}
	}
}
