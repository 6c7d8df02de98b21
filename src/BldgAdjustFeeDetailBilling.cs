using System;
using Welririx.Core;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Page for adjusting a fee's details.
	/// </summary>
	public class BldgAdjustFeeDetailBilling: Page
	{
		/*********************
		 * Member Variables
		 *********************/

		protected GroupBox gbFeeRefund;
		/// <summary>
		/// These protected fields bind by ID to the page's controls, so renaming one needs the same
		/// change in the markup.
		/// </summary>
		protected EditBox ebFeeDescription;

		protected NavigationBar nbAdjustFee;
		protected EditBox ebQtyDecVal;
		protected EditBox ebValueDecVal;
		protected EditBox ebFeeAmount;
		protected EditBox ebDestBudgetNo;
		protected HTMLComments ebComments;

		/*********************
		 * Page Events
		 *********************/
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();

			// InitializeComponent runs before base.OnInit, so the header title and the Load
			// handler are set before base initialisation.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			String strHeaderTitle = "";
			ServerApplication.Strings.LoadStringFromResourceFile(ref strHeaderTitle, 
				"EditFeeTitle", "Welririx.CDR", new string[] {});
			HeaderTitle = strHeaderTitle;
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}

}
