using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Collections;
using Welririx.CDR;
using Welririx.Billing;

namespace Welririx.CDR.Building
{
	#region Class BldgFeeWaiveApplet
	/// <summary>
	/// Summary description for FeeWaive.
	/// </summary>
	public class BldgFeeWaiveApplet : ChildVisualApplet
	{
		private const string m_Bldg = "BuildingApplication";
		/// <summary>
		/// State key that carries the checkbox visibility from InitialLoad into later requests such
		/// as OnFeeWaive.
		/// </summary>
		private const string ISHIDEINAPPLCHECKBOXVISIBLE_STATEVALUEID = "IsHideInApplicationVisible";

		/// <summary>
		/// Property to get Hide In Application Check Box(hide from IEWeb&ACA) visible state value
		/// </summary>
		public bool IsHideInApplCheckBoxVisible
		{
			get
			{
				// A missing state value reads as false, so the checkbox counts as hidden until
				// InitialLoad stores the security result.
				return GetStateValue(ISHIDEINAPPLCHECKBOXVISIBLE_STATEVALUEID) != null
					&& this.GetStateValue<bool>(ISHIDEINAPPLCHECKBOXVISIBLE_STATEVALUEID);
			}
			set 
			{
				this.SaveStateValue(ISHIDEINAPPLCHECKBOXVISIBLE_STATEVALUEID, value);
			}
		}

		public BldgFeeWaiveApplet(){}

		/// <summary>
		/// Stores the total of the selected fees
		/// </summary>
		private decimal m_TotalSelectedFees = 0.0M;

		#region ApplicationState Methods
		/// <summary>
		/// Refreshes the object's properties using the data stored
		/// in the ApplicationState.
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			return base.RetrieveStateSettings();
		}

		/// <summary>
		/// Saves data to the ApplicationState.
		/// </summary>
		/// <param name="final">True if this is the final save.</param>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);

