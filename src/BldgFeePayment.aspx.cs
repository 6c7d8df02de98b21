/*
 * Code-behind for the fee payment page, declaring its applicant, fee, at-cost fee and payment
 * grids and its total, owed, deposit and balance boxes. OnInit calls InitializeComponent, which
 * hooks Page_Load to Load and ebTotalSelectedFees_TextChanged to that box's TextChanged event.
 */
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Building
{
	public class BldgFeePayment : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.EditBox ebTotalSelectedFees;
		protected Welririx.UI.Web.Controls.EditBox ebOverPayments;
		protected Welririx.UI.Web.Controls.EditBox ebAmountOwed;
		protected Welririx.UI.Web.Controls.EditBox ebTotalPayments;
		protected Welririx.UI.Web.Controls.EditBox ebBalance;
		protected Welririx.UI.Web.Controls.Grid gFeePayments;
		protected Welririx.UI.Web.Controls.Grid gFeePayGrid;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox ebApNumber;
		protected Welririx.UI.Web.Controls.EditBox ebApplicationType;
		protected Welririx.UI.Web.Controls.EditBox ebApplTypeDesc;
		protected Welririx.UI.Web.Controls.GroupBox Groupbox2;
		protected Welririx.UI.Web.Controls.Grid gAtCostFees;
		protected Welririx.UI.Web.Controls.GroupBox Groupbox3;
		protected Welririx.UI.Web.Controls.EditBox ebDepositBalance;
		protected Welririx.UI.Web.Controls.EditBox ebTotalAtCostSelected;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn1;
		protected Welririx.UI.Web.Controls.Grid gApplicants;
	
		#region Web Form Designer generated code
		/// <summary>
		/// The handlers are attached during Init, so they are in place before Load fires. The
		/// TextChanged hookup casts the EditBox to TextBox, so OnInit throws InvalidCastException
		/// if that control is not a TextBox.
		/// </summary>
		override protected void OnInit(System.EventArgs e)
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
			((System.Web.UI.WebControls.TextBox)this.ebTotalSelectedFees).TextChanged += new System.EventHandler(this.ebTotalSelectedFees_TextChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Reached only through the TextChanged subscription made in InitializeComponent; the body
		/// does nothing yet.
		/// </summary>
		private void ebTotalSelectedFees_TextChanged(object sender, System.EventArgs e)
		{

		}
	}
}
