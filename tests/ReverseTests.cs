/*
 * Reverses a payment through the reverse grid and a reason page. Each of the payment's
 * transactions is taken back from its fee and its overpayment from the credit, unless that credit
 * or a deposit it paid has since been used.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class ReverseTests
	{
		[Fact]
		public void ReversingAPaymentMakesItsFeesOweAgainAndKeepsTheReason()
		{
			// Payment 4001 put 100.00 on 5001 and 125.00 on 5002, and added 25.00 to the 30.00
			// credit.
			var host = TestData.Application("Overpayment=30.00")
				.Row("FeeType", "FeeTypeKey=101; FeeCode=BP01")
				.Fee(5001, 101, 100.00M, 100.00M).Fee(5002, 101, 300.00M, 300.00M)
				.Row("FeePayment", "PaymentKey=4001; ApplicationKey=1001; PaymentMethod=Cash; PaymentAmount=250.00; AmountConfirmed=250.00; OverpaymentAmount=25.00")
				.Row("FeeTransaction", "TransactionNumber=6001; TransactionType=Payment; PaymentKey=4001; ApplicationFeeKey=5001; Amount=100.00")
				.Row("FeeTransaction", "TransactionNumber=6002; TransactionType=Payment; PaymentKey=4001; ApplicationFeeKey=5002; Amount=125.00")
				.Host();
			host.Open("BldgFeeReverseApplet", 1001);
			host.Click("OnFeeReverseGridNext");
			// Clicking next with nothing selected only reports it.
			Assert.Contains("message: There is no selected payment", host.Log);

			host.Select("gFeeReverseGrid", "4001");
			host.Click("OnFeeReverseGridNext");
			host.Set("ebAdjReason", "Payment taken in error");
			host.Click("OnFeePaymentReverse");

			// 5001: 100.00 − 100.00 = 0.00. 5002: 300.00 − 125.00 = 175.00, so Unpaid. Credit:
			// 30.00 − 25.00 = 5.00.
			Assert.Equal("Reversed", TestData.Value("FeePayment", "PaymentKey", 4001, "Status"));
			Assert.Equal("0.00", TestData.Value("Fee", "ApplicationFeeKey", 5001, "TotalPaidAmount"));
			Assert.Equal("175.00", TestData.Value("Fee", "ApplicationFeeKey", 5002, "TotalPaidAmount"));
			Assert.Equal("Unpaid", TestData.Value("Fee", "ApplicationFeeKey", 5002, "Status"));
			Assert.Equal("5.00", TestData.Value("Application", "ApplicationKey", 1001, "Overpayment"));
			Assert.Equal("Payment taken in error", TestData.Rows("FeeTransaction", "TransactionType", "Reversal")[0]["AdjustmentReason"]);
		}

		[Fact]
		public void AReversalIsRefusedWhenTheCreditOrDepositItLeftHasSinceBeenUsed()
		{
			// Payment 4004 left a 75.00 credit but only 35.00 remains. Payment 4003 paid deposit
			// 5006, of which 200.00 is used. Both reversals are refused.
			var host = TestData.Application("Overpayment=35.00")
				.Row("FeeType", "FeeTypeKey=105; FeeCode=DP01; IsDeposit=true")
				.Fee(5006, 105, 1000.00M, 1000.00M, "DepositUsed=200.00")
				.Row("FeePayment", "PaymentKey=4003; ApplicationKey=1001; PaymentMethod=Cash; PaymentAmount=1000.00")
				.Row("FeePayment", "PaymentKey=4004; ApplicationKey=1001; PaymentMethod=Cash; PaymentAmount=75.00; OverpaymentAmount=75.00")
				.Row("FeeTransaction", "TransactionNumber=6004; TransactionType=Payment; PaymentKey=4003; ApplicationFeeKey=5006; Amount=1000.00")
				.Host();
			host.Open("BldgFeeReverseApplet", 1001);

			foreach (int payment in new[] { 4004, 4003 })
			{
				host.Select("gFeeReverseGrid", payment.ToString());
				host.Click("OnFeeReverseGridNext");
				host.Set("ebAdjReason", "Payment taken in error");
				host.Click("OnFeePaymentReverse");
				// An empty status shows the payment was neither reversed nor changed.
				Assert.Equal("", TestData.Value("FeePayment", "PaymentKey", payment, "Status"));
			}

			Assert.Contains("result: The overpayment credit of this payment has since been used, refunded or transferred", host.Log);
			Assert.Contains("result: Deposit 5006 paid by this payment has since been used, cleared or refunded", host.Log);
			// Credit, deposit and transactions are all as before.
			Assert.Equal("35.00", TestData.Value("Application", "ApplicationKey", 1001, "Overpayment"));
			Assert.Equal("1000.00", TestData.Value("Fee", "ApplicationFeeKey", 5006, "TotalPaidAmount"));
			Assert.Empty(TestData.Rows("FeeTransaction", "TransactionType", "Reversal"));
		}
	}
}
