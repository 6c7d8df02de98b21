using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.Building
{
	#region Class BldgFeeVoidApplet
	/// <summary>
	/// Fee Void Applet
	/// </summary>
	public class BldgFeeVoidApplet : ChildVisualApplet
	{
		/// <summary>
		/// Component list ID of the application whose payments are listed for voiding.
		/// </summary>
		private const string m_Bldg = "BuildingApplication";

		public BldgFeeVoidApplet(){}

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
		}

		/// <summary>
		/// Cleans up the state settings.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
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
			BusObjColl.Add(new BusObjPageItem("BldgFeeVoidGrid.aspx", "Welririx.CDR.Building.BuildingApplication", m_Bldg));
			return Result.Success;
		}

		/// <summary>
		/// Initializes this applet.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result += base.InitialLoad();

			if (result.IsSuccess == true)
			{
				// Populate grid with fee payment history
				result = LoadFeePayments();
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
				// objKey must be a boxed int; any other type throws and is reported through the
				// error box, with a success result still returned.
				int nKey = (int) objKey;
				IBuildingApplication bldgApp = (IBuildingApplication) this.CompList.GetByID(m_Bldg);
				bldgApp.BuildingApplicationKey = nKey;

				// Call BO method to load object
				result = bldgApp.LoadByKey();

				if (result.IsSuccess == true)
				{
					result = this.OpenWindow(this.PagePath + "/BldgFeeVoidGrid.aspx", 800, 636);
				}
			}
			catch(Exception e)
			{
				OpenErrorBox(e);
			}

			return result;
		}

		/// <summary>
		/// Closes the applet's main page, but not the applet itself
		/// </summary>
		public Result OnFeeVoidClose()
		{
			// Clearing the component list before closing drops the loaded application along with
			// the view.
			CompList.Clear();
			return this.CloseView(true);
		}

		/// <summary>
		/// Void the selected payment that is displayed in the Void Fee Payment page.
		/// </summary>
		public Result OnFeeVoidPayment()
		{
			Result result = Result.Success;
			int nPaymentKey = 0;

			if( ValidatePageControls() )
			{
				// Get payment selected
				result = GetSelectedFeePayment(out nPaymentKey);

				// When nothing is selected, GetSelectedFeePayment returns NoDataFound with key 1,
				// so the void is skipped. Keys of 0 or 1 are never voided.
				if( result.Code != Result.NoDataFound.Code && nPaymentKey > 1 )
				{
					// Get current application object
					IBuildingApplication bldgApp = (IBuildingApplication) CompList.GetByID(m_Bldg);

					// Declare an empty application payment
					IFeePayment feePayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);

					if (bldgApp != null && feePayment != null)
					{
						feePayment.PaymentKey = nPaymentKey;
						if (feePayment.PaymentKey > 1)
						{
							result = bldgApp.VoidPayment(feePayment);

							if(result.IsSuccess)
							{
								OnFeeVoidClose();
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Gets the selected payment in the grid (in Grid State Mode) of the BldgFeeVoidGrid.aspx page.
		/// </summary>
		/// <param name="nPaymentKey">Receives the PaymentKey of the selected payment.</param>
		/// <returns></returns>
		private Result GetSelectedFeePayment(out int nPaymentKey)
		{
			Result result = Result.Success;
			string strGridID = "gFeeVoidGrid";
			nPaymentKey = 0;

			if (strGridID != null)
			{
				GridState gsFeeVoidGrid = this.GetControlValue(strGridID) as GridState;
				if (gsFeeVoidGrid != null)
				{
					if (gsFeeVoidGrid.SelectedRows.Count > 0)
					{
						foreach (GridState.GridRow row in gsFeeVoidGrid.SelectedRows)
						{
							foreach (GridState.GridCell col in row.Cells)
							{
								if (col.Column.ID != null)
								{
									if (col.Column.Bind.CompareTo("FeePayment.PaymentKey") == 0)
									{
										// Every selected row overwrites the key, so with several
										// rows selected only the last one's payment is voided.
										nPaymentKey = int.Parse(col.Value.ToString());
									}
								}
							}
						}
					}
					else
					{
						this.OpenMessageBox("There is no selected payment");
						// Key 1 together with NoDataFound tells the caller there is no selection;
						// the message box has already been shown.
						nPaymentKey = 1;
						result = Result.NoDataFound;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Loads the fee payment history.
		/// </summary>
		/// <param name="dsFeePaymentData"></param>
		/// <returns></returns>
		private Result LoadFeePaymentData(DataSetPager dsFeePaymentData)
		{
			string strGridID = "gFeeVoidGrid";
			Result result = Result.Success;

			// The grid may exist as a page control or only as stored grid state; the data goes to
			// whichever one is found.
			Grid grid = (Grid)this.FindControl(strGridID);
			if (grid != null)
			{
				// An empty dataset leaves the grid as it was.
				if (dsFeePaymentData.Tables.Count > 0)
				{
					// Bind the grid
					DataTablePager dtFees = dsFeePaymentData.Tables[0];
					grid.AddData(dtFees);
				}
			}
			else
			{
				GridState gsFeeVoidGrid = (GridState)this.GetControlValue(strGridID);
				if ( gsFeeVoidGrid != null )
				{
					if (dsFeePaymentData.Tables.Count > 0)
					{
						// Bind the grid
						DataTablePager dtFees = dsFeePaymentData.Tables[0];

						gsFeeVoidGrid.AddData(dtFees);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Populates the grid with the payment history
		/// </summary>
		/// <returns></returns>
		private Result LoadFeePayments()
		{
			Result result = Result.Success;
			DataSetPager dsFeePaymentData;

			IBuildingApplication bldgApp = (IBuildingApplication)CompList.GetByID(m_Bldg);

			// A key of 1 or less means no application is loaded, so the grid stays empty and
			// success is returned.
			if (bldgApp != null && bldgApp.Application.ApplicationKey > 1)
			{
				result = bldgApp.Application.GetAwaitingFeePayments(out dsFeePaymentData, CDRProductFamily.Building);

				if( result.IsSuccess )
				{
					result = LoadFeePaymentData(dsFeePaymentData);
				}
			}

			return result;
		}
	}
	#endregion Class BldgFeeVoidApplet
}
