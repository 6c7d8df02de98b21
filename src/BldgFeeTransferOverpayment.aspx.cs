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
	/// Summary description for BldgFeeTransferOverpayment.
	/// </summary>
	public class BldgFeeTransferOverpayment : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// Every field maps to a markup control of the same ID. The transfer, overpayment and
		/// adjustment boxes all depend on those IDs staying in step.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar nbBldgFeeTransfer;
		protected Welririx.UI.Web.Controls.EditBox ebTransferTo;
		protected Welririx.UI.Web.Controls.EditBox ebOverpaymentAmt;
		protected Welririx.UI.Web.Controls.EditBox ebTransferAmt;
		protected Welririx.UI.Web.Controls.EditBox ebAdjReason;
		protected Welririx.UI.Web.Controls.EditBox ebAuth;
		protected Welririx.UI.Web.Controls.EditBox ebComments;
		protected Welririx.UI.Web.Controls.EditBox ebApNumber;
		protected Welririx.UI.Web.Controls.EditBox ebApplicationType;
		protected Welririx.UI.Web.Controls.EditBox ebApplTypeDesc;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}
		/// <summary>
		/// InitializeComponent must run during init, or Page_Load is never attached to Load.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The base Init is called after the handler wiring, so the subscription exists when
			// init completes.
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
	}
}
