/*
 * Runs a multi-page fee payment flow for one building application. A main page lists unpaid
 * regular fees, at-cost fees, applicants and pending payments, and modal detail pages create or
 * edit one payment at a time. Whether the billing server license is held decides, at nearly every
 * step, whether the working payment in CompList is a fee payment with an enum method or a billing
 * payment with an upper-case string method. Selected fees, pending payments and running totals
 * live in fields and state keys kept between calls, and a stack of page names in state tells
 * InitialLoad which page is loading. Payments reach the building application only in
 * OnFeePaymentSave, which wraps applying them, the update and the state advance in one
 * transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.CDR;
using Welririx.CDR;
using Welririx.Billing;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDRCommonApplet;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Holds the fee payment workflow for one building application. The fields below are restored
	/// by RetrieveStateSettings and written back by SaveStateSettings, so a new field needs a
	/// matching key in both methods and in CleanUpStateSettings.
	/// </summary>
	public class BldgFeePayApplet : CDRFeePayAppletBase
	{
		/// <summary>
		/// IDs of the two applicant grid columns that InitialLoad passes to
		/// ShowHideRespAccountHolderGridColumn, together with the application type.
		/// </summary>
		private const string PrimaryApplicantGridColumnId = "gcPrimaryApplicant";
		private const string RespAccountHolderGridColumnId = "gcRespAccountHolder";

		//Contant component ids
		private const string m_APBLDG = "BuildingApplication";		
		/// <summary>
		/// IDs under which components sit in CompList. The FeePayment ID holds a fee payment object
		/// without the billing server license and a billing payment object with it, so every reader
		/// casts according to the same license check.
		/// </summary>
		private const string m_APPL = "Applicant";
		private const string m_FEE = "Fee";
		private const string m_FEEPAYMENT = "FeePayment";
		/// <summary>
		/// Keys for values kept in applet state. The applicant and contact keys use 1 for no
		/// selection, as does the escrow account ID after a failed choice; the payment key is a
		/// counter seeded at 1.
		/// </summary>
		private const string m_PAGENAV = "PageNav";
		private const string m_TotalFees = "TotalFees";
		private const string m_PaymentKey = "PaymentKey";
		private const string m_ApplicantKey = "ApplicantKey";
		private const string m_ApplicantKey_old = "ApplicantKey_old";
		private const string m_ContactKey = "ContactKey";
		private const string m_ContactKey_old = "ContactKey_old";
		private const string m_EscrowAccountID = "EscrowAccountID";
		private const string m_EscrowMinimumBalance = "EscrowMinimumBalance";
		private const string m_EscrowAvailableBalance = "EscrowAvailableBalance";
		private const string m_EscrowCurrentBalance = "EScrowCurrentBalance";
		private const string m_EscrowAccountCollection = "EscrowAccountCollection";
		private const string m_SupervisorApproval = "SupervisorApproval";
		/// <summary>
		/// State key for the pending payment list. Several methods read the payments through this
		/// key rather than through m_AllPaymentList, which is why the delete paths save the list
		/// under it right after removing an entry.
		/// </summary>
		private const string m_AllPayments = "AllPayments";
		private const string m_SrcBudgetFees = "SrcBudgetFees";
		private const string m_AllSrcBudgetFees = "AllSrcBudgetFees";
		private const string m_AllSelectedFees = "AllSelectedFees";
		private const string m_SrcBgtNo = "SourceBugetPayments";
		private const string m_Action = "Action";
		/// <summary>
		/// Holds the balance computed by SetTotalFields. ConfirmPayment,
		/// OnFeeBillingPaymentPriorSave and the detail-page branches of InitialLoad read it.
		/// </summary>
		private const string m_BalanceAmt = "BalanceAmt";
		/// <summary>
		/// Set to true once any selected fee has a negative total. SaveRegularPayments then applies
		/// payments even when none were entered.
		/// </summary>
		private const string m_DiscountCheck = "DiscountCheck";
		private const string m_TotalAtCostFees = "TotalAtCostFees";
		private const string m_AllAtCostFees = "AllAtCostFees";

		//Member variables
		private ComponentList m_AllPaymentList;
		private ComponentList m_SrcBudgetFeesList;
		private ComponentList m_AllSrcBudgetFeesList;
		/// <summary>
		/// Fees picked in the fee grid, keyed by the application fee key as a string.
		/// GetSelectedFees and GetSelectedFeesBilling rebuild it from scratch on each selection
		/// change, and ApplyRegularPayments receives it.
		/// </summary>
		private ComponentList m_AllSelectedFeesList;
		/// <summary>
		/// Sum of element 4 of the balance array for each fee counted into m_AllSelectedFeesList.
		/// SetTotalFields shows this sum and builds the balance from it.
		/// </summary>
		private decimal m_TotalSelectedFees;
		/// <summary>
		/// Amounts that GetSourceBudgetNumberFeesTotal adds up and negates; SetDefaultValues
		/// creates it empty.
		/// </summary>
		private Hashtable m_SrcBgtNoHashTable;
		/// <summary>
		/// At-cost counterpart of m_TotalSelectedFees, rebuilt by GetSelectedAtCostFees and shown
		/// in its own box.
		/// </summary>
		private decimal m_TotalSelectedAtCostFees;
		/// <summary>
		/// At-cost fees picked in their grid, keyed by fee key. SaveRegularPayments pays them from
		/// deposits.
		/// </summary>
		private ComponentList m_AllAtCostFeesList;

		public BldgFeePayApplet()
		{
		}

		/// <summary>
		/// Restores the fields under the same keys SaveStateSettings writes. The decimal casts
		/// unbox the stored value, so they need an earlier SaveStateSettings; a null stored value
		/// makes the unboxing throw.
		/// </summary>
		protected override Result RetrieveStateSettings() 
		{
			Result result = base.RetrieveStateSettings();			
			m_TotalSelectedFees = (decimal) GetStateValue(m_TotalFees);
			m_SrcBgtNoHashTable = (Hashtable) GetStateValue(m_SrcBgtNo);			
			m_AllPaymentList = (ComponentList) GetStateValue(m_AllPayments);
			m_SrcBudgetFeesList = (ComponentList) GetStateValue(m_SrcBudgetFees);
			m_AllSrcBudgetFeesList = (ComponentList) GetStateValue(m_AllSrcBudgetFees);
			m_AllSelectedFeesList = (ComponentList) GetStateValue(m_AllSelectedFees);			
			m_TotalSelectedAtCostFees = (decimal) GetStateValue(m_TotalAtCostFees);
			m_AllAtCostFeesList = (ComponentList) GetStateValue(m_AllAtCostFees);
			return result;
		}
		
		/// <summary>
		/// Writes every field back to state after the base class has saved its own values. A field
		/// left out here would not keep the value the methods set in memory.
		/// </summary>
		protected override void SaveStateSettings(bool final) 
		{
			base.SaveStateSettings(final);
			SaveStateValue(m_TotalFees, m_TotalSelectedFees);
			SaveStateValue(m_SrcBgtNo, m_SrcBgtNoHashTable );
			SaveStateValue(m_AllPayments, m_AllPaymentList);
			SaveStateValue(m_SrcBudgetFees,m_SrcBudgetFeesList);
			SaveStateValue(m_AllSrcBudgetFees,m_AllSrcBudgetFeesList);
			SaveStateValue(m_AllSelectedFees,m_AllSelectedFeesList);
			SaveStateValue(m_TotalAtCostFees, m_TotalSelectedAtCostFees);
			SaveStateValue(m_AllAtCostFees, m_AllAtCostFeesList);
		}

		/// <summary>
		/// Removes every key this class writes. This includes keys written only through direct
		/// SaveStateValue calls, such as the page stack, the applicant and contact keys, the action
		/// and the escrow balances.
		/// </summary>
		protected override void CleanUpStateSettings() 
		{
			base.CleanUpStateSettings();
			ClearStateValue(m_PAGENAV);
			ClearStateValue(m_TotalFees);
			ClearStateValue(m_SrcBgtNo);
			ClearStateValue(m_AllPayments);
			ClearStateValue(m_PaymentKey);
			ClearStateValue(m_ApplicantKey);
			ClearStateValue(m_SrcBudgetFees);
			ClearStateValue(m_AllSrcBudgetFees);
			ClearStateValue(m_AllSelectedFees);
			ClearStateValue(m_Action);
			ClearStateValue(m_BalanceAmt);
			ClearStateValue(m_DiscountCheck);
			ClearStateValue(m_EscrowAccountID);
			ClearStateValue(m_EscrowAvailableBalance);
			ClearStateValue(m_EscrowMinimumBalance);
			ClearStateValue(m_EscrowCurrentBalance);
			ClearStateValue(m_ContactKey);
			ClearStateValue(m_ContactKey_old);
			ClearStateValue(m_ApplicantKey_old);
			ClearStateValue(m_TotalAtCostFees);
			ClearStateValue(m_AllAtCostFees);
		}

		/// <summary>
		/// Seeds state and builds a fresh component list: an empty page stack, the discount flag at
		/// false, the payment counter and the applicant and contact keys at 1, then the base
		/// defaults, then one component per ID. Exceptions show in an error box, and the base
		/// call's result, or Success, is returned.
		/// </summary>
		protected override Result SetDefaultValues()
		{	
			Result result = Result.Success;

			try
			{
				Stack stackPageNav = new Stack();
				if(null != stackPageNav)
					SaveStateValue(m_PAGENAV,stackPageNav);
				m_SrcBgtNoHashTable = new Hashtable();
				SaveStateValue(m_DiscountCheck,false);
				m_AllPaymentList = new ComponentList(CurrentUser);
				// Each new payment takes this counter plus one as its key, so the first payment
				// saved gets key 2 and each later one the next number.
				SaveStateValue(m_PaymentKey,1);
				SaveStateValue(m_ContactKey_old,1);				
				SaveStateValue(m_ContactKey,1);
				SaveStateValue(m_ApplicantKey_old,1);
				SaveStateValue(m_ApplicantKey,1);
				// The base defaults run after the seeds above and before CompList is cleared, so
				// anything the base class put into CompList is dropped again below.
				result = base.SetDefaultValues();
				if( null != CompList )
				{
					CompList.Clear();
				}
				
				// Added right after the clear, so the list starts with a new building application.
				// The GetByID checks below then find nothing and add each component.
				CompList.Add(NewComponent("Welririx.CDR.Building.BuildingApplication", Context.CurrentUser), m_APBLDG);		
				
				if (null == CompList.GetByID(m_APPL))
				{
					IApplicant applicant = (IApplicant)ServerApplication.NewComponent("Welririx.CDR.Building.Applicant", null, CurrentUser);
					if(null != applicant)
					{
						CompList.Add(applicant, m_APPL);
					}
				}

				if(null == CompList.GetByID(m_EscrowAccountCollection))
				{
					IEscrowAccountCollection newColl = (IEscrowAccountCollection)ServerApplication.NewComponent("Welririx.Resources.EscrowAccountCollection", null, CurrentUser);
					if(null != newColl)
					{
						CompList.Add(newColl, m_EscrowAccountCollection);
					}
				}

				if (null == CompList.GetByID(m_FEE))
				{
					IFee fee = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser);
					if(null != fee)
					{
						CompList.Add(fee,m_FEE);
					}
				}

				// The same component ID gets a fee payment object when the billing server license
				// is missing and a billing payment object when it is held. Every later cast of
				// m_FEEPAYMENT follows the same test.
				if (null == CompList.GetByID(m_FEEPAYMENT))
				{
					if (!(CurrentUser.HasPurchasedServerLicense("CDR Billing")))
					{
						IFeePayment feePayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
						if(null != feePayment)
						{
							CompList.Add(feePayment,m_FEEPAYMENT);
						}
					}
					else
					{
						IPayment payment = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser);
						if(null != payment)
						{
							CompList.Add(payment,m_FEEPAYMENT);
						}
					}
				}

				if (null == CompList.GetByID(m_SupervisorApproval))
				{
					ISupervisorApproval supApproval = (ISupervisorApproval)ServerApplication.NewComponent("Welririx.CDR.Building.SupervisorApproval", null, CurrentUser);
					if(null != supApproval)
					{
						CompList.Add(supApproval,m_SupervisorApproval);
					}
				}
								
				// Created here so that the first SaveStateSettings stores real lists and
				// RetrieveStateSettings later finds them.
				m_AllSelectedFeesList = new ComponentList(CurrentUser);
				m_AllSrcBudgetFeesList = new ComponentList(CurrentUser);
				m_SrcBudgetFeesList = new ComponentList(CurrentUser);
				m_AllAtCostFeesList = new ComponentList(CurrentUser);
			}
			catch(Exception exp)
			{
				OpenErrorBox(exp);
			}
			return result;
		}

		/// <summary>
		/// Runs the base load, then acts on the page name at the top of the navigation stack. The
		/// main page gets its grids, applicant selection and totals. The two detail pages get their
		/// working payment prefilled and the view for its method swapped in. A name matching none
		/// of the three does nothing more.
		/// </summary>
		protected override Result InitialLoad()
		{			
			Result result = Result.Success;			

			result = result + base.InitialLoad();			

			if (result.IsSuccess)
			{
				string strCurrentPage = GetCurrentPage();
				if (strCurrentPage.CompareTo("BldgFeePayment.aspx") == 0)
				{
					// Fees load first. The applicant step below runs only if they loaded, but the
					// payment grid and the totals are filled either way.
					result = LoadFees();
					if (result.IsSuccess)
					{
						ICommonApplication buildingApplication = CompList.GetById<ICommonApplication>(m_APBLDG);
						var gApplicants = FindControl("gApplicants") as Grid;

						if (null != buildingApplication)
						{
							ICommonApplicant responsibleAccountHolder;
							// Picks the responsible account holder in the applicant grid. When one
							// exists, its applicant and contact keys replace the seeded 1 values,
							// and GetSelectedApplicant later compares against them.
							result = SelectAndGetResponsibleAccountHolder(buildingApplication, gApplicants, out responsibleAccountHolder);
							
							if (result.IsSuccess)
							{
								if (null != responsibleAccountHolder)
								{
									SaveStateValue(m_ApplicantKey, ((responsibleAccountHolder as IApplicant)).ApplicantKey);
									SaveStateValue(m_ContactKey, ((responsibleAccountHolder as IApplicant)).Contact.ContactKey);
								}

								result = ShowHideRespAccountHolderGridColumn(gApplicants, buildingApplication.CommonApplicationType,
									PrimaryApplicantGridColumnId, RespAccountHolderGridColumnId);
							}
						}
					}

					// Only the billing path adds the hidden account columns to the fee grids.
					if(!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
					{
						LoadPaymentGrid();
					}
					else
					{
						LoadBillingPaymentGrid();
						AddAccountGridColumns();
					}

					SetTotalFields();  
				}
				else if (strCurrentPage.CompareTo("BldgFeePaymentDetail.aspx") == 0)
				{
					IFeePayment feePayment = (IFeePayment) CompList.GetByID(m_FEEPAYMENT);
					if(null != feePayment)
					{
						string action = (string) GetStateValue(m_Action);
						if(action.CompareTo("AddPayment") == 0)
						{
							decimal mBalanceAmt = 0.0M;
							mBalanceAmt = (decimal) GetStateValue(m_BalanceAmt);
							if(mBalanceAmt > 0)
							{
								feePayment.PaymentAmount = (decimal) GetStateValue(m_BalanceAmt);  
							}
						
							// A year of 1 or less means the date is still DateTime.MinValue, so
							// the payment date is set to the server's current date.
							if(feePayment.PaymentDateTime.Year <= 1) // = default date
							{
								feePayment.PaymentDateTime = ServerApplication.GetDateNow();
							}
						}
						// Swaps in the control for the prefilled or copied method, so an escrow
						// default from OnFeePaymentAddRow opens on the escrow view.
						OnPaymentMethodSelect();
					}
				}
				else if (strCurrentPage.CompareTo("BldgFeePaymentDetailBilling.aspx") == 0)
				{
					// Same prefill for the billing payment, which uses Amount and ReceivedDateTime
					// instead of PaymentAmount and PaymentDateTime.
					IPayment objPayment = (IPayment) CompList.GetByID(m_FEEPAYMENT);
					if(null != objPayment)
					{
						string action = (string) GetStateValue(m_Action);
						if (action.CompareTo("AddPayment") == 0)
						{
							decimal mBalanceAmt = 0.0M;
							mBalanceAmt = (decimal) GetStateValue(m_BalanceAmt);
							if(mBalanceAmt > 0)
							{
								objPayment.Amount = (decimal) GetStateValue(m_BalanceAmt);  
							}
						
							if(objPayment.ReceivedDateTime.Year <= 1) // = default date
							{
								objPayment.ReceivedDateTime = ServerApplication.GetDateNow();
							}
						}
						OnPaymentMethodSelectBilling();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Adds two hidden columns to each fee grid that is present: the fee's account key, and the
		/// account number, whose zoom opens the account viewer with the value of the key column.
		/// Each ZoomColumn must name the key column of the same grid.
		/// </summary>
		private void AddAccountGridColumns()
		{
			Grid gFeePayGrid = (Grid)FindControl("gFeePayGrid");
			if(null != gFeePayGrid)
			{
				GridColumn accountKeyCol = new GridColumn("gcFeeAccountKey", "Account Key", "Fee.AccountKey");
				accountKeyCol.ID = "gcFeeAccountKey";
				accountKeyCol.DataType = DataType.Int;
				accountKeyCol.Format = EditBox.TextFormats.None;
				accountKeyCol.HideAlways = true;
				gFeePayGrid.Columns.Add(accountKeyCol);

				GridColumn accountNumCol = new GridColumn("gcACFeeAccountNumber", "Account #", "Account.Number");
				accountNumCol.DataType = DataType.String;
				accountNumCol.Format = EditBox.TextFormats.Text;
				accountNumCol.Zoom = "Welririx.Billing.AccountInformationViewerApplet";
				accountNumCol.ZoomColumn = "gcFeeAccountKey";
				accountNumCol.HideAlways = true;
				gFeePayGrid.Columns.Add(accountNumCol);
			}

			Grid gAtCostFees = (Grid)FindControl("gAtCostFees");
			if(null != gAtCostFees)
			{
				GridColumn accountKeyCol = new GridColumn("gcACFeeAccountKey", "Account Key", "Fee.AccountKey");
				accountKeyCol.DataType = DataType.Int;
				accountKeyCol.Format = EditBox.TextFormats.None;
				accountKeyCol.HideAlways = true;
				gAtCostFees.Columns.Add(accountKeyCol);

				GridColumn accountNumCol = new GridColumn("gcACFeeAccountNumber", "Account #", "Account.Number");
				accountNumCol.DataType = DataType.String;
				accountNumCol.Format = EditBox.TextFormats.Text;
				accountNumCol.Zoom = "Welririx.Billing.AccountInformationViewerApplet";
				accountNumCol.ZoomColumn = "gcACFeeAccountKey";
				accountNumCol.HideAlways = true;
				gAtCostFees.Columns.Add(accountNumCol);
			}
		}

		/// <summary>
		/// Entry point. It casts the key to int (a key of another type throws and lands in the
		/// error box), then loads the building application by that key. On success it opens the
		/// main page and pushes its name, so GetCurrentPage returns that name when InitialLoad runs
		/// for the page.
		/// </summary>
		public override Result InitView(object objKey)
		{
			Result result = Result.Success;
			try
			{
				int key = (int)objKey;
				IBuildingApplication buildingApplication = (IBuildingApplication)CompList.GetByID(m_APBLDG);  
				buildingApplication.BuildingApplicationKey = key; 
				result = buildingApplication.LoadByKey();  //Retreives all required infomation
				if (result.IsSuccess)
				{		
					result = OpenWindow(PagePath + "/BldgFeePayment.aspx", 950, 650 ); 
					AddCurrentPage("BldgFeePayment.aspx");
				}
			}
			catch(Exception exp)
			{
				OpenErrorBox(exp);
			}  
			return result; 		
		}

		/// <summary>
		/// Pushes a page name onto the navigation stack held in state. InitialLoad dispatches on
		/// the top entry, so each OpenWindow and OpenModalWindow call in this class is paired with
		/// a push of its page name.
		/// </summary>
		private void AddCurrentPage(string sCurrentPageUrl)
		{
			Stack stackPageNav = (Stack) GetStateValue(m_PAGENAV);
			if(null != stackPageNav)
				stackPageNav.Push(sCurrentPageUrl);
		}

		/// <summary>
		/// Drops the top entry and returns the one beneath it. Pop throws InvalidOperationException
		/// on an empty stack, and Peek throws when the pop has emptied it.
		/// </summary>
		private string GetPreviousPage()
		{
			string strPageUrl = "";
			Stack stackPageNav = (Stack) GetStateValue(m_PAGENAV);
			if(null != stackPageNav)
			{
				stackPageNav.Pop();
				strPageUrl = (string)stackPageNav.Peek();
			}
			return strPageUrl;
		}

		/// <summary>
		/// Returns the top page name without removing it, or an empty string when no stack is
		/// stored. An empty stored stack makes Peek throw.
		/// </summary>
		private string GetCurrentPage()
		{
			string strPageUrl = "";
			Stack stackPageNav = (Stack) GetStateValue(m_PAGENAV);
			if(null != stackPageNav)
				strPageUrl = (string) stackPageNav.Peek();
			return strPageUrl;
		}

		/// <summary>
		/// Clears the component list before closing the view with the Close action.
		/// </summary>
		public Result OnFeePayClose()
		{
			CompList.Clear();
			return CloseView(true,"Close");
		}

		/// <summary>
		/// Rebuilds the selected fees from the grid and recomputes every total field, since the
		/// balance depends on the fee total.
		/// </summary>
		public Result OnFeeSelect()
		{
			Result result = Result.Success;			
			GetSelectedFees();			
			SetTotalFields();			
			return result;
		}

		/// <summary>
		/// Refreshes the applicant keys from the grid and warns when the applicant changed while
		/// escrow payments are pending. Example: InitialLoad set the key to 57 and old is 1;
		/// choosing 63 makes GetSelectedApplicant store old 57 and current 63, the keys differ, and
		/// escrow payments trigger the prompt. If the current key was still 1, old stays 1, the
		/// block below copies 63 into it, the keys match, and this first choice does not prompt.
		/// </summary>
		public Result OngApplicantsSelect()
		{
			Result result = Result.Success;
			result = result + GetSelectedApplicant();

			if (!result.IsNoDataFound)
			{				
				// An old key still at 1 means no earlier applicant was recorded, so the current
				// selection becomes the baseline.
				if ((int)GetStateValue(m_ApplicantKey_old) == 1)
				{
					SaveStateValue(m_ContactKey_old, GetStateValue(m_ContactKey));
					SaveStateValue(m_ApplicantKey_old, GetStateValue(m_ApplicantKey));
				}
			}

			if (!result.IsNoDataFound)
			{
				if ((int)GetStateValue(m_ApplicantKey) != (int)GetStateValue(m_ApplicantKey_old))
				{					
					// A null or empty list means there is nothing to warn about.
					ComponentList allSelectedPayments =  (ComponentList) GetStateValue(m_AllPayments);
					if(null != allSelectedPayments)
					{
						if (allSelectedPayments.Count > 0)
						{
							if(!CurrentUser.HasPurchasedServerLicense("CDR Billing")) 
							{
								foreach(object pyobj in allSelectedPayments)
								{
									IFeePayment feepayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
									DictionaryEntry de = (DictionaryEntry)pyobj;
									if(null != feepayment)
									{
										feepayment = (IFeePayment)de.Value;
										if (null != feepayment)
										{
											if (feepayment.PaymentMethod == ApplicationPaymentMethod.Escrow) 
											{
												// The break limits the prompt to one box however
												// many escrow payments exist. Its answer comes back
												// through OnApplicantChangeClosed.
												OpenMessageBox("Applicant has changed.All escrow payment related to previous applicant will be delete", CmdShowMessageBox.MessageBoxType.OkCancel, new EventDelegate(OnApplicantChangeClosed), CmdShowMessageBox.MessageBoxButton.OKCancelDefaultOK);
												break;
											}
										}
									}
								}
							}
							else
							{
								foreach(object pyobj in allSelectedPayments)
								{
									IPayment payment = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser);
									DictionaryEntry de = (DictionaryEntry)pyobj;
									if(null != payment)
									{
										payment = (IPayment)de.Value;
										if (null != payment)
										{
											// Billing payments carry the method as a string,
											// compared upper-cased so the case of the stored text
											// does not matter.
											if (payment.Method.ToUpper() == "ESCROW") 
											{
												OpenMessageBox("Applicant has changed.All escrow payment related to previous applicant will be delete", CmdShowMessageBox.MessageBoxType.OkCancel, new EventDelegate(OnApplicantChangeClosed), CmdShowMessageBox.MessageBoxButton.OKCancelDefaultOK);
												break;
											}
										}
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
		/// Handles the applicant-change prompt. OK removes every pending escrow payment. Any other
		/// button restores the previous applicant and contact keys and reselects that applicant's
		/// row, so the grid and state agree again. A call without arguments does nothing.
		/// </summary>
		public Result OnApplicantChangeClosed(params Object[]args)
		{
			Result result = Result.Success;

			string strArg = "";
			if ((args != null) && (args.Length > 0))
			{
				strArg = args[0].ToString();
				if (strArg == CmdShowMessageBox.MessageBoxButton.OKCancelOK.ToString())
				{
					result = result + DeleteEscrowAccount();
				}
				else
				{
					SaveStateValue(m_ContactKey, GetStateValue(m_ContactKey_old));
					SaveStateValue(m_ApplicantKey, GetStateValue(m_ApplicantKey_old));

					GridState gsApplicants  = GetControlValue("gApplicants") as GridState;
					if (gsApplicants != null)
					{						
						result = result + gsApplicants.SelectRowByKey((int)GetStateValue(m_ApplicantKey), true);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Starts a new payment. It replaces the working payment component with a fresh one, sets a
		/// default method and opens the matching detail page modally with the AddPayment action.
		/// Nothing happens unless the payment list exists and the application key is above 1. With
		/// an applicant chosen (key not 1), the applicant's escrow accounts are looked up, and any
		/// match makes escrow the default; otherwise cash is.
		/// </summary>
		public Result OnFeePaymentAddRow()
		{
			Result result = Result.Success;
			IBuildingApplication buildingApplication = (IBuildingApplication)CompList.GetByID(m_APBLDG);
			if(null != m_AllPaymentList && null != buildingApplication && buildingApplication.BuildingApplicationKey > 1)
			{
				int nApplicantKey = (int) GetStateValue(m_ApplicantKey);				
				DBOperativeCollection operativeList = new DBOperativeCollection();
				DBOperativeCollection holderOperativeList = new DBOperativeCollection();
				// The filters limit the escrow account load to accounts held by the chosen
				// applicant's contact. If the applicant fails to load they stay empty, and the
				// load below runs with empty filter lists.
				if(nApplicantKey != 1)
				{
					IApplicant objComponentApplicant = ServerApplication.NewComponent("Welririx.CDR.Building.Applicant", null, CurrentUser) as IApplicant;
					if (null != objComponentApplicant)
					{
						objComponentApplicant.ApplicantKey = nApplicantKey;
						result = result + objComponentApplicant.LoadByKey();
						if(result.IsSuccess)
						{   
							operativeList.Add(new IDOperativeByCommonID("Resources", "EscrowAccount"));
							holderOperativeList.Add(new IDOperativeByCommonID("Resources", "EscrowAccount.AccountHolder", ComparisonOperator.Equal, objComponentApplicant.Contact.ContactKey));
						}
					}
				}
				if(!CurrentUser.HasPurchasedServerLicense("CDR Billing")) 
				{
					IFeePayment feepayment = (IFeePayment) CompList.GetByID(m_FEEPAYMENT);
					if(null != feepayment)
					{  
						//empty data
						CompList.Remove(feepayment, m_FEEPAYMENT);
						// A new component replaces the old one under the same ID, so no values
						// from an earlier payment or edit carry into this one.
						feepayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
						if(null != feepayment)
						{
							CompList.Add(feepayment,m_FEEPAYMENT);
							if(nApplicantKey != 1)
							{
								IEscrowAccountCollection accountCol = (IEscrowAccountCollection)CompList.GetByID(m_EscrowAccountCollection);
								if(null != accountCol)
								{
									// Loads the escrow collection kept in CompList; a non-empty
									// result makes escrow the default method.
									result = accountCol.Load(operativeList,holderOperativeList);
									if(result.IsSuccess && accountCol.Count > 0)
									{
										feepayment.PaymentMethod = ApplicationPaymentMethod.Escrow;
										feepayment.Application.ApplicationKey = buildingApplication.Application.ApplicationKey;
										// InitialLoad on the detail page reads this action to
										// prefill the amount and the date.
										SaveStateValue(m_Action,"AddPayment");
										result = OpenModalWindow(PagePath + "/BldgFeePaymentDetail.aspx", 600, 406, "Create Fee Payment"); 
										AddCurrentPage("BldgFeePaymentDetail.aspx");
										// Returning here skips the cash default below.
										return result;
									}
								}
							}
							feepayment.PaymentMethod = ApplicationPaymentMethod.Cash;
							feepayment.Application.ApplicationKey = buildingApplication.Application.ApplicationKey;
							SaveStateValue(m_Action,"AddPayment");
							result = OpenModalWindow(PagePath + "/BldgFeePaymentDetail.aspx", 600, 406, "Create Fee Payment"); 
							AddCurrentPage("BldgFeePaymentDetail.aspx");
						}
					}
				}
				else
				{
					IPayment billingPayment = (IPayment) CompList.GetByID(m_FEEPAYMENT);
					if(null != billingPayment)
					{  
						//empty data
						CompList.Remove(billingPayment, m_FEEPAYMENT);
						billingPayment = (IPayment) ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser);
						if(null != billingPayment)
						{
							CompList.Add(billingPayment,m_FEEPAYMENT);
							if(nApplicantKey != 1)
							{
								IEscrowAccountCollection accountCol = (IEscrowAccountCollection)CompList.GetByID(m_EscrowAccountCollection);
								if(null != accountCol)
								{
									result = accountCol.Load(operativeList,holderOperativeList);
									if(result.IsSuccess && accountCol.Count > 0)
									{
										// Billing payments are tied to the application's account
										// rather than to the application key.
										billingPayment.Method = "ESCROW";
										billingPayment.Account.AccountKey = buildingApplication.Application.Account;
										SaveStateValue(m_Action,"AddPayment");
										result = OpenModalWindow(PagePath + "/BldgFeePaymentDetailBilling.aspx", 600, 406, "Create Fee Payment"); 
										AddCurrentPage("BldgFeePaymentDetailBilling.aspx");
										return result;
									}
								}
							}
							billingPayment.Method = "CASH";
							billingPayment.Account.AccountKey = buildingApplication.Application.Account;
							SaveStateValue(m_Action,"AddPayment");
							result = OpenModalWindow(PagePath + "/BldgFeePaymentDetailBilling.aspx", 600, 406, "Create Fee Payment"); 
							AddCurrentPage("BldgFeePaymentDetailBilling.aspx");
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Copies the pending payment with this grid key into the working component and marks the
		/// action EditPayment, so InitialLoad does not prefill. It then opens the detail page for
		/// the license in use. OnPaymentSave later sees matching keys and updates the stored entry
		/// instead of adding one.
		/// </summary>
		public Result OnFeePaymentChangeRow(object key)
		{
			Result result = Result.Success;
			try
			{				
				GetFeePayment((int)key);  
				SaveStateValue(m_Action,"EditPayment");
				if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
				{
					OpenModalWindow(PagePath + "/BldgFeePaymentDetail.aspx",600,396,"Edit Fee Payment");
					AddCurrentPage("BldgFeePaymentDetail.aspx");
				}
				else
				{
					OpenModalWindow(PagePath + "/BldgFeePaymentDetailBilling.aspx",600,396,"Edit Fee Payment");
					AddCurrentPage("BldgFeePaymentDetailBilling.aspx");
				}
			}
			catch(Exception exp)
			{
				OpenErrorBox(exp);        
			}
			return result;
		}

		/// <summary>
		/// Removes the pending payment for the first key the grid reports as deleted; keys of 0 or
		/// less are ignored.
		/// </summary>
		public void OnFeePaymentDeleteRow()
		{
			GridState gsFeePayment = (GridState) GetControlValue("gFeePayments");
			if (gsFeePayment != null)
			{
				if (gsFeePayment.DeletedKeys!=null)
				{
					int nFeePaymentKey = 0;
					nFeePaymentKey = (int)gsFeePayment.DeletedKeys[0];
					if (nFeePaymentKey>0)
					{
						DeleteFeePayment(nFeePaymentKey);		
					}
				}
			}
			
		}
		
		/// <summary>
		/// Shows the detail control for the working payment's method. A method outside the five
		/// handled here, such as None, leaves the current view in place.
		/// </summary>
		public void OnPaymentMethodSelect()
		{
			IFeePayment feePayment = (IFeePayment) CompList.GetByID(m_FEEPAYMENT);
			IBuildingApplication buildingApplication = (IBuildingApplication) CompList.GetByID(m_APBLDG);

			if (null != feePayment)
			{
				if (feePayment.PaymentMethod == ApplicationPaymentMethod.Cash)
				{
					SwapView("uccFeePaymentSwap", PagePath + "/BldgFeePaymentDetailCash.ascx");
					base.PerformToWindow = true;
				}
				else if (feePayment.PaymentMethod == ApplicationPaymentMethod.CreditCard ||  feePayment.PaymentMethod == ApplicationPaymentMethod.DebitCard)
				{
					SwapView("uccFeePaymentSwap", PagePath + "/BldgFeePaymentDetailCreditDebit.ascx");
					base.PerformToWindow = true;
				}
				else if (feePayment.PaymentMethod == ApplicationPaymentMethod.Check)
				{
					SwapView("uccFeePaymentSwap", PagePath + "/BldgFeePaymentDetailCheck.ascx");
					base.PerformToWindow = true;
				}
				else if (feePayment.PaymentMethod == ApplicationPaymentMethod.Escrow)  
				{
					SwapView("uccFeePaymentSwap", PagePath + "/BldgFeePaymentDetailEscrow.ascx");
					base.PerformToWindow = true;
				}
				else if (feePayment.PaymentMethod == ApplicationPaymentMethod.Miscellaneous)
				{
					SwapView("uccFeePaymentSwap", PagePath + "/BldgFeePaymentDetailMisc.ascx");
					base.PerformToWindow = true;
				}
			}
		}

		/// <summary>
		/// Billing variant of OnPaymentMethodSelect, comparing the upper-cased method text; credit
		/// and debit share one control here too.
		/// </summary>
		public void OnPaymentMethodSelectBilling()
		{
			IPayment objPayment = (IPayment) CompList.GetByID(m_FEEPAYMENT);

			if (null != objPayment)
			{
				if (objPayment.Method .ToUpper() == "CASH")
				{
					SwapView("uccFeePaymentSwap", PagePath + "/BldgFeePaymentDetailCashBilling.ascx");
					base.PerformToWindow = true;
				}
				else if (objPayment.Method .ToUpper()== "CREDIT" || objPayment.Method  .ToUpper() == "DEBIT")
				{
					SwapView("uccFeePaymentSwap", PagePath + "/BldgFeePaymentDetailCreditDebitBilling.ascx");
					base.PerformToWindow = true;
				}
				else if (objPayment.Method .ToUpper() == "CHECK")
				{
					SwapView("uccFeePaymentSwap", PagePath + "/BldgFeePaymentDetailCheckBilling.ascx");
					base.PerformToWindow = true;
				}
				else if (objPayment.Method.ToUpper() == "ESCROW")  
				{
					SwapView("uccFeePaymentSwap", PagePath + "/BldgFeePaymentDetailEscrowBilling.ascx");
					base.PerformToWindow = true;
				}
				else if (objPayment.Method .ToUpper()== "MISCELLANEOUS")
				{
					SwapView("uccFeePaymentSwap", PagePath + "/BldgFeePaymentDetailMiscBilling.ascx");
					base.PerformToWindow = true;
				}
			}
		}

		/// <summary>
		/// Validates the working payment from the detail page and files a copy of it in the pending
		/// list. Escrow payments must fit the selected account's current balance and use an account
		/// no other pending payment uses. Card payments must not be expired. A copy with a new key
		/// is added; one with the working payment's key replaces the stored entry. Each path
		/// redraws its payment grid, and the totals are recomputed at the end.
		/// </summary>
		public Result OnPaymentSave()
		{
			Result result = Result.Success;
			if(!(CurrentUser.HasPurchasedServerLicense("CDR Billing")))
			{
				IFeePayment feePayment = (IFeePayment)CompList.GetByID(m_FEEPAYMENT);
				// The copy goes into a fresh component, so the list entry is a separate object
				// from the working component that is cleared or edited later.
				IFeePayment objCopyFeePayment = (IFeePayment) ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser); 
				if(null != feePayment && null != m_AllPaymentList && null != objCopyFeePayment)
				{
					//validate escrow account
					if (feePayment.PaymentMethod == ApplicationPaymentMethod.Escrow)
					{	      
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							// GetSelectedEscrowAccount stores the current balance as the grid
							// cell's text, hence the parse. Example: a stored 300.00 and a payment
							// of 350 show the message and return without saving.
							if (feePayment.PaymentAmount > decimal.Parse(GetStateValue(m_EscrowCurrentBalance).ToString()))
							{
								OpenMessageBox("Payment is over the escrow current balance.");
								return result;
							}

							//validate if escrow account is being used by other payment(s)				
							ComponentList allPayments = (ComponentList) GetStateValue(m_AllPayments);						
							if (null != allPayments)
							{
								if(allPayments.Count > 0)
								{												
									foreach(object pyobj in allPayments)
									{					
										IFeePayment pay = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
										DictionaryEntry de = (DictionaryEntry)pyobj;
										if(null != pay)
										{
											pay = (IFeePayment)de.Value; 
											if (null != pay)
											{  
												// Another pending payment, with a different key, on
												// the same escrow account blocks the save; the key
												// test lets an edit keep its own account.
												if (pay.PaymentKey != feePayment.PaymentKey && (pay.EscrowAccount.AccountNumber == GetStateValue(m_EscrowAccountID).ToString()))
												{							
													OpenMessageBox("Escrow account already used for payment.");
													return result; 
												}
											}
										}
									}
								}
							}
						
							IEscrowAccount escrowAccount = (IEscrowAccount)ServerApplication.NewComponent("Welririx.Resources.EscrowAccount", null, CurrentUser);
							if(null != escrowAccount)
								{
								// The account is reloaded by number and attached only if the load
								// succeeds.
								escrowAccount.AccountNumber = GetStateValue(m_EscrowAccountID).ToString() ;
								result = result + escrowAccount.LoadByID();						
							}

							if (result.IsSuccess)
							{
								feePayment.EscrowAccount = escrowAccount;
							}
						}
						else 
						{
							return result;
						}
					}

					// Must run after the escrow checks above, because for escrow it resets the
					// stored escrow balances to 0. For other methods it blanks the fields of the
					// other methods, so the copy carries only the chosen method's details.
					CleanupPaymentData();

					bool bCardExpired = false;
					//expiration date < current date
					if (feePayment.CardExpirationDate < DateTime.Now)
					{
						if (feePayment.CardExpirationDate.Year > 1)
						{
							if(feePayment.PaymentMethod == ApplicationPaymentMethod.CreditCard || feePayment.PaymentMethod == ApplicationPaymentMethod.DebitCard)
							{
								string strResLocaleString = NullDefault.StringDefault;
								result = result + ServerApplication.Strings.LoadLocalString(ref strResLocaleString, this, "CardExpired");								
								OpenMessageBox(strResLocaleString);
								bCardExpired = true;
							}
						}
					}

					if (!bCardExpired)
					{
						objCopyFeePayment.CopyFrom(feePayment);
						objCopyFeePayment.TakenBy = CurrentUser.Employee;
						// A key below 1 marks a payment never filed, and it gets the counter plus
						// one. Example: counter 1 and key 0 give key 2, stored under "2", and the
						// counter becomes 2, so the next new payment gets 3.
						if(objCopyFeePayment.PaymentKey < 1)
						{
							objCopyFeePayment.PaymentKey = (int)GetStateValue(m_PaymentKey) + 1;
						}

						//Add New 
						if(objCopyFeePayment.PaymentKey != feePayment.PaymentKey)  //if you have chosen to do detail payments earlier then return to general payment
						{
							if(null == m_AllPaymentList.GetByID(objCopyFeePayment.PaymentKey.ToString()))
							{
								int nSuccess = m_AllPaymentList.Add(objCopyFeePayment, objCopyFeePayment.PaymentKey.ToString());
								if(nSuccess > 0)
								{
									// Resets the working payment once the copy is in the list and
									// the counter has moved on.
									feePayment.Clear();
									this.SaveStateValue(m_PaymentKey, objCopyFeePayment.PaymentKey);
								}
							}
								//Payment exists means Party exists
							else
							{
								// A copy whose key is already in the list is reported and not
								// added.
								string strMessage = objCopyFeePayment.PaymentMethod + " payment already exists";
								OpenMessageBox(strMessage);
							}
						}
						else
						{
							UpdateFeePayment(objCopyFeePayment.PaymentKey);
						}
					}
				}
				// Redraws the payment grid from state whether or not a payment was filed.
				LoadPaymentGrid();
			}
			else
			{
				IPayment objPayment = (IPayment)CompList.GetByID(m_FEEPAYMENT);
				IPayment objCopyPayment = (IPayment) ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser); 
				if(null != objPayment && null != m_AllPaymentList && null != objCopyPayment)
				{
					//validate escrow account
					if (objPayment.Method.ToUpper() == "ESCROW")
					{	      
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							if (objPayment.Amount > decimal.Parse(GetStateValue(m_EscrowCurrentBalance).ToString()))
							{
								OpenMessageBox("Payment is over the escrow current balance.");
								return result;
							}

							//validate if escrow account is being used by other payment(s)				
							ComponentList allPayments = (ComponentList) GetStateValue(m_AllPayments);						
							// In the billing path the shared-account check is skipped while
							// editing; otherwise any pending payment on the same account blocks
							// the save.
							if (GetStateValue(m_Action).ToString() != "EditPayment" && null != allPayments)
							{
								if(allPayments.Count > 0)
								{												
									foreach(object pyobj in allPayments)
									{					
										IPayment pay = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser);
										DictionaryEntry de = (DictionaryEntry)pyobj;
										if(null != pay)
										{
											pay = (IPayment)de.Value; 
											if (null != pay)
											{  
												if ((pay.EscrowAccount.AccountNumber == GetStateValue(m_EscrowAccountID).ToString()))
												{							
													OpenMessageBox("Escrow account already used for payment.");
													return result; 
												}
											}
										}
									}
								}
							}
						
							IEscrowAccount escrowAccount = (IEscrowAccount)ServerApplication.NewComponent("Welririx.Resources.EscrowAccount", null, CurrentUser);
							if(null != escrowAccount)
							{
								escrowAccount.AccountNumber = GetStateValue(m_EscrowAccountID).ToString() ;
								result = result + escrowAccount.LoadByID();						
							}

							if (result.IsSuccess)
							{
								objPayment.EscrowAccount = escrowAccount;
							}
						}
						else 
						{
							return result;
						}
					}

					CleanupPaymentData();

					bool bCardExpired = false;
					//expiration date < current date
					if (objPayment.CardExpirationDate < DateTime.Now)
					{
						if (objPayment.CardExpirationDate.Year > 1)
						{
							if(objPayment.Method.ToUpper() == "CREDIT" || objPayment.Method .ToUpper()== "DEBIT")
							{
								string strResLocaleString = NullDefault.StringDefault;
								result = result + ServerApplication.Strings.LoadLocalString(ref strResLocaleString, this, "CardExpired");
								OpenMessageBox(strResLocaleString);
								bCardExpired = true;
							}
						}
					}

					if (!bCardExpired)
					{
						objCopyPayment.CopyFrom(objPayment);
						objCopyPayment.ReceivedBy = CurrentUser.Employee ;
						// Billing treats a key of 1 as unassigned, as well as keys below 1.
						if(objCopyPayment.PaymentKey <= 1)
						{
							objCopyPayment.PaymentKey = (int)GetStateValue(m_PaymentKey) + 1;
						}

						//Add New 
						if(objCopyPayment.PaymentKey != objPayment.PaymentKey)  //if you have chosen to do detail payments earlier then return to general payment
						{
							if(null == m_AllPaymentList.GetByID(objCopyPayment.PaymentKey.ToString()))
							{
								int nSuccess = m_AllPaymentList.Add(objCopyPayment, objCopyPayment.PaymentKey.ToString());
								if(nSuccess > 0)
								{
									objPayment.Clear();
									this.SaveStateValue(m_PaymentKey, objCopyPayment.PaymentKey);
								}
							}
								//Payment exists means Party exists
							else
							{
								string strMessage = objCopyPayment.Method + " payment already exists";
								OpenMessageBox(strMessage);
							}
						}
						else
						{
							UpdateFeePayment(objCopyPayment.PaymentKey);
						}
					}
				}
				LoadBillingPaymentGrid();
			}
						
			// Runs on both paths, so the balance reflects the added, updated or rejected payment.
			SetTotalFields();
			return result;
		}

		/// <summary>
		/// Checks the supervisor credentials entered on the approval page. The user must load, be a
		/// supervisor, hold the fee escrow override right and match the password. Each failure puts
		/// a message on the field and blocks closing; when all pass, the modal closes naming
		/// OnFeePaymentSave as the next step.
		/// </summary>
		public Result OnApproval()
		{
			Result result = Result.Success;
			bool bOk = true;
			if(ValidatePageControls())
			{
				ISupervisorApproval objSupApproval = (ISupervisorApproval)CompList.GetByID(m_SupervisorApproval);
				if(null != objSupApproval)
				{
					if (objSupApproval.Supervisor.UserName.Length > 0 && objSupApproval.Supervisor.UserName.CompareTo(" ") != 0)
					{
						result = objSupApproval.Supervisor.Load();        
						if (result.IsSuccess)
						{
							//Employee belongs to supervisor
							if(!objSupApproval.Supervisor.Employee.IsSupervisor)
							{
								SetValidationMessage("ebUserName", "This user name does not belong to a supervisor");
								bOk=false;
							}
							else
							{
								bool bFound = objSupApproval.Supervisor.HaveAccRight("CDR/Building/Supervisor Approval/Fee Escrow NSF Override");
								
								//Supervisor contains this access right
								if (!bFound)
								{
									SetValidationMessage("ebUserName", "This supervisor does not have access right.");
									bOk=false;
								}
								else
								{
									string strPassword = GetControlValue<string>("ebPassword");
									bool bPassword = true;
									// ComparePassword reports the match through bPassword; a
									// failed call leaves the result failed instead of showing
									// Invalid Password.
									result = result + objSupApproval.Supervisor.ComparePassword(strPassword, ref bPassword);
									if (result.IsSuccess && !bPassword)
									{
										SetValidationMessage("ebPassword", "Invalid Password");
										bOk=false;
									}
								}
							}
						}
					}
					if (result.IsSuccess)
					{
						if(bOk)
						{
							result = CloseModalView("OnFeePaymentSave");
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the escrow grid selection first, where a bad selection returns NoDataFound and
		/// keeps the modal open. Otherwise, when the page validates, the modal closes naming
		/// OnPaymentSave, which files the payment.
		/// </summary>
		public Result OnFeePaymentDetailSave()
		{
			Result result = Result.Success;
			result = result + GetSelectedEscrowAccount();					
			if (!result.IsNoDataFound && ValidatePageControls())
			{
				result = result + CloseModalView("OnPaymentSave");
			}
			return result;
		}

		public Result OnFeePaymentDetailClose()
		{
			// Closing without saving names OnFeePaymentClose, and that method pushes the main page
			// back on the navigation stack.
			return CloseModalView("OnFeePaymentClose");
		}

		public void OnFeePaymentClose()
		{
			AddCurrentPage("BldgFeePayment.aspx");
		}

		/// <summary>
		/// Blanks the details of payment methods other than the working payment's own. For fee
		/// payments, cash and miscellaneous lose card, check and escrow data, check keeps check
		/// data, credit and debit keep card data, and escrow keeps its account while the stored
		/// escrow balances drop to 0. Billing payments follow the same pattern with the escrow
		/// account set to null; the switch matches the method text exactly, and miscellaneous has
		/// no case.
		/// </summary>
		private void CleanupPaymentData()
		{
			if(!(CurrentUser.HasPurchasedServerLicense("CDR Billing")))
			{
				IFeePayment feePayment;
				// January 1 of year 1 is DateTime.MinValue, the value that the expiry and
				// payment-date checks treat as unset.
				DateTime nullDate = new DateTime(1, 1, 1);
				feePayment = (IFeePayment) CompList.GetByID(m_FEEPAYMENT);
				if (null != feePayment && feePayment.PaymentMethod != ApplicationPaymentMethod.None)
				{
					switch(feePayment.PaymentMethod)
					{
						case ApplicationPaymentMethod.Cash: 
						case ApplicationPaymentMethod.Miscellaneous:
							feePayment.CardAuthorization = "";
							feePayment.CardBank = "";
							feePayment.CardExpirationDate = nullDate;
							feePayment.CardholderName = ""; 
							feePayment.CardNumber = "";
							feePayment.CardType = "";
							feePayment.CheckAccountholderName = "";
							feePayment.CheckIssuingBank = "";
							feePayment.CheckNumber = "";
							feePayment.CheckwriterID = "";
							feePayment.EscrowAccount.AccountNumber = "";
							break;
						case ApplicationPaymentMethod.Check:
							feePayment.CardAuthorization = "";
							feePayment.CardBank = "";
							feePayment.CardExpirationDate = nullDate;
							feePayment.CardholderName = ""; 
							feePayment.CardNumber = "";
							feePayment.CardType = "";
							feePayment.EscrowAccount.AccountNumber = "";
							break;
						case ApplicationPaymentMethod.CreditCard:    
						case ApplicationPaymentMethod.DebitCard:
							feePayment.CheckAccountholderName = "";
							feePayment.CheckIssuingBank = "";
							feePayment.CheckNumber = "";
							feePayment.CheckwriterID = "";
							feePayment.EscrowAccount.AccountNumber = "";
							break;
						case ApplicationPaymentMethod.Escrow:
							feePayment.CardAuthorization = "";
							feePayment.CardBank = "";
							feePayment.CardExpirationDate = nullDate;
							feePayment.CardholderName = ""; 
							feePayment.CardNumber = "";
							feePayment.CardType = "";
							feePayment.CheckAccountholderName = "";
							feePayment.CheckIssuingBank = "";
							feePayment.CheckNumber = "";
							feePayment.CheckwriterID = "";
							this.SaveStateValue(m_EscrowCurrentBalance,0);
							this.SaveStateValue(m_EscrowAvailableBalance,0);
							this.SaveStateValue(m_EscrowMinimumBalance,0);
							break;
					}//switch
				}//if
			}
			else
			{
				IPayment objPayment;
				DateTime nullDate = new DateTime(1, 1, 1);
				objPayment = (IPayment) CompList.GetByID(m_FEEPAYMENT);
				if (null != objPayment && objPayment.Method != "None")
				{
					switch(objPayment.Method)
					{
						case "CASH": 
							objPayment.CardAuthorization = "";
							objPayment.CardBank = "";
							objPayment.CardExpirationDate = nullDate;
							objPayment.CardholderName = ""; 
							objPayment.CardNumber = "";
							objPayment.CardType = "";
							objPayment.CheckAccountholderName = "";
							objPayment.CheckIssuingBank = "";
							objPayment.CheckNumber = "";
							objPayment.CheckwriterID = "";
							objPayment.EscrowAccount = null;
							break;
						case "CHECK":
							objPayment.CardAuthorization = "";
							objPayment.CardBank = "";
							objPayment.CardExpirationDate = nullDate;
							objPayment.CardholderName = ""; 
							objPayment.CardNumber = "";
							objPayment.CardType = "";
							objPayment.EscrowAccount = null;
							break;
						case "CREDIT":    
						case "DEBIT":
							objPayment.CheckAccountholderName = "";
							objPayment.CheckIssuingBank = "";
							objPayment.CheckNumber = "";
							objPayment.CheckwriterID = "";
							objPayment.EscrowAccount = null;
							break;
						case "ESCROW":
							objPayment.CardAuthorization = "";
							objPayment.CardBank = "";
							objPayment.CardExpirationDate = nullDate;
							objPayment.CardholderName = ""; 
							objPayment.CardNumber = "";
							objPayment.CardType = "";
							objPayment.CheckAccountholderName = "";
							objPayment.CheckIssuingBank = "";
							objPayment.CheckNumber = "";
							objPayment.CheckwriterID = "";
							this.SaveStateValue(m_EscrowCurrentBalance,0);
							this.SaveStateValue(m_EscrowAvailableBalance,0);
							this.SaveStateValue(m_EscrowMinimumBalance,0);
							break;
					}//switch
				}//if
			}
		}

		// Hash map to save <"number", int> ==> int is the key of the payment
		private Dictionary<string, int> BackupOldFeePayKeys()
		{
			// Records each pending payment's PrimaryKey by its list key before the PayFee
			// transaction, so RestoreOldFeePayKeys can put the keys back after a rollback.
			var backupMap = new Dictionary<string, int>();
			foreach (DictionaryEntry item in m_AllPaymentList)
			{
				backupMap.Add(item.Key.ToString(), (int)((IComponent)item.Value).PrimaryKey);
			}
			return backupMap;
		}

		private void RestoreOldFeePayKeys(Dictionary<string, int> oldKeys)
		{
			// Entries missing from the map leave oldKey at 0 and are skipped, as are saved keys of
			// 0 or less.
			int oldKey;
			foreach (DictionaryEntry item in m_AllPaymentList)
			{
				oldKeys.TryGetValue(item.Key.ToString(), out oldKey);
				if (oldKey > 0)
				{
					((IComponent)item.Value).PrimaryKey = oldKey;
				}
			}
		}

		/// <summary>
		/// Billing-license counterpart of the checks in ConfirmPayment. All selected fees must
		/// share one billing account. If that account differs from the application's own, a payment
		/// is required, every pending payment is moved to that account, and a confirmation naming
		/// the account number follows. Otherwise a payment is required whenever fees are selected;
		/// then an over or under confirmation shows, or the save or supervisor approval starts at
		/// once.
		/// </summary>
		private Result OnFeeBillingPaymentPriorSave()
		{
			Result result = Result.Success;
			decimal overpayment = 0.0M;
			string sMessage = null;
			// Only the IFee entries are taken, and the query is evaluated again at each use below.
			var appFeeList = m_AllSelectedFeesList.ToList().OfType<IFee>();

			// Example: fees on accounts 10, 10 and 12 give two distinct keys, so the user is told
			// that fees from the current and a prior account cannot be paid together.
			if (appFeeList.Select(x => x.AccountKey).Distinct().Count() > 1)
			{
				result = OpenMessageBox(LoadLocalString("CannotPayFeesFromCurrentAndPriorAccount"));
			}
			else
			{
				// A fee whose account differs from its application's account takes the
				// prior-account path.
				if (appFeeList.Any(x => x.AccountKey != x.Application.Account))
				{
					if (m_AllPaymentList.ToList().Count == 0)
					{
						return OpenMessageBox(LoadLocalString("PaymentRequiredForPriorAccountFees"));
					}

					var feeBillingAccount = NewComponent<IAccount>();
					// The single distinct account key found above; the list is not empty here,
					// because Any matched.
					feeBillingAccount.AccountKey = appFeeList.First().AccountKey;
					result = feeBillingAccount.Load();
                    
					foreach (IComponent item in m_AllPaymentList.ToList())
					{
						if (item is IPayment)
						{
							((IPayment)item).Account.AccountKey = feeBillingAccount.AccountKey;
						}
					}

					// The stored balance from SetTotalFields. Below 0, payments exceed what is
					// owed; above 0.005, they fall short; from 0 to 0.005 the plain prior-account
					// confirmation is used. Example: -20 picks the over message, 15 the under
					// message and 0.003 the plain one.
					overpayment = (decimal) GetStateValue(m_BalanceAmt);

					if (m_AllPaymentList.Count > 0 && overpayment < new decimal(0.0) && m_TotalSelectedFees != new decimal(0.0))
					{
						sMessage = LoadLocalString("PayConfirmOverPriorBillingAccount", feeBillingAccount.Number);
					}
					else if (m_AllPaymentList.Count > 0 && overpayment > 0.005M && m_TotalSelectedFees != new decimal(0.0))
					{
						sMessage = LoadLocalString("PayConfirmUnderPriorBillingAccount", feeBillingAccount.Number);
					}
					else
					{
						sMessage = LoadLocalString("PayFeesForPriorAccount", feeBillingAccount.Number);
					}
				}
				else
				{
					// If applying a payment or the overpayment both equal to zero
					var building = (IBuildingApplication) CompList.GetByID(m_APBLDG);
					var overPaymentBalance = 0.0M;
					// Read so that a nonzero overpayment balance with no payment entered gets its
					// own message.
					building.Application.GetOverpaymentBalance(ref overPaymentBalance, CDRProductFamily.Building);

					if (m_AllPaymentList.Count == 0 && m_TotalSelectedFees != new decimal(0.0) && overPaymentBalance != new decimal(0.0))
					{
						return OpenMessageBox(LoadLocalString("PaymentRequiredNotOnlyOverpayment"));
					}

					if (m_AllPaymentList.Count == 0 && m_TotalSelectedFees != new decimal(0.0))
					{
						return OpenMessageBox("There is no payment entered (OnFeeBillingPaymentPriorSave)");
					}

					overpayment = (decimal) GetStateValue(m_BalanceAmt);

					// Same thresholds as the prior-account branch. When neither applies, the save
					// starts at once, or supervisor approval when CheckEscrowPaymentApproval asks
					// for it.
					if (m_AllPaymentList.Count > 0 && overpayment < new decimal(0.0) && m_TotalSelectedFees != new decimal(0.0))
					{
						sMessage = LoadLocalString("PayConfirmOver");
					}
					else if (m_AllPaymentList.Count > 0 && overpayment > 0.005M && m_TotalSelectedFees != new decimal(0.0))
					{
						sMessage = LoadLocalString("PayConfirmUnder");
					}
					else if (!(CheckEscrowPaymentApproval()))
					{
						result = OnFeePaymentSave();
					}
					else
					{
						result = OpenSupervisorApprovalWindow();
					}
				}
			}

			// One confirmation box serves each message above; its OK, Cancel and Cancel2 answers
			// come back through OnConfirmBillingMessageBoxClosed.
			if ((result.IsSuccess && sMessage != null) && sMessage.Length > 0)
			{
				OpenMessageBox(sMessage, CmdShowMessageBox.MessageBoxType.OkiCancelButtons, "Pay Fee Confirm Message", "", new EventDelegate(OnConfirmBillingMessageBoxClosed), new CmdShowMessageBox.MessageBoxButton[] {CmdShowMessageBox.MessageBoxButton.OK, CmdShowMessageBox.MessageBoxButton.Cancel, CmdShowMessageBox.MessageBoxButton.Cancel2});
			}

			return result;
		}

		/// <summary>
		/// OK goes on to the save, or to supervisor approval when CheckEscrowPaymentApproval asks
		/// for it. Cancel2 pushes the main page back on the navigation stack, and plain Cancel does
		/// nothing more.
		/// </summary>
		public Result OnConfirmBillingMessageBoxClosed(params Object[] args)
		{
			Result result = Result.Success;

			string strArg = "";
			if ((args != null) && (args.Length > 0))
			{
				strArg = args[0].ToString();
				if (strArg == CmdShowMessageBox.MessageBoxButton.OK.ToString())
				{
					if (!this.CheckEscrowPaymentApproval())
					{
						result = OnFeePaymentSave();
					}
					else
					{
						result = OpenSupervisorApprovalWindow();
					}


				}
				else if (strArg == CmdShowMessageBox.MessageBoxButton.Cancel2.ToString())
				{
					OnModalWindowClose();
				}
			}

			return result;
		}

		/// <summary>
		/// Commits the pending payments in one named transaction: reload the application, apply
		/// payments and at-cost fees, stamp the last activity time, update, commit, then advance
		/// the application's workflow state and close the view. A failure before the commit rolls
		/// back and restores the payments' keys, so the user can retry from the same pending list.
		/// </summary>
		public Result OnFeePaymentSave()  
		{
			Result result = Result.Success;
			IBuildingApplication objBuildingApplication = (IBuildingApplication) CompList.GetByID(m_APBLDG);	
			if(objBuildingApplication != null)
			{
				// Backed up before the transaction begins, so both rollback paths can restore the
				// keys.
				var oldKeyMap = BackupOldFeePayKeys();
				// The name "PayFee" must match the commit and both rollback calls.
				result = objBuildingApplication.BeginTransaction("PayFee");
				if (result.IsSuccess)
				{
					try
					{											
						// Reloaded inside the transaction, so the update below starts from the
						// stored application.
						result = objBuildingApplication.LoadByKey();
					
						if(result.IsSuccess && result.IsSuccess && result.IsSuccess)
						{
							result = result + SaveRegularPayments();
						}
					
						if(result.IsSuccess)
						{							
							objBuildingApplication.LastActivityDateTime = ServerApplication.GetDateNow(); //set to current date							
							result = result + objBuildingApplication.Update();
						}

						if(result.IsSuccess)
						{
							result = result + objBuildingApplication.CommitTransaction("PayFee"); //this is to end the Save/Update database transaction
							// ProcessNextState runs only when the commit result is a success with
							// a code other than NoDataFound.
							if(result.IsSuccess && result.Code != Result.NoDataFound.Code) // Not every state has tickler i.e approval flows have no ticklers.
							{
								result = result + objBuildingApplication.ProcessNextState();
							}

							if(result.IsSuccess)
							{
								// On success the component list is cleared and the view closes
								// with Save; the return skips the final return below.
								CompList.Clear();
								return CloseView(true,"Save");
							}
						}
						else
						{
							result = result + objBuildingApplication.RollBackTransaction("PayFee");
							RestoreOldFeePayKeys(oldKeyMap);
							// SaveRegularPayments has already shown its message for this code, so
							// the result is replaced with a fresh one and no error follows the
							// rollback.
							if (result.Code == ResultCodesApplet.NoPaymentEntered)
							{
								// Clear the error so that the payment workflow can continue with out errors
								result = new Result();
							}
						}
					}
					catch(Exception exp)
					{
						// An exception also rolls back and restores the keys before the error box
						// shows.
						result = result + objBuildingApplication.RollBackTransaction("PayFee");
						RestoreOldFeePayKeys(oldKeyMap);
						OpenErrorBox(exp);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Applies pending payments to the selected fees through the building application, then
		/// pays at-cost fees from deposits. Payments are applied when any are pending, the
		/// overpayment balance is nonzero or a fee has a negative total, and at least one fee or
		/// payment exists. If none of those holds but selected fees total more than 0, it returns
		/// NoPaymentEntered. Example: no payments, no overpayment, no discount and fees of 200 give
		/// that result.
		/// </summary>
		private Result SaveRegularPayments()
		{
			Result result = Result.Success;
			decimal pOverpayment = 0.0M;
			bool bOk = true;
			bool bDiscount = (bool) GetStateValue(m_DiscountCheck);
			IBuildingApplication objBuildingApplication = (IBuildingApplication) CompList.GetByID(m_APBLDG);
			IApplicant objApplicant = (IApplicant)ServerApplication.NewComponent("Welririx.CDR.Building.Applicant", null, CurrentUser);
			ISupervisorApproval objSuper = (ISupervisorApproval)CompList.GetByID(m_SupervisorApproval);
			
			if(objBuildingApplication != null && objApplicant != null && objSuper != null)
			{
				if(objBuildingApplication != null)
				{
					if(objBuildingApplication.Application.ApplicationKey > 1) 
					{
						objBuildingApplication.Application.GetOverpaymentBalance(ref pOverpayment, CDRProductFamily.Building);
					}
				}
				
				// Only the key is set on the applicant; it is not loaded here.
				objApplicant.ApplicantKey = (int)GetStateValue(m_ApplicantKey);

				if(m_AllPaymentList.Count > 0 || pOverpayment != new decimal(0.0) || bDiscount == true)
				{
					if(m_AllSelectedFeesList.Count > 0 || m_AllPaymentList.Count > 0)
					{
						result = objBuildingApplication.ApplyRegularPayments(objApplicant, m_AllPaymentList, m_AllSelectedFeesList, objSuper);	
					}
				}
				else if (m_TotalSelectedFees > new decimal(0.0) && m_AllSelectedFeesList.Count > 0)
				{
					//nothing to pay
					OpenMessageBox("There are no payments entered"); 
					bOk = false;
					result = new Result(ResultCodesApplet.NoPaymentEntered, ResultSeverity.Information, "SaveRegularPayment(): no payment entered.");
				}

				if (result.IsSuccess)
				{
					// At-cost fees are paid only if the regular step succeeded, some at-cost fees
					// are selected and the application's deposit total is nonzero.
					if(bOk == true && m_AllAtCostFeesList.Count > 0 && objBuildingApplication.Application.TotalDeposits != new decimal(0.0))
					{
						result = objBuildingApplication.PaySelectedAtCostFees(objApplicant, m_AllAtCostFeesList);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Pay action of the main page. It needs selected fees or at-cost fees and a selected
		/// applicant. With the billing license the checks move to OnFeeBillingPaymentPriorSave.
		/// Otherwise escrow payments may not exceed the fees plus the overpayment balance, a zero
		/// balance saves at once (through supervisor approval if needed), at-cost fees without
		/// deposits are refused, and other balances ask for confirmation.
		/// </summary>
		public Result ConfirmPayment()
		{
			Result result = Result.Success;
			decimal pBalance = 0.0M;
			IBuildingApplication objBuildingApplication = (IBuildingApplication) CompList.GetByID(m_APBLDG);

			//Not Pay When No Fees and No At cost Fees
			if(m_AllSelectedFeesList.Count > 0 || m_AllAtCostFeesList.Count > 0)
			{
				result = GetSelectedApplicant();
				// A missing applicant selection has already shown its own message in
				// GetSelectedApplicant.
				if(result.Code != Result.NoDataFound.Code)
				{
					if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
					{
						result = result + OnFeeBillingPaymentPriorSave();
					}
					else if (!CheckEscrowOverpayment())
					{
						pBalance = (decimal) GetStateValue(m_BalanceAmt);

						//Balance==0 And Fees Exist
						if(pBalance == new decimal(0.0) && (m_TotalSelectedFees != new decimal(0.0) || (m_TotalSelectedAtCostFees != new decimal(0.0) && objBuildingApplication.Application.TotalDeposits > new decimal(0.0))))
						{
							if(!CheckEscrowPaymentApproval())
							{
								result = OnFeePaymentSave();
							}
							else
							{
								result = OpenSupervisorApprovalWindow();
							}
						}
						else if(m_TotalSelectedAtCostFees != new decimal(0.0) && objBuildingApplication.Application.TotalDeposits == new decimal(0.0))
						{
							OpenMessageBox("No deposit balance available. Cannot pay atcost fees");
						}
						else
						{
							// Only a negative balance or one above 0.005 loads a message. For
							// example, -12.40 loads PayConfirmOver and 30 loads PayConfirmUnder;
							// the answer comes back through OnConfirmMessageBoxClosed.
							string strMessage = null;
							if(null != ServerApplication.Strings)
							{
								if (pBalance < new decimal(0.0))
								{
									result = ServerApplication.Strings.LoadLocalString(ref strMessage, this, "PayConfirmOver");
								}
								else if (pBalance > 0.005M)
								{
									result = ServerApplication.Strings.LoadLocalString(ref strMessage, this, "PayConfirmUnder");
								}
							}

							if ((result.IsSuccess && strMessage != null) && strMessage.Length > 0)
							{
								OpenMessageBox(strMessage, CmdShowMessageBox.MessageBoxType.OkiCancelButtons, "Pay Fee Confirm Message", "", new EventDelegate(OnConfirmMessageBoxClosed), new CmdShowMessageBox.MessageBoxButton[] {CmdShowMessageBox.MessageBoxButton.OK, CmdShowMessageBox.MessageBoxButton.Cancel, CmdShowMessageBox.MessageBoxButton.Cancel2});
							}
						}
					}
					else
					{
						OpenMessageBox("Escrow payments and overpayments cannot be more than the selected fees");
					}
				}
			}
			else
			{
				OpenMessageBox("There are no selected fees");  
			}
			return result;
		}

		/// <summary>
		/// Pushes the approval page and opens it modally. InitialLoad has no branch for this page
		/// name, so only the base load runs there.
		/// </summary>
		public Result OpenSupervisorApprovalWindow()
		{
			Result result = Result.Success;
			AddCurrentPage("BldgFeeSupervisor.aspx");
			result = OpenModalWindow(PagePath + "/BldgFeeSupervisor.aspx", 600, 600, "Supervisor Approval");
			return result;
		}

		/// <summary>
		/// Non-billing twin of OnConfirmBillingMessageBoxClosed, with the same handling of each
		/// button.
		/// </summary>
		public Result OnConfirmMessageBoxClosed(params Object[] args)
		{
			Result result = Result.Success;

			string strArg = "";
			if ((args != null) && (args.Length > 0))
			{
				strArg = args[0].ToString();
				if (strArg == CmdShowMessageBox.MessageBoxButton.OK.ToString())
				{
					if (!this.CheckEscrowPaymentApproval())
					{
						result = OnFeePaymentSave();
					}
					else
					{
						result = OpenSupervisorApprovalWindow();
					}
				}
				else if (strArg == CmdShowMessageBox.MessageBoxButton.Cancel2.ToString())
				{
					OnModalWindowClose();
				}
			}
			return result;
		}

		/// <summary>
		/// OK on a confirmation page closes the modal and names the next step: the billing checks
		/// with the billing license, else the save. It opens supervisor approval instead when
		/// escrow needs it.
		/// </summary>
		public Result OnPayFeeConfirmOK()
		{
			Result result = Result.Success;
			if(CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				result = CloseModalView("OnFeeBillingPaymentPriorSave");
			}
			else if (!this.CheckEscrowPaymentApproval())
			{
				result = CloseModalView("OnFeePaymentSave");
			}
			else
			{
				result = OpenSupervisorApprovalWindow();
			}
			return result;
		}

		public Result OnPayFeeConfirmCancel() //Pay Fee: confirm message dialog
		{
			// Cancel closes the modal naming OnModalWindowClose, which pushes the main page back.
			return CloseModalView("OnModalWindowClose");
		}

		public void OnModalWindowClose()
		{
			AddCurrentPage("BldgFeePayment.aspx");
		}

		/// <summary>
		/// Decides whether pending escrow payments need supervisor approval. It rebuilds the escrow
		/// collection in CompList with each escrow account whose available balance is below a
		/// payment drawn on it. It returns true when there is at least one such account and the CDR
		/// configuration requires approval for escrow payments in this application's product
		/// family. Example: a 500 payment from an account with 350 available adds that account and,
		/// with approval required, returns true.
		/// </summary>
		private bool CheckEscrowPaymentApproval()
		{		
			bool bOk = false;
			Result result = Result.Success;			
			ComponentList allPayments = (ComponentList) GetStateValue(m_AllPayments);
			
			//Escrow account over payment
			IEscrowAccountCollection colEscrow = (IEscrowAccountCollection)CompList.GetByID(m_EscrowAccountCollection);
			if(null != colEscrow)
			{
				if (null != allPayments)
				{
					if(allPayments.Count > 0 )
					{
						// Clearing here drops what OnFeePaymentAddRow loaded, so afterwards the
						// collection holds only the accounts added below.
						colEscrow.Clear();
						foreach(object pyobj in allPayments)
						{	
							DictionaryEntry de = (DictionaryEntry)pyobj;
							if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
							{
								IPayment payment = ServerApplication.NewComponent<IPayment>(CurrentUser);
								if(null != payment)
								{
									payment = (IPayment)de.Value;
								}
								if (null != payment && payment.Method.ToUpper() == "ESCROW")
								{
									IEscrowAccount escrowAccount = (IEscrowAccount)ServerApplication.NewComponent("Welririx.Resources.EscrowAccount", null, CurrentUser);
									if(null != escrowAccount)
									{
										escrowAccount.AccountNumber = payment.EscrowAccount.AccountNumber;		
										result = result + escrowAccount.LoadByID();						
										if (result.IsSuccess && (payment.Amount > escrowAccount.AvailableBalance))
										{
											bOk = true;
											result = result + colEscrow.Add(escrowAccount);
										}//if
									}//if
								}//if
							}
							else
							{
								IFeePayment feepayment = ServerApplication.NewComponent<IFeePayment>(CurrentUser);
								if(null != feepayment)
								{
									feepayment = (IFeePayment)de.Value; 
								}
								if (null != feepayment && feepayment.PaymentMethod == ApplicationPaymentMethod.Escrow) 
								{
									IEscrowAccount escrowAccount = (IEscrowAccount)ServerApplication.NewComponent("Welririx.Resources.EscrowAccount", null, CurrentUser);
									if(null != escrowAccount)
									{
										escrowAccount.AccountNumber = feepayment.EscrowAccount.AccountNumber;		
										result = result + escrowAccount.LoadByID();						
										if (result.IsSuccess && (feepayment.PaymentAmount > escrowAccount.AvailableBalance))
										{
											bOk = true;
											result = result + colEscrow.Add(escrowAccount);
										}
									}
								}
							}//else
						}//foreach
						if(result.IsSuccess)
						{
							// Puts the collection back under its ID; a failed load above skips
							// this step.
							CompList.Add(colEscrow, m_EscrowAccountCollection);
						}    
					}//if
				}//if
			}//if
					
			if (bOk)
			{
				CDRConfig myConfig = (CDRConfig)ServerApplication.ConfigContext.GetConfig("CDR");
				IBuildingApplication buildingApplication = (IBuildingApplication)CompList.GetByID(m_APBLDG);
				// A missing configuration leaves bOk true, so approval is then asked for.
				if(null != myConfig && false == myConfig.PayWithEscrowRequiresApproval(buildingApplication.Application.CDRProductFamily))
				{
					bOk = false;
				}
			}

			return bOk;
		}

		/// <summary>
		/// Returns true when the escrow payments in the pending list add up to more than the
		/// selected fee total plus the application's overpayment balance. Example: fees 200,
		/// overpayment balance -50 and escrow 180 give 150 &lt; 180, so ConfirmPayment refuses.
		/// Entries are read as fee payments, matching the non-billing path that calls this method.
		/// </summary>
		private bool CheckEscrowOverpayment()
		{
			bool bOk = false;
			decimal escrowPayment = 0.0M;
			decimal pOverpayment = 0.0M;
			ComponentList allPayments = (ComponentList) GetStateValue(m_AllPayments);
			IBuildingApplication objBuildingApplication = (IBuildingApplication) CompList.GetByID(m_APBLDG);	
			objBuildingApplication.Application.GetOverpaymentBalance(ref pOverpayment, CDRProductFamily.Building);
			if (null != allPayments)
			{
				if(allPayments.Count > 0 )
				{
					foreach(object pyobj in allPayments)
					{
						IFeePayment feePayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
						DictionaryEntry de = (DictionaryEntry)pyobj;
						if(null != feePayment)
						{
							feePayment = (IFeePayment)de.Value;   
							if (null != feePayment && feePayment.PaymentMethod == ApplicationPaymentMethod.Escrow)
							{
								escrowPayment = escrowPayment + feePayment.PaymentAmount;
							}
						}
					}
				}
			}
	
			if(escrowPayment > new decimal(0.0) && (this.m_TotalSelectedFees + pOverpayment) < escrowPayment)
			{
				bOk = true;
			}
			return bOk;	
		}
		
		/// <summary>
		/// Copies the selected applicant row's contact and applicant keys into state, first moving
		/// a previous key above 1 into the old slots. With several rows selected, the last one
		/// wins. No selection shows a message, keeps the current keys as old, resets both to 1 and
		/// returns NoDataFound. A missing grid returns Success and changes nothing.
		/// </summary>
		private Result GetSelectedApplicant()
		{       
			Result result = Result.Success;

			GridState gsApplicants  = GetControlValue("gApplicants") as GridState;
			
			if (gsApplicants != null)
			{
				if(gsApplicants.SelectedRows.Count > 0)
				{
					foreach (GridState.GridRow aRow in gsApplicants.SelectedRows)
					{
						foreach(GridState.GridCell aCell in aRow.Cells)
						{
							if(aCell.Column.ID != null)
							{ 
								if (aCell.Column.Bind.CompareTo("Contact.ContactKey")==0)
								{
									int nContactKey = int.Parse(aCell.Value.ToString());
									if ((int)GetStateValue(m_ContactKey) != nContactKey)
									{
										if ((int)GetStateValue(m_ContactKey) > 1)
											SaveStateValue(m_ContactKey_old, GetStateValue(m_ContactKey));
										SaveStateValue(m_ContactKey, nContactKey);                        
									}
								}
								else if (aCell.Column.Bind.CompareTo(m_ApplicantKey)==0)
								{
									// This branch matches cells bound to ApplicantKey, the same
									// text as the state key constant.
									int nApplicantKey = int.Parse(aCell.Value.ToString());
									if ((int)GetStateValue(m_ApplicantKey) != nApplicantKey)
									{
										if ((int)GetStateValue(m_ApplicantKey) > 1)
											SaveStateValue(m_ApplicantKey_old, GetStateValue(m_ApplicantKey));
										SaveStateValue(m_ApplicantKey, nApplicantKey);
									}
								}
							}
						}
					}
				}
				else
				{
  					OpenMessageBox("Select an applicant.");
					// the applicant selected before stays the old one until another is selected
					if ((int)GetStateValue(m_ApplicantKey) > 1)
					{
						SaveStateValue(m_ContactKey_old, GetStateValue(m_ContactKey));
						SaveStateValue(m_ApplicantKey_old, GetStateValue(m_ApplicantKey));
					}
					SaveStateValue(m_ContactKey, 1);
					SaveStateValue(m_ApplicantKey, 1);
					result = Result.NoDataFound;
				}
			}
			return result;
		}

		/// <summary>
		/// Removes every escrow payment from the pending list after OK on the applicant-change
		/// prompt, then redraws the grid and totals. It counts the escrow payments first, then
		/// deletes one per pass and restarts the enumeration each time, because removing an entry
		/// inside a running foreach would break it. The break right after each removal ends the
		/// enumeration before it continues over the changed list.
		/// </summary>
		private Result DeleteEscrowAccount()
		{
			Result result = Result.Success;

			if(null != m_AllPaymentList)
			{
				if(m_AllPaymentList.Count > 0)
				{
					int nPayCount = 0;
					int nDelCount = 0;
					if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
					{
						foreach(object pyobj in m_AllPaymentList)
						{
							IFeePayment feepayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
							DictionaryEntry de = (DictionaryEntry)pyobj;
							if(null != feepayment)
							{
								feepayment = (IFeePayment)de.Value;   
								if (null != feepayment && feepayment.PaymentMethod == ApplicationPaymentMethod.Escrow)
								{
									nPayCount++;
								}
							}
						}
						if(nPayCount > 0)
						{
							while(nDelCount < nPayCount)
							{
								foreach(object pyobj in m_AllPaymentList)
								{
									IFeePayment feepayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
									DictionaryEntry de = (DictionaryEntry)pyobj;
									if(null != feepayment)
									{
										feepayment = (IFeePayment)de.Value; 
										if (null!= feepayment && feepayment.PaymentMethod == ApplicationPaymentMethod.Escrow) 
										{
											m_AllPaymentList.Remove(feepayment, feepayment.PaymentKey.ToString());
											SaveStateValue(m_AllPayments, m_AllPaymentList);
											nDelCount++;
											break;
										}
									}
								}
							}
						}
						LoadPaymentGrid();
					}
					else
					{
						foreach(object pyobj in m_AllPaymentList)
						{
							IPayment payment = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser);
							DictionaryEntry de = (DictionaryEntry)pyobj;
							if(null != payment)
							{
								payment = (IPayment)de.Value;   
								if (null != payment && payment.Method.ToUpper() == "ESCROW")
								{
									nPayCount++;
								}
							}
						}
						if(nPayCount > 0)
						{
							while(nDelCount < nPayCount)
							{
								foreach(object pyobj in m_AllPaymentList)
								{
									IPayment payment = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser);
									DictionaryEntry de = (DictionaryEntry)pyobj;
									if(null != payment)
									{
										payment = (IPayment)de.Value; 
										if (null!= payment && payment.Method.ToUpper() == "ESCROW") 
										{
											m_AllPaymentList.Remove(payment, payment.PaymentKey.ToString());
											SaveStateValue(m_AllPayments, m_AllPaymentList);
											nDelCount++;
											break;
										}
									}
								}
							}
						}
						LoadBillingPaymentGrid();
					}
				}
			}
			// Totals are refreshed even when the list was empty.
			SetTotalFields();
			return result;
		}

		/// <summary>
		/// Reads the escrow account chosen in the detail page's grid into state: the account number
		/// and the current, minimum and available balances, each stored as the cell's text. No
		/// selected row, or more than one, resets the ID to 1 and the balances to 0 and returns
		/// NoDataFound. A single row must also load and be Active. A missing grid returns Success.
		/// </summary>
		private Result GetSelectedEscrowAccount()
		{
			Result result = Result.Success;			
			GridState gsEscrowAccount = (GridState) GetControlValueContaining("gEscrowAccount");
			if(gsEscrowAccount != null)
			{
				if(gsEscrowAccount.SelectedRows.Count > 1)
				{
					OpenMessageBox("Cannot choose multiple Escrow accounts.");
					SaveStateValue(m_EscrowAccountID, 1);
					SaveStateValue(m_EscrowCurrentBalance,0);
					SaveStateValue(m_EscrowAvailableBalance,0);
					SaveStateValue(m_EscrowMinimumBalance,0);
					result = Result.NoDataFound;
				}
				else if(gsEscrowAccount.SelectedRows.Count == 1)
				{
					string strEscrowAccountNumber = "";
					foreach (GridState.GridRow aRow in gsEscrowAccount.SelectedRows)
					{
						foreach(GridState.GridCell aCell in aRow.Cells)
						{
							if(aCell.Column.ID != null)
							{ 
								if (aCell.Column.Bind.CompareTo("AccountNumber")==0)
								{
									strEscrowAccountNumber = aCell.Value.ToString();
									this.SaveStateValue(m_EscrowAccountID,aCell.Value.ToString());
									// continue moves to the next cell once a bound column is
									// handled.
									continue;
								}
								    
								if(aCell.Column.Bind.CompareTo("AccountBalance")==0)
								{    
									this.SaveStateValue(m_EscrowCurrentBalance, aCell.Value.ToString()); 
									continue;
								}

								if(aCell.Column.Bind.CompareTo("MinimumAccountBalanceValue")==0)
								{    
									this.SaveStateValue(m_EscrowMinimumBalance, aCell.Value.ToString()); 
									continue;
								}

								if(aCell.Column.Bind.CompareTo("AvailableBalance")==0)
								{    
									this.SaveStateValue(m_EscrowAvailableBalance,aCell.Value.ToString()); 
									continue;
								}
							}
						}
					}
					
					//Not Open for Editing
					IEscrowAccount objEscrow = (IEscrowAccount)ServerApplication.NewComponent("Welririx.Resources.EscrowAccount", null, CurrentUser);
					// The account is loaded by number to check its status; the balances above come
					// from the grid, not from this load.
					objEscrow.AccountNumber = strEscrowAccountNumber;
					result = result + objEscrow.LoadByID();
					if(result.IsSuccess)
					{
						//status is active
						if(objEscrow.AccountStatus != EscrowAccountStatus.Active)
						{
							OpenMessageBox("Cannot add payment. Escrow account is not Active.");
							result = Result.NoDataFound;
						}
					}
					else
					{
						OpenMessageBox("Failed to load escrow account.");
						result = Result.NoDataFound;
					}
				}
				else
				{
					OpenMessageBox("Select an escrow account.");
					SaveStateValue(m_EscrowAccountID,1);
					SaveStateValue(m_EscrowCurrentBalance,0);
					SaveStateValue(m_EscrowAvailableBalance,0);
					SaveStateValue(m_EscrowMinimumBalance,0);
					result = Result.NoDataFound;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Puts the first table of the fee data into the fee grid, through the control when it is
		/// on the page and through its grid state otherwise. An empty data set leaves the grid as
		/// it was.
		/// </summary>
		private Result LoadFeeGridData(DataSet dsFeeData)
		{
			Result result = Result.Success;
			string sControlName = "gFeePayGrid";
			Grid grdFees = (Grid)FindControl(sControlName); 
			if (null != grdFees)
			{  
				if(dsFeeData.Tables.Count > 0)
				{
					DataTable dtFees = dsFeeData.Tables[0];
					grdFees.AddData(dtFees);
				}
			}
			else
			{
				GridState gsFeePayGrid   = (GridState) GetControlValue(sControlName);
				if (gsFeePayGrid != null)
				{
					if(dsFeeData.Tables.Count > 0)
					{
						DataTable dtFees = dsFeeData.Tables[0];
						gsFeePayGrid.AddData(dtFees);
					}
				}
			}
			return result;
		}
		
		// Get Unpaid Fees and Add UnpaidFeeObjects
		private Result LoadFees()
		{      
			// Loads unpaid regular fees into the fee grid, then unpaid at-cost fees into the
			// at-cost grid. Nothing loads for an application key of 1 or less, and a failure stops
			// the later steps.
			Result result = Result.Success;										
			DataSet dsFeeData;
			IBuildingApplication objBuildingApplication = (IBuildingApplication)CompList.GetByID(m_APBLDG);
			if(objBuildingApplication != null && objBuildingApplication.Application.ApplicationKey > 1)
			{
				result = objBuildingApplication.Application.GetUnpaidFees(out dsFeeData, CDRProductFamily.Building);
				if(result.IsSuccess)
				{
					result = LoadFeeGridData(dsFeeData);
				}
				if(result.IsSuccess)
				{
					// The same data set variable is passed by reference to receive the at-cost
					// fees.
					result = objBuildingApplication.Application.GetUnpaidAtCostFees(ref dsFeeData, CDRProductFamily.Building);
					if(result.IsSuccess)
					{
						result = LoadAtCostFeeGridData(dsFeeData);
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Rebuilds the selected fee list and its total from the fee grid's selected rows,
		/// resetting the discount flag first. With the billing license, GetSelectedFeesBilling does
		/// this and also enforces a single account. Here FillFeeInfoFromGridRow gets account key 0,
		/// so every row counts.
		/// </summary>
		private Result GetSelectedFees()
		{
			Result result = Result.Success;
			if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				result = GetSelectedFeesBilling();
			}
			else
			{
				string control = "gFeePayGrid";
				if(null != control)
				{
					GridState gsFeePayGrid  = GetControlValue(control) as GridState;
					if (gsFeePayGrid != null)
					{
						this.m_AllSelectedFeesList.Clear();
						this.m_AllSrcBudgetFeesList.Clear();
						this.m_TotalSelectedFees = 0.0M;
						this.SaveStateValue(m_DiscountCheck, false);

						if(gsFeePayGrid.SelectedRows.Count > 0)
						{
							foreach (GridState.GridRow aRow in gsFeePayGrid.SelectedRows)
							{
								IFee newAppFee  = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser);							
								result = result + FillFeeInfoFromGridRow(aRow, newAppFee, 0);						
								if(true == result.IsSuccess)
								{
									if (null != m_AllSelectedFeesList && null != m_AllSrcBudgetFeesList)
									{   
										newAppFee.CDRProductFamily = CDRProductFamily.Building;
										this.m_AllSelectedFeesList.Add(newAppFee, newAppFee.ApplicationFeeKey.ToString());				          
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
		/// Billing selection: the account of the first fee in the previous selection becomes the
		/// required account. Rows on another account are neither added nor counted, get deselected
		/// in the grid and trigger a message. Example: a previous selection on account 10 plus a
		/// newly ticked fee on account 12 leaves only the account-10 fees selected. With no
		/// previous selection the key is 0, every row is accepted, and OnFeeBillingPaymentPriorSave
		/// catches a mix later.
		/// </summary>
		private Result GetSelectedFeesBilling()
		{
			Result result = Result.Success;
			string control = "gFeePayGrid";
			int nAccountKey = 0;
			bool bAccountError = false;
			IList appFeeKeysToRemove = new List<int>();


			if (null != m_AllSelectedFeesList)
			{
				// The required account has to be read before the list is cleared below.
				var appFeeList = from IFee item in m_AllSelectedFeesList.ToList()
								 select item;
				if (appFeeList.Count() > 0)
				{
					nAccountKey = (from IFee firstItem in appFeeList
								   select firstItem).First().AccountKey;
				}
			}

			GridState gsFeePayGrid = GetControlValue(control) as GridState;
			if (gsFeePayGrid != null)
			{
				this.m_AllSelectedFeesList.Clear();
				this.m_AllSrcBudgetFeesList.Clear();
				this.m_TotalSelectedFees = 0.0M;
				this.SaveStateValue(m_DiscountCheck, false);


				if (gsFeePayGrid.SelectedRows.Count > 0)
				{
					foreach (GridState.GridRow aRow in gsFeePayGrid.SelectedRows)
					{
						IFee newAppFee = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser);
						result = result + FillFeeInfoFromGridRow(aRow, newAppFee, nAccountKey);
						if (true == result.IsSuccess)
						{
							if (null != m_AllSelectedFeesList && null != m_AllSrcBudgetFeesList)
							{
								if (nAccountKey == 0 || newAppFee.AccountKey == nAccountKey)
								{
									newAppFee.CDRProductFamily = CDRProductFamily.Building;
									this.m_AllSelectedFeesList.Add(newAppFee, newAppFee.ApplicationFeeKey.ToString());
								}
							}
							if (nAccountKey > 0 && newAppFee.AccountKey != nAccountKey)
							{
								bAccountError = true;
								appFeeKeysToRemove.Add(newAppFee.ApplicationFeeKey);
							}
						}

					}
				}

				if (result.IsSuccess)
				{
					if (bAccountError)
					{
						foreach(int key in appFeeKeysToRemove)
						{
							gsFeePayGrid.SelectRowByKey(key, false);
						}

						result = OpenMessageBox(LoadLocalString("CannotPayFeesFromCurrentAndPriorAccount"));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Fills a fee from the cells of one grid row, loads it by key and asks the building
		/// application for the fee's balances. Element 4 of the returned balances becomes the fee's
		/// total. It is added to m_TotalSelectedFees when the account filter allows, and 0 accepts
		/// any account. A negative total sets the discount flag. Fee keys of 1 or less skip the
		/// load and add nothing.
		/// </summary>
		private Result FillFeeInfoFromGridRow(GridState.GridRow aRow, IFee objFee, int selectedFeeBillingAccountKey)
		{
			Result result = Result.Success;
			string strCellValue = "";
			if (null != objFee)
			{
				foreach(GridState.GridCell aCell in aRow.Cells)
				{
					if(aCell.Column.ID != null)
					{
						if (aCell.Column.Bind.CompareTo("Fee.ApplicationFeeKey")==0)
						{
							objFee.ApplicationFeeKey = int.Parse(aCell.Value.ToString());
						}
							//Read TotalAmount from DB                
						else if (aCell.Column.Bind.CompareTo("Fee.TotalAmount")==0)
						{ }
						else if (aCell.Column.Bind.CompareTo("Fee.FeeStatus")==0)
						{  
							strCellValue = "";
							strCellValue = aCell.Value.ToString();
							// The status cell is read by its first letter; any other letter leaves
							// FeeStatus unchanged.
							if (strCellValue[0] == 'U')  //Unpaid 
							{    
								objFee.FeeStatus = FeeStatus.Unpaid;
							}
							else if (strCellValue[0] == 'I')   //Issued
							{    
								objFee.FeeStatus = FeeStatus.Issued;
							}
						}//else if
						else if (aCell.Column.Bind.CompareTo("Fee.BudgetNumber")==0) 
						{ 
							objFee.BudgetNumber.Code = aCell.Value.ToString();
						}
						else if (aCell.Column.Bind.CompareTo("Fee.FeeType")==0) 
						{ 
							strCellValue = aCell.Value.ToString();
							objFee.FeeType = int.Parse(aCell.Value.ToString());   
						}

					}
				}//End-foreach-GridState

				if (objFee.ApplicationFeeKey > 1)
				{
					result = objFee.LoadByKey();
					if (result.IsSuccess)
						{       
							//get balance
						decimal [] balances=new decimal[15];
						int[] pFeeKeys=new int[15];
						IBuildingApplication objBuildingApplication = (IBuildingApplication)CompList.GetByID(m_APBLDG);
						if(null != balances && null != objBuildingApplication && null != pFeeKeys)
						{						               						  
							objFee.Application.ApplicationKey = objBuildingApplication.Application.ApplicationKey;
							// The query takes an array of fee keys; only slot 1 is filled, with
							// this fee's key.
							pFeeKeys.SetValue(objFee.ApplicationFeeKey,1);                
							objBuildingApplication.Application.GetAllBalances(balances, APFeeBalanceFlags.Budget, pFeeKeys, CDRProductFamily.Building);

							if(null != balances)
							{
								if (selectedFeeBillingAccountKey == 0 || objFee.AccountKey == selectedFeeBillingAccountKey)
								{
									this.m_TotalSelectedFees += (decimal)balances.GetValue(4);
								}
								objFee.TotalAmount = (decimal) balances.GetValue(4);
								//check for discount

								if(objFee.TotalAmount < new decimal(0.0))
								{
									this.SaveStateValue(m_DiscountCheck, true);
								}
							} 
						}//if
					}//if result
				}//if
			}
			return result;
		}

		/// <summary>
		/// Adds up the amounts in m_SrcBgtNoHashTable and negates the sum: 40 and 60 give -100, and
		/// an empty table gives 0.
		/// </summary>
		private Result GetSourceBudgetNumberFeesTotal(out decimal dmTotalSrcBgtFees)      //Download Budget Expense Arrays
		{	
			Result result = Result.Success;
			dmTotalSrcBgtFees = 0.0M;
			if (this.m_SrcBgtNoHashTable.Count > 0)
			{
				IDictionaryEnumerator pnumSrcBd = m_SrcBgtNoHashTable.GetEnumerator();
				while (pnumSrcBd.MoveNext() == true)
				{ 
					decimal pFeeAmt = (decimal) pnumSrcBd.Value; 
					dmTotalSrcBgtFees = dmTotalSrcBgtFees + pFeeAmt; 
				}    
				dmTotalSrcBgtFees = dmTotalSrcBgtFees * -1.0M;
			}
			return result;
		}
		
		/// <summary>
		/// Builds the payment grid from the pending list in state, one row per fee payment with
		/// key, method, date, amount and a description (check number, card type or escrow account).
		/// The grid control is filled when present, otherwise its grid state. Without a stored list
		/// the grid is not touched.
		/// </summary>
		private void LoadPaymentGrid()
		{			
			DataTable dtPaymentData = new DataTable();
			SetupPaymentGridData(dtPaymentData);

			ComponentList allPayments = (ComponentList) GetStateValue(m_AllPayments);
			if(null != allPayments)
			{
				foreach(object pyobj in allPayments)
				{					
					IFeePayment feepayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
					DictionaryEntry de = (DictionaryEntry)pyobj;
					if(null != feepayment)
					{
						feepayment = (IFeePayment)de.Value; 
						if (null!= feepayment)
						{
							string paymentDescription = "";
							if (feepayment.PaymentMethod == ApplicationPaymentMethod.Check)
							{
								paymentDescription = "Check # ";
								paymentDescription += feepayment.CheckNumber.ToString();                       
							}
							else if (feepayment.PaymentMethod == ApplicationPaymentMethod.CreditCard || feepayment.PaymentMethod == ApplicationPaymentMethod.DebitCard)
							{
								if(feepayment.CardType.Length > 0)
								{
									paymentDescription = feepayment.CardType.ToString();
									paymentDescription += " ";
								}
							}
							else if (feepayment.PaymentMethod == ApplicationPaymentMethod.Escrow) 
							{
								paymentDescription = "Escrow Account # ";
								paymentDescription += feepayment.EscrowAccount.AccountNumber.ToString();
							}

							// The enum name is what the method column shows.
							FillPaymentData(feepayment.PaymentMethod.ToString(), feepayment.PaymentAmount, feepayment.PaymentKey, paymentDescription, feepayment.PaymentDateTime, dtPaymentData);
						}//if
					}
				}//foreach
				string sControlName = "gFeePayments";
				Grid grdPayments = (Grid)FindControl(sControlName);
				if(null != grdPayments)
				{
					grdPayments.AddData(dtPaymentData);
				}
				else
				{
					GridState gsFeePayments = (GridState) GetControlValue(sControlName);
					if (gsFeePayments != null)
					{
						gsFeePayments.AddData(dtPaymentData);
					}
				}
			}
		}

		/// <summary>
		/// Billing version of LoadPaymentGrid; it tries the grid state before the control.
		/// </summary>
		private void LoadBillingPaymentGrid()
		{
			DataTable dtPaymentData = new DataTable();
			SetupPaymentGridData(dtPaymentData);

			ComponentList allPayments = (ComponentList) GetStateValue(m_AllPayments);
			if(null != allPayments)
			{
				foreach(object pyobj in allPayments)
				{					
					IPayment objPayment = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser);
					DictionaryEntry de = (DictionaryEntry)pyobj;
					if(null != objPayment)
					{
						objPayment = (IPayment)de.Value; 
						if (null != objPayment)
						{
							string paymentDescription = "";
							if (objPayment.Method .ToUpper()== "CHECK")
							{
								paymentDescription = "Check # ";
								paymentDescription += objPayment.CheckNumber;                       
							}
							else if (objPayment.Method .ToUpper() == "CREDIT" || objPayment.Method .ToUpper()== "DEBIT")
							{
								if(objPayment.CardType.Length > 0)
								{
									paymentDescription = objPayment.CardType.ToString();
									paymentDescription += " ";
								}
							}
							else if (objPayment.Method .ToUpper() == "ESCROW")
							{
								paymentDescription = "Escrow Account # ";
								paymentDescription += objPayment.EscrowAccount.AccountNumber.ToString();
							}

							FillPaymentData(objPayment.Method, objPayment.Amount, objPayment.PaymentKey, paymentDescription, objPayment.ReceivedDateTime, dtPaymentData);
						}//if
					}
				}//foreach
				string sControlName = "gFeePayments";
				GridState gsFeePayments = (GridState) GetControlValue(sControlName);
				if (gsFeePayments != null)
				{
					gsFeePayments.AddData(dtPaymentData);
				}
				else
				{
					Grid grdPayments = (Grid)FindControl(sControlName);
					if(null != grdPayments)
					{
						grdPayments.AddData(dtPaymentData);
					}
				}
			}
		}

		/// <summary>
		/// The column order has to match the order of the values FillPaymentData adds.
		/// </summary>
		private void SetupPaymentGridData(DataTable TempTable)
		{
			//Add columns to sub temporary table
			TempTable.Columns.Add("gcPaymentKey", typeof(int));
			TempTable.Columns.Add("gcPaymentMethod", typeof(string));
			TempTable.Columns.Add("gcPaymentDate", typeof(System.DateTime));
			TempTable.Columns.Add("gcPaymentAmt", typeof(decimal));   
			TempTable.Columns.Add("gcPaymentDesc", typeof(string));  
		}

		private void FillPaymentData(string sPaymentMethod, decimal dmAmt, int nPaymentKey, string sPaymentDesc, DateTime dPaymentDateTime, DataTable TempTable)
		{
			//Add rows to sub temporary table
			//nPaymentKey, string sPaymentMethod, DateTime, dmPaymentAmt, NewPaymentKey, sPaymentDesc
			TempTable.Rows.Add(new object[] {nPaymentKey, sPaymentMethod, dPaymentDateTime, dmAmt, sPaymentDesc});
		}
				
		//Opens for Editing
		private void GetFeePayment(int nPaymentKey)  
		{
			// Copies the pending payment with the given key into the working component for
			// editing. A key not in the list leaves the working component as it was.
			ComponentList allPayments = (ComponentList) GetStateValue(m_AllPayments);

			if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				IFeePayment objFeePayment = (IFeePayment) CompList.GetByID(m_FEEPAYMENT);
				if(null != allPayments && null != objFeePayment )
				{
					foreach(object pyobj in allPayments)
					{
						IFeePayment newFeePayment  = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
						DictionaryEntry de = (DictionaryEntry)pyobj;
						if(null != newFeePayment)
						{   
							newFeePayment = (IFeePayment)de.Value;
							if (null != newFeePayment && newFeePayment.PaymentKey == nPaymentKey)
							{
								objFeePayment.CopyFrom(newFeePayment);
								break;
							}
						}
					}
				}
			}
			else
			{
				IPayment objFeePayment = (IPayment) CompList.GetByID(m_FEEPAYMENT);
				if(null != allPayments && null != objFeePayment )
				{
					foreach(object pyobj in allPayments)
					{
						IPayment newFeePayment  = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser);
						DictionaryEntry de = (DictionaryEntry)pyobj;
						if(null != newFeePayment)
						{   
							newFeePayment = (IPayment)de.Value;
							if (null != newFeePayment && newFeePayment.PaymentKey == nPaymentKey)
							{
								objFeePayment.CopyFrom(newFeePayment);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes the pending payment with the given key, saves the list to state, then redraws
		/// the grid and totals. The break stops the enumeration right after the removal changes the
		/// list.
		/// </summary>
		private void DeleteFeePayment(int nPaymentKey)
		{
			if(null != m_AllPaymentList)
			{
				if(m_AllPaymentList.Count > 0)
				{
					if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
					{
						foreach(object pyobj in m_AllPaymentList)
						{
							IFeePayment feepayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
							DictionaryEntry de = (DictionaryEntry)pyobj;
							if(null != feepayment)
							{
								feepayment = (IFeePayment)de.Value; 
								if (null != feepayment && feepayment.PaymentKey == nPaymentKey)
								{
									m_AllPaymentList.Remove(feepayment, feepayment.PaymentKey.ToString());
									SaveStateValue(m_AllPayments, m_AllPaymentList);
									break;
								}
							}
						}
						LoadPaymentGrid();
					}
					else
					{
						foreach(object pyobj in m_AllPaymentList)
						{
							IPayment payment = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser);
							DictionaryEntry de = (DictionaryEntry)pyobj;
							if(null != payment)
							{
								payment = (IPayment)de.Value; 
								if (null != payment && payment.PaymentKey == nPaymentKey)
								{
									m_AllPaymentList.Remove(payment, payment.PaymentKey.ToString());
									SaveStateValue(m_AllPayments, m_AllPaymentList);
									break;
								}
							}
						}
						LoadBillingPaymentGrid();
					}
				}
			}
			SetTotalFields();
		}

		private void UpdateFeePayment(int nPaymentKey)
		{
			//remove and update new copy
			//remove old payment and add new payment to the collection  
			if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				// The stored entry is taken out, overwritten with the working payment's values and
				// put back under the same key. The break ends the loop once the list has changed.
				IFeePayment objFeePayment = (IFeePayment) CompList.GetByID(m_FEEPAYMENT);
				if(null != m_AllPaymentList && m_AllPaymentList.Count > 0 && null != objFeePayment)
				{
					foreach(object pyobj in m_AllPaymentList)
					{
						DictionaryEntry de = (DictionaryEntry)pyobj;
						if(de.Value!= null)
						{ 
							IFeePayment feepayment  = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
							feepayment = (IFeePayment)de.Value;
							
							if (feepayment.PaymentKey == nPaymentKey)
							{
								m_AllPaymentList.Remove(feepayment, feepayment.PaymentKey.ToString());
								feepayment.CopyFrom(objFeePayment);
								m_AllPaymentList.Add(feepayment, feepayment.PaymentKey.ToString());
								break;
							}
						}
					}
				}
			}
			else
			{
				IPayment objFeePayment = (IPayment) CompList.GetByID(m_FEEPAYMENT);
				if(null != m_AllPaymentList && m_AllPaymentList.Count > 0 && null != objFeePayment)
				{
					foreach(object pyobj in m_AllPaymentList)
					{
						DictionaryEntry de = (DictionaryEntry)pyobj;
						if(de.Value!= null)
						{ 
							IPayment payment  = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser);
							payment = (IPayment)de.Value;
							
							if (payment.PaymentKey == nPaymentKey)
							{
								m_AllPaymentList.Remove(payment, payment.PaymentKey.ToString());
								payment.CopyFrom(objFeePayment);
								m_AllPaymentList.Add(payment, payment.PaymentKey.ToString());
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sums each pending payment's amount and negates the sum, so 100 and 50 give -150, and an
		/// empty list gives 0. The sign lets SetTotalFields add the result to the amount owed to
		/// get the balance.
		/// </summary>
		private void GetFeePaymentTotalAmount(out decimal dmTotalAmount)
		{
			dmTotalAmount = 0.0M;

			if(null != m_AllPaymentList && m_AllPaymentList.Count > 0)
			{
				if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
				{
					foreach(object pyobj in m_AllPaymentList)
					{
						DictionaryEntry de = (DictionaryEntry)pyobj;
						if(de.Value != null)
						{            
							IFeePayment feePayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
							feePayment = (IFeePayment)de.Value;
							if(null != feePayment)
							{
								dmTotalAmount = dmTotalAmount + feePayment.PaymentAmount;
									}
								}	
					}
				}
				else
				{
					foreach(object pyobj in m_AllPaymentList)
					{
						DictionaryEntry de = (DictionaryEntry)pyobj;
						if(de.Value != null)
						{            
							IPayment payment = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser);
							payment = (IPayment)de.Value;
							if(null != payment)
							{
								dmTotalAmount = dmTotalAmount + payment.Amount;
							}
						}	
					}
				}
				dmTotalAmount = dmTotalAmount * -1.0M;
			}
		}

		/// <summary>
		/// Fills the total boxes and stores the balance. Amount owed is the selected fees plus the
		/// overpayment balance, with the overpayment capped at the fee total. The balance is the
		/// amount owed minus the payments. Example: fees 300, overpayment -80 and payments 150 give
		/// owed 220 and balance 70. With fees of 50, the overpayment is cut to -50, owed is 0, and
		/// the balance is minus the payments.
		/// </summary>
		private void SetTotalFields()
		{
			decimal ncbOverPayments = 0.0M;
			decimal TotalAmount = 0.0M;
			decimal pTotalPayments = 0.0M;
			decimal pBalance = 0.0M;  
			
			//Get Total amount 
			GetFeePaymentTotalAmount(out pTotalPayments);
			
			//Set Total amount of selected fees
			SetControlValue("ebTotalSelectedFees", m_TotalSelectedFees.ToString());
			
			IBuildingApplication buildingApplication = (IBuildingApplication)CompList.GetByID(m_APBLDG);
			if(null != buildingApplication && buildingApplication.Application.ApplicationKey > 1)
			{
				// A separate application component is loaded, and its account is changed below for
				// the overpayment lookup only.
				IApplication currentApp = NewComponent<IApplication>();
				currentApp.ApplicationKey = buildingApplication.Application.ApplicationKey;	
				currentApp.LoadByKey();

				if (CurrentUser.HasPurchasedServerLicense("CDR Billing") && m_AllSelectedFeesList != null)
				{
					var appFeeList = from IFee item in m_AllSelectedFeesList.ToList()
									 select item;
					if (appFeeList.Count() > 0)
					{
						// With the billing license and all selected fees on one account, the
						// overpayment is read for that account instead of the application's own.
						if (appFeeList.Select(x => x.AccountKey).Distinct().Count() == 1)
						{
							currentApp.Account = (from IFee firstItem in appFeeList
												  select firstItem).First().AccountKey;
						}
					}
				}

				currentApp.GetOverpaymentBalance(ref ncbOverPayments, CDRProductFamily.Building);
				//to make sure it does not equal
				if(ncbOverPayments != new decimal(0.0))
				{
					// Example: an overpayment of -80 becomes 80; selected fees of 50 are not more
					// than 80, so only -50 of it is applied.
					decimal overpayment = ncbOverPayments * -1.0M;
					if(m_TotalSelectedFees <= overpayment) //account for rounding off
					{
						ncbOverPayments = m_TotalSelectedFees; // to know how much the user really wants to pay  
						ncbOverPayments *= -1.0M;
					}
				}
			}

			SetControlValue("ebOverPayments", ncbOverPayments.ToString());
			TotalAmount = m_TotalSelectedFees + ncbOverPayments;
			SetControlValue("ebAmountOwed", TotalAmount.ToString());		
			pBalance = TotalAmount + pTotalPayments; 
			this.SaveStateValue(m_BalanceAmt, pBalance);
			SetControlValue("ebBalance", pBalance.ToString());
			SetControlValue("ebTotalPayments", pTotalPayments.ToString()); 
		}

		/// <summary>
		/// Rebuilds the at-cost selection and shows its total; the regular totals are left
		/// unchanged.
		/// </summary>
		public Result OnAtCostFeeSelect()
		{
			Result result = Result.Success;			
			GetSelectedAtCostFees();			
			base.SetControlValue("ebTotalAtCostSelected", m_TotalSelectedAtCostFees.ToString());	
			return result;
		}

		/// <summary>
		/// Same as LoadFeeGridData, for the at-cost grid.
		/// </summary>
		private Result LoadAtCostFeeGridData(DataSet dsFeeData)
		{
			Result result = Result.Success;
			string sControlName = "gAtCostFees";
			Grid grdFees = (Grid)FindControl(sControlName); 
			if(dsFeeData.Tables.Count > 0)
			{
				DataTable dtFees = dsFeeData.Tables[0];
				if (null != grdFees)
				{  
					grdFees.AddData(dtFees);
				}
				else
				{
					GridState gsFeePayGrid   = (GridState) GetControlValue(sControlName);
					if (gsFeePayGrid != null)
					{
						gsFeePayGrid.AddData(dtFees);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Rebuilds m_AllAtCostFeesList and its total from the at-cost grid, reading each row like
		/// FillFeeInfoFromGridRow but without an account filter or discount flag. Element 4 of the
		/// balances becomes each fee's total. A row is added to the list even when its key is 1 or
		/// less or its load fails; it then adds nothing to the total.
		/// </summary>
		private Result GetSelectedAtCostFees()
		{
			Result result = Result.Success;
			string strCellValue = "";
			string control = "gAtCostFees";
			if(null != control)
			{
				GridState gsFeePayGrid  = GetControlValue(control) as GridState;
				if (gsFeePayGrid != null)
				{
					this.m_AllAtCostFeesList.Clear();
					this.m_TotalSelectedAtCostFees = 0.0M;

					if(gsFeePayGrid.SelectedRows.Count > 0)
					{
						foreach (GridState.GridRow aRow in gsFeePayGrid.SelectedRows)
						{
							IFee newAppFee  = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser);
							if (null != newAppFee)
							{
								foreach(GridState.GridCell aCell in aRow.Cells)
								{
									if(aCell.Column.ID != null)
									{ 
										if (aCell.Column.Bind.CompareTo("Fee.ApplicationFeeKey")==0)
										{
											newAppFee.ApplicationFeeKey = int.Parse(aCell.Value.ToString());
										}
											//Read Total Amount from DB
										else if (aCell.Column.Bind.CompareTo("Fee.TotalAmount")==0)
										{ }
										else if (aCell.Column.Bind.CompareTo("Fee.FeeStatus")==0)
										{  
											strCellValue = "";
											strCellValue = aCell.Value.ToString();
											if (strCellValue[0] == 'U')
											{    
												newAppFee.FeeStatus = FeeStatus.Unpaid;
											}
											else if (strCellValue[0] == 'I')
											{    
												newAppFee.FeeStatus = FeeStatus.Issued;
											}
										}
										else if (aCell.Column.Bind.CompareTo("Fee.BudgetNumber")==0)
										{ 
											newAppFee.BudgetNumber.Code = aCell.Value.ToString();              
										}
										else if (aCell.Column.Bind.CompareTo("Fee.FeeType")==0) 
										{ 
											strCellValue = aCell.Value.ToString();
											newAppFee.FeeType = int.Parse(aCell.Value.ToString());                 
										}										
									}
								}//End-foreach-GridState

								if (newAppFee.ApplicationFeeKey > 1)
								{
									result = newAppFee.LoadByKey();
									if (result.IsSuccess)
									{       
										//get balance
										decimal [] balances=new decimal[15];
										int[] pFeeKeys=new int[15];
										IBuildingApplication objBuildingApplication = (IBuildingApplication)CompList.GetByID(m_APBLDG);
										if(null != balances && null != objBuildingApplication && null != pFeeKeys)
										{
											newAppFee.Application.ApplicationKey = objBuildingApplication.Application.ApplicationKey;
											pFeeKeys.SetValue(newAppFee.ApplicationFeeKey,1);                
											objBuildingApplication.Application.GetAllBalances(balances, APFeeBalanceFlags.Budget, pFeeKeys, CDRProductFamily.Building);

											if(null != balances)
											{
												m_TotalSelectedAtCostFees += (decimal)balances.GetValue(4);
												newAppFee.TotalAmount = (decimal) balances.GetValue(4);
											}
										}
									}//if result
								}//if
							}
							//add to collection
							if(null != m_AllAtCostFeesList)
							{   
								newAppFee.CDRProductFamily = CDRProductFamily.Building;
								this.m_AllAtCostFeesList.Add(newAppFee, newAppFee.ApplicationFeeKey.ToString());				          
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Result codes of this applet
		/// </summary>
		public struct ResultCodesApplet
		{
			/// <summary>
			/// SaveRegularPayments returns this code when fees are selected but nothing pays them;
			/// OnFeePaymentSave rolls back and then clears the result.
			/// </summary>
			public const long NoPaymentEntered = 1L;
		}
	}
}
