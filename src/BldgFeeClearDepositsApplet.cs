using System;
using System.Collections;
using Welririx.CDR;
using Welririx.CDR.Building ;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Child applet that clears deposits for the fees picked in the deposit grid of one building
	/// application.
	/// </summary>
	public class BldgFeeClearDepositsApplet : ChildVisualApplet
	{
		private const string	m_Bldg = "BuildingApplication";
		private const string	m_Trans = "FeeTransaction";

		public BldgFeeClearDepositsApplet()
		{
		}

		#region Override Applet Method

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();

		}
	
		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;
	
			try
			{
				res = base.SetDefaultValues();

				if (CompList != null)
					CompList.Clear();
		
				// Components are registered under m_Bldg and m_Trans, and InitView and
				// OnClearDeposits look them up by these IDs.
				CompList.Add(this.NewComponent("Welririx.CDR.Building.BuildingApplication", this.Context.CurrentUser), m_Bldg );
				CompList.Add(this.NewComponent("Welririx.CDR.FeeTransaction", this.Context.CurrentUser), m_Trans );
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}
			
			return res;
		}

		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			
			res += base.InitialLoad();

			return res;
		}

		public override Result InitView(object objKey)
		{
			Result res = Result.Success;

			try
			{
				// objKey must be a boxed int; any other type throws here and is shown through
				// OpenErrorBox.
				int nKey = (int) objKey;
				
				IBuildingApplication bldgComp = (IBuildingApplication) CompList.GetByID(m_Bldg);
				bldgComp.BuildingApplicationKey = nKey;

				res = bldgComp.LoadByKey();

				if (res.IsSuccess)
				{
					// The window opens only after the application has loaded, so the page has its
					// record.
					res = OpenWindow (PagePath + "/BldgFeeClearDeposits.aspx", 800, 636);	
				}
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}
		
			return res;
		}

		#endregion

		#region Event Handler

		public Result OnClearDeposits()
		{
			Result res = Result.Success;
			res = ValidateChildApplets();

			// Stops unless validation succeeded and reported no ERROR severity.
			if (res.IsSuccess && res.Severity != ResultSeverity.ERROR)
			{
				IBuildingApplication bldgComp = (IBuildingApplication) CompList.GetByID(m_Bldg);
				IFeeTransaction feeTransComp = (IFeeTransaction) CompList.GetByID(m_Trans);

				if (ValidatePageControls() && (bldgComp != null))
				{   System.Collections.ArrayList arrFeeKeys = new System.Collections.ArrayList();
					
					// GetSelectedFees returns NoDataFound when nothing is selected, and that skips
					// the clear below.
					if (arrFeeKeys != null)
					{   
						
						// Get list of Selected transactions
						res = GetSelectedFees(arrFeeKeys);
						// perform clear deposits
						if (res.IsSuccess && res.Code != Result.NoDataFound.Code)
						{
							// perform clear deposits
							res = bldgComp.Application.ClearDeposits(arrFeeKeys, feeTransComp);

							// The view closes only on success, so a failed clear leaves the
							// selection for another try.
							if (res.IsSuccess)
							{
								res = this.CloseView(true);
							}
						}					
					}
				}
			}

			return res;
		}

		#endregion

		// --------------------------------------------------------------------
		// HELPER FUNCTIONS
		// --------------------------------------------------------------------
		
		private Result GetSelectedFees(System.Collections.ArrayList SelectedFeesList)
		{
			Result rslt = Result.Success;
				
			string sGridId = "gDepositAccts";

			if (null != sGridId)
			{
				GridState feeGrid = GetControlValue(sGridId) as GridState;

				if (null != feeGrid)
				{
					if (feeGrid.SelectedRows.Count > 0)
					{
						// The list is cleared first so only keys from the current selection are
						// passed on.
						SelectedFeesList.Clear();

						foreach(GridState.GridRow feeRow in feeGrid.SelectedRows)
						{
							foreach(GridState.GridCell feeCell in feeRow.Cells)
							{
								// Every cell bound to ApplicationFeeKey adds its key; the value
								// must parse as an int or int.Parse throws.
								if (feeCell.Column.ID != null && feeCell.Column.Bind.CompareTo("ApplicationFeeKey") ==0 )
								{
									SelectedFeesList.Add(int.Parse(feeCell.Value.ToString()));

								}
							}

						}
					}
					else
					{
						OpenMessageBox("There are no selected deposits");
						rslt = Result.NoDataFound;
					}
				}
			}
			
			return rslt;
		}
	}
}
