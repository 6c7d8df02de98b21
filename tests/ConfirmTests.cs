/*
 * Confirms a payment through the fee confirm applet and checks what is stored and shown on the
 * receipt. Covers a whole payment, an amount above the payment or not a number, and a card payment
 * with comments.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class ConfirmTests
	{
		/// <summary>
		/// Seeds fee 5001, a 250.00 payment 4001 with nothing confirmed, and the transaction tying
		/// them together, then opens that payment's detail. The payment argument lets a test swap
		/// in card fields for the cash method.
		/// </summary>
		private static Welririx.UI.Web.AppletHost PaymentDetail(string payment = "PaymentMethod=Cash")
		{
			var host = TestData.Application()
				.Row("FeeType", "FeeTypeKey=101; FeeCode=BP01; FeeDescription=Plan Review Fee; BudgetNumber=100-4410")
				.Fee(5001, 101, 250.00M, 250.00M)
				.Row("FeePayment", "PaymentKey=4001; ApplicationKey=1001; " + payment + "; PaymentAmount=250.00; AmountConfirmed=0; ContactKey=3001")
				.Row("FeeTransaction", "TransactionNumber=6001; TransactionType=Payment; PaymentKey=4001; ApplicationFeeKey=5001; Amount=250.00")
				.Host();
			host.Open("BldgFeeConfirmApplet", 1001);
			host.Select("gFeeConfirmGrid", "4001");
			host.Click("OnFeeConfirmGridNext");
			return host;
		}

		[Fact]
		public void ConfirmingTheWholePaymentStoresItAndDropsItFromTheAwaitingList()
		{
			var host = PaymentDetail();
			// The confirm amount is expected to start at the full payment amount.
			Assert.Contains("  ebConfirmAmt: 250.00", host.Log);

			host.Click("OnFeePaymentConfirm");

			Assert.Equal("250.00", TestData.Value("FeePayment", "PaymentKey", 4001, "AmountConfirmed"));
			Assert.Contains("  lbCustomer: Maria Santos", host.Log);
			Assert.True(TestData.Listed(host, 5001));
			host.Click("OnFeeConfirmClose");
			host.Open("BldgFeeConfirmApplet", 1001);
			// After closing and reopening, the confirmed payment should no longer be in the list.
			Assert.False(TestData.Listed(host, 4001));
		}

		[Fact]
		public void ConfirmingMoreThanThePaymentStoresNothing()
		{
			var host = PaymentDetail();

			host.Set("ebConfirmAmt", "250.01");
			host.Click("OnFeePaymentConfirm");

			// 250.01 is one cent over the 250.00 payment, so a message is expected and
			// AmountConfirmed stays 0.
			Assert.Contains(host.Log, l => l.StartsWith("message: Invalid Confirmed Amount"));
			Assert.Equal("0", TestData.Value("FeePayment", "PaymentKey", 4001, "AmountConfirmed"));

			host.Set("ebConfirmAmt", "abc");
			host.Click("OnFeePaymentConfirm");

			// A text that is not a number must not move on to the receipt page.
			Assert.DoesNotContain(host.Log, l => l.StartsWith("== BldgFeeConfirmReceipt.aspx"));
		}

		[Fact]
		public void ConfirmingACardPaymentStoresTheCommentsAndShowsTheCardOnTheReceipt()
		{
			var host = PaymentDetail("PaymentMethod=CreditCard; CardType=Visa; CardNumber=XXXX-4242");

			host.Set("ebComments", "Card batch 311");
			host.Click("OnFeePaymentConfirm");

			Assert.Equal("250.00", TestData.Value("FeePayment", "PaymentKey", 4001, "AmountConfirmed"));
			Assert.Equal("Card batch 311", TestData.Value("FeePayment", "PaymentKey", 4001, "Comments"));
			Assert.Contains("  lbCardNumber: XXXX-4242", host.Log);
			Assert.Contains("  nbBldgFeeConfirmReceipt: [btnClose]", host.Log);
		}
	}
}
