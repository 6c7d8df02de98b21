/*
 * Opening an applet for an application either shows its first window with the application number
 * filled in and keeps it as the current page, or, for a key with no application, logs the failed
 * lookup and opens nothing.
 */
using System.Linq;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class HostTests
	{
		[Fact]
		public void OpeningAnApplicationShowsItsNumberInTheWindowTheAppletAsksFor()
		{
			var host = TestData.Application().Host();

			Assert.True(host.Open("BldgFeeVoidApplet", 1001).IsSuccess);

			Assert.Contains("== BldgFeeVoidGrid.aspx: Void Fee Payment", host.Log);
			Assert.Contains("  ebApNumber: B26-1001", host.Log);
			Assert.NotNull(host.Current);
		}

		[Fact]
		public void OpeningAnUnknownApplicationOpensNoWindow()
		{
			var host = TestData.Application().Host();

			Assert.False(host.Open("BldgFeeVoidApplet", 9999).IsSuccess);

			Assert.Contains("result: No building application found with key 9999", host.Log);
			// Window headers in the log start with "==", so no such line may appear.
			Assert.DoesNotContain(host.Log, l => l.StartsWith("=="));
			Assert.Null(host.Current);
		}
	}
}
