/*
 * Code-behind for a page that shows an application's number, type and type description above an
 * adjust-fee grid; it declares the controls and attaches an empty Page_Load handler.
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


namespace Welririx.CDR.Building
{
	public class BldgAdjustFeeGrid : Welririx.UI.Web.Controls.Page
	{
		
		protected EditBox ebApNumber;
		protected EditBox ebApplicationType;
		protected EditBox ebApplTypeDesc;
		protected Grid gAdjustFeeGrid;
		protected NavigationBar nbBldgAdjustFee;
		protected GroupBox GroupBox1;



	
		private void Page_Load(object sender, System.EventArgs e)
		{
			
		}

		override protected void OnInit(System.EventArgs e)
		{
			// The Load handler is attached here, before base.OnInit runs, so it is in place for
			// the same request.
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}


}
