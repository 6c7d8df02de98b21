// Stand-in for the CDR building business objects (Welririx.CDR.Building): applicants (rows of Applicant:
// ApplicantKey, ApplicationKey, ContactKey, IsPrimary, IsResponsible), supervisor approvals and fee types
// (rows of FeeType: FeeTypeKey, ApplicationTypeKey, FeeGroup, FeeCode, FeeDescription, FeeClass, UnitValue,
// DefaultQuantity, Use/MinimumFeeAmount, Use/MaximumFeeAmount, IsWaivable, IsRefundable, IsDeposit, IsAtCost, BudgetNumber).
using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;

namespace Welririx.CDR.Building
{
	public interface IApplicant : ICommonApplicant, IComponent
	{
		int ApplicantKey { get; set; }
		IContact Contact { get; set; }
	}

	public class Applicant : Component, IApplicant
	{
		public int ApplicantKey { get; set; }
		public IContact Contact { get; set; } = new Contact();

		public override Result LoadByKey()
		{
			DataRow row = Store.Row("Applicant", "ApplicantKey", ApplicantKey);
			if (row == null)
				return NotFound("applicant", ApplicantKey);
			Contact = new Contact { ContactKey = Store.Int(row, "ContactKey") };
			return Contact.LoadByKey();
		}
	}

	public interface ISupervisorApproval : IComponent
	{
		IAccessUser Supervisor { get; set; }
		IBuildingApplication BuildingApplication { get; set; }
	}

	public class SupervisorApproval : Component, ISupervisorApproval
	{
		public IAccessUser Supervisor { get; set; } = new AccessUser();
		public IBuildingApplication BuildingApplication { get; set; }
	}

	public class FeeGroup
	{
		public string Code { get; set; } = "";
	}

	public interface IFeeType : IComponent
	{
		int FeeTypeKey { get; set; }
		string FeeCode { get; set; }
		string FeeDescription { get; set; }
		ApplicationFeeType FeeClass { get; set; }
		BuildingApplicationType ApplicationType { get; set; }
		FeeGroup FeeGroup { get; set; }
		Result GetFeeTypes(out DataSetPager feeTypes);
	}

	public class FeeType : Component, IFeeType
	{
		public int FeeTypeKey { get; set; }
		public string FeeCode { get; set; } = "";
		public string FeeDescription { get; set; } = "";
		public ApplicationFeeType FeeClass { get; set; }
		public BuildingApplicationType ApplicationType { get; set; } = new BuildingApplicationType();
		public FeeGroup FeeGroup { get; set; } = new FeeGroup();

		/// <summary>The fee types of the code, group and application type set, whose description holds the one set.</summary>
		public Result GetFeeTypes(out DataSetPager feeTypes)
		{
			DataTablePager table = new DataTablePager();
			table.Columns.Add("APBLDGFEETYPEKEY", typeof(int));
			table.Columns.Add("FeeType.FeeLibraryType.FeeGroup", typeof(string));
			table.Columns.Add("FeeType.FeeLibraryType.FeeCode", typeof(string));
			table.Columns.Add("FeeType.FeeLibraryType.FeeDescription", typeof(string));
			Func<DataRow, string, string, bool> matches = (r, column, value) => string.IsNullOrEmpty(value) || Store.Str(r, column).Equals(value, StringComparison.OrdinalIgnoreCase);
			foreach (DataRow r in Store.Rows("FeeType", r => matches(r, "FeeCode", FeeCode) && matches(r, "FeeGroup", FeeGroup.Code)
				&& (ApplicationType.ApplicationTypeKey <= 0 || Store.Int(r, "ApplicationTypeKey") == ApplicationType.ApplicationTypeKey)
				&& Store.Str(r, "FeeDescription").IndexOf(FeeDescription ?? "", StringComparison.OrdinalIgnoreCase) >= 0))
			{
				table.Rows.Add(Store.Int(r, "FeeTypeKey"), Store.Str(r, "FeeGroup"), Store.Str(r, "FeeCode"), Store.Str(r, "FeeDescription"));
			}
			feeTypes = new DataSetPager(table);
			return table.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
		}
	}
}
