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
	/// Summary description for BldgFeeRefundOverpaymentReceipt.
	/// </summary>
	public class BldgFeeRefundOverpaymentReceipt : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// These fields are bound to markup controls by matching ID. The labels come in pairs: a
		/// Title label and the value label shown beside it.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar nbBldgFeeConfirmReceipt;
		protected Welririx.UI.Web.Controls.Label lbAPTitle;
		protected Welririx.UI.Web.Controls.Label lbAPNo;
		protected Welririx.UI.Web.Controls.Label lbAPTypeTitle;
		protected Welririx.UI.Web.Controls.Label lbAPType;
		protected Welririx.UI.Web.Controls.Label lbAPTypeDesc;
		protected Welririx.UI.Web.Controls.Label lbCustomerTitle;
		protected Welririx.UI.Web.Controls.Label lbCustomer;
		protected Welririx.UI.Web.Controls.Label lbAddrTitle;
		protected Welririx.UI.Web.Controls.Label lbAddr;
		protected Welririx.UI.Web.Controls.Label lbOverpayTitle;
		protected Welririx.UI.Web.Controls.Label lbOverpayAmt;
		protected Welririx.UI.Web.Controls.Label lbRefundAmtTitle;
		protected Welririx.UI.Web.Controls.Label lbRefundAmt;
		protected Welririx.UI.Web.Controls.Label lbTransNoTitle;
		protected Welririx.UI.Web.Controls.Label lbTransNo;
		protected Welririx.UI.Web.Controls.Label lbTransDateTimeTitle;
		protected Welririx.UI.Web.Controls.Label lbTransDateTime;
		protected Welririx.UI.Web.Controls.GroupBox gbInfo;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}
		/// <summary>
		/// InitializeComponent is the only place Page_Load is attached to Load. Without this call
		/// the handler never runs.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The base Init runs after the local wiring, so the Load subscription already exists.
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
