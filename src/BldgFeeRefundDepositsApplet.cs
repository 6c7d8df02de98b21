/*
 * Runs a wizard that refunds deposits on a building application. The steps are choosing an
 * applicant, choosing deposit accounts and amounts, supervisor sign-off, and a receipt. Shared
 * state holds a stack of page names, the chosen applicant key, the selected deposit fees and the
 * refund transaction numbers. Every page handler reads from and writes to that state.
 * SetDefaultValues must run before InitView, because it creates the page stack and lists that
 * later steps push onto or clear. InitialLoad checks which page is on top of the stack. It then
 * either preselects the responsible account holder or builds the receipt from the transactions
 * saved by OnFeeRefund or stored on the application.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;

using Welririx.Resources;

using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

using Welririx.CDR;
using Welririx.CDR.Building;

using Welririx.CDRCommonApplet;

using Welririx.Billing;
using System.Web.UI;
using System.Web.UI.WebControls;
using HtmlControls = System.Web.UI.HtmlControls;
using Label = Welririx.UI.Web.Controls.Label;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// This Applet provides the logic for refunding building application deposits.
	/// </summary>
	public class BldgFeeRefundDepositsApplet : CDRCommonApplet.CDRFeePayAppletBase
	{
		/// <summary>
		/// Grid column IDs that ShowHideRespAccountHolderGridColumn switches between on the
		/// deposits page, depending on the application type.
		/// </summary>
		private const string PrimaryApplicantGridColumnId = "gcPrimaryApplicant";
		private const string RespAccountHolderGridColumnId = "gcRespAccountHolder";
		/// <summary>
		/// Keys into the component list for the building application and the helper components that
		/// SetDefaultValues creates.
		/// </summary>
		private const string m_Bldg					= "BuildingApplication";
		private const string m_FeeTransaction		= "FeeTransaction";
		private const string m_Fee					= "Fee";
        private const string m_SupervisorApproval   = "SupervisorApproval";
        /// <summary>
        /// State keys for the wizard's page stack, chosen applicant, selected deposit fees and
        /// refund transaction numbers. CleanUpStateSettings clears all four of them.
        /// </summary>
        private const string m_PageNav              = "PageNav";
        private const string m_ApplicantKey         = "ApplicantKey";
        private const string m_SelectedDepAcct      = "SelectedDepositAccounts";
        private const string m_RefundTrans          = "RefundTransactions";

        /// <summary>
        /// Receipt layout in pixels. Each refund transaction takes four rows of m_iRowSpacing, so
        /// transactions start 64 px apart.
        /// </summary>
        private const int m_iFirstRowTop            = 128;	// The location of the first InfoField.
        private const int m_iFirstColOffset         = 16;
        private const int m_iSecondColOffset        = 240;
        private const int m_iFirstXtraColOffset     = 26;
        private const int m_iRowSpacing             = 16;   // Information fields are to be spaced this far apart vertically.
        private const int m_iTotalChangeOffset      = 200;

        /// <summary>
        /// Result code that RefundDeposits can return. OnFeeRefund turns it into a warning message
        /// instead of a failure.
        /// </summary>
        private const long m_lAmountToBeRefundedNotPositive = 2290993L;

		public BldgFeeRefundDepositsApplet()
		{
		}
		/// <summary>
		/// List of IFee objects built from the selected deposit grid rows. It returns null until
		/// SetDefaultValues has stored a list.
		/// </summary>
		protected ArrayList SelectedDepositAccounts
		{
			get
			{
				if (GetStateValue(m_SelectedDepAcct)!=null)
					return (ArrayList)GetStateValue(m_SelectedDepAcct);
				else
					return null;
			}
			set
			{
				SaveStateValue(m_SelectedDepAcct, value);
			}
		}
        /// <summary>
        /// Refund transaction numbers kept for the receipt when the billing license is absent. It
        /// returns null until a list has been stored.
        /// </summary>
        protected ArrayList RefundTransactions
        {
            get
            {
                if (GetStateValue(m_RefundTrans) != null)
                    return (ArrayList)GetStateValue(m_RefundTrans);
                else
                    return null;
            }
            set
            {
                SaveStateValue(m_RefundTrans, value);
            }
        }
		protected override Result RetrieveStateSettings()
		{
			return base.RetrieveStateSettings();
		}
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
		}
        /// <summary>
        /// Removes the wizard's own state keys after the base cleanup, so a later run starts
        /// without stale pages, applicant or selections.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue(m_PageNav);
            ClearStateValue(m_ApplicantKey);
            ClearStateValue(m_SelectedDepAcct);
            ClearStateValue(m_RefundTrans);
        }
		/// <summary>
		/// Seeds the wizard state and rebuilds the component list from scratch. Any exception is
		/// shown in an error box, and the result obtained up to that point is returned.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
	
			try
			{
                Stack stack = new Stack();
                if (stack != null)
                {
                    // The page stack starts empty. InitView pushes the first page onto it, and the
                    // navigation handlers push each page after that.
                    SaveStateValue(m_PageNav, stack);
                }
                // An applicant key of 1 means no applicant has been chosen yet.
                // GetSelectedApplicant restores this value when nothing is selected.
                SaveStateValue(m_ApplicantKey, 1);
				SelectedDepositAccounts					= new ArrayList();
                RefundTransactions                      = new ArrayList();

				result = base.SetDefaultValues();
				// Setup the components used by the Applet
				if(CompList != null)
				{
					// The list is cleared so that the building application and the helper
					// components below are added fresh for this run.
					CompList.Clear();
				}
					
				CompList.Add(NewComponent("Welririx.CDR.Building.BuildingApplication", Context.CurrentUser), m_Bldg);
				// Each helper component is added only when its ID is missing and creation returned
				// an object. OnFeeRefund later skips processing when any of them is absent.
				if(CompList.GetByID(m_FeeTransaction) == null)
				{
					IFeeTransaction feeTrans =(IFeeTransaction) ServerApplication.NewComponent("Welririx.CDR.FeeTransaction", null, CurrentUser);
					if(feeTrans != null)
					{
						CompList.Add(feeTrans, m_FeeTransaction);
					}
				}
				if(CompList.GetByID(m_Fee) == null)
				{
					IFee fee =(IFee) ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser);
					if(fee != null)
					{
						CompList.Add(fee, m_Fee);
					}
				}
                if (CompList.GetByID(m_SupervisorApproval) == null)
                {
                    ISupervisorApproval supApprov = (ISupervisorApproval)ServerApplication.NewComponent("Welririx.CDR.Building.SupervisorApproval", null, CurrentUser);
                    if (supApprov != null)
                    {
                        CompList.Add(supApprov, m_SupervisorApproval);
                    }
                }
			}
			catch(Exception e)
			{
				OpenErrorBox(e);
			}

			return result;
		}
        /// <summary>
        /// Runs after the base load, and only when that succeeded. It dispatches on the page name
        /// at the top of the navigation stack.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            result += base.InitialLoad();
            if (result.IsSuccess)
            {
                string sInitialPage = GetCurrentPage();
                if (sInitialPage.CompareTo("BldgFeeRefundDeposits.aspx") == 0)
                {
                    ICommonApplication bldgApp = CompList.GetById<ICommonApplication>(m_Bldg);
                    if (bldgApp != null)
                    {
                        Grid gApplicants = (Grid)FindControl("gApplicants");
                        ICommonApplicant respApp;
                        // Preselects the responsible account holder in the applicant grid. The
                        // primary-applicant and account-holder columns are switched only when that
                        // succeeds.
                        result = SelectAndGetResponsibleAccountHolder(bldgApp, gApplicants, out respApp);
                        if (result.IsSuccess)
                        {
                            result = ShowHideRespAccountHolderGridColumn(gApplicants, bldgApp.CommonApplicationType, PrimaryApplicantGridColumnId, RespAccountHolderGridColumnId);
                        }
                    }
                }
                else if (sInitialPage.CompareTo("BldgFeeRefundDepositsReceipt.aspx") == 0)
                {
                    // The receipt page is built from the refund transactions recorded by
                    // OnFeeRefund.
                    result = LoadPrintReceiptPage();
                }
            }
            return result;
        }
        /// <summary>
        /// Entry point of the wizard. objKey must be a boxed int building application key. The
        /// window opens only when that application loads.
        /// </summary>
        public override Result InitView(object objKey)
        {
            Result result = Result.Success;

            try
            {
                int iBldgAppKey = (int)objKey;
                // Load the building application for the given key
                IBuildingApplication bldg = (IBuildingApplication)CompList.GetByID(m_Bldg);
                bldg.BuildingApplicationKey = iBldgAppKey;
                result = bldg.LoadByKey();

                if (result.IsSuccess)
                {
                    result = OpenWindow(base.PagePath + "/BldgFeeRefundDeposits.aspx", 800, 636);
                    // Pushes the first page so that GetCurrentPage sees it in InitialLoad.
                    AddCurrentPage("BldgFeeRefundDeposits.aspx");
                }
            }
            catch (Exception exc)
            {
                OpenErrorBox(exc);
            }
            return result;
        }
        /// <summary>
        /// Pushes a page name onto the navigation stack. It is called after every SetViewPage so
        /// that the top of the stack always names the shown page.
        /// </summary>
        private void AddCurrentPage(string sCurrentPageUrl)
        {
            Stack stack = (Stack)GetStateValue(m_PageNav);
            if (stack != null)
            {
                stack.Push(sCurrentPageUrl);
            }
        }
        /// <summary>
        /// Pops the current page and returns the one beneath it, which then becomes the top. For
        /// example, with the stack Deposits then Supervisor, it pops Supervisor and returns
        /// Deposits. It returns an empty string when no stack is stored.
        /// </summary>
        private string GetPreviousPage()
        {
            string sPreviousPageUrl = "";
            Stack stack = (Stack)GetStateValue(m_PageNav);
            if (stack != null)
            {
                stack.Pop();
                sPreviousPageUrl = (string)stack.Peek();
            }
            return sPreviousPageUrl;
        }
        /// <summary>
        /// Reads the top of the navigation stack without removing it. It returns an empty string
        /// when no stack is stored.
        /// </summary>
        private string GetCurrentPage()
        {
            string sCurrentPageUrl = "";
            Stack stack = (Stack)GetStateValue(m_PageNav);
            if (stack != null)
            {
                sCurrentPageUrl = (string)stack.Peek();
            }
            return sCurrentPageUrl;
        }
        /// <summary>
        /// Clears the component list before closing the view.
        /// </summary>
        public Result OnRefundDepositClose()
        {
            CompList.Clear();
            return CloseView(true);
        }
        /// <summary>
        /// Goes back one page. Navigation happens only when GetPreviousPage returned a non-empty
        /// name.
        /// </summary>
        public void OnFeeRefundPrevious()
        {
            string sPrevPageUrl = "";
            string url = "";
            sPrevPageUrl = GetPreviousPage();
            if (sPrevPageUrl.Length > 0)
            {
                url = base.PagePath + "/" + sPrevPageUrl;
                SetViewPage(url);
            }
        }
        /// <summary>
        /// Records the selected applicant key in state. The wizard moves to the deposits page
        /// unless no row was selected.
        /// </summary>
        public Result OnRefundDepositsApplicantNext()
        {
            Result result = Result.Success;

            result = GetSelectedApplicant();
            if (result.Code != Result.NoDataFound.Code)
            {
                SetViewPage(base.PagePath + "/BldgFeeRefundDeposits.aspx");
                AddCurrentPage("BldgFeeRefundDeposits.aspx");
            }
            return result;
        }
        /// <summary>
        /// Validates the page, then stores the selected deposit rows as Fee objects in
        /// SelectedDepositAccounts. The wizard moves on to the supervisor page unless no row was
        /// selected.
        /// </summary>
        public Result OnFeeRefundDetailDepositNext()
        {
            Result result = Result.Success;
            if (ValidatePageControls())
            {
                result = GetSelectedDeposits();
                if (result.Code != Result.NoDataFound.Code)
                {
                    SetViewPage(base.PagePath + "/BldgFeeRefundSupervisor.aspx");
                    AddCurrentPage("BldgFeeRefundSupervisor.aspx");
                }
            }
            return result;
		}
        /// <summary>
        /// Checks each edited deposit row in turn and stops at the first result that is not a
        /// success. A refund greater than the balance sets a validation message on the refund
        /// column. A refund above the null-default decimal saves the grid data. Any other amount
        /// shows the not-greater-than-zero warning.
        /// </summary>
        protected override Result UpdateGridRows(GridState gs)
        {
            Result result = Result.Success;

            IEnumerator enumerator = gs.UpdatedRows.GetEnumerator();
            while (result.IsSuccess && enumerator.MoveNext())
            {
                decimal RefundAmount = NullDefault.DecimalDefault;
                decimal AccountBalanceAmount = NullDefault.DecimalDefault;
                GridState.GridRow row = (GridState.GridRow)enumerator.Current;

                // Get the deposit account amount
                GridState.GridCell cell = (GridState.GridCell)row.Cells["gcRefundAmt"];
                // The refund and balance cells are parsed as decimals from their string form.
                RefundAmount = decimal.Parse(cell.Value.ToString());

                // Get the account balance amount
                GridState.GridCell balanceCell = (GridState.GridCell)row.Cells["gcAmount"];
                AccountBalanceAmount = decimal.Parse(balanceCell.Value.ToString());

                // Test the amount
                if (RefundAmount > AccountBalanceAmount)
                {
                    // The refund amount exceeds the account balance
                    result = SetValidationMessage("gDepositAccts!gcRefundAmt", "Invalid Amount");
                }
                else if (RefundAmount > NullDefault.DecimalDefault)
                {
                    result = SaveGridData();
                }
                else
                {
                    string sMsg = ServerApplication.Strings.LoadLocalString("RefundDepositAmtNotGreaterThanZero", this);
                    result = OpenMessageBox(sMsg, CmdShowMessageBox.MessageBoxType.Warning);
                }
            }
            return result;
        }
        /// <summary>
        /// Performs the refund. It re-reads the applicant and deposit selections, checks the
        /// supervisor's credentials, then asks the building application to refund the selected
        /// deposits. On success it moves to the receipt page.
        /// </summary>
        public Result OnFeeRefund()
        {
            Result result = Result.Success;
            // Do some cleaning before processing
            // clear the refund transactions prior to run
            ArrayList alRefundTransactions = new ArrayList();

            // If Deposit Account is Valid, approve and continue the processing
            if (ValidatePageControls() && alRefundTransactions != null)
            {
                bool bLoginValid = true;
                // The deposit selection is read only when an applicant row was selected. Either
                // step returning NoDataFound stops processing.
                result = GetSelectedApplicant();
                if (result.Code != Result.NoDataFound.Code)
                {
                    result = GetSelectedDeposits();
                }
                // Get the selected deposit account
                // Get the required data
                if (result.Code != Result.NoDataFound.Code)
                {
                    IBuildingApplication bldg = (IBuildingApplication)CompList.GetByID(m_Bldg);
                    IFeeTransaction feetrans = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
                    IFee fee = (IFee)CompList.GetByID(m_Fee);
                    ISupervisorApproval supApprov = (ISupervisorApproval)CompList.GetByID(m_SupervisorApproval);
                    IApplicant applicant = (IApplicant)ServerApplication.NewComponent("Welririx.CDR.Building.Applicant", null, CurrentUser);
                    // Processing needs every component, plus a fresh applicant object. If any one
                    // is missing, nothing happens and the current result is returned.
                    if (bldg != null && feetrans != null && fee != null && supApprov != null && applicant != null)
                    {
                        if (bLoginValid)
                        {
                            // Valid login so continue with the process
                            if (supApprov.Supervisor.UserName.Length > 0 &&
                                supApprov.Supervisor.UserName.CompareTo(" ") != 0)
                            {
                                result = supApprov.Supervisor.Load();
                                if (result.IsSuccess)
                                {
                                    // A loaded user whose employee record is not a supervisor gets
                                    // a validation message on the user-name box, and the refund is
                                    // blocked.
                                    if (!supApprov.Supervisor.Employee.IsSupervisor)
                                    {
                                        SetValidationMessage("ebUserName", "This user name does not belong to a supervisor");
                                        bLoginValid = false;
                                    }
                                    else
                                    {
                                        // Looks up the access user with the supervisor's user name
                                        // and compares the password typed into ebPassword. The
                                        // comparison result is added into the running result. A
                                        // mismatch sets a validation message and blocks the
                                        // refund.
                                        IAccessUser accessUser = (IAccessUser)ServerApplication.NewComponent("Welririx.Core.AccessControl.AccessUser", null, CurrentUser);
                                        if (accessUser != null)
                                        {
                                            string sPassword = "";
                                            sPassword = (string) GetControlValue("ebPassword");
                                            accessUser.UserName = supApprov.Supervisor.UserName;
                                            accessUser.Load();

                                            bool valid = true;
                                            result += accessUser.ComparePassword(sPassword, ref valid);
                                            if (result.IsSuccess && !valid)
                                            {
                                                SetValidationMessage("ebPassword", "Invalid Password");
                                                bLoginValid = false;
                                            }
                                        }
                                    }
                                }
                            }
                            if (result.IsSuccess)
                            {
                                if (bLoginValid)
                                {
                                    IRefundTransaction refundTrans = (IRefundTransaction)ServerApplication.NewComponent("Welririx.CDR.RefundTransaction", null, CurrentUser);

                                    // Set the fee transaction to the building transaction
                                    feetrans.Application.ApplicationKey = bldg.Application.ApplicationKey;

                                    // Set the supervisor's approval to the building application
                                    supApprov.BuildingApplication = bldg;
                                    applicant.ApplicantKey = (int)GetStateValue(m_ApplicantKey);

                                    // alRefundTransactions is passed by reference and receives the
                                    // transaction numbers that the refund creates.
                                    result = bldg.RefundDeposits(SelectedDepositAccounts, ref alRefundTransactions, applicant, feetrans, supApprov);
                                    if (result.IsSuccess)
                                    {
                                        // Without the billing license, the returned transaction
                                        // numbers are kept in state for the receipt page. With the
                                        // license, the receipt reads the application's billing
                                        // refund keys instead.
                                        if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
                                        {
                                            RefundTransactions = alRefundTransactions;
                                        }

                                        SetViewPage(base.PagePath + "/BldgFeeRefundDepositsReceipt.aspx");
                                        AddCurrentPage("BldgFeeRefundDepositsReceipt.aspx");
                                    }
                                    else if (result.Code == m_lAmountToBeRefundedNotPositive)
                                    {
                                        // After the warning is shown, the result is reset to
                                        // success so the caller does not treat this code as an
                                        // error. The wizard stays on the current page.
                                        string sMsg = ServerApplication.Strings.LoadLocalString("RefundDepositAmtNotGreaterThanZero", this);
                                        result = OpenMessageBox(sMsg, CmdShowMessageBox.MessageBoxType.Warning);
                                        result = Result.Success;
                                    }
                                }
                            }
                        }
                    }
                }
            }
			return result;
		}
        /// <summary>
        /// Saves the key from the cell bound to ApplicantKey in the selected applicant rows. If
        /// several rows are selected, the last one read wins. With no selection, it shows a
        /// message, resets the key to 1 and returns NoDataFound. If the grid has no state, it
        /// returns success and leaves the key unchanged.
        /// </summary>
        private Result GetSelectedApplicant()
        {
            Result resultGetSel = Result.Success;
            string gridId = "gApplicants";
            if (gridId != null)
            {
                GridState gs = GetControlValue(gridId) as GridState;
                if (gs != null)
                {
                    if (gs.SelectedRows.Count > 0)
                    {
                        foreach (GridState.GridRow row in gs.SelectedRows)
                        {
                            foreach (GridState.GridCell cell in row.Cells)
                            {
                                if (cell.Column.ID != null)
                                {
                                    // Search the account holder key for the building
                                    if (cell.Column.Bind.CompareTo(m_ApplicantKey) == 0)
                                    {
                                        int iApplicantKey = 1;
                                        iApplicantKey = int.Parse(cell.Value.ToString());
                                        SaveStateValue(m_ApplicantKey, iApplicantKey);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("There is no selected applicant");
                        SaveStateValue(m_ApplicantKey, 1);
                        resultGetSel = Result.NoDataFound;
                    }
                }
            }
            return resultGetSel;
        }
		/// <summary>
		/// Rebuilds SelectedDepositAccounts from the selected deposit rows, one new Fee per row.
		/// The fee key, total deposit and refund amount come from cells matched by their bind name.
		/// With no selection, the list is left empty, a message is shown and NoDataFound is
		/// returned.
		/// </summary>
		private Result GetSelectedDeposits()
		{
			Result resultGetSel = Result.Success;
			string gridId = "gDepositAccts";
			if(gridId != null)
			{
				GridState gs = GetControlValue(gridId) as GridState;
				if(gs != null)
				{
					// Requires the list created in SetDefaultValues. Clearing it first ensures
					// that returning to this step does not add the same rows twice.
					SelectedDepositAccounts.Clear();
					if(gs.SelectedRows.Count > 0)
					{
						foreach(GridState.GridRow row in gs.SelectedRows)
						{
							IFee feeSelected = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser);
							if(feeSelected != null)
							{
								foreach(GridState.GridCell cell in row.Cells)
								{
									if(cell.Column.ID != null)
									{
										// Search the application fee key
										if(cell.Column.Bind.CompareTo("ApplicationFeeKey") == 0)
										{
											int iAppFeeKey = 1;
											iAppFeeKey = int.Parse(cell.Value.ToString());
											// Only keys above 1 are copied. A key of 1 or less
											// leaves the new Fee's key as it was created.
											if(iAppFeeKey > 1)
											{
												feeSelected.ApplicationFeeKey = iAppFeeKey;
											}
										}
											// Get the total deposit amount
										else if(cell.Column.Bind.CompareTo("TotalDepositAmount") == 0)
										{
											feeSelected.TotalDepositAmount = decimal.Parse(cell.Value.ToString());
										}
										// Get the refund deposit amount
										else if(cell.Column.Bind.CompareTo("RefundDepositAmount") == 0)
										{
											feeSelected.RefundDepositAmount = decimal.Parse(cell.Value.ToString());
										}
									}
								}
								// Every selected row adds a Fee, even when none of its cells
								// matched a bind name.
								SelectedDepositAccounts.Add(feeSelected);
							}
						}
					}
					else 
					{
						OpenMessageBox("There is no selected deposit accounts");
						resultGetSel = Result.NoDataFound;
					}
				}
			}
			return resultGetSel;
		}

        /// <summary>
        /// Builds the receipt page. It loads the applicant by the key in state and fills the
        /// customer name and address labels. It then adds absolutely positioned labels to the
        /// gbInfo group box, one block per refund transaction. The transactions come from the
        /// in-state transaction numbers, or from the application's billing refund keys when the
        /// billing license is present.
        /// </summary>
        private Result LoadPrintReceiptPage()
        {
            Result result = Result.Success;

            IApplicant applicant = (IApplicant)ServerApplication.NewComponent("Welririx.CDR.Building.Applicant", null, CurrentUser);
            if (applicant != null)
            {
                applicant.ApplicantKey = (int)GetStateValue(m_ApplicantKey);
                result = applicant.LoadByKey();
            }
            if (result.IsSuccess)
            {

                // Format the applicant information
                string sCustomer = "";
                string sAddress = "";
                // Contact details are loaded only for a contact key above 1. Otherwise the name
                // and address stay empty.
                if (applicant.Contact != null && applicant.Contact.ContactKey > 1)
                {
                    result = applicant.Contact.LoadByKey();
                    if (result.IsSuccess)
                    {
                        // The name is formatted as first name, then the middle name plus a period
                        // when present, then the last name. For example, "Ann", "B", "Lee" gives
                        // "Ann B. Lee".
                        sCustomer = applicant.Contact.Identity.FirstName.ToString() + " ";
                        if (applicant.Contact.Identity.MiddleName.Length > 0)
                        {
                            sCustomer = sCustomer + applicant.Contact.Identity.MiddleName.ToString() + ". ";
                        }
                        sCustomer = sCustomer + applicant.Contact.Identity.LastName.ToString();
                        sAddress = sAddress + applicant.Contact.AddressLine1.ToString();
                        if (applicant.Contact.AddressLine1.Length > 0)
                        {
                            sAddress = sAddress + "\n";
                        }
                        sAddress = sAddress + applicant.Contact.AddressLine2.ToString();
                        if (applicant.Contact.AddressLine2.Length > 0)
                        {
                            sAddress = sAddress + "\n";
                        }
                        sAddress = sAddress + applicant.Contact.City.ToString() + " ";
                        if (applicant.Contact.State.Length > 0)
                        {
                            sAddress = sAddress + applicant.Contact.State.ToString() + ",  ";
                        }
                        sAddress = sAddress + applicant.Contact.PostalCode.ToString();
                    }
                }

                Label labelCustomer = (Label)FindControl("lbCustomer");
                if (labelCustomer != null &&
                    sCustomer.Length > 0)
                {
                    // The customer label is set only when a name was built. The address label is
                    // always set, even to an empty string.
                    labelCustomer.Text = sCustomer + "\n";
                }

                Label labelAddress = (Label)FindControl("lbAddr");
                if (labelAddress != null)
                {
                    labelAddress.Text = sAddress;
                }
            }

            // Set the boxes correctly depending on whether they have paid for billing or not
            // Create the infoFields on the page for the AR version
            if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
            {
                if (RefundTransactions != null && RefundTransactions.Count>0)
                {
                    GroupBox groupBox = (GroupBox)FindControl("gbInfo");
                    if (groupBox != null)
                    {
                        // Layout trace: the first block's number and date labels sit at top 128
                        // with ID suffix 2. Its amount labels sit at 144 with suffix 3, and its
                        // line at 160. The next block starts at 176 with suffix 5. The
                        // post-increment advances iRowCount once per row.
                        int iRowCount = 1;
                        int iTopOffset = m_iFirstRowTop + m_iRowSpacing * (iRowCount++ - 1);

                        foreach (int iTransactionNumber in RefundTransactions)
                        {
                            IFeeTransaction feeTransaction = ServerApplication.NewComponent<IFeeTransaction>(CurrentUser);
                            if (feeTransaction != null)
                            {
                                feeTransaction.TransactionNumber = iTransactionNumber;
                                // The load result is not checked in this branch. Each saved number
                                // produces a block from whatever the transaction holds after
                                // LoadByKey.
                                feeTransaction.LoadByKey();

                                // Create the transaction number.
                                Label labelCreateNum = CreateLabel(
                                    "Transaction #: " + feeTransaction.TransactionNumber.ToString(),
                                    "lblRefundTransNo_" + iRowCount.ToString(),
                                    m_iFirstColOffset,
                                    iTopOffset,
                                    EditBox.TextFormats.TextFormat,
                                    0,
                                    300,
                                    false);
                                groupBox.Controls.Add(labelCreateNum);

                                // Create the transaction date
                                Label labelCreateDt = CreateLabel(
                                    "Transaction Date: " + feeTransaction.TransactionDateTime.ToString(),
                                    "lblRefundTransDate_" + iRowCount.ToString(),
                                    m_iSecondColOffset,
                                    iTopOffset,
                                    EditBox.TextFormats.TextFormat,
                                    0,
                                    300,
                                    false);
                                groupBox.Controls.Add(labelCreateDt);

                                // On the next line, create the transaction amount
                                iTopOffset = m_iFirstRowTop + m_iRowSpacing * (iRowCount++ - 1);
                                Label labelAmtTxt = CreateLabel(
                                    "Transaction Amount: ",
                                    "lblRefundTransAmtTxt_" + iRowCount.ToString(),
                                    m_iFirstColOffset, iTopOffset,
                                    EditBox.TextFormats.TextFormat,
                                    0,
                                    300,
                                    false);
                                groupBox.Controls.Add(labelAmtTxt);

                                Label labelAmt = CreateLabel(
                                    feeTransaction.Amount.ToString(),
                                    "lblRefundTransAmt_" + iRowCount.ToString(),
                                    m_iFirstXtraColOffset,
                                    iTopOffset,
                                    EditBox.TextFormats.NumericFormat,
                                    2,
                                    m_iTotalChangeOffset,
                                    false);
                                groupBox.Controls.Add(labelAmt);

                                // Create a horizontal line between transactions
                                iTopOffset = m_iFirstRowTop + m_iRowSpacing * (iRowCount++ - 1);
                                HtmlControls.HtmlGenericControl hrLine =
                                    CreateHorizontalLine(
                                        m_iFirstColOffset,
                                        iTopOffset,
                                        m_iTotalChangeOffset + 90
                                        );
                                groupBox.Controls.Add(hrLine);
                                // Skips one more row, so each block occupies four rows. Its line
                                // at the third row separates it from the next block.
                                iTopOffset = m_iFirstRowTop + m_iRowSpacing * (iRowCount++ - 1);
                            }
                        }
                    }
                }
            }
            else
            {
                IBuildingApplication bldgApp = (IBuildingApplication)CompList.GetByID(m_Bldg);
                // With the billing license, the refund transaction keys come from the application
                // as comma-separated values. Each value is converted to a 64-bit deposit
                // transaction number.
                string sRefundBillingTrans = bldgApp.Application.RefundKeysBilling;

                GroupBox groupBox = (GroupBox)FindControl("gbInfo");
                if (groupBox != null)
                {
                    int iRowCount = 1;
                    int iTopOffset = m_iFirstRowTop + m_iRowSpacing * (iRowCount++ - 1);

                    foreach (string depTransaction in sRefundBillingTrans.Split(','))
                    {
                        Int64 intDepTrans = Convert.ToInt64(depTransaction);
                        IDepositTransaction depTrans = ServerApplication.NewComponent("Welririx.Billing.DepositTransaction", null, CurrentUser.UserInfo) as IDepositTransaction;
                        depTrans.DepositTransactionNumber = intDepTrans;
                        Result loadResult = depTrans.Load();
                        // Each load result is added into the returned result. A block is drawn
                        // only for a transaction that loaded with data.
                        result += loadResult;
                        if (loadResult.IsSuccess && !loadResult.IsNoDataFound)
                        {
                            // Create the transaction number.
                            Label labelCreateNum = CreateLabel(
                                "Transaction #: " + depTrans.DepositTransactionNumber.ToString(),
                                "lblRefundTransNo_" + iRowCount.ToString(),
                                m_iFirstColOffset,
                                iTopOffset,
                                EditBox.TextFormats.TextFormat,
                                0,
                                300,
                                false);
                            groupBox.Controls.Add(labelCreateNum);

                            // Create the transaction date
                            Label labelCreateDt = CreateLabel(
                                "Transaction Date: " + depTrans.TransactionDateTime.ToString(),
                                "lblRefundTransDate_" + iRowCount.ToString(),
                                m_iSecondColOffset,
                                iTopOffset,
                                EditBox.TextFormats.TextFormat,
                                0,
                                300,
                                false);
                            groupBox.Controls.Add(labelCreateDt);

                            // On the next line, create the transaction amount
                            iTopOffset = m_iFirstRowTop + m_iRowSpacing * (iRowCount++ - 1);
                            Label labelAmtTxt = CreateLabel(
                                "Transaction Amount: ",
                                "lblRefundTransAmtTxt_" + iRowCount.ToString(),
                                m_iFirstColOffset, iTopOffset,
                                EditBox.TextFormats.TextFormat,
                                0,
                                300,
                                false);
                            groupBox.Controls.Add(labelAmtTxt);

                            Label labelAmt = CreateLabel(
                                depTrans.TransactionAmount.ToString(),
                                "lblRefundTransAmt_" + iRowCount.ToString(),
                                m_iFirstXtraColOffset,
                                iTopOffset,
                                EditBox.TextFormats.NumericFormat,
                                2,
                                m_iTotalChangeOffset,
                                false);
                            groupBox.Controls.Add(labelAmt);

                            // Create a horizontal line between transactions
                            iTopOffset = m_iFirstRowTop + m_iRowSpacing * (iRowCount++ - 1);
                            HtmlControls.HtmlGenericControl hrLine =
                                CreateHorizontalLine(
                                    m_iFirstColOffset,
                                    iTopOffset,
                                    m_iTotalChangeOffset + 90
                                    );
                            groupBox.Controls.Add(hrLine);
                            iTopOffset = m_iFirstRowTop + m_iRowSpacing * (iRowCount++ - 1);
                        }
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Creates an absolutely positioned label at the given pixel offsets and width. It uses the
        /// given text format and decimal places; the receipt passes 2 for amounts and 0 for text.
        /// </summary>
        private Label CreateLabel(
            string text,
            string ID,
            int leftOffset,
            int topOffset,
            EditBox.TextFormats format,
            short decimalPlaces,
            int width,
            bool multiLine)
        {
            Label labelField = new Label();

            labelField.Text = text;
            labelField.Style["POSITION"] = "absolute";
            labelField.FormatType = format;
            labelField.DecimalPlaces = decimalPlaces;
            labelField.Width = Unit.Pixel(width);
            labelField.Style["TOP"] = topOffset.ToString() + "px";
            labelField.ID = ID;
            labelField.Style["LEFT"] = leftOffset + "px";
            labelField.AllowInternalLineBreak = multiLine;
            return labelField;
        }

        /// <summary>
        /// Creates an absolutely positioned hr element with a size of 1 at the given offsets. The
        /// receipt passes a width of m_iTotalChangeOffset + 90, which is 290 px.
        /// </summary>
        private HtmlControls.HtmlGenericControl CreateHorizontalLine(
            int leftOffset,
            int topOffset,
            int width
            )
        {
            HtmlControls.HtmlGenericControl hrLine = new HtmlControls.HtmlGenericControl("hr");
            hrLine.Style["TOP"] = topOffset.ToString() + "px";
            hrLine.Style["LEFT"] = leftOffset.ToString() + "px";
            hrLine.Style["POSITION"] = "absolute";
            hrLine.Attributes["width"] = width.ToString() + "px";
            hrLine.Attributes["SIZE"] = "1";
            return hrLine;
        }

    }
}
