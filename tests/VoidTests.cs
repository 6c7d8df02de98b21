/*
 * Voids a payment chosen in the void grid: its fees owe again, the credit it left is removed, one
 * Void transaction is written and the applet closes, while other payments stay as they are.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class VoidTests
	{
		private static TestData PaidTwice()
		{
			// Payment 4001 paid 100.00 on 5001 and left the 20.00 credit; 4002 paid 50.00 on 5002.
			return TestData.Application("Overpayment=20.00")
				.Row("FeeType", "FeeTypeKey=101; FeeCode=BP01; FeeDescription=Plan Review")
				.Fee(5001, 101, 100.00M, 100.00M).Fee(5002, 101, 50.00M, 50.00M)
				.Row("FeePayment", "PaymentKey=4001; ApplicationKey=1001; PaymentMethod=Cash; PaymentAmount=120.00; AmountConfirmed=0; OverpaymentAmount=20.00")
				.Row("FeePayment", "PaymentKey=4002; ApplicationKey=1001; PaymentMethod=Check; PaymentAmount=50.00; AmountConfirmed=0")
				.Row("FeeTransaction", "TransactionNumber=6001; TransactionType=Payment; PaymentKey=4001; ApplicationFeeKey=5001; Amount=100.00")
				.Row("FeeTransaction", "TransactionNumber=6002; TransactionType=Payment; PaymentKey=4002; ApplicationFeeKey=5002; Amount=50.00");
		}

		[Fact]
		public void VoidingAPaymentMakesItsFeesOweAgainAndRemovesItsCredit()
		{
			var host = PaidTwice().Host();
			host.Open("BldgFeeVoidApplet", 1001);

			host.Select("gFeeVoidGrid", "4001");
			host.Click("OnFeeVoidPayment");

			Assert.Equal("Voided", TestData.Value("FeePayment", "PaymentKey", 4001, "Status"));
			Assert.Equal("", TestData.Value("FeePayment", "PaymentKey", 4002, "Status"));
			// Voiding 4001 takes its 100.00 back from 5001 and its 20.00 overpayment from the
			// credit. 5002 was paid by 4002 and stays Paid.
			Assert.Equal("0.00", TestData.Value("Fee", "ApplicationFeeKey", 5001, "TotalPaidAmount"));
			Assert.Equal("Unpaid", TestData.Value("Fee", "ApplicationFeeKey", 5001, "Status"));
			Assert.Equal("Paid", TestData.Value("Fee", "ApplicationFeeKey", 5002, "Status"));
			Assert.Equal("0.00", TestData.Value("Application", "ApplicationKey", 1001, "Overpayment"));
			Assert.Single(TestData.Rows("FeeTransaction", "TransactionType", "Void"));
			Assert.Null(host.Current);
		}

		[Fact]
		public void VoidingWithNoPaymentSelectedVoidsNothing()
		{
			var host = PaidTwice().Host();
			host.Open("BldgFeeVoidApplet", 1001);

			// With no row selected the button only reports it and the applet stays open.
			host.Click("OnFeeVoidPayment");

			Assert.Contains("message: There is no selected payment", host.Log);
			Assert.Empty(TestData.Rows("FeePayment", "Status", "Voided"));
			Assert.NotNull(host.Current);
		}
	}
}
