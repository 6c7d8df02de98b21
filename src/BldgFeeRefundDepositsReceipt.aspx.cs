using System;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.CDR;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

using Welririx.CDR;
using Welririx.CDR.Building;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// The protected fields are bound by ASP.NET to markup controls with the same IDs, so a rename
	/// must be made in both places.
	/// </summary>
	public class BldgFeeRefundDepositsReceipt : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.Label lbAPTitle;
		protected Welririx.UI.Web.Controls.Label lbAPNo;
		protected Welririx.UI.Web.Controls.Label lbAPTypeTitle;
		protected Welririx.UI.Web.Controls.Label lbAPType;
		protected Welririx.UI.Web.Controls.Label lbAPTypeDesc;
		protected Welririx.UI.Web.Controls.Label lbCustomerTitle;
		protected Welririx.UI.Web.Controls.Label lbCustomer;
		protected Welririx.UI.Web.Controls.Label lbAddrTitle;
		protected Welririx.UI.Web.Controls.Label lbAddr;
		protected Welririx.UI.Web.Controls.GroupBox gbInfo;
		protected Welririx.UI.Web.Controls.NavigationBar NBBldgFeeRefundDepositsReceipt;

		/// <summary>
		/// Sets the title again on each request and runs after InitializeComponent, so this value
		/// replaces the earlier assignment.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
            base.HeaderTitle = "Refund Deposit Receipt";
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Stays after InitializeComponent so the title and Load handler exist before base
			// initialization runs.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{	
			// add HeaderTitle for every CS file
			base.HeaderTitle = "Refund Deposit Receipt";
		
			this.Load += new System.EventHandler(this.Page_Load);

		}
	}
}
