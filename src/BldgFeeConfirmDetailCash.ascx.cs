using System;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;


namespace Welririx.CDR.Building
{
	/// <summary>
	/// ASP.NET compiles the .ascx into a class deriving from this abstract one, so it is never
	/// created with new.
	/// </summary>
	public abstract class BldgFeeConfirmDetailCash : System.Web.UI.UserControl
	{
		protected EditBox ebCashAmt;
		protected EditBox ebAmtConfirmed;
		protected EditBox ebConfirmAmt;
		protected EditBox ebComments;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
