/*
 * Drives a multi-page wizard that refunds the overpayments on a building application. InitView
 * loads the application and opens the applicant page; OnRefundOverpaymentApplicantNext stores the
 * chosen applicant and moves to the detail page; OnFeeRefundDetailOverpaymentNext checks the
 * amount and either refunds at once or goes to the supervisor page, where OnFeeRefund checks the
 * supervisor's credentials; PerformTheRefund calls RefundOverpayments and shows the receipt.
 * Values that must survive between requests live in state keys, and components live in CompList
 * under fixed IDs created in SetDefaultValues. Every SetViewPage or OpenWindow is followed by
 * AddCurrentPage, because InitialLoad decides what to prepare from the page name on top of the
 * navigation stack.
 */
using System;
using System.Collections;


using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.CDR;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

using Welririx.CDR;
using Welririx.CDR.Building;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Summary description for BldgFeeRefundOverpaymentApplet.
	/// </summary>
	public class BldgFeeRefundOverpaymentApplet : CDRCommonApplet.CDRFeePayAppletBase
	{

		#region variables
		/// <summary>
		/// Column IDs handed to ShowHideRespAccountHolderGridColumn together with the application
		/// type, which decides how these two columns of the gApplicants grid are shown.
		/// </summary>
		private const string PrimaryApplicantGridColumnId = "gcPrimaryApplicant";
		private const string RespAccountHolderGridColumnId = "gcRespAccountHolder";

		/// <summary>
		/// IDs under which the components are stored in CompList; every handler looks its
		/// components up by these IDs and gets null if one was never added.
		/// </summary>
		private const string m_Bldg = "BuildingApplication";
		private const string m_FeeTransaction = "FeeTransaction";
		private const string m_Fee = "Fee";
		private const string m_SupervisorApproval = "SupervisorApproval";

		/// <summary>
		/// State keys for the navigation stack of page file names, the selected applicant key, the
		/// overpayment total shown on the receipt, the refund amount entered, and the refund key or
		/// keys of the finished refund.
		/// </summary>
		private const string m_PageNav = "PageNav";
		private const string m_ApplicantKey = "ApplicantKey";
		private const string m_SaveOverpayment = "SaveOverpayment";
		private const string m_ActOverpayment = "ActOverpayment";
		private const string m_SaveRefundKey = "SaveRefundKey";

		/// <summary>
		/// When the current user holds this license, the refund key saved is the application's
		/// billing refund keys, which the receipt splits on commas; without it, the key is a single
		/// refund transaction number.
		/// </summary>
		private const string CDRBillingLicense = "CDR Billing";

		/// <summary>
		/// Failure codes from RefundOverpayments that PerformTheRefund turns into an "Overpayment
		/// approval not allowed" message with a matching suffix; any other failure code is returned
		/// unchanged.
		/// </summary>
		private const long ErrorNoLineItemSetupAssociatedCode = 8985989L;
		private const long ErrorNoBillTypeDefinedCode = 8985990L;
		private const long ActAppApprovalLevelNotSetCode = 6442001L;
		private const long ActAppNoApprovalLevelCode = 6441002L;
		private const long ActAppApprovalAmountsAreZeroCode = 6442000L;
		private const long SetupErrorFeeApprovalNotDFCode = 2473970L;
		private const long ErrorAdjTypeNoDefaultAdjSetupCode = 2473971L;
		#endregion
		
		public BldgFeeRefundOverpaymentApplet() {}


		//*************************************************************************
		// Retrieval of state settings from database
		//*************************************************************************
		protected override Result RetrieveStateSettings()
		{
			return base.RetrieveStateSettings();
		}


		//*************************************************************************
		// Save state settings to database
		//*************************************************************************
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
		}

		/// <summary>
		/// Clears the five keys this applet adds, on top of whatever the base class clears.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			// Individual variables
			this.ClearStateValue(m_PageNav);
			this.ClearStateValue(m_ApplicantKey);  
			this.ClearStateValue(m_SaveOverpayment);
			this.ClearStateValue(m_ActOverpayment);
			this.ClearStateValue(m_SaveRefundKey);
		}

        //*************************************************************************
		//
		// Initialization and component retrieval from the database
		//
		//*************************************************************************
		protected override Result SetDefaultValues()
		{
			Result r = Result.Success;

			try
			{
				// The stack starts empty; InitView pushes the first page, so GetCurrentPage has an
				// entry by the time InitialLoad runs for that page.
				Stack thisStack = new Stack();
				if (thisStack != null) 
				{
					this.SaveStateValue(m_PageNav, thisStack);
				}

				// Save the initial values for PrimaryApplicant key
				this.SaveStateValue(m_ApplicantKey, 1);

				// With the default refund key of 1, the non-billing receipt skips the refund
				// transaction lookup, which only runs for keys above 1.
				this.SaveStateValue(m_SaveOverpayment, 0.0m);
				this.SaveStateValue(m_ActOverpayment, 0.0m);
				this.SaveStateValue(m_SaveRefundKey, 1);


				// After the base defaults, the component list is cleared so the components below
				// are created fresh for this wizard.
				r = base.SetDefaultValues();


				if (this.CompList != null)
				{
					this.CompList.Clear();
				}

				//Add Building Application Component
				this.CompList.Add(NewComponent("Welririx.CDR.Building.BuildingApplication", base.Context.CurrentUser), m_Bldg);

				//Add FeeTransaction component
				if(this.CompList.GetByID(m_FeeTransaction) == null)
				{
					// Components are created by type name; a null result is skipped, leaving that
					// ID absent from CompList.
					IFeeTransaction compTransaction =  (IFeeTransaction)ServerApplication.NewComponent("Welririx.CDR.FeeTransaction", null, base.CurrentUser);
					if (compTransaction != null)
					{
						this.CompList.Add(compTransaction, m_FeeTransaction);
					}
				}

				//Add Fee component
				if(this.CompList.GetByID(m_Fee) == null)
				{
					IFee compFee =  (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, base.CurrentUser);
					if (compFee != null)
					{
						this.CompList.Add(compFee, m_Fee);
					}
				}

				if(this.CompList.GetByID(m_SupervisorApproval) == null)
				{
					ISupervisorApproval cSupervisorApproval = (ISupervisorApproval)ServerApplication.NewComponent("Welririx.CDR.Building.SupervisorApproval", null, base.CurrentUser);
					if (cSupervisorApproval != null)
					{
						this.CompList.Add(cSupervisorApproval, m_SupervisorApproval);
					}
				}


			}
			catch (Exception ex)
			{
				// The exception is shown in an error box and r is returned as it stood, so the
				// caller does not see a failure result.
				base.OpenErrorBox(ex);
			}
			return r;

		}


		protected override Result InitialLoad()
		{
			Result result =  Result.Success;
			
			result += base.InitialLoad();
			if(result.IsSuccess)
			{
				// Get the current page so that we can reload the component if it has a status change
				string strCurrentPageName = GetCurrentPage();

				// On the detail page the refund amount defaults to the full overpayment total,
				// e.g. 125.00; the user may lower it, and OnFeeRefundDetailOverpaymentNext rejects
				// anything above that total.
				if (strCurrentPageName.CompareTo("BldgFeeRefundOverpayment.aspx") == 0)
				{
					// Make sure that we have an application
					IBuildingApplication bldgApp = (IBuildingApplication)this.CompList.GetByID(m_Bldg);
					IFeeTransaction cFeeTransaction = (IFeeTransaction)this.CompList.GetByID(m_FeeTransaction);
					if (bldgApp != null && cFeeTransaction != null)
					{
						// Pre-populate refund amount with the maximum allowable value.
						cFeeTransaction.Amount = bldgApp.Application.TotalOverpayments;
					}

					#region HideApprvalControl
					// One of two refund paths is removed from the navigation bar: with no approval
					// needed the Next button goes; otherwise the first button whose ID contains
					// "btnRefund" goes.
					NavigationBar oNBAppOverpaymentDetail = this.FindControl<NavigationBar>("nbBldgRefundOverpaymentDetail");
					if(oNBAppOverpaymentDetail != null)
					{
						var configContext = ServerApplication.ConfigContext;
						CDRConfig config = (CDRConfig)configContext.GetConfig("CDR");

						// The approval rule is read per product family of the application from the
						// "CDR" configuration; if that configuration is null the else branch runs
						// and the refund button is removed.
						if (config != null && !config.RefundOverpaymentsRequiresApproval(bldgApp.Application.CDRProductFamily)) 
						{
							// Defect 8354 - Issue 009838 - Hide the next button if the process does not require approval.
							int iNextChoice = oNBAppOverpaymentDetail.Items.FindButton(Button.PredefinedButtons.Next);					
							if(iNextChoice != -1)
							{
								oNBAppOverpaymentDetail.Items.RemoveAt(iNextChoice);
							}
						}
							// There is no need to show the supervisor approval button, if an approval is not required.
						else 
						{
							// Defect 8355 - Issue 009838 - Dynamically remove a button from the control.
							foreach(Button oButton in oNBAppOverpaymentDetail.Items)
							{
								// The loop stops after the first match, so enumeration does not
								// continue over the collection it just changed.
								if(oButton.ID != null && oButton.ID.Contains("btnRefund"))
								{
									oNBAppOverpaymentDetail.Items.Remove(oButton);
									break;
								}
							}
						}
					}

					#endregion
				}
				// The overpayment total is saved here, before any refund is made, so the receipt
				// shows the total as it was when the wizard began.
				if (strCurrentPageName.CompareTo("BldgFeeRefundOverpaymentApplicant.aspx") == 0)
				{
					ICommonApplication cBldgApp =  this.CompList.GetById<ICommonApplication>(m_Bldg); 

					this.SaveStateValue(m_SaveOverpayment, cBldgApp.Application.TotalOverpayments);

					if (cBldgApp != null)
					{
						#region Select Primary Applicant in Applicant List

						Grid oGrid = (Grid) this.FindControl("gApplicants");

						ICommonApplicant cApplicant;

						// The column toggle runs only when selecting the responsible account
						// holder succeeded, and its result is what InitialLoad returns.
						result = this.SelectAndGetResponsibleAccountHolder(cBldgApp, oGrid, out cApplicant);  
						if (result.IsSuccess)
						{
							result = this.ShowHideRespAccountHolderGridColumn(oGrid, cBldgApp.CommonApplicationType, PrimaryApplicantGridColumnId, RespAccountHolderGridColumnId);
						}
						#endregion
					}
				}
				if (strCurrentPageName.CompareTo("BldgFeeRefundOverpaymentReceipt.aspx") == 0)
				{


					// Reads the total captured on the applicant page as a decimal.
					decimal SaveOverpayment = (decimal)GetStateValue(m_SaveOverpayment);
					SetControlValue("lbOverpayAmt", SaveOverpayment.ToString());

					string bldAddrOnRefund = "";
					string bldCstmrOnRefund = "";

					// Billing path: the amount comes from the string saved at the detail step, the
					// transaction numbers and times come from ShowRefundDetails, and the name and
					// address come from the applicant stored in state.
					if (this.CurrentUser.HasPurchasedServerLicense(CDRBillingLicense))
					{
						SetControlValue("lbRefundAmt", (string)GetStateValue(m_ActOverpayment));

						string sSaveRefKey = (string)GetStateValue(m_SaveRefundKey);

						ShowRefundDetails (sSaveRefKey);

						int iApplicantKey = (int)GetStateValue(m_ApplicantKey);
						IApplicant cApplicant = ServerApplication.NewComponent("Welririx.CDR.Building.Applicant", null, this.CurrentUser) as IApplicant;

						cApplicant.ApplicantKey = iApplicantKey;

						result += cApplicant.LoadByKey();

						if (result.IsSuccess)
						{
							// Builds "First Middle. Last", adding the middle part only when it is
							// non-empty: "Ann", "B", "Lee" gives "Ann B. Lee"; with no middle name
							// it gives "Ann Lee".
							bldCstmrOnRefund = cApplicant.Contact.Identity.FirstName.ToString()+ " ";
							
							if (cApplicant.Contact.Identity.MiddleName.Length > 0)
							{
								bldCstmrOnRefund += cApplicant.Contact.Identity.MiddleName.ToString() + ". ";
							}
							bldCstmrOnRefund += cApplicant.Contact.Identity.LastName.ToString();

							// Each address line gets a newline only when non-empty, then city,
							// state with a comma and two spaces, and postal code: "1 Main St", "",
							// "Springfield", "IL", "62701" gives "1 Main St\nSpringfield IL,
							// 62701".
							bldAddrOnRefund += cApplicant.Contact.AddressLine1.ToString();
							if (cApplicant.Contact.AddressLine1.Length>0) 
							{					
								bldAddrOnRefund += "\n"; 
							}
						
							bldAddrOnRefund += cApplicant.Contact.AddressLine2.ToString();
							if (cApplicant.Contact.AddressLine2.Length > 0) 
							{
								bldAddrOnRefund += "\n";
							}
							bldAddrOnRefund += cApplicant.Contact.City.ToString() + " ";
							if (cApplicant.Contact.State.Length>0) 
							{
								bldAddrOnRefund += cApplicant.Contact.State.ToString()+ ",  ";
							}
							bldAddrOnRefund += cApplicant.Contact.PostalCode.ToString();
						}

					}
					else
					{
						// Without billing the key is one refund transaction number, loaded only
						// when above the default of 1.
						int iSaveRefKey =  (int)GetStateValue(m_SaveRefundKey);

						if (iSaveRefKey > 1)
						{
							IRefundTransaction cRefundTransaction = (IRefundTransaction)ServerApplication.NewComponent("Welririx.CDR.RefundTransaction", null, this.CurrentUser);
							if (cRefundTransaction != null)
							{
								cRefundTransaction.RefundTransactionNumber = iSaveRefKey;
								result += cRefundTransaction.LoadByKey();

								if (result.IsSuccess)
								{
									SetControlValue("lbRefundAmt", cRefundTransaction.RefundAmount.ToString());

									SetControlValue("lbTransNo", cRefundTransaction.RefundTransactionNumber.ToString());
									SetControlValue("lbTransDateTime", cRefundTransaction.TransactionDateTime.ToString());
								}


								// The contact is loaded only for keys above 1; its result replaces
								// rather than adds to the earlier result, and the name and address
								// are built the same way as in the billing path.
								if (cRefundTransaction.Contact != null && cRefundTransaction.Contact.ContactKey > 1)
								{
									result = cRefundTransaction.Contact.LoadByKey();
									
									if (result.IsSuccess) 
									{
										bldCstmrOnRefund = cRefundTransaction.Contact.Identity.FirstName.ToString()+ " ";
							
										if (cRefundTransaction.Contact.Identity.MiddleName.Length > 0)
										{
											bldCstmrOnRefund += cRefundTransaction.Contact.Identity.MiddleName.ToString() + ". ";
										}
										bldCstmrOnRefund += cRefundTransaction.Contact.Identity.LastName.ToString();

										bldAddrOnRefund += cRefundTransaction.Contact.AddressLine1.ToString();
										if (cRefundTransaction.Contact.AddressLine1.Length>0) 
										{					
											bldAddrOnRefund += "\n"; 
										}
						
										bldAddrOnRefund += cRefundTransaction.Contact.AddressLine2.ToString();
										if (cRefundTransaction.Contact.AddressLine2.Length > 0) 
										{
											bldAddrOnRefund += "\n";
										}
										bldAddrOnRefund += cRefundTransaction.Contact.City.ToString() + " ";
										if (cRefundTransaction.Contact.State.Length>0) 
										{
											bldAddrOnRefund += cRefundTransaction.Contact.State.ToString()+ ",  ";
										}
										bldAddrOnRefund += cRefundTransaction.Contact.PostalCode.ToString();
									}
								}
							}
					
						}
	
					}

					// The customer label is set, with a trailing newline, only when a name was
					// built; the address label is set even when the address is empty.
					Label bldCstmr = (Label) this.FindControl("lbCustomer");

					if (bldCstmr != null && bldCstmrOnRefund.Length > 0)
					{
						
						bldCstmr.Text = bldCstmrOnRefund + "\n";
					}
					Label bldDisp = (Label) this.FindControl("lbAddr");

					if (bldDisp != null)
					{
						bldDisp.Text = bldAddrOnRefund;
					}

				}
			}
			return result;

		}

		public override Result InitView(Object objKey)
		{
			Result result = Result.Success;
			try
			{
				// objKey must be a boxed int; any other type throws here and is shown through the
				// error box.
				int iBuildingApplicationKey = (int)objKey;

				IBuildingApplication bldgApp = (IBuildingApplication)this.CompList.GetByID(m_Bldg);
				bldgApp.BuildingApplicationKey = iBuildingApplicationKey;
				result = bldgApp.LoadByKey();
				if (result.IsSuccess)
				{
					// The applicant page opens in an 800 by 636 window and becomes the first entry
					// of the navigation stack.
					result=this.OpenWindow(this.PagePath + "/BldgFeeRefundOverpaymentApplicant.aspx", 800,636);//Defect 11138
					this.AddCurrentPage("BldgFeeRefundOverpaymentApplicant.aspx");
				}
				
			}
			catch(Exception ex)
			{
				base.OpenErrorBox(ex);
			}
			return result;
		}


		#region Private Methods
		/// <summary>
		/// Shows the number and date of the billing refund transactions on the receipt
		/// </summary>
		/// <param name="sRefundKeys">The billing refund transaction numbers, separated by commas</param>
		private void ShowRefundDetails(string sRefundKeys)
		{
			string sTransNo = "";
			string sTransDateTime = "";

			foreach (string sRefundKey in sRefundKeys.Split(','))
			{
				Welririx.Billing.IDepositTransaction cDepositTransaction = ServerApplication.NewComponent("Welririx.Billing.DepositTransaction", null, this.CurrentUser) as Welririx.Billing.IDepositTransaction;
				if (cDepositTransaction != null && sRefundKey.Length > 0)
				{
					cDepositTransaction.DepositTransactionNumber = Convert.ToInt64(sRefundKey);
					if (cDepositTransaction.Load().IsSuccess)
					{
						sTransNo += (sTransNo.Length > 0 ? ", " : "") + cDepositTransaction.DepositTransactionNumber.ToString();
						sTransDateTime += (sTransDateTime.Length > 0 ? ", " : "") + cDepositTransaction.TransactionDateTime.ToString();
					}
				}
			}

			SetControlValue("lbTransNo", sTransNo);
			SetControlValue("lbTransDateTime", sTransDateTime);
		}

		/// <summary>
		/// Adds a navigation page to the navigation stack
		/// </summary>
		/// <param name="sCurrentPageUrl"></param>
		private void AddCurrentPage(string sCurrentPageUrl)
		{
			// Only the file name is pushed; callers prefix PagePath when navigating.
			Stack thisStack =  (Stack)this.GetStateValue(m_PageNav);
			if (thisStack != null)
			{
				thisStack.Push(sCurrentPageUrl);
			}
		}


		/// <summary>
		/// Returns the previous page from the page stack
		/// </summary>
		/// <returns></returns>
		private string GetPreviousPage()
		{
			string sPageUrl = "";

			Stack thisStack =  (Stack)this.GetStateValue(m_PageNav);
			if (thisStack != null)
			{
				// Pop drops the current page and Peek returns the one before it, which stays on
				// top: [Applicant, Detail, Supervisor] returns Detail and leaves [Applicant,
				// Detail].
				thisStack.Pop();
				sPageUrl = (string) thisStack.Peek();
			}
			return sPageUrl;
		}


		/// <summary>
		/// Returns the current page from the page stack
		/// </summary>
		/// <returns></returns>
		private string GetCurrentPage()
		{
			string sPageUrl = "";

		    Stack thisStack =  (Stack)this.GetStateValue(m_PageNav);
			if (thisStack != null)
			{
				// Peek leaves the stack unchanged.
				sPageUrl = (string) thisStack.Peek();
			}
			return sPageUrl;
		}

		#endregion //Private Methods

		#region Page_Refund Overpayment Detail

		public Result OnRefundOverpaymentClose()
		{
			// Components are dropped before the view closes.
			this.CompList.Clear();

			return CloseView(true);
		}


		public void OnFeeRefundPrevious()
		{
			string sPreviousPage="";
			string sViewPageUrl ="";

			sPreviousPage = this.GetPreviousPage();

			// An empty name leaves the current view in place.
			if (sPreviousPage.Length > 0)
			{

				sViewPageUrl = PagePath + "/" + sPreviousPage;
				this.SetViewPage(sViewPageUrl);
			}
		}


		public Result OnRefundOverpaymentApplicantNext()
		{
			Result result = Result.Success;

			result = GetSelectedApplicant();

			// Any result other than NoDataFound moves on; with no selection the message is shown
			// and the view stays.
			if (result.Code!= Result.NoDataFound.Code)
			{
				this.SetViewPage(this.PagePath + "/BldgFeeRefundOverpayment.aspx");
				this.AddCurrentPage("BldgFeeRefundOverpayment.aspx");
			}

			return result;
		}


		public Result OnFeeRefundDetailOverpaymentNext()
		{
			Result result = Result.Success;

			if(this.ValidatePageControls())
			{
				#region Get Amount and Refund Amount 

				IBuildingApplication bldgApp = (IBuildingApplication)this.CompList.GetByID(m_Bldg);
				IFeeTransaction cFeeTransaction = (IFeeTransaction)this.CompList.GetByID(m_FeeTransaction);

				if (cFeeTransaction != null && bldgApp != null)
				{
					// Accepts amounts from 0.001 up to the overpayment total: with a total of
					// 125.00, 130 and 0 are rejected and 0.01 is accepted. A rejection returns
					// Success so the page stays with the message.
					if(cFeeTransaction.Amount > bldgApp.Application.TotalOverpayments || cFeeTransaction.Amount < 0.001m)
					{
						SetValidationMessage("ebRefundAmt", "Invalid refund amount");
						return result;
					}
				}
				#endregion

				// Stored as a string because the billing receipt reads this key back as a string.
				this.SaveStateValue(m_ActOverpayment, cFeeTransaction.Amount.ToString());

				var configContext = ServerApplication.ConfigContext;
				CDRConfig config = (CDRConfig)configContext.GetConfig("CDR");

				// Without required approval the refund runs at once with the supervisor approval
				// component as it stands, and no credentials are checked.
				if(config != null && !config.RefundOverpaymentsRequiresApproval(bldgApp.Application.CDRProductFamily)) 
				{
					// Security is not required, so we can move on to next step.
					ISupervisorApproval cSupervisorApproval = (ISupervisorApproval)this.CompList.GetByID(m_SupervisorApproval);
					result = this.PerformTheRefund(cSupervisorApproval);

				}
				else 
				{
					// Supervisor admin required, so got to next screen.
					this.SetViewPage(this.PagePath + "/BldgFeeRefundSupervisor.aspx");
					this.AddCurrentPage("BldgFeeRefundSupervisor.aspx");
				}
			}

			return result;
		}

		public Result OnFeeRefund()
		{
			Result result = Result.Success;

			bool bValidateOk = true;

			if(this.ValidatePageControls())
			{
				ISupervisorApproval cSupervisorApproval = (ISupervisorApproval)this.CompList.GetByID(m_SupervisorApproval);
				if(cSupervisorApproval != null)
				{
					IBuildingApplication bldgApp = (IBuildingApplication)this.CompList.GetByID(m_Bldg);
					var configContext = ServerApplication.ConfigContext;
					CDRConfig config = (CDRConfig)configContext.GetConfig("CDR");
					// Approval counts as required when the configuration or the application is
					// missing.
					bool bApprovalRequired = config == null || bldgApp == null || config.RefundOverpaymentsRequiresApproval(bldgApp.Application.CDRProductFamily);

					// A user name counts as given when it is non-empty and not a single space.
					bool bHasUserName = cSupervisorApproval.Supervisor.UserName.Length > 0 && cSupervisorApproval.Supervisor.UserName.CompareTo(" ") != 0;
					if (bApprovalRequired && !bHasUserName)
					{
						SetValidationMessage("ebUserName", "Supervisor user name is required");
						bValidateOk = false;
					}

					// Credentials are checked whenever a user name is given, even if approval is
					// not required: the supervisor must load, be a supervisor employee, and match
					// the entered password.
					if (bValidateOk && bHasUserName)
					{
						#region Validate Supervisor User Name

						result = cSupervisorApproval.Supervisor.Load();
						if(result.IsSuccess)
						{
							if (!cSupervisorApproval.Supervisor.Employee.IsSupervisor) 
							{
								SetValidationMessage("ebUserName", "This user name does not belong to a supervisor");
								bValidateOk = false;
							}
							else
							{
								IAccessUser emp = (IAccessUser)ServerApplication.NewComponent("Welririx.Core.AccessControl.AccessUser", null, this.CurrentUser);
								if (emp != null)
								{
									string sEnteredPassword = "";
									sEnteredPassword = (string)GetControlValue("ebPassword");
									emp.UserName = cSupervisorApproval.Supervisor.UserName;
									emp.Load();
									bool bPasswordMatch = true;
									// bPasswordMatch starts true, so if ComparePassword fails the
									// result fails and the refund is skipped without a password
									// message.
									result += emp.ComparePassword(sEnteredPassword, ref bPasswordMatch);
									if(result.IsSuccess && !bPasswordMatch)
									{
										SetValidationMessage("ebPassword", "Invalid Password");
										bValidateOk = false;
									}
								}
							}
						}
						#endregion //Validate Supervisor Name and Password

					}

					// The refund runs only when every load succeeded and no validation message was
					// set.
					if (result.IsSuccess)
					{
						if (bValidateOk)
						{
							result = this.PerformTheRefund(cSupervisorApproval);
						}
					}
				}
			}

			return result;
		}

		private Result PerformTheRefund(ISupervisorApproval supervisorApproval)
		{
			Result result = Result.Success;

			IBuildingApplication bldgApp = (IBuildingApplication)this.CompList.GetByID(m_Bldg);
			IFeeTransaction cFeeTransaction = (IFeeTransaction)this.CompList.GetByID(m_FeeTransaction);
			IFee cFee = (IFee)this.CompList.GetByID(m_Fee);

			IApplicant cApplicant = (IApplicant)ServerApplication.NewComponent("Welririx.CDR.Building.Applicant", null, this.CurrentUser);
			IRefundTransaction cRefundTransaction = (IRefundTransaction)ServerApplication.NewComponent("Welririx.CDR.RefundTransaction", null, this.CurrentUser);

			// Links the fee transaction and the approval to the loaded application, and the
			// applicant to the key chosen on the applicant page.
			cFeeTransaction.Application.ApplicationKey = bldgApp.Application.ApplicationKey;

			supervisorApproval.BuildingApplication = bldgApp;

			cApplicant.ApplicantKey = (int)this.GetStateValue(m_ApplicantKey);

			// RefundOverpayments fills cRefundTransaction through the ref parameter; its number is
			// used below when billing is not licensed.
			result =  bldgApp.RefundOverpayments(ref cRefundTransaction, cApplicant, cFeeTransaction, supervisorApproval); 

			if (result.IsSuccess)
			{
				// The saved key is what the receipt reads: billing refund keys with the license,
				// otherwise the single transaction number.
				if (this.CurrentUser.HasPurchasedServerLicense(CDRBillingLicense))
				{
					this.SaveStateValue(m_SaveRefundKey, bldgApp.Application.RefundKeysBilling);
				}
				else
				{
					this.SaveStateValue(m_SaveRefundKey, cRefundTransaction.RefundTransactionNumber);
				}
				this.SetViewPage(this.PagePath + "/BldgFeeRefundOverpaymentReceipt.aspx");
				this.AddCurrentPage("BldgFeeRefundOverpaymentReceipt.aspx");
			}
			else if (result.Code == ErrorNoLineItemSetupAssociatedCode || result.Code == ErrorNoBillTypeDefinedCode || result.Code == ActAppApprovalLevelNotSetCode || result.Code == ActAppNoApprovalLevelCode || result.Code == ActAppApprovalAmountsAreZeroCode || result.Code == SetupErrorFeeApprovalNotDFCode || result.Code == ErrorAdjTypeNoDefaultAdjSetupCode)
			{
				string strMsg = "Overpayment approval not allowed";
	
				if (result.Code == ActAppApprovalLevelNotSetCode)
				{
					strMsg += " - Approval level not set.";
				}
				else if (result.Code == ActAppNoApprovalLevelCode)
				{
					strMsg += " - No Approval level.";
				}
				else if (result.Code == ActAppApprovalAmountsAreZeroCode)
				{
					strMsg += " - Approval amounts are all zero.";
				}
				else if (result.Code == SetupErrorFeeApprovalNotDFCode)
				{
					strMsg += " - Approval setup not defined.";
				}
				else if (result.Code == ErrorNoLineItemSetupAssociatedCode)
				{
					strMsg += " - No line item setup associated.";
				}
				else if (result.Code == ErrorNoBillTypeDefinedCode)
				{
					strMsg += " - No bill type defined.";
				}
				else if (result.Code == ErrorAdjTypeNoDefaultAdjSetupCode)
				{
					strMsg += " - No default adjustment setup.";
				}

				// The message box result replaces the failure result returned to the caller.
				result = base.OpenMessageBox(strMsg);
			}

			return result;
		}

		#endregion //Page_ Refund Overpayment Detail

		#region Private methods


		/// <summary>
		/// gets the selected primary applicant from the grid
		/// </summary>
		/// <returns></returns>
		private Result GetSelectedApplicant()
		{
			Result result = Result.Success;

			string gridName = "gApplicants";

			if(gridName != null)
			{
				// If the grid state is missing, Success is returned and the applicant key is left
				// as it was.
				GridState oCollectionInfo = GetControlValue(gridName) as GridState;

				if(oCollectionInfo != null)
				{
					if(oCollectionInfo.SelectedRows.Count > 0)
					{
						foreach(GridState.GridRow oGridRow in oCollectionInfo.SelectedRows)
						{
						
							foreach(GridState.GridCell oGridCell in oGridRow.Cells)
							{
								// Each cell bound to "ApplicantKey" is parsed as an int and saved;
								// with several selected rows the last one wins, and a non-numeric
								// value throws.
								if(oGridCell.Column.ID != null
									&& oGridCell.Column.Bind.CompareTo(m_ApplicantKey)==0) 
								{
									int selectedApplicant =	int.Parse(oGridCell.Value.ToString());					
									this.SaveStateValue(m_ApplicantKey ,selectedApplicant);
								}
							}
						}
					}
					else
					{
						// With no selection the key falls back to 1 and NoDataFound keeps the
						// wizard on the applicant page.
						base.OpenMessageBox("There is no selected applicant");
						
						this.SaveStateValue(m_ApplicantKey ,1);
						result = Result.NoDataFound;
					}
				}
			}

			return result;

		}

		#endregion //Private methods
		
	}
}
