/*
 * Moves part of one application's credit to another chosen in the applications popup, writing a
 * transfer transaction on each side that names the other application.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class TransferOverpaymentTests
	{
		[Fact]
		public void TransferMovesTheAmountFromOneCreditToTheOther()
		{
			var host = TestData.Application("Overpayment=75.00")
				.Row("Application", "ApplicationKey=1002; ApplicationNumber=B26-1002; Overpayment=10.00")
				.Host();
			host.Open("BldgFeeTransferOverpaymentApplet", 1001);
			host.Click("BldgApplicationsPopup");
			host.Return("ApplicationNumber=B26-1002", "BuildingApplication.BuildingApplicationKey=1002");

			// 75.01 is one cent above the 75.00 credit and is refused with the credit unchanged.
			// 30.00 then leaves 45.00 and lifts 10.00 to 40.00.
			host.Set("ebTransferAmt", "75.01");
			host.Click("OnFeeTransferOverpayment");
			Assert.Contains("validation ebTransferAmt: Invalid transfer amount", host.Log);
			Assert.Equal("75.00", TestData.Value("Application", "ApplicationKey", 1001, "Overpayment"));
			host.Set("ebTransferAmt", "30.00");
			host.Click("OnFeeTransferOverpayment");

			Assert.Equal("45.00", TestData.Value("Application", "ApplicationKey", 1001, "Overpayment"));
			Assert.Equal("40.00", TestData.Value("Application", "ApplicationKey", 1002, "Overpayment"));
			Assert.Equal("1002", TestData.Rows("FeeTransaction", "TransactionType", "TransferOut")[0]["OtherApplicationKey"]);
			Assert.Equal("1001", TestData.Rows("FeeTransaction", "TransactionType", "TransferIn")[0]["OtherApplicationKey"]);
		}
	}
}
