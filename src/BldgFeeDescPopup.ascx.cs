namespace Welririx.CDR.Building {
    using System;
    using Welririx.Core;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using Welririx.CDR;
    
    
    public partial class BldgFeeDescPopup : System.Web.UI.UserControl {
        
        private void Page_Load(object sender, System.EventArgs e) {

        }
        
        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit, so the Page_Load handler is attached before
        /// the control's Init and Load events are raised.
        /// </summary>
        override protected void OnInit(EventArgs e) {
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
        private void InitializeComponent() {
            this.Load += new System.EventHandler(Page_Load);
        }
        #endregion
    }
}
