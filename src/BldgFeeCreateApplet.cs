namespace Welririx.CDR.Building
{
	using System;
	using System.Web.UI;
	using System.Linq;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data.Paging;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;


	/// <summary>
	/// This applet is for Creating adding a Fee to a building application.
	/// It's a child modal applet so it must be opened form another applet.
	/// </summary>
	public class BldgFeeCreateApplet : ChildVisualApplet
	{
		private const string m_Bldg = "BuildingApplication"; //$NON-NLS-2$
		private const string m_Fee = "Fee"; //$NON-NLS-2$
		private const string m_FeeTrans = "FeeTransaction"; //$NON-NLS-2$
    
		/// <summary>
		/// This is the constructor for the class.
		/// </summary>
		public BldgFeeCreateApplet()
		{}

		protected override string PageUrl
		{
			get
			{
				return PagePath + "/BldgFeeCreate.aspx";
			}

		}
		protected string SessionPopupSource
		{
			get
			{
				// The key is per instance, so each open applet keeps its own popup source; it is
				// set when a popup opens and removed when it closes.
				return VContext.InstanceId + "_SOURCE"; //$NON-NLS-2$
			}
		}      
		/// <summary>
		/// Rtrieve State Setting Properties
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			return base.RetrieveStateSettings();
		}

		/// <summary>
		/// Set State Setting Properties
		/// </summary>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
            
		}

		/// <summary>
		/// Cleanup State Setting Properties
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			// FeeGroupID is the ebFeeGroup client ID saved in InitialLoad.
			ClearStateValue("FeeGroupID"); //$NON-NLS-2$
		}

		/// <summary>
		/// Override this method to set default values for your controls.
		/// This is called when the page is loaded through a new instance request.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			try
			{
				result = base.SetDefaultValues();
				if (CompList != null)
					CompList.Clear();

				IBuildingApplication bldg = (IBuildingApplication)ServerApplication.NewComponent("Welririx.CDR.Building.BuildingApplication", null, CurrentUser); //$NON-NLS-2$
				if (bldg != null)
					CompList.Add(bldg, m_Bldg);

				IFee fee = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser); //$NON-NLS-2$
				if (fee != null)
					CompList.Add(fee, m_Fee);
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			
			//Will allow the datasource to use this page for save and retrieve, used when a Source is passed in
			BusObjColl.Add(new BusObjPageItem("BldgFeeCreate.aspx", "Welririx.CDR.Building.BuildingApplication", m_Fee)); //$NON-NLS-2$
			return Result.Success;
		}

		/// <summary>
		/// This method will accept one object that you would define.  It is optional.
		/// You will receive this object when the page is opened in  a new instance.
		/// </summary>
		/// <returns>
		/// Returns a Result object indicating the success or failure and some description about the failure.
		/// </returns>
		public override Result InitView(object objKey)
		{
			Result result = Result.Success;
			try
			{
				int key = (int)objKey;
				// Only a key above 1 loads the application and opens the window; otherwise nothing
				// opens and Success is returned.
				if (key > 1)
				{
					//retrieve building doc only when building doc key passed in
					IBuildingApplication bldgobj = (IBuildingApplication)CompList.GetByID(m_Bldg);
					bldgobj.BuildingApplicationKey = key;
					result = bldgobj.LoadByKey();
					if (result.IsSuccess)
					{
						result = OpenModalWindow(PageUrl, 700, 636, "Create Fee"); //$NON-NLS-1$
					}
				}
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		/// <summary>
		/// This method is overridden here.
		/// It is called directly after the page loads, and before any events fire.
		/// You can use this method to initialize your controls.  It will only fire once, the first time the page loads,
		/// and will not fire again on postbacks.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			try
			{
				result = base.InitialLoad();
				if (result.IsSuccess)
				{
					// Manual mode leaves validation to the explicit ValidatePageControls call in
					// OnBldgFeeCreate.
					PageValidationMode = PageValidationMode.Manual;

					EditBox ebFeeGroup = (EditBox)FindControl("ebFeeGroup");  //$NON-NLS-1
					// Stored so FeeDescPopupClosed can write the chosen fee group into this box by
					// client ID.
					if (ebFeeGroup != null)
						SaveStateValue("FeeGroupID", ebFeeGroup.ClientID); //$NON-NLS-2$

					// Disable Hide check-box and set Waive check-box status based on access permissions
					IBuildingApplication bldg = CompList.GetById<IBuildingApplication>(m_Bldg);
					if (bldg != null)
					{
						string[] AppTypeAccess = {"CDR", "Building", "Application Types", bldg.ApplicationType.ApplicationType, "Application", "View Application", "View Fees", "Hide Fees"}; //$NON-NLS
						string[] AppStatusAccess = {"CDR", "Building", "Status Codes", "Application", "View Application", "View Fees", "Hide Fees", "Status", bldg.BuildingApplicationStatus.Code}; //$NON-NLS
						// The hide option needs access both for the application type and for the
						// current status code.
						bool hideFlag = CurrentUser.HasAccess(AppTypeAccess) && CurrentUser.HasAccess(AppStatusAccess);

						// Remove "Hide" option from drop-down if equal to False and control element is NOT hidden
						if (!hideFlag)
						{
							DropDownBox ddbList = FindControl<DropDownBox>(GetDecoratedName("ddbWaive")); //$NON-NLS-2$
							if (ddbList != null)
							{
								string waiveHideItem = "";
								// The remove command takes the item's display text, so the text is
								// looked up by its "WaiveHide" value; nothing is removed when no
								// item has that value.
								foreach(DropDownItem item in ddbList.Items)
								{
									if (item.Value == "WaiveHide") //$NON-NLS-2$
										waiveHideItem = item.Text;
								}
								if (waiveHideItem.Length > 0)
									Page.AddCommand(new CmdRemoveDropDownSelection(GetDecoratedName("ddbWaive"), waiveHideItem)); //$NON-NLS-2$
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			
			return result;
		}

		/// <summary>
		/// Quantity and Value changes both recalculate TotalAmount and always return Success.
		/// </summary>
		public Result OnQtyChange()
		{
			Result result = Result.Success;
			CalculateTotalAmount();
			return result; 
		}

		public Result OnValueChange()
		{
			Result result = Result.Success;	
			CalculateTotalAmount(); 
			return result; 
		}

		public Result OnFeeTextChange()
		{			
			Result result = Result.Success;
			// Get latest Fee details
			IFee fee = (IFee)CompList.GetByID(m_Fee);
			if (fee != null)
			{
				// If both Fee Description and Fee Code are not null then apply fee lookup(use fee code and description)
				if (!String.IsNullOrEmpty(fee.FeeDescription.Trim()) && !String.IsNullOrEmpty(fee.FeeCode.Trim()))
				{
					// Get APPBLDGFEETYPEKEY based on User inputs(Fee code and description)
					IBuildingApplication bldgApp = (IBuildingApplication)CompList.GetByID(m_Bldg);
					IFeeType feeType = NewComponent<IFeeType>();
					feeType.FeeDescription = fee.FeeDescription;
					feeType.FeeCode = fee.FeeCode;
					feeType.ApplicationType.ApplicationTypeKey = bldgApp.ApplicationType.ApplicationTypeKey;
					DataSetPager fdtStandardType;
					result = feeType.GetFeeTypes(out fdtStandardType);
					// Two or more matches leave the fee unchanged with no message; only exactly
					// one match loads the fee type.
					if (result.IsSuccess && !result.IsNoDataFound)
					{                        
						// if only 1 Fee type record was found then update feetype details into Fee business object
						if ((fdtStandardType.Tables != null) && (fdtStandardType.Tables.Count > 0) && (fdtStandardType.Tables[0].Rows.Count == 1) &&
							(!String.IsNullOrEmpty(fdtStandardType.Tables[0].Rows[0]["APBLDGFEETYPEKEY"].ToString())))
						{
							int feeTypeKey = int.Parse(fdtStandardType.Tables[0].Rows[0]["APBLDGFEETYPEKEY"].ToString());
							result += LoadFeeTypeInfo(feeTypeKey);
						}
					}
					else
					{   // No records or an error was found then display validation message
					    // An empty result gets the invalid fee type message only when the lookup
					    // itself succeeded; a failed lookup returns its own result.
					    if (result.IsSuccess)
							SetValidationMessage("ebFeeDescription", LoadLocalString("InvalidFeeType")); //$NON-NLS-2
					}
				}
				else
				{
					// When either field is blank, key 1 resets FeeType to 1, and LoadFeeTypeInfo
					// skips the rest for keys not above 1.
					result += LoadFeeTypeInfo(1);
				}
			}
			return result;
		}

		public Result OnWaivedDropDownSelectionChanged()
		{
			Result result = Result.Success;
			IFee fee = (IFee)CompList.GetByID(m_Fee);
			if (fee != null)
			{
				// Setting IsWaived, IsHiddenInApplication and FeeStatus legacy / backward compatible properties based on "Waive Fees" selection
				string waiveFeesDpn = GetControlValue("ddbWaive").ToString(); //$NON-NLS-2$
				// Any value other than Waive and WaiveHide, such as None, clears both flags.
				switch(waiveFeesDpn)
				{
					case "Waive": //$NON-NLS-2$
						fee.IsWaived = true;
						fee.IsHiddenInApplication = false;
						break;
					case "WaiveHide": //$NON-NLS-2$
						fee.IsWaived = true;
						fee.IsHiddenInApplication = true;
						break;
					default:
						fee.IsWaived = false;
						fee.IsHiddenInApplication = false;
						break;
				}

				// set the fee status field to Waived if checkbox is selected
				if (fee.IsWaived)
					fee.FeeStatus = FeeStatus.Waived;
				else
					fee.FeeStatus = FeeStatus.NotPaid;
			}
			return result;
		}

		public Result OnWaivedCheckboxChange()
		{
			// Sets only FeeStatus from the check box; IsWaived and IsHiddenInApplication are left
			// as they are.
			Result result = Result.Success;
			IFee fee = (IFee)CompList.GetByID(m_Fee);
			if (fee != null)
			{
				// Get the checkbox value
				bool cbChecked = (bool)GetControlValue("cbWaived"); //$NON-NLS-2$

				// set the fee status field to Waived if checkbox is selected
				if (cbChecked)
					fee.FeeStatus = FeeStatus.Waived;
				else
					fee.FeeStatus = FeeStatus.NotPaid;
			}
			return result;
		}

		public Result CloseBldgFeeCreateWindow()
		{
			CompList.Clear();
			// Returns "Close" to the parent, whereas a save through OnBldgFeeCreate returns
			// "Save".
			return CloseModalView(true, new object[] {"Close"}); //$NON-NLS-1$
		}
	     
		public Result OnSaveAndClose()
		{
			Result result = Result.Success;
			// Add new fee first, will close the applet up successfully added the fee
			result += OnBldgFeeCreate(new object[] {"SaveClose"}); //$NON-NLS-1$
			return result;
		}

		public Result OnBldgFeeCreate(params object[] objValues)
		{
			Result result = Result.Success;
			if (ValidatePageControls())
			{
				bool commentsTooLong = false;
				// Comments over 300 characters add a page message and skip the save; the page
				// controls have already been validated.
				if (((string)GetControlValue("hcComments")).Length > 300) //$NON-NLS-2$
				{
					result += Page.AddCommand(new CmdSetPageLevelMsg("", "Comments exceed max length of 300", false));
					commentsTooLong = true;
				}
                
				IBuildingApplication bldgApp = (IBuildingApplication)CompList.GetByID(m_Bldg);
				IFee fee = (IFee)CompList.GetByID(m_Fee);
                
				string feeGroup = (string)(GetControlValue("ebFeeGroup")); //$NON-NLS-2
				string feeCode = (string)GetControlValue("ebFeeCode"); //$NON-NLS-2			  

				if (bldgApp != null && fee != null && !commentsTooLong)
				{
					// Get & Setting IsWaived, IsHiddenInApplication and FeeStatus legacy / backward compatible properties based on "Waive Fees" selection
					result += OnWaivedDropDownSelectionChanged();
					
					// clone the fee so that we do not have an issue with the fee business object staying in view state
					IFee newFee = NewComponent<IFee>();
					newFee.CopyFrom(fee, true);
    
					// Add the fee to application and apply fee lookup by fee group and fee code
					result = bldgApp.AddFee(newFee, feeGroup);
					// Known failure codes put a message on the field to correct; any other failure
					// sets no field message and is returned.
					if (result.HasFailed)
					{   // Error Handling Logic
						// check if the fee and fee group combination does not exist
						switch(result.Code)
						{
							case 0x29FDF9:	// Invalid FEEGROUP
								SetValidationMessage("ebFeeGroup", "Invalid value for Fee Group"); //$NON-NLS-2$
								break;
							case 0x29FDFA:
								SetValidationMessage("ebFeeDescription", LoadLocalString("InvalidFeeType")); //$NON-NLS-2
								break;
							case 0x29FDF8:	// Fee Group and Fee Type combination not defined
								SetValidationMessage("ebFeeGroup", "Fee Group and Fee Type are not defined for each other"); //$NON-NLS-2$
								break;
							default:
								break;
						}
					}
					else if (result.IsSuccess)
					{
						string action = NullDefault.StringDefault;
						// Only a string first argument is read. "SaveClose" closes with "Save";
						// anything else keeps the window open, marks it clean and shows the saved
						// message.
						if ((objValues != null) && (objValues.Length > 0) && (objValues[0] is string))
							action = Converter.CastToString(objValues[0]);
						if (action.Equals("SaveClose")) //$NON-NLS-2$
						{
							CompList.Clear();
							return CloseModalView(true, new object[] {"Save"}); //$NON-NLS-1$
						}
						else
						{
							IsClean = true;
							string msg = LoadLocalString("FeeSavedSuccessfully"); //$NON-NLS-1$	
							Page.AddCommand(new CmdSetPageLevelMsg(null, msg, true));
						}
					}
				}
			}
			return result;
		}

		public Result OnFeeDescPopup()
		{
			IFee fee = (IFee)CompList.GetByID(m_Fee);
			IBuildingApplication bldg = (IBuildingApplication)CompList.GetByID(m_Bldg);
    
			Result result = Result.Success;
    
			IFeeType feeType = (IFeeType)ServerApplication.NewComponent("Welririx.CDR.Building.FeeType", null, CurrentUser); //$NON-NLS-2
			string feeGroupControlValue = (string)GetControlValue("ebFeeGroup"); //$NON-NLS-2$
    
			if (feeType != null && fee != null)
			{
				// The fee group goes to the popup only when the box holds a value.
				if ((feeGroupControlValue != null) && (feeGroupControlValue.Length > 0))
					feeType.FeeGroup.Code = feeGroupControlValue;
                
				feeType.FeeDescription = fee.FeeDescription;
				feeType.ApplicationType = bldg.ApplicationType;
				// The source control ID stays in session until FeeDescPopupClosed removes it.
				VContext.Session[this.SessionPopupSource] = VContext.SourceID;
        
				result = CallChildApplet("Welririx.CDR.Building.BldgFeeDescPopupApplet", new EventDelegate(this.FeeDescPopupClosed), new object[] {feeType});
			}
			return result;
		}

		public Result FeeDescPopupClosed(params object[] val)
		{
			if (val != null && val.Length > 0 && (val[0] is GridState))
			{
				GridState gridState = val[0] as GridState;
				if ((gridState != null) && (gridState.SelectedRows.Count > 0))
				{
					// Every selected row is applied in turn, so with several rows the last row's
					// values remain. A fee type key of 1 or less loads nothing.
					foreach (GridState.GridRow row in gridState.SelectedRows)
					{
						foreach (GridState.GridCell cell in row.Cells)
						{
							if (cell.Column.ID != null)
							{
								if (cell.Column.Bind.CompareTo("FeeType.FeeTypeKey") == 0)
								{
									int feeTypeKey = int.Parse(cell.Value.ToString());
									if (feeTypeKey > 1)
										LoadFeeTypeInfo(feeTypeKey);
								}
								else if (cell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeGroup") == 0)
								{
									string strFeeGroup = cell.Value.ToString();
									if (strFeeGroup != null)
									{
										string feeGroupID = (string)GetStateValue("FeeGroupID"); //$NON-NLS-1
										// The box is set only when the ID saved in InitialLoad is
										// non-empty.
										if (feeGroupID.Length > 0)
											SetControlValue(feeGroupID, strFeeGroup);
									}
								}
								else if (cell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeDescription") == 0)
								{
									string strFeeDescription = cell.Value.ToString();
									if (strFeeDescription != null)
										SetControlValue("ebFeeDescription", strFeeDescription); //$NON-NLS-1$
								}
								else if (cell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeCode") == 0)
								{
									string strFeeCode = cell.Value.ToString();
									if (strFeeCode != null)
										SetControlValue("ebFeeCode", strFeeCode); //$NON-NLS-1$
								}
							}
						}
					}
				}
			}
			
			// The session entry is removed whether or not a row came back.
			VContext.Session.Remove(this.SessionPopupSource);
			return Result.Success;
		}

		public void OnFeeGroupPopup()
		{
			VContext.Session[this.SessionPopupSource] = VContext.SourceID;
			OpenGenericSearchWindow(new EventDelegate(this.FeeGroupPopupClosed), true, true, "Welririx.CDR.FeeGroup", "FeeGroup.Code"); //$NON-NLS-2$
		}

		public Result FeeGroupPopupClosed(params object[] val)
		{
			if (val != null && val.Length > 0 && (val[0] is GridState))
			{
				GridState gridState = val[0] as GridState;
				if (gridState != null)
				{
					// get the selected row
					string feeGroupCode = "";
					// The selected key is written into the control whose ID was stored when the
					// popup opened.
					feeGroupCode = (gridState.SelectedKey).ToString();

					// set the value back in the origin source id control
					if (feeGroupCode != null)
					{    
						string controlId = (string)VContext.Session[this.SessionPopupSource];
						SetControlValue(controlId, feeGroupCode);
					}
				}
			}
			VContext.Session.Remove(this.SessionPopupSource);
			return Result.Success;
		}

		/// <summary>
		/// Calculate the TotalAmount
		/// </summary>
		private void CalculateTotalAmount()
		{
			IFee fee = (IFee)CompList.GetByID(m_Fee);
			if (fee != null)
			{
				// The total is Value × Quantity rounded to 2 places. Decimal.Round sends midpoints
				// to the even digit, so 10.125 × 1 gives 10.12. A zero Value or Quantity gives 0.
				if (fee.Value != 0 && fee.Quantity != 0)
				{
					fee.TotalAmount = fee.Value*(Decimal)fee.Quantity;
					fee.TotalAmount = Decimal.Round(fee.TotalAmount, 2);
				}
				else
					fee.TotalAmount = 0;
			}
		}

		private Result LoadFeeTypeInfo(int feeTypeKey)
		{
			Result result = Result.Success;
			IFee fee = (IFee)CompList.GetByID(m_Fee);
			if (fee != null)
			{
				// newValue is true only when the key differs from the current FeeType; an
				// unchanged key, or one of 1 or less, skips the reload.
				bool newValue = !(fee.FeeType == feeTypeKey);
				fee.FeeType = feeTypeKey;

				// Fee Type needs to be something and new or value changed to run F-LP-FeeTypeVer-Get form APBLDGFEETYPE.FEETYPEVER returned as defined in the legacy solution product
				if ((newValue) && (fee.FeeType > 1))
				{
					// Value and Quantity are reset so GetFeeTypeInfo fills them from the fee type.
					fee.Value = 0;
					fee.Quantity = 0;
                    
					IBuildingApplication bldgOb = (IBuildingApplication)CompList.GetByID(m_Bldg);
					if (bldgOb != null)
						result += bldgOb.GetFeeTypeInfo(ref fee);

					if (result.IsSuccess)
					{
						// Check if MinimumFeeAmount exists in FeeTypeVersion and if the Fee smaller than this minimum fee.
						// Change the Fee to minimum fee if it is the case.
						decimal feeAmount = fee.Value*(decimal)fee.Quantity;
						// The limits are checked only when Value × Quantity, rounded to 2 places,
						// differs from the returned TotalAmount, and the unrounded product is what
						// gets compared. With Value 5, Quantity 2 and a minimum of 25, TotalAmount
						// becomes 25 and a message is shown.
						if (Math.Round(feeAmount,2) != fee.TotalAmount)
						{
							if (fee.FeeTypeVersion.UseMinimumFeeAmount && feeAmount < fee.FeeTypeVersion.MinimumFeeAmount) //$NON-NLS-1$
							{
								fee.TotalAmount = fee.FeeTypeVersion.MinimumFeeAmount; //$NON-NLS-1$
								Page.AddCommand(new CmdSetPageLevelMsg("", LoadLocalString("MinimumFeeAmountApplied"), true)).Assert("Unable to add page msg"); //$NON-NLS-2$
							}

							// Check if MaximumFeeAmount exists in FeeTypeVersion and if the Fee larger than this maximum fee.
							// Change the Fee to maximum fee if it is the case.
							if (fee.FeeTypeVersion.UseMaximumFeeAmount && feeAmount > fee.FeeTypeVersion.MaximumFeeAmount) //$NON-NLS-1$
							{
								fee.TotalAmount = fee.FeeTypeVersion.MaximumFeeAmount; //$NON-NLS-1$
								Page.AddCommand(new CmdSetPageLevelMsg("", LoadLocalString("MaximumFeeAmountApplied"), true)).Assert("Unable to add page msg"); //$NON-NLS-2$
							}
						}
						// The updated fee goes to the child applets only after a successful
						// lookup.
						result += ToChildApplets();
					}

					// Enable Waive drop-down based on Legacy Product Utility functions: clsBldg.f_sbl_SetHideOnCreate and bldFeeDetTable.f_sbl_InsRow
					string[] AppTypeAccess = {"CDR", "Building", "Application Types", bldgOb.ApplicationType.ApplicationType, "Application", "View Application", "View Fees", "Waive Fees"}; //$NON-NLS-4 
					string[] AppStatusAccess = {"CDR", "Building", "Status Codes", "Application", "View Application", "View Fees", "Waive Fees", "Status", bldgOb.BuildingApplicationStatus.Code}; //$NON-NLS-4
					// Waive needs a waivable fee plus access for both the application type and the
					// status code; a failed lookup also turns it off.
					bool waiveFlag = (fee.IsWaivable && CurrentUser.HasAccess(AppTypeAccess) && CurrentUser.HasAccess(AppStatusAccess));
					// Clear Waive drop-down selection, due to possible legacy calculation override condition... will require use "Hide" only.
					if (result.HasFailed || (feeTypeKey == 1))	//blankline, permit or application type's were retrieved
						waiveFlag = false;

					// Disable Waive drop-down based on flags
					EnableControl("ddbWaive", waiveFlag);                    
					// With waive off, both flags and the drop-down are reset to None, so the fee
					// cannot keep a waived state.
					if (!waiveFlag)
					{
						fee.IsWaived = false;
						fee.IsHiddenInApplication = false;
						SetControlValue("ddbWaive", "None"); //$NON-NLS-2$
					}

					// Must set Quantity Control Decimal Flag... C++ component bug... back to the mid-tier
					Page.AddCommand(new CmdSetControlAttribute("ebQtyDecVal", "TextValueNoFire", fee.Quantity)); //$NON-NLS-3$
					Page.AddCommand(new CmdSetControlAttribute("ebValueDecVal", "TextValueNoFire", fee.Value)); //$NON-NLS-3$
				}
			}
			return result;
		}

	} // End of BldgFeeCreateApplet class
} // End of Welririx.CDR.Building namespace
