/*
 * Drives a multi-page wizard for confirming fee payments on a building application: a grid of
 * payments awaiting confirmation, a detail page where an amount is confirmed, and a receipt.
 * InitView loads the application by key and opens the grid. The navigation handlers push page
 * names onto a Stack kept in state under PageNav, and InitialLoad peeks at its top to decide which
 * data to load. The selected payment key and the confirm-amount box's client ID also live in state
 * between requests. Two components, the building application and the fee payment, are shared
 * through CompList under the IDs below.
 */
using System;
using System.Collections;
using System.Data;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.CDR;
using Welririx.CDR.Building;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;


namespace Welririx.CDR.Building
{
	public class BldgFeeConfirmApplet : ChildVisualApplet
	{
		/// <summary>
		/// Component list ID under which the building application component is registered and
		/// looked up.
		/// </summary>
		private const string	m_Bldg = "BuildingApplication";
		/// <summary>
		/// Component list ID of the fee payment being confirmed; also the ID the detail page is
		/// bound to in GetMainBusObjPageCollection.
		/// </summary>
		private const string	m_FeePayment = "FeePayment";
		/// <summary>
		/// State key of the Stack of page file names used for back navigation; its top names the
		/// page currently shown.
		/// </summary>
		private const string	m_PageNav = "PageNav";
		/// <summary>
		/// State key of the selected payment's integer key; a value of 1 or below makes
		/// SetPaymentData load nothing.
		/// </summary>
		private const string	m_PaymentKey = "PaymentKey";
		/// <summary>
		/// State key of the client ID of the ebConfirmAmt box, saved when the detail page is filled
		/// and used on a later request to read the posted amount.
		/// </summary>
		private const string	m_ConfirmAmtID = "ConfirmAmtID";

		public BldgFeeConfirmApplet()
		{
		}
		
		#region Override Applet Method
			
		protected override Result RetrieveStateSettings()
		{
			return base.RetrieveStateSettings();
		}
		
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings (final);
		}
		
