// Stand-in for the CDR common fee-pay applet base (Welririx.CDRCommonApplet): the applicants grid of
// the fee-pay applets and the kept grid edits.
using System.Data;
using System.Linq;
using Welririx.CDR;
using Welririx.CDR.Building;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDRCommonApplet
{
	public abstract class CDRFeePayAppletBase : ChildVisualApplet
	{
		/// <summary>Fills the grid with the application's applicants and selects the responsible one (else the primary one).</summary>
		protected Result SelectAndGetResponsibleAccountHolder(ICommonApplication application, Grid grid, out ICommonApplicant responsible)
		{
			DataTable table = new DataTable();
			table.Columns.Add("ApplicantKey", typeof(int));
			table.Columns.Add("Contact.ContactKey", typeof(int));
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("IsPrimary", typeof(bool));
			table.Columns.Add("IsResponsible", typeof(bool));
			DataRow[] applicants = Store.Rows("Applicant", r => Store.Int(r, "ApplicationKey") == application.Application.ApplicationKey)
				.OrderByDescending(r => Store.Bool(r, "IsResponsible")).ThenByDescending(r => Store.Bool(r, "IsPrimary")).ToArray();
			foreach (DataRow row in applicants)
			{
				Applicant applicant = new Applicant { ApplicantKey = Store.Int(row, "ApplicantKey") };
				applicant.LoadByKey();
				table.Rows.Add(applicant.ApplicantKey, applicant.Contact.ContactKey,
					(applicant.Contact.Identity.FirstName + " " + applicant.Contact.Identity.LastName).Trim(),
					Store.Bool(row, "IsPrimary"), Store.Bool(row, "IsResponsible"));
			}
			responsible = null;
			if (applicants.Length > 0)
			{
				Applicant first = new Applicant { ApplicantKey = Store.Int(applicants[0], "ApplicantKey") };
				first.LoadByKey();
				responsible = first;
			}
			if (grid != null)
			{
				grid.AddData(table);
				if (responsible != null)
					grid.State.SelectRowByKey(((IApplicant)responsible).ApplicantKey, true);
			}
			return Result.Success;
		}

		/// <summary>Shows the responsible account holder column when an applicant is responsible, else hides it.</summary>
		protected Result ShowHideRespAccountHolderGridColumn(Grid grid, string applicationType, string primaryColumnId, string responsibleColumnId)
		{
			if (grid != null)
			{
				GridColumn column = grid.Columns.FirstOrDefault(c => c.ID == responsibleColumnId);
				if (column != null)
					column.HideAlways = !grid.State.Rows.Any(r => true.Equals(r.Cells[responsibleColumnId].Value));
			}
			return Result.Success;
		}

		/// <summary>Keeps the cells the clerk edited in the grid being updated.</summary>
		protected Result SaveGridData()
		{
			Host.KeepGridEdits();
			return Result.Success;
		}
	}
}