			// The selected-fee total is kept in application state alongside the base settings.
			this.SaveStateValue("TotalSelectedFees", m_TotalSelectedFees);
		}

		/// <summary>
		/// Cleans up the state settings.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			this.ClearStateValue("TotalSelectedFees");
			this.ClearStateValue("TotalID");
			this.ClearStateValue(ISHIDEINAPPLCHECKBOXVISIBLE_STATEVALUEID);
		}
		#endregion ApplicationState Methods

		/// <summary>
		/// Sets the default property values
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			try
			{
				result = base.SetDefaultValues();
				if (CompList != null)
				{
					CompList.Clear();
				}
				CompList.Add(NewComponent("Welririx.CDR.Building.BuildingApplication", this.Context.CurrentUser), m_Bldg);
			}
			catch(Exception e)
			{
				OpenErrorBox(e);
			}

			return result;
		} //SetDefaultValues

		/// <summary>
		/// Gets the BusObjPageCollection of the Main Busineess Object Pages of this Applet.
		/// </summary>
		/// <param name="BusObjColl">Out Param to return BusObjPageCollection of Main Business Objects Page</param>
		/// <returns>bool</returns>
		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			BusObjColl.Add(new BusObjPageItem("BldgFeeWaiveGrid.aspx", "Welririx.CDR.Building.BuildingApplication", m_Bldg));
			return Result.Success;
		}

		/// <summary>
		/// Initializes this applet.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result += base.InitialLoad();

			if( result.IsSuccess )
			{
				// Populate grid with fees that can be waived
				result = LoadWaivableFees();

				//Bug 67660124 When User not having the License "CDR Billing," he should not be allowed to update the penalty amount.
				//So the waive penalty button has been hidden and the grid column "TotalUnpaidPenaltyAmount" has been removed so that
				//user will not be allowed to enter the penalty amount.
				if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
				{
					NavigationBar nbWaiveNavigation = this.FindControl<NavigationBar>("nbBldgFeeWaive");
					if (nbWaiveNavigation != null)
					{
						Button btnWavePenalty = this.FindControl<Button>("btnWaivePenalty");
						if (btnWavePenalty != null)
						{
							btnWavePenalty.Visible = false;
						}
					}
					Grid gFeesToWaive = this.FindControl<Grid>("gFeeWaiveGrid");
					GridState gsFeeWaive = null;
					// The grid may exist only as state, so the penalty column is removed from the
					// state in either case.
					if (gFeesToWaive == null)
					{
						gsFeeWaive = this.GetControlValueContaining("gFeeWaiveGrid") as GridState;
					}
					else
					{
						gsFeeWaive = gFeesToWaive.State;
					}
					if (gsFeeWaive != null && gsFeeWaive != null)
					{
						GridColumn col = null;
                        // The column is found first and removed after the loop, because removing
                        // it inside the foreach would break the enumeration.
                        foreach (GridColumn gcItem in gsFeeWaive.Columns)
						{
							if (gcItem.InternalColumnID == "TotalUnpaidPenaltyAmount")
							{
								col = gcItem;
								break;
							}
						}
						if (col != null)
						{
                            gsFeeWaive.Columns.Remove(col);
						}
					}
				}

				IBuildingApplication bldgApp = CompList.GetById< IBuildingApplication>(m_Bldg);
				// Get the Hide In Application IEWeb and ACA security string and then
				//check whether the user has access to the security group to set the
				//Hide In Application Checkbox enabled and visible state
				// a security with code security and other secutiry with code Status and appl code is required
				if(bldgApp != null)
				{
					// The checkbox is shown only when both access checks pass: one by application
					// type, one by status code. A denial on either path hides it.
					string[] strSecurity = {"CDR", "Building", "Application Types", bldgApp.ApplicationType.ApplicationType, 
											   "Application", "View Application","View Fees", "Hide Fees"};
					string[] strSecurity2 = {"CDR", "Building", "Status Codes", "Application", "View Application", "View Fees", "Hide Fees", 
												"Status", bldgApp.BuildingApplicationStatus.Code};
					bool bHideFormApplChkBoxVisible = CurrentUser.HasAccess(strSecurity) 
						&& CurrentUser.HasAccess(strSecurity2);
					CheckBox chkFeesHideInAppl = this.FindControl<CheckBox>("cbHideInApplication");
					if (chkFeesHideInAppl != null)
					{
						chkFeesHideInAppl.Visible = bHideFormApplChkBoxVisible;
					}
					// Saved so that OnFeeWaive reads the checkbox only when it was actually shown
					// to the user.
					IsHideInApplCheckBoxVisible = bHideFormApplChkBoxVisible;
				}
			}
			return result;
		}

		/// <summary>
		/// Initializes the applet by retrieving data using the specified key of the object.
		/// </summary>
		/// <param name="objKey"></param>
		public override Result InitView(object objKey)
		{
			Result result = Result.Success;

			try
			{
				int nKey = (int) objKey;
				IBuildingApplication bldgApp = (IBuildingApplication) this.CompList.GetByID(m_Bldg);
				bldgApp.BuildingApplicationKey = nKey;

				// Call BO method to load object
				result = bldgApp.LoadByKey();

				if (result.IsSuccess == true)
				{
                    result = this.OpenWindow(this.PagePath + "/BldgFeeWaiveGrid.aspx", 800, 636);
				}
			}
			catch(Exception e)
			{
				OpenErrorBox(e);
			}

			return result;
		}

		/// <summary>
		/// Total all the selected fees, and display the results on the screen.
		/// </summary>
		public Result OnFeeSelect()
		{
			Result result = Result.Success;
			ArrayList alSelectedFeeKeys = new ArrayList();

			// Populate the selected fees
			GetSelectedFees(alSelectedFeeKeys);
			string strTotalId = "ebTotalSelectedFees";
            // GetSelectedFees resets and re-sums the total on each call. For example, rows of
            // 100.00 and 25.50 display 125.50.
            this.SetControlValue(strTotalId, m_TotalSelectedFees);
            if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
            {
                // The penalty button is enabled only when exactly one fee is selected and it has
                // an unpaid penalty above 0. Selecting none or several disables it.
                if (alSelectedFeeKeys.Count == 1)
                {
                    bool blEnableWaivePenalty = false;
                    IFee objFeeLineItem = NewComponent<IFee>();
                    objFeeLineItem.ApplicationFeeKey = ((int)alSelectedFeeKeys[0]);
                    // The fee is loaded by key only to read its unpaid penalty.
                    objFeeLineItem.LoadByKey();
                    if (objFeeLineItem.TotalUnpaidPenaltyAmount > 0)
                    {
                        blEnableWaivePenalty = true;
                    }
                    //Bug 67745208 Waive penalty button must get disabled when more than one fee selected.
                    //Only one fee can be selected for waiving the penalty
                    result += Page.AddCommand(new CmdSetInternalButtonDisabled("btnWaivePenalty", !blEnableWaivePenalty));
                }
                else
                {
                    result += Page.AddCommand(new CmdSetInternalButtonDisabled("btnWaivePenalty", true));
                }
            }
		    return result;
		}

        /// <summary>
        /// Closes the applet's main page, but not the applet itself
        /// </summary>
        public Result OnFeeWaiveClose()
        {
            Result result = Result.Success;
            CompList.Clear();
            result = this.CloseView(true);
            return result;
        }
        /// <summary>
        /// Waives the selected fees that are displayed in the Waive Fee page.
        /// </summary>
        public Result OnFeeWaive()
        {
            Result result = Result.Success;
            string strMemoComment = null;

            if( ValidatePageControls() )
            {
                // Get current application object
                IBuildingApplication bldgApp = (IBuildingApplication) CompList.GetByID(m_Bldg);

                if (bldgApp != null)
                {
                    // Get fees selected
                    ArrayList alSelectedFeeKeys = new ArrayList();
                    if (alSelectedFeeKeys != null)
                    {
                        result = GetSelectedFees(alSelectedFeeKeys);
                        // NoDataFound means no row was selected. In that case the NoSelectedFees
                        // message is shown and nothing is waived.
                        if (result.IsSuccess && result.Code != Result.NoDataFound.Code)
                        {
                            //Read waiver memo comment value
						    bool blHideInAppl = false;
						    // When the checkbox is hidden, its value is ignored and fees are
						    // waived with the hide flag false.
						    if (IsHideInApplCheckBoxVisible)
                                blHideInAppl = this.GetControlValueContaining<bool>("cbHideInApplication");
                            strMemoComment = (string)this.GetControlValue("ebWaiveComment");
                            result = bldgApp.WaiveFees(alSelectedFeeKeys, strMemoComment,blHideInAppl);
                            if (result.IsSuccess)
                            {
                                result = OnFeeWaiveClose();
                            }
                        }
                        else if (result.Code == Result.NoDataFound.Code)
                        {
                            string message = string.Empty;
                            message = ServerApplication.Strings.LoadLocalString("NoSelectedFees", this);
                            OpenMessageBox(message);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Waives the penalty of the selected fees that are displayed in the Waive Fee page.
        /// </summary>
        public Result OnWaiveLineItemPenalty()
        {
            Result result = Result.Success;
  
            // Get fees selected
            ArrayList alSelectedFeeKeys = new ArrayList();
            //Bug 67660124 Let waive penalty be availbale only if the user is having the license.
            if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
            {
                GetSelectedFees(alSelectedFeeKeys);
                // The penalty is waived for a single selected fee only; with zero or several
                // selected, nothing happens and success is returned.
                if (alSelectedFeeKeys.Count == 1)
                {
                    //Bug 67745182 All the selected line items must get waived for penalty when the waive
                    // penalty button is pressed. In previuos implementation just a single line item is getting
                    // same is corrected by fetching all the line items of the selected fee and waive the 
                    // penalty using Bulk Waiving Run

                    //Get LineItem Key based on the selected Fees
                    IFee objFeeLineItem = NewComponent<IFee>();
                    objFeeLineItem.ApplicationFeeKey = ((int)alSelectedFeeKeys[0]);
                    objFeeLineItem.LoadByKey();
                    // A line item key of 1 or less, or no unpaid penalty, skips the child applet.
                    if (objFeeLineItem.LineItemKey > 1 && objFeeLineItem.TotalUnpaidPenaltyAmount > 0)
                    {
                        ILineItem objLIParam = NewComponent<ILineItem>();
                        //Set a linke item key
                        objLIParam.LineItemKey = objFeeLineItem.LineItemKey;
                        // The line item is loaded in full before it is passed to the child applet.
                        objLIParam.LoadByKey();
                        //Call the Generic PenaltyRunWaviePenalty that will fetch all the affected fees along with
                        //linke items and waive the penalty for them.
                        result += this.CallChildApplet("Welririx.Billing.PenaltyRunWaivePenaltyApplet", new EventDelegate(OnWaiveLineItemPenaltyPopupClose), objLIParam,PenaltyRunType.ManualWaiving, ServerApplication.GetDateNow());
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Uses the result of the Waive Penalty child applet to decide the next step
        /// </summary>
        /// <param name="p_objParams"></param>
        /// <returns></returns>
        public Result OnWaiveLineItemPenaltyPopupClose(params object[] p_objParams)
        {
            Result result = Result.Success;
            // An empty parameter list leaves the waive window open.
            if (p_objParams.Length > 0)
            {
                // The first parameter is parsed from its string form into PenaltyRunType, and a
                // value that is not a member name throws. Any run type other than Charging closes
                // the waive window.
                PenaltyRunType parRunType = (PenaltyRunType)System.Enum.Parse(typeof(PenaltyRunType), p_objParams[0].ToString());
                if (parRunType != PenaltyRunType.Charging)
                {
                    result += OnFeeWaiveClose();
                }
            }
            return result;
        }

		/// <summary>
		/// Gets the selected fees in the grid (in Grid State Mode) of the BldgFeeWaiveGrid.aspx page
		/// and totals their amounts.
		/// </summary>
		/// <param name="SelectedFeesList">Receives the ApplicationFeeKeys of the selected fees.</param>
		/// <returns></returns>
		private Result GetSelectedFees(ArrayList SelectedFeesList)
		{
			Result result = Result.Success;
			string strGridID = "gFeeWaiveGrid";

			if (strGridID != null)
			{
				GridState gsFeeWaiveGrid = this.GetControlValue(strGridID) as GridState;
				if (gsFeeWaiveGrid != null)
				{
					// The total restarts at 0 on each call. The caller's list is cleared only when
					// rows are selected, so with no selection the list keeps whatever it held.
					m_TotalSelectedFees = 0.0M;
					if (gsFeeWaiveGrid.SelectedRows.Count > 0)
					{
						SelectedFeesList.Clear();
						foreach (GridState.GridRow row in gsFeeWaiveGrid.SelectedRows)
						{
							IFee feeWaive = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser);
							foreach (GridState.GridCell col in row.Cells)
							{
								if (feeWaive != null)
								{
									if ( col.Column.ID != null )
									{
										if (col.Column.Bind.CompareTo("Fee.ApplicationFeeKey") == 0)
										{
											// Key and amount come from the cell text, and a cell
											// that is not numeric throws a FormatException.
											SelectedFeesList.Add(int.Parse(col.Value.ToString()));
										}
										else if (col.Column.Bind.CompareTo("Fee.TotalAmount") == 0)
										{
											decimal feeAmount = 0.0M;
											feeAmount = decimal.Parse(col.Value.ToString());
											// The total covers every selected row that has a
											// TotalAmount column. For example, 40.00 + 60.00 +
											// 15.25 gives 115.25.
											m_TotalSelectedFees += feeAmount;
										}
									}
								}
							}
						}
					}
					else
					{
						result = Result.NoDataFound;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Loads the Fee Data.
		/// </summary>
		/// <param name="dsFeeData"></param>
		/// <returns></returns>
		private Result LoadWaivableFeeData(DataSetPager dsFeeData)
		{
			string strGridID = "gFeeWaiveGrid";
			Result result = Result.Success;

			Grid grid = (Grid)this.FindControl(strGridID);
			// An empty dataset leaves the grid untouched.
			if (dsFeeData.Tables.Count > 0)
			{
				DataTablePager dtFees = dsFeeData.Tables[0];
				// Automatic paging is turned off on the table before it is bound to the grid or
				// the grid state.
				dtFees.AutoPage = false;

				if (grid != null)
				{
					if (result.IsSuccess)
					{
						grid.AddData(dtFees);
					}				
				}
				else
				{
					GridState gsFeeWaiveGrid = (GridState)this.GetControlValue(strGridID);
					if ( gsFeeWaiveGrid != null )
					{
						if (result.IsSuccess)
						{
							gsFeeWaiveGrid.AddData(dtFees);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Populates the grid of waivable fees with the fee data
		/// </summary>
		/// <returns></returns>
		private Result LoadWaivableFees()
		{
			Result result = Result.Success;
			DataSetPager dsWaivableFees;

			IBuildingApplication bldgApp = (IBuildingApplication)CompList.GetByID(m_Bldg);

			// A key of 1 or less means no application is loaded, so the grid stays empty and
			// success is returned.
			if (bldgApp != null && bldgApp.Application.ApplicationKey > 1)
			{
				result = bldgApp.Application.GetWaivableFees(out dsWaivableFees, CDRProductFamily.Building); 

				if( result.IsSuccess )
				{
					result = LoadWaivableFeeData(dsWaivableFees);
				}
			}

			return result;
		}

		/// <summary>
        /// Set DBNull Values of VAL From BILL.VALUATION and AMT from BILL.AMOUNT_DUE to zero
		/// </summary>
		/// <param name="dtWaivableFees">DataTable containing Waivable Fees(With DBNull Values in it)</param>
		/// <returns>Result</returns>
		private Result SetDBNullValuesOfVALAndAMTToZero(DataTablePager dtWaivableFees)
		{
            Result result = Result.Success;
            try
            {
                // Null VAL and AMT values become 0, so totals and displays see numbers instead of
                // DBNull.
                foreach (System.Data.DataRow dr in dtWaivableFees.Rows)
                {
                    if (dr["VAL"] == System.DBNull.Value)
                        dr["VAL"] = 0;
                    if (dr["AMT"] == System.DBNull.Value)
                        dr["AMT"] = 0;
                }
            }
            catch (Exception e)
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation,
                    ResultSeverity.Error, e.Message, e);
            }
            // AcceptChanges runs even after a failure, so rows that were already set to 0 are not
            // left marked as modified.
            dtWaivableFees.AcceptChanges();
            return result;
		}

		/// <summary>
		/// Result codes of this applet
		/// </summary>
		public struct ResultCodesApplet
		{
			/// <summary>
			/// Code used for the failure result in SetDBNullValuesOfVALAndAMTToZero.
			/// </summary>
			public const long FAILEDOperation = 0L;
		}
	}
	#endregion Class BldgFeeWaiveApplet
}
