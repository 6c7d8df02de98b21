/*
 * Moves overpaid fee money from one building application to another. SetDefaultValues builds three
 * components in CompList: the source application, the target application and a fee transaction.
 * InitialLoad then presets the transaction amount to the source's total overpayments. The target
 * is picked through a building applications popup, whose callback sets the target's key and writes
 * the selected key back to the control that opened it. OnFeeTransferOverpayment checks the amount,
 * loads the target, calls TransferOverPayments and closes the window on success.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Summary description for BldgFeeTransferOverpaymentApplet.
	/// </summary>
	public class BldgFeeTransferOverpaymentApplet : Welririx.UI.Web.ChildVisualApplet
	{
		private const string m_Bldg = "BuildingApplication";
		private const string m_BldgTo = "TransTo";
		private const string m_FeeTransaction = "FeeTransaction";

		public BldgFeeTransferOverpaymentApplet()
		{
		}

		/// <summary>
		/// The session key includes the applet instance ID, so two open instances keep separate
		/// popup sources.
		/// </summary>
		protected string SessionPopupSource
		{
			// it's used by popups: the popup's source applet (name) is saved in a session var: "PopupSource"
			get { return VContext.InstanceId + "_SOURCE";}
		}


		protected override Result SetDefaultValues()
		{
            Result rslt = Result.Success;

			try
			{
                rslt = base.SetDefaultValues();

                //clear Comp List
                if (CompList != null)
                    CompList.Clear();
                // The source application is always added; the target and the fee transaction are
                // added only when they were created and nothing is already stored under their IDs.
                CompList.Add(this.NewComponent("Welririx.CDR.Building.BuildingApplication", Context.CurrentUser), m_Bldg);
                if (CompList.GetByID(m_BldgTo) == null)
                {
					IBuildingApplication bldgTo = (IBuildingApplication)ServerApplication.NewComponent("Welririx.CDR.Building.BuildingApplication", null, CurrentUser);
                    if (bldgTo != null)
                        CompList.Add(bldgTo, m_BldgTo);
                }
                if (CompList.GetByID(m_FeeTransaction) == null)
                {
					IFeeTransaction feeTrans = (IFeeTransaction)ServerApplication.NewComponent("Welririx.CDR.FeeTransaction", null, CurrentUser);
                    if (feeTrans != null)
                        CompList.Add(feeTrans, m_FeeTransaction);
                }
	        }
	        catch (Exception ex)
	        {
		        // Exceptions are shown in an error box, and the caller gets the result of
		        // base.SetDefaultValues.
		        OpenErrorBox(ex);
	        }
	        
	        return rslt;
		}

		/// <summary>
		/// Table name value pairs 
		/// </summary>
		/// <param name="BusObjColl"></param>
		/// <returns></returns>
		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			BusObjColl.Add(new BusObjPageItem("BldgFeeTransferOverpayment.aspx", "Welririx.CDR.Building.BuildingApplication", m_FeeTransaction));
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
                IBuildingApplication bldg = (IBuildingApplication)CompList.GetByID(m_Bldg);
                IFeeTransaction feeTrans = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
                if (bldg != null && feeTrans != null)
                {
                    // Presets the transfer amount to the full overpayment, which is the largest
                    // amount OnFeeTransferOverpayment accepts.
                    feeTrans.Amount = bldg.Application.TotalOverpayments;
                }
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
                // objKey must be a boxed int; otherwise the cast throws, the catch shows the error
                // and Success is returned.
                int appKey = (int)objKey;
                IBuildingApplication bldg = (IBuildingApplication)CompList.GetByID(m_Bldg);
                bldg.BuildingApplicationKey = appKey;
                rslt = bldg.LoadByKey();
                if (rslt.IsSuccess)
                {
                    rslt = OpenWindow(base.PagePath + "/BldgFeeTransferOverpayment.aspx", 800, 636);
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
			return rslt;
		}

        /// <summary>
        /// Method that gets called when the transfer overpayment is confirmed.
        /// This transfers the overpayment and closes the entire window.
        /// </summary>
        public Result OnFeeTransferOverpayment()
        {
            Result rslt = Result.Success;

			//Validates the pages controls
			if (ValidatePageControls())
			{				
				
				IBuildingApplication bldg = (IBuildingApplication)CompList.GetByID(m_Bldg);
				IFeeTransaction feeTrans = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
				IBuildingApplication bldgTo = (IBuildingApplication)CompList.GetByID(m_BldgTo);
				if (bldg != null && feeTrans != null && bldgTo != null)
				{
					// Accepted amounts run from 0.001 up to the total overpayment. For example,
					// with 250.00 overpaid, 300 and 0 are rejected and 100 passes. A rejected
					// amount sets a message but returns Success and leaves the window open.
					if (feeTrans.Amount > bldg.Application.TotalOverpayments ||
						feeTrans.Amount < (decimal) .001)
					{
						this.SetValidationMessage("ebTransferAmt", "Invalid transfer amount");
					}
					else
					{
						feeTrans.Application = bldg.Application;
						// An application number that was typed in loads the target by ID; without
						// one, the target keeps its current state, such as the key set by
						// PopupClosed.
						if (bldgTo.ApplicationNumber.Length > 0)
						{
							rslt = bldgTo.LoadByID();
						}
						if (rslt.IsSuccess)
						{
							rslt = bldg.TransferOverPayments(bldgTo, feeTrans);
						}
						if (rslt.IsSuccess)
						{
							CloseView(true);
						}
					}
				}
			}
            return rslt;
        }

		/// <summary>
		/// Popups building applications
		/// </summary>
		public Result BldgApplicationsPopup()
		{
			Result rslt = Result.Success;
			object[] param = new object[1];
			param[0] = true;
			// Remembers which control opened the popup, so PopupClosed can write the chosen key
			// back to it.
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			rslt = CallChildApplet("Welririx.CDR.Building.BldgApplicationsPopupApplet", new EventDelegate(PopupClosed), param);
			return rslt;
		}

		public Result PopupClosed(params object[] info)
		{
			// Anything other than a GridState as the first item is ignored, and the session entry
			// is left in place.
			if (info != null && info.Length > 0 && info[0] is Welririx.UI.Web.Controls.GridState)
			{
				string source = (string)VContext.Session[SessionPopupSource];
				VContext.Session.Remove(SessionPopupSource);


				Welririx.UI.Web.Controls.GridState gsGridState = info[0] as Welririx.UI.Web.Controls.GridState;
				if (gsGridState != null)
				{
					if(gsGridState.SelectedRows.Count > 0)
					{
						foreach (Welririx.UI.Web.Controls.GridState.GridRow row in gsGridState.SelectedRows)
						{
							foreach (Welririx.UI.Web.Controls.GridState.GridCell  cell in row.Cells)
							{
								// The break ends the cell scan for the current row only, so when
								// several rows are selected, the last row with a key above 1 sets
								// the target. int.Parse throws FormatException on a non-numeric
								// cell.
								if(cell.Column.ID != null && cell.Column.Bind.CompareTo("BuildingApplication.BuildingApplicationKey") == 0)
								{
									int bldgAppKey = int.Parse(cell.Value.ToString());
									if(bldgAppKey <= 1)
										break;
									
									IBuildingApplication bldgTo = (IBuildingApplication)CompList.GetByID(m_BldgTo);
									if (bldgTo == null)
											break;
									bldgTo.BuildingApplicationKey = bldgAppKey;																																			
									break;
								}
							}
						}
					}

					// Writes the selected key back, as a string, to the control saved in
					// BldgApplicationsPopup.
					return SetControlValue(source, Welririx.Core.Converter.CastToString(gsGridState.SelectedKey));					
				}
			}

			return Result.Success;
		}
	}
}
