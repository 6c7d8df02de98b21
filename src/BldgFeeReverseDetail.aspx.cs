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
	/// Summary description for BldgFeeReverseDetail.
	/// </summary>
	public class BldgFeeReverseDetail : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// Each field binds to the markup control with the same ID, so a rename must be made in
		/// both places.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebComments;
		protected Welririx.UI.Web.Controls.EditBox ebAdjReason;
		protected Welririx.UI.Web.Controls.EditBox ebAuth;
		protected Welririx.UI.Web.Controls.NavigationBar nbFeePaymentReverse;
		protected Welririx.UI.Web.Controls.GroupBox gbPayment;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			//Not Used
		}

		/// <summary>
		/// Without InitializeComponent, Page_Load stays unsubscribed from Load.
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
		this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
