using System;
using System.ComponentModel;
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
	public class BldgFeeClearDeposits : Welririx.UI.Web.Controls.Page {
		
		/// <summary>
		/// Each field needs a markup control with the same ID, or it stays null.
		/// </summary>
		protected EditBox ebApNumber;
		protected EditBox ebApplicationType;
		protected EditBox ebApplTypeDesc;
		protected GroupBox GroupBox1;
		protected Grid gDepositAccts;
		protected EditBox ebAdjReason;
		protected EditBox ebAuth;
		protected EditBox ebComments;
		protected GroupBox Groupbox2;
		protected EditBox ebBudgetNo;
		protected NavigationBar NBBldgFeeClearDeposits;

		/// <summary>
		/// Load runs after Init on every request, so this overwrites any HeaderTitle change made in
		/// between.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e) {
			base.HeaderTitle = "Clear Deposit";
		}

		override protected void OnInit(System.EventArgs e) {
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
			base.HeaderTitle = "Clear Deposit";
			this.ID = "ClearDeposits";
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
