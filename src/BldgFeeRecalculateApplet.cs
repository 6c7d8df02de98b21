using System;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Core.Business;
using System.Collections;
using System.Data;

namespace Welririx.CDR.Building
{
/// <summary>
/// Lets the user pick unpaid fees of one building application and recalculate them. Only one
/// component is held, a BuildingApplication stored under m_Bldg.
/// </summary>
public class BldgFeeRecalculateApplet : ChildVisualApplet
{
	private const String m_Bldg = "BuildingApplication";

	#region constructors
	public BldgFeeRecalculateApplet()
	{	
	}
	#endregion

	protected override Result SetDefaultValues()
	{
		Result res = Result.Success;
		try
		{
			res = base.SetDefaultValues();

			if (CompList != null)
			{
				CompList.Clear();
			}

			// Every other method finds the application by the m_Bldg ID, so the ID used here must
			// match theirs.
			CompList.Add(NewComponent("Welririx.CDR.Building.BuildingApplication",
																Context.CurrentUser), m_Bldg);
		}
		catch (Exception Ex)
		{
			OpenErrorBox(Ex);
		}
		return res;
	}

	#region Overrides

	///<summary>
	///Overridden method that adds all the grids that are used in the main object page.
	///This is so that the engine can determine what Add, Remove and Search methods to call.
	///</summary>
	///<param name="busObjCollection">List of BusObjPageItems for the all the objects
	///on the main object page.</param>
	///<returns>Result.Success</returns>
	public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
	{
		BusObjColl = new BusObjPageCollection();
		BusObjColl.Add(new BusObjPageItem("BldgFeeRecalculateGrid.aspx",
		"Welririx.CDR.Building.BuildingApplication", m_Bldg));
		return Result.Success;
	}

	#endregion

	/// <summary>
	/// Initially load the fees list that user can select from to re-calc
	/// </summary>
	protected override Result InitialLoad()
	{
		Result res = Result.Success;

		// The base result is combined first, so unpaid fees load only when the base load
		// succeeded.
		res += base.InitialLoad();

		if (res.IsSuccess)
		{
			res = LoadAllUnpaidFees();
		}

		return res;
	}

	#region overridables

	///<summary>
	///This method sets up the first screen that is shown to the user when this class is run
	///in gen or auth mode from the layout
	///This is a standard method that is overridden from ChildVisualApplet.
	///Prereq: Object must be populated with key values.
	///</summary>
	///<param name="objKey">The keys that are used to populate the business object</param>
	///<returns>Result.Success</returns>
	public override Result InitView(object objKey)
	{
		Result res = Result.Success;

		try
		{
			// objKey must be a boxed int. Any other type throws InvalidCastException, which is
			// caught below and shown in an error box.
			int appKey = (int)objKey;

			IBuildingApplication app = (IBuildingApplication)CompList.GetByID(m_Bldg);

			app.BuildingApplicationKey = appKey;
			res = app.LoadByKey();

			if (res.IsSuccess)
			{
				// The window opens only after the application loads, so the grid page has an
				// application key when it loads fees.
				res = OpenWindow(PagePath + "/BldgFeeRecalculateGrid.aspx", 800, 636);
			}

		}
		catch (Exception Ex)
		{
			OpenErrorBox(Ex);
		}

		return res;
	}

	#endregion

	#region Event handlers

	public Result OnFeeRecalcClose()
	{
		Result  res = Result.Success;

		CompList.Clear();
		res = CloseView(true);

		return res;
	}

	public Result OnFeeRecalculate()
	{
		Result  res = Result.Success;

		IBuildingApplication app = (IBuildingApplication)CompList.GetByID(m_Bldg);
		if (app != null)
		{
			ArrayList  selectedFees = new ArrayList();
			if (selectedFees != null)
			{
				res = GetSelectedFees(selectedFees);

				// NoDataFound is excluded by its code whether or not IsSuccess counts it as
				// success. GetSelectedFees has already told the user nothing was selected.
				if (res.IsSuccess && res.Code != Result.NoDataFound.Code)
				{
					if (res.IsSuccess)
					{
						res = app.RecalculateFees(selectedFees);
						if (res.IsSuccess)
						{
							res = OnFeeRecalcClose();
						}
					}
				}
			}
		}

		return res;
	}

	#endregion

	#region Privates
	//
	// get the selected fee rows from the grid
	//
	private Result GetSelectedFees(ArrayList SelectedFeesList)
	{
		Result res = Result.Success;

		String gridname = "gFeeRecalcGrid";

		if (gridname != null)
		{
			GridState gState = (GetControlValue(gridname) as GridState);
			if (gState != null)
			{
				if (gState.SelectedRows.Count > 0)
				{
					// The list is cleared only when rows are selected. With no selection, the
					// caller's list is left as it was and NoDataFound is returned.
					SelectedFeesList.Clear();
					foreach (GridState.GridRow aRow in gState.SelectedRows)
					{
						foreach (GridState.GridCell aCell in aRow.Cells)
						{
							if (aCell.Column.ID != null)
							{
								// Only cells bound to Fee.ApplicationFeeKey are collected.
								// Int32.Parse throws FormatException if the cell value is not
								// numeric.
								if (aCell.Column.Bind.CompareTo("Fee.ApplicationFeeKey") == 0)
								{
									int feeKey = Int32.Parse(aCell.Value.ToString());
									SelectedFeesList.Add(feeKey);
								}
							}
						}// end foreach cell
					}
				}
				else
				{
					OpenMessageBox("There are no selected fees");
					res = Result.NoDataFound;
				}
			}
		}
		return res;
	}

	//
	// load the fee data into the grid
	//
	private Result LoadFeeData(DataSet dsFeeData)
	{
		Result res = Result.Success;
		String gridname = "gFeeRecalcGrid";
		// When the grid control is not found, the data goes into the grid state kept under the
		// same name.
		Grid feeGrid = (Grid)FindControl(gridname);
		if (feeGrid != null)
		{
			if (dsFeeData.Tables.Count > 0)
			{
				feeGrid.AddData(dsFeeData.Tables[0]);
			}
		}
		else
		{
			GridState gState = (GridState)GetControlValue(gridname);
			if (gState != null)
			{
				if (dsFeeData.Tables.Count > 0)
				{
					gState.AddData(dsFeeData.Tables[0]);
				}
			}

		}
		return res;
	}

	private Result LoadAllUnpaidFees()
	{
		Result res = Result.Success;

		DataSet dsFees;

		IBuildingApplication app = (IBuildingApplication)CompList.GetByID(m_Bldg);
		if (app != null)
		{
			// Keys of 1 or less skip the fee query and return Success with nothing loaded.
			if(app.Application.ApplicationKey > 1)
			{
				res = app.Application.GetUnpaidFees(out dsFees, CDRProductFamily.BLDG,false, false);
				if (res.IsSuccess)
				{
					res = LoadFeeData(dsFees);
				}
			}
		}

		return res;
	}

	#endregion

} // end of class
} // end of namespace
