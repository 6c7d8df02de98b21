/*
 * Clears one of two deposits through the clear deposits applet and checks the application's
 * deposit total, the DepositClear transaction and the reopened list.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class ClearDepositsTests
	{
		[Fact]
		public void ClearingADepositLowersTotalDepositsByItsBalance()
		{
			var host = TestData.Application()
				.Row("FeeType", "FeeTypeKey=105; FeeCode=DP01; IsDeposit=true")
				.Fee(5006, 105, 1000.00M, 1000.00M, "DepositUsed=200.00").Fee(5007, 105, 500.00M, 500.00M)
				.Host();
			var application = new Application { ApplicationKey = 1001 };
			// The total is 1000.00 less the 200.00 already used, plus 500.00, giving 1300.00.
			// Clearing 5006 removes its 800.00 balance, leaving 500.00, read through the same
			// object after the click.
			Assert.Equal(1300.00M, application.TotalDeposits);
			host.Open("BldgFeeClearDepositsApplet", 1001);

			host.Select("gDepositAccts", "5006");
			host.Set("ebAdjReason", "Project withdrawn");
			host.Click("OnClearDeposits");

			Assert.Equal(500.00M, application.TotalDeposits);
			var cleared = TestData.Rows("FeeTransaction", "TransactionType", "DepositClear");
			Assert.Equal("800.00", cleared[0]["Amount"]);
			Assert.Equal("Project withdrawn", cleared[0]["AdjustmentReason"]);
			host.Open("BldgFeeClearDepositsApplet", 1001);
			Assert.False(TestData.Listed(host, 5006));
			Assert.True(TestData.Listed(host, 5007));
		}
	}
}
