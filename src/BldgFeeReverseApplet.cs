/*
 * Drives the building fee payment reversal flow. InitView loads the building application by key
 * and opens the grid window, the grid step records the selected payment, and OnFeePaymentReverse
 * reverses it and closes the window. A Stack kept in applet state under m_PageNav holds the names
 * of the pages visited, so its top is the current page and Previous pops back one step. The
 * selected payment key passes between steps through applet state under m_PaymentKey, where 1
 * stands for no selection. A purchased "CDR Billing" server license switches each step to the
 * billing pages and to the IPayment component instead of IFeePayment.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR;
using Welririx.Billing;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Summary description for BldgFeeReverseApplet.
	/// </summary>
	public class BldgFeeReverseApplet : Welririx.UI.Web.ChildVisualApplet
	{
		/// <summary>
		/// m_Bldg, m_FeeTransaction and m_Payment are IDs of components kept in CompList, while
		/// m_PageNav and m_PaymentKey are keys of values kept in applet state.
		/// </summary>
		private const string m_Bldg = "BuildingApplication";
		private const string m_FeeTransaction = "FeeTransaction";
		private const string m_PageNav = "PageNav";
		private const string m_PaymentKey = "PaymentKey";
		private const string m_Payment = "Payment";

		public BldgFeeReverseApplet()
		{
		}
		
		protected override Result RetrieveStateSettings()
		{
			return base.RetrieveStateSettings();
		}
		
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			// Drops the navigation stack and the selected payment key, so a later run of the
			// applet starts with neither.
			ClearStateValue(m_PageNav);
			ClearStateValue(m_PaymentKey);
		}

		protected override Result SetDefaultValues()
		{
            Result rslt = Result.Success;

			try
			{
				// An empty navigation stack is stored before the base defaults run; InitView later
				// pushes the first page onto it.
				Stack oStack = new Stack();
				
				if(oStack != null)
				{
                    SaveStateValue(m_PageNav, oStack);
				}

                rslt = base.SetDefaultValues();

                //clear Comp List
                if (CompList != null)
                    CompList.Clear();
                // CompList is emptied and rebuilt here, and the lookups below stop a second
                // component from being added under the same ID; a null NewComponent result is not
                // added.
                CompList.Add(this.NewComponent("Welririx.CDR.Building.BuildingApplication", Context.CurrentUser), m_Bldg);
                if (CompList.GetByID(m_FeeTransaction) == null)
                {
                    IFeeTransaction feeTrans = (IFeeTransaction)ServerApplication.NewComponent("Welririx.CDR.FeeTransaction", null, CurrentUser);
                    if (feeTrans != null)
                        CompList.Add(feeTrans, m_FeeTransaction);
                }
                if (CompList.GetByID(m_Payment) == null)
                {
                    IPayment payment = ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser) as IPayment;
                    if (payment != null)
                        CompList.Add(payment, m_Payment);
                }
	        }
	        catch (Exception ex)
	        {
		        // Exceptions are shown in an error box and not returned, so the caller gets
		        // whatever result base.SetDefaultValues produced.
		        OpenErrorBox(ex);
	        }
	        
	        return rslt;
		}
		
		//BusObjColl is the combination of each component in a BL and the page associated with it, 
		//which would also constitute the navigation flow
		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			// Pairs each page with the component ID it works on; only the two non-billing pages
			// are listed.
			BusObjColl = new BusObjPageCollection();
			
			BusObjColl.Add(new BusObjPageItem("BldgFeeReverseGrid.aspx", "Welririx.CDR.Building.BuildingApplication", m_Bldg));
			BusObjColl.Add(new BusObjPageItem("BldgFeeReverseDetail.aspx", "Welririx.CDR.Building.BuildingApplication", m_FeeTransaction));
			
			return Result.Success;
		}
		/// <summary>
		/// This will get called by the framework when applet is first initialized if the Applet State
		/// was not already set
		/// </summary>
		protected override Result InitialLoad()
		{
            Result rslt = Result.Success;
            rslt += base.InitialLoad();

            if (rslt.IsSuccess)
            {
                // The payment grid is filled only when the stack top is exactly
                // BldgFeeReverseGrid.aspx, so the billing grid page does not trigger it.
                // GetCurrentPage peeks the stack, and Stack.Peek throws InvalidOperationException
                // when the stack is empty.
                string sPage = GetCurrentPage();
                if (sPage.CompareTo("BldgFeeReverseGrid.aspx") == 0)
                    rslt = LoadFeePayments();
            }
            return rslt;
		}
		/// <summary>
		/// set initial state of the BL and component
		/// </summary>
        public override Result InitView(object objKey)
		{
			Result rslt = Result.Success;

            try
            {
                // objKey must be a boxed int. Any other type throws InvalidCastException, which
                // the catch shows in an error box, and Success is still returned.
                int appKey = (int)objKey;
                IBuildingApplication bldg = (IBuildingApplication)CompList.GetByID(m_Bldg);
                bldg.BuildingApplicationKey = appKey;
                rslt = bldg.LoadByKey();
                if (rslt.IsSuccess)
                {
                    if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
                    {
                        // The page opened and the name pushed onto the stack must match, so that
                        // GetCurrentPage and Previous see the page actually shown.
                        rslt = OpenWindow(base.PagePath + "/BldgFeeReverseGridBilling.aspx", 800, 636);
                        AddCurrentPage("BldgFeeReverseGridBilling.aspx");
                    }
                    else
                    {
                        rslt = OpenWindow(base.PagePath + "/BldgFeeReverseGrid.aspx", 800, 636);
                        AddCurrentPage("BldgFeeReverseGrid.aspx");
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
			return rslt;
		}

		private void AddCurrentPage(string sCurrentPageUrl)
		{		  
			Stack stack = (Stack) GetStateValue(m_PageNav);
			// Does nothing when no stack is stored in state.
			if (stack != null)
				stack.Push(sCurrentPageUrl);
		}

		private string GetPreviousPage()
		{
			string sPrevUrl = "";
			Stack stack = (Stack) GetStateValue(m_PageNav);
			if (stack != null)
			{
				// The first Pop discards the current page and the second returns the one before
				// it, so the stack needs at least two entries; Stack.Pop throws
				// InvalidOperationException when the stack is empty. For example, [Grid, Detail]
				// yields Detail, then Grid, and leaves the stack empty.
				stack.Pop();
				sPrevUrl = (string)stack.Pop();
			}
			return sPrevUrl;
		}

		private string GetCurrentPage()
		{
			string sCurPage = "";
			Stack stack = (Stack) GetStateValue(m_PageNav);
			if (stack != null)
			{
				sCurPage = (string)stack.Peek();
			}
			return sCurPage;
		}

        /// <summary>
        /// Method that gets called when the reverse fee payment Close button is clicked.
        /// This will close the entire window.
        /// </summary>
        public Result OnFeeReverseClose()
        {
            Result rslt = Result.Success;

            //clear complist
            CompList.Clear();

            // The components are dropped before CloseView, so anything that needs them must run
            // before this method.
            rslt = CloseView(true);

            return rslt;
        }

        public void OnFeeReversePrevious()
        {
           string sPrevUrl = "";
           string sPagePath = "";

           sPrevUrl = GetPreviousPage();
           if (sPrevUrl.Length > 0)
           {
                sPagePath = base.PagePath + "/" + sPrevUrl;
                SetViewPage(sPagePath);
                // GetPreviousPage removed both the current and the previous page, so the previous
                // one is pushed back to become the top again; in the example, Grid is pushed and
                // the stack is [Grid].
                AddCurrentPage(sPrevUrl);
           }
        }

        /// <summary>
        /// Method that gets called when the reverse fee payment Next button is clicked.
        /// This will take the user to reverse fee payment Next screen.
        /// </summary>
        public Result OnFeeReverseGridNext()
        {
            Result rslt = Result.Success;
            //Check if user selected a row
            rslt = GetSelectedFeePayment();
            // Only the NoDataFound code from an empty selection blocks navigation. Any other
            // result, including a failed payment load in billing mode, still moves on and is
            // returned.
            if (rslt.Code != Result.NoDataFound.Code)
            {
                //Goto the next page in reverse sequence.
                if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
                {
                    SetViewPage(base.PagePath + "/BldgFeeReverseDetailBilling.aspx");
                    AddCurrentPage("BldgFeeReverseDetailBilling.aspx");
                }
                else
                {
                    SetViewPage(base.PagePath + "/BldgFeeReverseDetail.aspx");
                    AddCurrentPage("BldgFeeReverseDetail.aspx");
                }

            }
            return rslt;
        }

        /// <summary>
        /// Method that gets called when the Supervisor Approval Page's Ok button is clicked.
        /// This will reverse the fee payment.
        /// </summary>
        public Result OnFeePaymentReverse()
        {
            Result rslt = Result.Success;

			//Validates the pages controls
			if (ValidatePageControls())
			{
				
				IBuildingApplication bldg = (IBuildingApplication)CompList.GetByID(m_Bldg);
				if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
				{
					IFeeTransaction feeTrans = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
					IFeePayment payment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
					if (bldg != null && feeTrans != null && payment != null)
					{
						// The key saved by GetSelectedFeePayment is unboxed here, so it must have
						// been stored first. A key of 1 or below, as saved for no selection, skips
						// the reversal and leaves rslt as Success.
						payment.PaymentKey = (int)GetStateValue(m_PaymentKey);
						if (payment.PaymentKey > 1)
						{
							rslt = bldg.ReversePayment(payment, feeTrans);
						}
					}
				}
				else // this is for the Billing system
				{
					// In billing mode, the payment that GetSelectedFeePayment loaded into the
					// CompList component is the one reversed.
					IPayment payment = (IPayment)CompList.GetByID(m_Payment);
					rslt += bldg.ReversePaymentBilling(payment);
				}
				// The window closes whenever rslt is still successful, and that includes the case
				// where the non-billing reversal was skipped.
				if (rslt.IsSuccess)
					rslt += this.OnFeeReverseClose();
			}
			return rslt;
        }

        /// <summary>
        /// This method gets the user selected payment
        /// </summary>
        private Result GetSelectedFeePayment()
        {
            Result rslt = Result.Success;

            string sGridID = "gFeeReverseGrid";
            if (sGridID != null)
            {
                Welririx.UI.Web.Controls.GridState oGridData = GetControlValue(sGridID) as Welririx.UI.Web.Controls.GridState;
                if (oGridData != null)
                {
                    if (oGridData.SelectedRows.Count > 0)
                    {
                        // SelectedKey is cast to int, so the grid key must hold ints. For example,
                        // selecting the row with key 57 saves 57, which passes the > 1 check in
                        // OnFeePaymentReverse.
                        int nPaymentKey = (int)oGridData.SelectedKey;
                        // Save key in the applet state
                        this.SaveStateValue(m_PaymentKey, nPaymentKey);

                        if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
                        {
                            IPayment payment = (IPayment)CompList.GetByID(m_Payment);
                            if (payment != null)
                            {
                                payment.PaymentKey = nPaymentKey;
                                rslt += payment.LoadByKey();
                            }
                        }
                    }
                    else
                    {
						OpenMessageBox("There is no selected payment");
                        // Stores 1 as the no-selection value, which OnFeePaymentReverse treats as
                        // nothing to reverse.
                        this.SaveStateValue(m_PaymentKey, 1);
                        rslt = Result.NoDataFound;
                    }
                }
            }
            return rslt;
        }

		/// <summary>
		/// This method loads the grid with data.
		/// </summary>
		/// <returns></returns>
		private Result LoadFeePaymentData(DataSetPager dsFeePaymentData)
		{
			Result rslt = Result.Success;
            
			string controlID = "gFeeReverseGrid";
			Welririx.UI.Web.Controls.Grid grid = (Welririx.UI.Web.Controls.Grid)FindControl( controlID ); 
			// When the grid control exists in this request, the rows go straight into it;
			// otherwise they go into its saved GridState. Only the first table is used, and a data
			// set with no tables leaves the grid unchanged.
			if (grid != null)
			{
				if(dsFeePaymentData.Tables.Count > 0)
				{
					DataTablePager dtFeePayments = dsFeePaymentData.Tables[0];
					grid.AddData(dtFeePayments);
				}
			}
			else //we are calling LoadFeePaymentData from UI Only through GetData
			{
				Welririx.UI.Web.Controls.GridState gsGridState = (Welririx.UI.Web.Controls.GridState)GetControlValue(controlID);
				if (gsGridState != null && dsFeePaymentData.Tables.Count > 0)
				{
					DataTablePager dtFeePayments = dsFeePaymentData.Tables[0];
					gsGridState.AddData(dtFeePayments);
				}
			}
			return rslt;
		}

		private Result LoadFeePayments()
		{
			Result rslt = Result.Success;

			DataSetPager dsFeePayments;
			IBuildingApplication bldg = (IBuildingApplication)CompList.GetByID(m_Bldg);
            // A key of 1 or below counts as no application; rslt stays Success and the grid is not
            // loaded.
            if (bldg != null && bldg.Application.ApplicationKey > 1)
            {
                //Fetch all fee_payment records for this building application.
                rslt = bldg.Application.GetPaidFeePayments(out dsFeePayments, Welririx.CDR.CDRProductFamily.Building);
                if (rslt.IsSuccess)
                    rslt = LoadFeePaymentData(dsFeePayments);
            }
            return rslt;
		}
	}
}
