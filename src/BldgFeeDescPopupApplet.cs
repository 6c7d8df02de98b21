using System;
using Welririx.Core;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Popup of the Create Fee applet: lists the fee types that match the fee type it is given
	/// and returns the grid of the one selected to the caller.
	/// </summary>
	public class BldgFeeDescPopupApplet : ChildVisualApplet
	{
		private const string m_FeeType = "FeeType";

		public BldgFeeDescPopupApplet()
		{
		}

		/// <summary>
		/// Takes the fee type to match and opens the popup window.
		/// </summary>
		public override Result InitView(object objKey)
		{
			Result result = Result.Success;
			try
			{
				// A key that is not an IFeeType opens nothing and still returns Success.
				IFeeType feeType = objKey as IFeeType;
				if (feeType != null)
				{
					// Clearing first leaves the given fee type as the only component, which
					// InitialLoad reads back under m_FeeType.
					CompList.Clear();
					CompList.Add(feeType, m_FeeType);
					result = OpenModalWindow(PagePath + "/BldgFeeDescPopup.aspx", 600, 400, "Fee Description");
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		/// <summary>
		/// Lists the matching fee types.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			IFeeType feeType = (IFeeType)CompList.GetByID(m_FeeType);
			Grid gFeeDescription = (Grid)FindControl("gFeeDescription");
			if (result.IsSuccess && feeType != null && gFeeDescription != null)
			{
				DataSetPager dsFeeTypes;
				result = feeType.GetFeeTypes(out dsFeeTypes);
				if (result.IsSuccess && dsFeeTypes.Tables.Count > 0)
				{
					gFeeDescription.AddData(dsFeeTypes.Tables[0]);
				}
			}
			return result;
		}

		/// <summary>
		/// Closes the popup, returning the grid with the selected fee type.
		/// </summary>
		public Result OnFeeDescSelect()
		{
			GridState gsFeeDescription = GetControlValue("gFeeDescription") as GridState;
			// With no selection the popup stays open and NoDataFound is returned.
			if (gsFeeDescription == null || gsFeeDescription.SelectedRows.Count == 0)
			{
				OpenMessageBox("There is no fee type selected");
				return Result.NoDataFound;
			}
			return CloseModalView(true, new object[] { gsFeeDescription });
		}

		/// <summary>
		/// Closes the popup without a fee type.
		/// </summary>
		public Result OnFeeDescClose()
		{
			// The "Close" string tells the caller that no fee type was chosen, in place of the
			// GridState passed back on select.
			return CloseModalView(true, new object[] { "Close" });
		}
	}
}
