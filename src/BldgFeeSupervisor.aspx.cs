using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Summary description for BldgFeeSupervisor.
	/// </summary>
	public class BldgFeeSupervisor : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// Each field binds by name to the markup control with that ID. gEscrowAccount is the field
		/// this page adds beyond BldgFeeRefundSupervisor.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar nbFeeSupervisor;
		protected Welririx.UI.Web.Controls.EditBox ebUserName;
		protected Welririx.UI.Web.Controls.HTMLComments HTMLSupervisorComments;
		protected Welririx.UI.Web.Controls.GroupBox gbComments;
		protected Welririx.UI.Web.Controls.EditBox ebPassword;
		protected Welririx.UI.Web.Controls.Grid gEscrowAccount;
		protected Welririx.UI.Web.Controls.GroupBox gbFeeSupervisor;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}

		/// <summary>
		/// HeaderTitle is set and Page_Load is attached inside InitializeComponent, so both are in
		/// place before Load.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		//Setting Title header
		HeaderTitle = "Supervisor Approval";

		this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
