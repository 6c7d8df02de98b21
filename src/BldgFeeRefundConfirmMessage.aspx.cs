using System;

using System.ComponentModel;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR
{
	/// <summary>
	/// Summary description for FeeRefundConfirmMessage.
	/// </summary>
	public class BldgFeeRefundConfirmMessage : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.TextButton tbFeeRefundConfirm;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// InitializeComponent sets the same title during OnInit; change both together.
			this.HeaderTitle = "Confirm Refund";
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Handlers are wired before base.OnInit so Page_Load is attached before Load is
			// raised.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.HeaderTitle = "Confirm Refund";
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

	}
}
