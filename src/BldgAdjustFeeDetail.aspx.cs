/*
 * Code-behind for a fee-adjustment edit page: it declares the form controls (fee description,
 * quantity and value, amount, destination budget number, comments) and sets the page header title
 * during initialization.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;

using Welririx.Core;
using Welririx.CDR;
using Welririx.CDR.Building;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Building {
	public class BldgAdjustFeeDetail : Welririx.UI.Web.Controls.Page {

		protected GroupBox gbFeeRefund;
		protected EditBox ebFeeDescription;
		protected NavigationBar nbAdjustFee;
		protected EditBox ebQtyDecVal;
		protected EditBox ebValueDecVal;
		protected EditBox ebFeeAmount;
		protected EditBox ebDestBudgetNo;
		protected HTMLComments ebComments;


		private void Page_Load(object sender, System.EventArgs e) {
		}

		override protected void OnInit(System.EventArgs e) {
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Called from OnInit before base.OnInit, so the header title and the empty Page_Load
		/// handler are set before the page loads.
		/// </summary>
		private void InitializeComponent()
		{
			base.HeaderTitle = "Edit Fee";

			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
