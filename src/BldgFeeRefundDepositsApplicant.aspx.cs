using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

using Welririx.CDR;
using Welririx.CDR.Building;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Page for selecting the applicant of a deposit refund.
	/// </summary>
	public class BldgFeeRefundDepositsApplicant : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.EditBox ebApNumber;
        protected Welririx.UI.Web.Controls.EditBox ebApplicationType;
        protected Welririx.UI.Web.Controls.EditBox ebApplTypeDesc;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.Grid gApplicants;
        protected Welririx.UI.Web.Controls.NavigationBar NBBldgFeeRefundDepositsApplicant;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Set again on every load, postbacks included, so the title holds whatever ran after
			// InitializeComponent first assigned it.
			this.HeaderTitle = "Refund Deposit Applicant";
			
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first so the Load handler and header title are in place
			// before base.OnInit raises the Init event.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.HeaderTitle = "Refund Deposit Applicant";
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
