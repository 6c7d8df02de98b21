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
	/// ASP.NET fills these fields from markup controls with matching IDs. This class leaves
	/// HeaderTitle unassigned.
	/// </summary>
	public class BldgFeeRefundOverpayment : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.NavigationBar nbBldgRefundOverpaymentDetail;
		protected Welririx.UI.Web.Controls.EditBox ebOverpaymentAmt;
		protected Welririx.UI.Web.Controls.EditBox ebAdjReason;
		protected Welririx.UI.Web.Controls.EditBox ebAuth;
		protected Welririx.UI.Web.Controls.EditBox ebComments;
		protected Welririx.UI.Web.Controls.EditBox ebRefundAmt;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
	
		  #region Web Form Designer generated code
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent comes first, so the Load handler is attached before base
			// initialization. Page_Load runs only through that subscription.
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
