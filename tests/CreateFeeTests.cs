/*
 * Adds a fee through the fee create applet and its description popup, and checks the stored fee. A
 * minimum amount is applied, the waive choice stays disabled without a chosen type, and a bad or
 * mismatched group or code is rejected.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class CreateFeeTests
	{
		/// <summary>
		/// BP02 gives 2.50 × 100 = 250.00, under its 300.00 minimum, so 300.00 is expected. EL01 is
		/// in group ELEC, and no Fee rows are seeded.
		/// </summary>
		private static Welririx.UI.Web.AppletHost CreateFee()
		{
			var host = TestData.Application()
				.Row("FeeType", "FeeTypeKey=102; ApplicationTypeKey=10; FeeGroup=BLDG; FeeCode=BP02; FeeDescription=Building Permit Fee; UnitValue=2.50; DefaultQuantity=100; UseMinimumFeeAmount=true; MinimumFeeAmount=300.00")
				.Row("FeeType", "FeeTypeKey=107; ApplicationTypeKey=10; FeeGroup=ELEC; FeeCode=EL01; FeeDescription=Electrical Permit Fee; UnitValue=80.00; DefaultQuantity=1")
				.Host();
			host.Open("BldgFeeCreateApplet", 1001);
			return host;
		}

		[Fact]
		public void AFeeTypePickedInThePopupIsAddedWithTheTypesAmount()
		{
			var host = CreateFee();
			host.Set("ebFeeGroup", "BLDG");
			host.Set("ebFeeDescription", "Permit");
			host.Click("OnFeeDescPopup");
			// Both descriptions contain "Permit", so EL01 is left out by the BLDG group, not by
			// the text.
			Assert.False(TestData.Listed(host, 107));
			host.Select("gFeeDescription", "102");
			host.Click("OnFeeDescSelect");
			Assert.Contains("page message: The minimum amount of the fee type was applied.", host.Log);
			Assert.Contains("  ebFeeCode: BP02", host.Log);

			host.Click("OnSaveAndClose");

			var fee = Assert.Single(TestData.Rows("Fee", "FeeType", "102"));
			Assert.Equal("300.00", fee["TotalCharged"]);
			Assert.Equal("1001", fee["ApplicationKey"]);
			Assert.Equal("Unpaid", fee["Status"]);
			// After saving and closing, no applet is expected to remain open.
			Assert.Null(host.Current);
		}

		[Fact]
		public void TheWaiveChoiceWaitsForAFeeTypeAndThePopupCanBeLeftWithoutOne()
		{
			var host = CreateFee();
			host.Set("ebFeeGroup", "BLDG");
			host.Set("ebFeeDescription", "Nothing like it");
			host.Click("OnFeeDescPopup");
			host.Click("OnFeeDescClose");
			Assert.Contains("[closed BldgFeeDescPopupApplet]", host.Log);

			host.Set("ebFeeDescription", "");
			host.Set("ebFeeCode", "BP02");
			host.Click("OnFeeTextChange");
			host.Set("ddbWaive", "Waive");
			host.Click("OnBldgFeeCreate");

			// Waive was set while the control was disabled, so the fee is expected to be stored as
			// Unpaid.
			Assert.Contains("ddbWaive is disabled", host.Log);
			Assert.Equal("Unpaid", Assert.Single(TestData.Rows("Fee", "FeeType", "102"))["Status"]);
		}

		[Theory]
		[InlineData("XX", "BP02", "validation ebFeeGroup: Invalid value for Fee Group")]
		[InlineData("BLDG", "ZZ99", "validation ebFeeDescription: Invalid fee type.")]
		[InlineData("ELEC", "BP02", "validation ebFeeGroup: Fee Group and Fee Type are not defined for each other")]
		public void AnUnknownOrMismatchedGroupOrTypeAddsNothing(string group, string code, string message)
		{
			var host = CreateFee();
			host.Set("ebFeeGroup", group);
			host.Set("ebFeeCode", code);

			host.Click("OnBldgFeeCreate");

			Assert.Contains(message, host.Log);
			// No Fee rows were seeded, so a missing Fee table shows that nothing was written.
			Assert.Null(Welririx.Core.Store.Data.Tables["Fee"]);
		}
	}
}
