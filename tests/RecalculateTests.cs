/*
 * Recalculation reprices only the fees selected in the grid, stores the new charges and closes the
 * applet. Fees hidden in the application are left out of its list.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class RecalculateTests
	{
		[Fact]
		public void SelectedFeesTakeTheirTypesCurrentValueWithinItsBoundsOthersStay()
		{
			// 5003: 2 × the type's 95.00 = 190.00. 5004: 6 × 12.50 = 75.00, capped at 50.00, which
			// the 60.00 paid covers, so it becomes Paid. 5002: 100 × 1.25 = 125.00, raised to the
			// 300.00 minimum. 5005 is not selected and keeps 80.00.
			var host = TestData.Application()
				.Row("FeeType", "FeeTypeKey=103; FeeCode=BP03; UnitValue=95.00")
				.Row("FeeType", "FeeTypeKey=104; FeeCode=TS01; UnitValue=12.50; UseMaximumFeeAmount=true; MaximumFeeAmount=50.00")
				.Row("FeeType", "FeeTypeKey=102; FeeCode=BP02; UnitValue=1.25; UseMinimumFeeAmount=true; MinimumFeeAmount=300.00")
				.Fee(5003, 103, 170.00M, 0M, "Quantity=2; Value=85.00").Fee(5004, 104, 75.00M, 60.00M, "Quantity=6; Value=12.50")
				.Fee(5002, 102, 250.00M, 0M, "Quantity=100; Value=2.50").Fee(5005, 103, 80.00M, 0M, "Quantity=1; Value=80.00")
				.Host();
			host.Open("BldgFeeRecalculateApplet", 1001);

			host.Select("gFeeRecalcGrid", "5003", "5004", "5002");
			host.Click("OnFeeRecalculate");

			Assert.Equal("190.00", TestData.Value("Fee", "ApplicationFeeKey", 5003, "TotalCharged"));
			Assert.Equal("95.00", TestData.Value("Fee", "ApplicationFeeKey", 5003, "Value"));
			Assert.Equal("50.00", TestData.Value("Fee", "ApplicationFeeKey", 5004, "TotalCharged"));
			Assert.Equal("Paid", TestData.Value("Fee", "ApplicationFeeKey", 5004, "Status"));
			Assert.Equal("300.00", TestData.Value("Fee", "ApplicationFeeKey", 5002, "TotalCharged"));
			Assert.Equal("80.00", TestData.Value("Fee", "ApplicationFeeKey", 5005, "TotalCharged"));
			Assert.Null(host.Current);
		}

		[Fact]
		public void AFeeHiddenInTheApplicationIsNotListed()
		{
			var host = TestData.Application()
				.Row("FeeType", "FeeTypeKey=103; FeeCode=BP03; UnitValue=95.00")
				.Fee(5003, 103, 170.00M, 0M).Fee(5005, 103, 80.00M, 0M, "IsHiddenInApplication=true")
				.Host();

			host.Open("BldgFeeRecalculateApplet", 1001);

			// 5005 has the same type as the listed 5003, so only its hidden flag keeps it out.
			Assert.True(TestData.Listed(host, 5003));
			Assert.False(TestData.Listed(host, 5005));
		}
	}
}
