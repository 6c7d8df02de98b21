using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class ReverseTests
	{
		[Fact]
		public void ReversingAPaymentMakesItsFeesOweAgainAndKeepsTheReason()
		{
			var host = TestData.Application("Overpayment=30.00")
				.Row("FeeType", "FeeTypeKey=101; FeeCode=BP01")
				.Fee(5001, 101, 100.00M, 100.00M).Fee(5002, 101, 300.00M, 300.00M)
				.Row("FeePayment", "PaymentKey=4001; ApplicationKey=1001; PaymentMethod=Cash; PaymentAmount=250.00; AmountConfirmed=250.00; OverpaymentAmount=25.00")
				.Row("FeeTransaction", "TransactionNumber=6001; TransactionType=Payment; PaymentKey=4001; ApplicationFeeKey=5001; Amount=100.00")
				.Row("FeeTransaction", "TransactionNumber=6002; TransactionType=Payment; PaymentKey=4001; ApplicationFeeKey=5002; Amount=125.00")
				.Host();
			host.Open("BldgFeeReverseApplet", 1001);
			host.Click("OnFeeReverseGridNext");
			Assert.Contains("message: There is no selected payment", host.Log);

			host.Select("gFeeReverseGrid", "4001");
			host.Click("OnFeeReverseGridNext");
			host.Set("ebAdjReason", "Payment taken in error");
			host.Click("OnFeePaymentReverse");

			Assert.Equal("Reversed", TestData.Value("FeePayment", "PaymentKey", 4001, "Status"));
			Assert.Equal("0.00", TestData.Value("Fee", "ApplicationFeeKey", 5001, "TotalPaidAmount"));
			Assert.Equal("175.00", TestData.Value("Fee", "ApplicationFeeKey", 5002, "TotalPaidAmount"));
			Assert.Equal("Unpaid", TestData.Value("Fee", "ApplicationFeeKey", 5002, "Status"));
			Assert.Equal("5.00", TestData.Value("Application", "ApplicationKey", 1001, "Overpayment"));
			Assert.Equal("Payment taken in error", TestData.Rows("FeeTransaction", "TransactionType", "Reversal")[0]["AdjustmentReason"]);
		}
	}
}
