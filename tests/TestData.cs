/*
 * Builds each test's tables in a DataSet through chained Row and Fee calls and hands that data to
 * an AppletHost signed in as a named user. Value, Rows and Listed read results back through the
 * static Store and the host's log. Because Store is read statically, test parallelization is
 * turned off.
 */
using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.CDR.Building.Tests
{
	/// <summary>Small data a test builds: Row("Fee", "ApplicationFeeKey=5001; Status=Unpaid"), pairs parted by "; ".</summary>
	internal class TestData
	{
		private readonly DataSet m_Data = new DataSet("Data");

		/// <summary>Application 1001 with an applicant, and the users clerk and super.</summary>
		public static TestData Application(string more = "")
		{
			// Every test starts here. more is appended to the application's own pairs, so
			// "Overpayment=20.00" sets its credit.
			return new TestData()
				.Row("User", "UserName=clerk; Password=clerk1; Rights=CDR>Building")
				.Row("User", "UserName=super; Password=S3cret!; IsSupervisor=true; Rights=CDR>Building")
				.Row("Application", "ApplicationKey=1001; ApplicationNumber=B26-1001; ApplicationTypeKey=10; ApplicationType=Building Permit; StatusCode=REVIEW; Overpayment=0; " + more)
				.Row("Contact", "ContactKey=3001; FirstName=Maria; LastName=Santos; AddressLine1=12 Harbor Road; City=Portland; State=OR; PostalCode=97201")
				.Row("Applicant", "ApplicantKey=2001; ApplicationKey=1001; ContactKey=3001; IsPrimary=true; IsResponsible=true");
		}

		public TestData Row(string table, string values)
		{
			DataTable rows = m_Data.Tables.Contains(table) ? m_Data.Tables[table] : m_Data.Tables.Add(table);
			DataRow row = rows.Rows.Add();
			// Pairs are split on "; " and each is parted at its first '=', so a value may contain
			// '='. Empty pairs are skipped, such as the trailing one when more is empty.
			foreach (string pair in values.Split(new[] { "; " }, StringSplitOptions.None).Select(p => p.Trim()).Where(p => p.Length > 0))
				Store.Set(row, pair.Substring(0, pair.IndexOf('=')), pair.Substring(pair.IndexOf('=') + 1));
			return this;
		}

		public TestData Fee(int key, int type, decimal charged, decimal paid, string more = "")
		{
			// Status is Paid only when paid equals charged: 125.00/125.00 gives Paid, 100.00/0
			// gives Unpaid.
			return Row("Fee", "ApplicationFeeKey=" + key + "; ApplicationKey=1001; FeeType=" + type + "; TotalCharged=" + charged
				+ "; TotalPaidAmount=" + paid + "; Status=" + (paid == charged ? "Paid" : "Unpaid") + "; " + more);
		}

		public AppletHost Host(string user = "clerk")
		{
			// Touching BldgFeeVoidApplet's assembly loads it before the host is built.
			Assert.NotNull(typeof(BldgFeeVoidApplet).Assembly);
			return new AppletHost(m_Data, user);
		}

		public static string Value(string table, string keyColumn, object key, string column)
		{
			return Store.Str(Store.Row(table, keyColumn, key), column);
		}

		/// <summary>Whether the last page shown lists a grid row of this key.</summary>
		public static bool Listed(AppletHost host, object key)
		{
			// Searches only from the last window header starting with "==". A grid row starts with
			// the key and " |" after any leading spaces or '*'. With no header, FindLastIndex
			// gives -1 and Skip keeps the whole log.
			return host.Log.Skip(host.Log.FindLastIndex(l => l.StartsWith("=="))).Any(l => l.TrimStart(' ', '*').StartsWith(key + " |"));
		}

		public static DataRow[] Rows(string table, string column, string value)
		{
			return Store.Rows(table, r => Store.Str(r, column) == value).ToArray();
		}
	}
}