		/// <summary>
		/// Removes the three wizard state values after the base cleanup, so a later run starts with
		/// no leftover page stack, payment key or control ID.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(m_PageNav );
			ClearStateValue(m_PaymentKey);
			ClearStateValue(m_ConfirmAmtID );	
		}
		
		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;
	
			try
			{	
				// A fresh empty navigation stack is stored first; InitView pushes the first page
				// onto it.
				Stack pageNav = new Stack();

				if ( null != pageNav)
				{
					SaveStateValue(m_PageNav, pageNav);
				}

				res = base.SetDefaultValues();

				// The list is emptied and rebuilt so the building application is present under
				// m_Bldg; the fee payment is added only if no entry with its ID exists and the
				// factory returned a component.
				if (CompList != null)
					CompList.Clear();
		
				CompList.Add(this.NewComponent("Welririx.CDR.Building.BuildingApplication", this.Context.CurrentUser), m_Bldg );

				if (CompList.GetByID(m_FeePayment) == null)
				{
					IFeePayment comp = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,base.CurrentUser);
					if(comp != null)
					{
						CompList.Add(comp, m_FeePayment);
					}
				}		
			}
			catch(Exception ex)
			{
				// The exception is shown in an error box and res keeps its last value, so a
				// failure after base.SetDefaultValues can still return that earlier result.
				OpenErrorBox(ex);
			}
			
			return res;
		}

		/// <summary>
		/// Maps each wizard page to the business object type and the component list ID whose data
		/// binds to it; the receipt page has no entry here.
		/// </summary>
		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection() ;

			BusObjColl.Add( new BusObjPageItem(	"BldgFeeConfirmGrid.aspx", 
				"Welririx.CDR.Building.BuildingApplication",
				m_Bldg ));

			BusObjColl.Add( new BusObjPageItem(	"BldgFeeConfirmDetail.aspx", 
				"Welririx.CDR.Building.BuildingApplication",
				m_FeePayment ));

			return Result.Success;
		}
				
		/// <summary>
		/// Runs base loading first and, only on success, chooses what to load from the page on top
		/// of the navigation stack: the awaiting payments for the grid, or the selected payment for
		/// the detail and receipt pages. Any other page name loads nothing extra.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			
			res += base.InitialLoad();

			if (res.IsSuccess)
			{   
				// load the current page from the stack
				string curPage = GetCurrentPage();
				
				if (curPage.CompareTo("BldgFeeConfirmGrid.aspx") == 0)
				{
					res = LoadFeePayments();
				}
				else
					// set the current payment data to be viewed
					if (curPage.CompareTo("BldgFeeConfirmDetail.aspx") == 0 )
				{
					res = SetPaymentData(curPage);
				}
				else if (curPage.CompareTo("BldgFeeConfirmReceipt.aspx") == 0)
				{
					res = SetPaymentData(curPage);
				}

			}
			return res;
		}

		/// <summary>
		/// Entry point of the wizard: objKey must be a boxed int holding the building application
		/// key; anything else throws inside the try and is reported through OpenErrorBox.
		/// </summary>
		public override Result InitView(object objKey)
		{
			Result res = Result.Success;
			
			try
			{
				int nKey = (int) objKey;
				
				IBuildingApplication bldgComp = (IBuildingApplication) CompList.GetByID(m_Bldg);
				((IBuildingApplicationBase)bldgComp).BuildingApplicationKey = nKey;

				res = ((IComponent)bldgComp).LoadByKey();

				if (res.IsSuccess)
				{
					// The window opens only after the application loaded, and the grid page
					// becomes the stack's first entry so InitialLoad finds it.
					res = OpenWindow (PagePath + "/BldgFeeConfirmGrid.aspx", 800, 636);
				
					// initialize the stack by pushing the first page on the stack
					AddCurrentPage("BldgFeeConfirmGrid.aspx");
				}
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}
		
			return res;
		}
		
		#endregion

		#region Stack Functions
		// PageCtl Stack Functions
		private void AddCurrentPage(string sCurrentPageUrl)
		{
			// Pushes onto the stack held in state; if no stack was saved, the page is not
			// recorded.
			Stack pageCtl = (Stack) GetStateValue(m_PageNav);
			
			if (null != pageCtl)
			{	
				pageCtl.Push(sCurrentPageUrl);
			}

		}

		private string GetPreviousPage()
		{
			string pagePath = "";

			Stack pageCtl = (Stack) GetStateValue(m_PageNav);
			
			if (null != pageCtl)
			{	
				// The first Pop discards the current page and the second returns the one before
				// it; a stack of grid then detail yields the grid page and is left empty until the
				// caller pushes it back.
				pageCtl.Pop();
				pagePath = (string)pageCtl.Pop();
			}

			return pagePath;

		}

		private string GetCurrentPage()
		{
			string pagePath = "";

			Stack pageCtl = (Stack) GetStateValue(m_PageNav);
			
			if (null != pageCtl)
			{	
				// Peek leaves the stack unchanged; with no saved stack the result is an empty
				// string, which matches no page in InitialLoad.
				pagePath = (string)pageCtl.Peek();
			}

			return pagePath;

		}
		#endregion

		#region Event Handlers
		
		/// <summary>
		/// Empties the component list before closing so the loaded application and payment are not
		/// kept.
		/// </summary>
		public Result OnFeeConfirmClose()
		{
			CompList.Clear();
			return this.CloseView(true);
		}
		
		public void OnFeeConfirmPrevious()
		{
			string prevPage = "";
			string viewPage = "";

			// get the previous page from the stack and display
			prevPage = GetPreviousPage();
			// With an empty name nothing changes; otherwise the previous page is shown and pushed
			// again, so the stack top once more names the page on screen.
			if (prevPage.Length > 0)
			{	
				viewPage = PagePath + "/" + prevPage;
				SetViewPage (viewPage);	

				// add it to the stack
				AddCurrentPage( prevPage);
			}		
		}

		public Result OnFeeConfirmGridNext()
		{			
			Result rslt = Result.Success;
			
			rslt = GetSelectedFeePayment();
			// Any result other than NoDataFound moves to the detail page; GetSelectedFeePayment
			// returns NoDataFound only when the grid has no selected row.
			if (rslt.Code != Result.NoDataFound.Code)
			{	
				SetViewPage (PagePath + "/BldgFeeConfirmDetail.aspx");	
				// add it to the stack
				AddCurrentPage("BldgFeeConfirmDetail.aspx");
			}			

			return rslt;
		}
		
		/// <summary>
		/// Adds the typed amount to the payment's running AmountConfirmed and refuses totals above
		/// PaymentAmount. Example: payment 100, confirmed 40, typed 30 gives 70 and is accepted;
		/// typed 70 would give 110, so a message is shown, AmountConfirmed stays 40 and false is
		/// returned. With no fee payment component the result is true and nothing changes.
		/// </summary>
		public bool CalculateAmountConfirmed()
		{
			bool	blFlag = true;
			IFeePayment feePayComp = (IFeePayment) CompList.GetByID(m_FeePayment);
			if(feePayComp!=null)
			{
				decimal dmConfirmAmt = 0.0M;
				decimal	dmNewConfirmAmt = 0.0M;
				// Get the decorated control ID of the confirm amt
				string	sConfirmAmtID = (string)GetStateValue(m_ConfirmAmtID);
				// GetDecoratedID finds the posted control key that ends with the stored ID, since
				// the key in ControlValues can be a longer form of it.
				string	sDecoConfirmAmtID = GetDecoratedID(sConfirmAmtID);

				object objConfirmAmt = GetControlValue(sDecoConfirmAmtID);
				if(objConfirmAmt!=null)
				{
					// A posted value must unbox to decimal; an absent value counts as zero.
					dmConfirmAmt = (decimal)objConfirmAmt;
				}

				dmNewConfirmAmt = feePayComp.AmountConfirmed + dmConfirmAmt;
				// New Confirmed Amount must be less than equal payment amount
				if(dmNewConfirmAmt <= feePayComp.PaymentAmount)
				{
					feePayComp.AmountConfirmed += dmConfirmAmt;
				}
				else
				{
					blFlag = false;
					OpenMessageBox("Invalid Confirmed Amount - The total confirmed amount is greater than the payment amount");
				}
			}
				
			return blFlag;
		}

		public Result OnFeePaymentConfirm()
		{	
			bool blOK = true;
			Result  res = Result.Success;

			IBuildingApplication bldgComp = (IBuildingApplication) CompList.GetByID(m_Bldg);
			IFeePayment feePayComp = (IFeePayment) CompList.GetByID(m_FeePayment);
			if(bldgComp!=null && feePayComp!=null && ValidatePageControls())
			{	// Reload payment to get the current amount confirmed.
				// The payment is reloaded so the check uses the stored AmountConfirmed, while the
				// comments entered on the page are saved first and put back after the reload.
				string sComments = feePayComp.Comments;
				res = ((IComponent)feePayComp).LoadByKey();
				feePayComp.Comments = sComments;
				if(res.IsSuccess)
				{				
					blOK = CalculateAmountConfirmed();
					if(blOK && feePayComp.AmountConfirmed <= feePayComp.PaymentAmount )
					{
						// Only after both amount checks pass is the payment confirmed through the
						// building application, and only on success does the wizard move to the
						// receipt page.
						res = bldgComp.ConfirmPayment( feePayComp );
	
						if (res.IsSuccess)
						{	
							SetViewPage (PagePath + "/BldgFeeConfirmReceipt.aspx");	
							// add it to the stack
							AddCurrentPage("BldgFeeConfirmReceipt.aspx");
						}
					}
				}
				
			}

			// If validation fails or a component is missing, res stays Success and the page does
			// not change.
			return res;
		}


		#endregion

		// --------------------------------------------------------------------
		// HELPER FUNCTIONS
		// --------------------------------------------------------------------
		
		
		private string	GetDecoratedID( string	sID)
		{
			string	sDecoID = "";
			
			string	sControlID = "";
			// Get the enumeration of control ids and values.
			IDictionaryEnumerator controlEnum = this.VContext.ControlValues.GetEnumerator();
			// Returns the first key, in enumeration order, ending with sID, or an empty string
			// when none does.
			if(controlEnum!=null)
			{
		 		// Loop thruogh the control ids.
				while(controlEnum.MoveNext())
				{
					sControlID = controlEnum.Key.ToString();
					if(sControlID.EndsWith(sID))
					{
						sDecoID = sControlID;
						break;
					}
				}
			}
			return sDecoID;
		}

		/// <summary>
		/// Reads the posted state of gFeeConfirmGrid and stores the value of the cell bound to
		/// FeePayment.PaymentKey; with several rows selected each is stored in turn, so the last
		/// one is kept.
		/// </summary>
		private Result GetSelectedFeePayment()
		{
			Result rslt = Result.Success;
				
			string sGridId = "gFeeConfirmGrid";

			if (null != sGridId)
			{
				GridState feeGrid = GetControlValue(sGridId) as GridState;

				if (null != feeGrid)
				{
					if (feeGrid.SelectedRows.Count > 0)
					{

						foreach(GridState.GridRow feeRow in feeGrid.SelectedRows)
						{
							foreach(GridState.GridCell feeCell in feeRow.Cells)
							{
								if (feeCell.Column.ID != null && feeCell.Column.Bind.CompareTo("FeePayment.PaymentKey") ==0 )
								{
									// int.Parse throws if the cell value is not an integer string.
									int paymentKey = int.Parse(feeCell.Value.ToString());
									SaveStateValue(m_PaymentKey, paymentKey);
								}
							}

						}
					}
					else
					{
						OpenMessageBox("There is no selected payment");
						// With no selection the key is set to 1, which SetPaymentData treats as no
						// payment to load.
						SaveStateValue(m_PaymentKey,1);
						rslt = Result.NoDataFound;
					}
				}
			}
			
			return rslt;
		}
		
		private Result LoadFeePaymentData(DataSetPager dsFeePaymentData)
		{
			Result rslt = Result.Success;
			
			string sGridId = "gFeeConfirmGrid";
			// The grid control is filled when it exists on this page, otherwise its posted grid
			// state receives the data; only the first table of the pager set is used, and a set
			// with no tables adds nothing.
			Grid grFeePayment = (Grid)FindControl(sGridId);
			if(grFeePayment!=null)
			{				
				if(dsFeePaymentData.Tables.Count > 0)
				{	// Load the pager table
					DataTablePager feePayTable = dsFeePaymentData.Tables[0];
					grFeePayment.AddData(feePayTable);
				}

			}
			else
			{
				GridState grStateGrid = (GridState)GetControlValue(sGridId);
				if(grStateGrid != null)
				{
					if(dsFeePaymentData.Tables.Count > 0)
					{	// Load the pager table
						DataTablePager feePayTable = dsFeePaymentData.Tables[0];
						grStateGrid.AddData(feePayTable);
					}
				}
			}

			return rslt;
		}
		
		private Result LoadFeePayments()
		{
			Result rslt = Result.Success;
			DataSetPager dsFeePaymentData;
			
			IBuildingApplication bldgComp = (IBuildingApplication) CompList.GetByID(m_Bldg);

			// Payments are fetched only for an application whose key is above 1, limited to the
			// building product family.
			if (bldgComp != null && ((IBuildingApplicationBase)bldgComp).Application.ApplicationKey > 1)
			{
				rslt = ((IBuildingApplicationBase)bldgComp).Application.GetAwaitingFeePayments( out dsFeePaymentData, CDRProductFamily.ProductFamilyBuilding);

				if(rslt.IsSuccess)
				{
					rslt = LoadFeePaymentData(dsFeePaymentData);
				}
			}

			return rslt;
		}

		/// <summary>
		/// Clears the fee payment component and reloads it by the stored key, then prepares the
		/// detail page or, for any other page name, the receipt. Each branch swaps in the user
		/// control matching the payment method; a method outside the four handled leaves the
		/// container as it is.
		/// </summary>
		private Result SetPaymentData(string sCurPage)
		{
			Result rslt = Result.Success;
			IFeePayment feePayComp = (IFeePayment) CompList.GetByID(m_FeePayment);
			if(feePayComp!=null)
			{	
				feePayComp.Clear();
				
				// The cast assumes a key was saved earlier; keys of 1 or below skip loading and
				// return Success with the component cleared.
				int paymentKey = (int)GetStateValue(m_PaymentKey);
				// Load the payment by key
				if (paymentKey > 1)
				{	
					((IFeePaymentBase)feePayComp).PaymentKey = paymentKey;
					rslt = ((IComponent)feePayComp).LoadByKey();
					
					if(rslt.IsSuccess)
					{	// Load the controls depending on the payment method and the page
						if(sCurPage.CompareTo("BldgFeeConfirmDetail.aspx") == 0 )
						{	// loading the payment data.
							// set the user control for the payment method
							if(((IFeePaymentBase)feePayComp).PaymentMethod == ApplicationPaymentMethod.Cash)
							{	
								SwapView("uccFeePaymentSwap", PagePath + "/BldgFeeConfirmDetailCash.ascx");
								PerformToWindow = true;
							}
							else if(((IFeePaymentBase)feePayComp).PaymentMethod == ApplicationPaymentMethod.Check)
							{	
								SwapView("uccFeePaymentSwap", PagePath + "/BldgFeeConfirmDetailCheck.ascx");
								PerformToWindow = true;
							}
							else if(((IFeePaymentBase)feePayComp).PaymentMethod == ApplicationPaymentMethod.CreditCard ||
									((IFeePaymentBase)feePayComp).PaymentMethod == ApplicationPaymentMethod.DebitCard )
							{	
								SwapView("uccFeePaymentSwap", PagePath + "/BldgFeeConfirmDetailCreditDebit.ascx");
								PerformToWindow = true;
							}
							else if(((IFeePaymentBase)feePayComp).PaymentMethod == ApplicationPaymentMethod.Miscellaneous)
							{	
								SwapView("uccFeePaymentSwap", PagePath + "/BldgFeeConfirmDetailMisc.ascx");
								PerformToWindow = true;
							}

							// Populate the Confirm Amount with the balance
							decimal dmConfirmAmt = ((IFeePaymentBase)feePayComp).PaymentAmount - ((IFeePaymentBase)feePayComp).AmountConfirmed;
							// The box is prefilled with the unconfirmed balance, e.g. payment 100
							// with 40 confirmed shows 60; a zero balance leaves the box unfilled.
							if(dmConfirmAmt != 0.00M)
							{
								EditBox ebConfirmAmt = (EditBox)FindControl("ebConfirmAmt");
								if(ebConfirmAmt!=null)
								{
									ebConfirmAmt.Text = dmConfirmAmt.ToString();
									
									// The client ID is stored so CalculateAmountConfirmed can find
									// the posted value on a later request.
									SaveStateValue(m_ConfirmAmtID, ebConfirmAmt.ClientID.ToString() );
								}
							}
						}
						else
						{	// Receipt
							string sCustomer = "";
							string sAddr = "";

							if(((IFeePaymentBase)feePayComp).PaymentMethod == ApplicationPaymentMethod.Cash)
							{	
								SwapView("uccFeePaymentSwap", PagePath + "/BldgFeeConfirmReceiptCash.ascx");
								PerformToWindow = true;
							}
							else if(((IFeePaymentBase)feePayComp).PaymentMethod == ApplicationPaymentMethod.Check)
							{	
								SwapView("uccFeePaymentSwap", PagePath + "/BldgFeeConfirmReceiptCheck.ascx");
								PerformToWindow = true;
							}
							else if(((IFeePaymentBase)feePayComp).PaymentMethod == ApplicationPaymentMethod.CreditCard ||
								((IFeePaymentBase)feePayComp).PaymentMethod == ApplicationPaymentMethod.DebitCard )
							{	
								SwapView("uccFeePaymentSwap", PagePath + "/BldgFeeConfirmReceiptCreditDebit.ascx");
								PerformToWindow = true;
							}
							else if(((IFeePaymentBase)feePayComp).PaymentMethod == ApplicationPaymentMethod.Miscellaneous)
							{	
								SwapView("uccFeePaymentSwap", PagePath + "/BldgFeeConfirmReceiptMisc.ascx");
								PerformToWindow = true;
							}

							// Fill Customer Info
							if(feePayComp.Contact!=null && ((IContactBase)feePayComp.Contact).ContactKey > 1)
							{
								// The contact is loaded only when its key is above 1; otherwise
								// name and address stay empty.
								rslt = ((IComponent)feePayComp.Contact).LoadByKey();

								if(rslt.IsSuccess)
								{
									// Builds a name such as "Ann B. Cole"; the middle name and its
									// trailing period appear only when a middle name is present.
									sCustomer = ((IContactIdentityBase)feePayComp.Contact.Identity).FirstName.ToString();
									sCustomer = sCustomer +" ";
									if( ((IContactIdentityBase)feePayComp.Contact.Identity).MiddleName.Length > 0)
									{
										sCustomer = sCustomer + ((IContactIdentityBase)feePayComp.Contact.Identity).MiddleName.ToString() + ". ";
									}
									sCustomer += ((IContactIdentityBase)feePayComp.Contact.Identity).LastName.ToString();
									// Address lines are joined with line breaks, each break added
									// only after a non-empty line, then city, state followed by a
									// comma when present, and postal code.
									sAddr += ((IContactBase)feePayComp.Contact).AddressLine1.ToString();
									if(((IContactBase)feePayComp.Contact).AddressLine1.Length > 0)
									{
										sAddr += "\n";
									}

									sAddr += ((IContactBase)feePayComp.Contact).AddressLine2.ToString();
									if(((IContactBase)feePayComp.Contact).AddressLine2.Length > 0)
									{
										sAddr += "\n";
									}

									sAddr = sAddr + ((IContactBase)feePayComp.Contact).City.ToString() +" ";
									if(((IContactBase)feePayComp.Contact).State.Length > 0)
									{
										sAddr = sAddr + ((IContactBase)feePayComp.Contact).State.ToString() + ",  ";
									}
									sAddr += ((IContactBase)feePayComp.Contact).PostalCode.ToString();
									
								}

							}
							
							EditBox ebConfirmAmt = (EditBox) FindControl("ebConfirmAmt");
							if(null != ebConfirmAmt)
							{
								// The confirm amount box is hidden on the receipt.
								ebConfirmAmt.Visible =false;
							}
							
							Label lbCustomer = (Label)FindControl("lbCustomer");
							if(null != lbCustomer)
							{
								if( sCustomer.Length > 0)
									lbCustomer.Text = sCustomer+ "\n" ;
							}

							Label lbAddr = (Label)FindControl("lbAddr");
							if(null != lbAddr)
							{
								lbAddr.Text = sAddr;
							}

							// The receipt finishes by filling the fees-paid grid, and that result
							// becomes the method's result.
							rslt= LoadFeesGrid();
							
						}
					}
				}
			}
			return rslt;
		}

		private Result LoadFeesGrid()
		{
			Result rslt = Result.Success;

			string	sGridId = "gFeesPaid";
			if(sGridId != null)
			{
				DataSet	dsFeesPaid;
				IFeePayment feePayComp = (IFeePayment) CompList.GetByID(m_FeePayment);
				if(feePayComp!=null)
				{
					// The fees paid under this payment are copied into a new table, reading the
					// first four columns by position as key, description, budget number and
					// amount; DBNull becomes 0, an empty string or 0.00.
					feePayComp.GetFeesPaidByPaymentKey(out dsFeesPaid);

					GridState grStateGrid = (GridState)GetControlValue(sGridId);

					if( dsFeesPaid.Tables.Count>0)
					{
						// Setup the temp datatable.
						DataTable tempTable = new DataTable();
						SetupFeesGridData(tempTable);

						// store the fees data in the new datatable
						foreach(DataRow dsRow in dsFeesPaid.Tables[0].Rows)
						{
							int feeKey = 0;
							string feeDesc = "";
							string budgetNo	= "";
							decimal amtPaid = 0.0M;
							if (dsRow[0] != DBNull.Value)
							{
								feeKey = feePayComp.GetProvider().GetInt(dsRow[0]);
							}

							if( dsRow[1]!= DBNull.Value )
							{
								feeDesc = (string)dsRow[1];
							}

							if( dsRow[2] != DBNull.Value )
							{
								budgetNo = (string)dsRow[2];
							}
							
							if( dsRow[3] != DBNull.Value)
							{
								amtPaid = (decimal)dsRow[3];
							}
							
							FillFeesData(feeKey, feeDesc, budgetNo, amtPaid, tempTable);
						}

						// Show the fees grid with the data
						if( grStateGrid != null)
						{
							// Posted grid state is filled when present, otherwise the grid control
							// found on the page; both are passed false as the second argument.
							grStateGrid.AddData( tempTable, false);
						}
						else
						{
							Grid	grFeesGrid;
							if(grStateGrid == null)
							{
								grFeesGrid = (Grid)FindControl(sGridId);
								
								if(grFeesGrid!=null)
								{
									grFeesGrid.AddData( tempTable, false);
								}
							}
						}
					}
				}				
			}

			return rslt;

		}
		
		/// <summary>
		/// Column names are the gFeesPaid grid column IDs, in the order FillFeesData supplies
		/// values.
		/// </summary>
		private void SetupFeesGridData(DataTable TempTable)
		{
			TempTable.Columns.Add( "gcFeeKey", typeof(int));
			TempTable.Columns.Add( "gcFeeDesc", typeof(string));
			TempTable.Columns.Add( "gcBudgetNo", typeof(string));
			TempTable.Columns.Add( "gcPaymentAmt", typeof(decimal));
		}

		private void FillFeesData(int nFeeKey, string sFeeDesc, string sBgtNo, decimal dmAmt, DataTable TempTable)
		{
			// Math.Abs drops the sign of the amount, so -25.00 is shown as 25.00.
			TempTable.Rows.Add(new	object[]
								   {
									   nFeeKey,
										sFeeDesc,
										sBgtNo,
										System.Math.Abs(dmAmt)
									});
		}
	}
}
