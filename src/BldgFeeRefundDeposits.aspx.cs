using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Summary description for BldgFeeRefundDeposits.
	/// </summary>
	public class BldgFeeRefundDeposits : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// ASP.NET binds these protected fields to markup controls with matching IDs, so a renamed
		/// field needs its control ID renamed too.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar NBBldgFeeRefundDeposits;
		protected Welririx.UI.Web.Controls.EditBox ebAdjReason;
		protected Welririx.UI.Web.Controls.EditBox ebAuth;
		protected Welririx.UI.Web.Controls.EditBox ebComments;
		protected Welririx.UI.Web.Controls.Grid gDepositAccts;
		protected Welririx.UI.Web.Controls.EditBox ebApNumber;
		protected Welririx.UI.Web.Controls.EditBox ebApplicationType;
		protected Welririx.UI.Web.Controls.EditBox ebApplTypeDesc;
		protected Welririx.UI.Web.Controls.GroupBox Groupbox2;
		protected Welririx.UI.Web.Controls.Grid gApplicants;
		protected Welririx.UI.Web.Controls.GridColumn gcRefundAmt;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Sets only the header, and runs on every request, postbacks included.
			this.HeaderTitle = "Refund Deposit";
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Handlers are wired before base.OnInit so Page_Load is in place when Load is raised.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
