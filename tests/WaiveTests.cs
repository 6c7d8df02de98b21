/*
 * Waives selected fees of waivable types with a memo, and hides them from the application when the
 * user has the rights for it. The waive list shows only waivable fees that are not yet waived.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class WaiveTests
	{
		private static TestData ThreeUnpaid()
		{
			return TestData.Application()
				.Row("FeeType", "FeeTypeKey=103; FeeCode=BP03; FeeDescription=Inspection Fee; IsWaivable=true")
				.Row("FeeType", "FeeTypeKey=104; FeeCode=TS01; FeeDescription=Technology Surcharge; IsWaivable=false")
				.Fee(5003, 103, 170.00M, 0M).Fee(5004, 104, 45.00M, 0M).Fee(5005, 103, 80.00M, 0M);
		}

		[Fact]
		public void WaivedFeesAreNoLongerWaivableNorUnpaid()
		{
			var host = ThreeUnpaid().Host();
			host.Open("BldgFeeWaiveApplet", 1001);
			// Fee type 104 is not waivable, so 5004 is not listed.
			Assert.False(TestData.Listed(host, 5004));

			host.Select("gFeeWaiveGrid", "5003", "5005");
			host.Click("OnFeeSelect");
			// 170.00 + 80.00 selected.
			Assert.Contains("  ebTotalSelectedFees: 250.00", host.Log);
			// Clearing the selection brings the total back to zero, and the fees are selected
			// again before waiving.
			host.Select("gFeeWaiveGrid");
			host.Click("OnFeeSelect");
			Assert.Contains("  ebTotalSelectedFees: 0.0", host.Log);
			host.Select("gFeeWaiveGrid", "5003", "5005");
			host.Set("ebWaiveComment", "Council resolution 26-14");
			host.Set("cbHideInApplication", "true");
			host.Click("OnFeeWaive");

			Assert.Equal("Waived", TestData.Value("Fee", "ApplicationFeeKey", 5003, "Status"));
			Assert.Equal("true", TestData.Value("Fee", "ApplicationFeeKey", 5005, "IsHiddenInApplication"));
			Assert.Equal("Council resolution 26-14", TestData.Value("Fee", "ApplicationFeeKey", 5005, "WaiveMemo"));
			host.Open("BldgFeeWaiveApplet", 1001);
			Assert.False(TestData.Listed(host, 5003));
			host.Click("OnFeeWaiveClose");
			// The hidden 5005 drops out of the recalculate list, while 5004, never waived, is
			// still there.
			host.Open("BldgFeeRecalculateApplet", 1001);
			Assert.True(TestData.Listed(host, 5004));
			Assert.False(TestData.Listed(host, 5005));
		}

		[Fact]
		public void WithoutHideRightsTheFeeIsWaivedButNotHidden()
		{
			// With user pat's rights the hide checkbox is not shown, and setting it anyway leaves
			// IsHiddenInApplication false.
			var host = ThreeUnpaid().Row("User", "UserName=pat; Rights=CDR>Building>Application Types").Host("pat");
			host.Open("BldgFeeWaiveApplet", 1001);
			Assert.DoesNotContain(host.Log, l => l.Contains("cbHideInApplication"));

			host.Set("cbHideInApplication", "true");
			host.Select("gFeeWaiveGrid", "5003");
			host.Click("OnFeeWaive");

			Assert.Equal("Waived", TestData.Value("Fee", "ApplicationFeeKey", 5003, "Status"));
			Assert.Equal("false", TestData.Value("Fee", "ApplicationFeeKey", 5003, "IsHiddenInApplication"));
		}

		[Fact]
		public void WaivingNothingSelectedSaysSoAndChangesNothing()
		{
			var host = ThreeUnpaid().Host();
			host.Open("BldgFeeWaiveApplet", 1001);

			// With nothing selected there is only a message, and no fee is waived.
			host.Click("OnFeeWaive");

			Assert.Contains("message: There are no selected fees to waive.", host.Log);
			Assert.Empty(TestData.Rows("Fee", "Status", "Waived"));
		}
	}
}
