/*
 * Drives a multi-page fee-adjustment workflow for one building application: a grid page lists the
 * unpaid fees the user may adjust, and a detail page lets the user edit, waive, hide or reclassify
 * one chosen fee before saving. SetDefaultValues seeds the shared component list with the
 * application, a working fee, a snapshot fee and an unpaid-fee collection, and stores an empty
 * page stack in state. InitView or OnAdjustFeeGridNext push the page being shown, and InitialLoad
 * reads the top of that stack to decide whether to fill the grid or to set up the detail controls.
 * OnSave then recomputes, resolves the adjustment type, writes the waive flags onto the working
 * fee, and passes the snapshot and the reason to ModifyFee.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Billing;
using Welririx.CDR;

using System.Data.SqlTypes;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// All working data lives in the inherited component list and state values rather than in
    /// fields, so every handler looks its components up by ID each time it runs.
    /// </summary>
    public class BldgAdjustFeeApplet : ChildVisualApplet
    {
        // Define the component names
        private const string m_Bldg = "BuildingApplication";
        /// <summary>
        /// Key of the collection that LoadUnPaidFees appends the adjustable unpaid fees to.
        /// </summary>
        private const string m_UnpaindFees = "UnpaidFees";
        private const string m_Fee = "Fee";
        /// <summary>
        /// Key of the snapshot fee, copied from the working fee right after it is loaded; OnSave
        /// hands it to ModifyFee as the before-state, so it must be filled before any edit reaches
        /// the working fee.
        /// </summary>
        private const string m_OldFee = "OldFee";

        // Define the State values
        private const string m_PageNav = "PageNav";

        // Define Result codes
        public struct ResultCodesApplet
        {
            /// <summary>
            /// Codes attached to Results built by this applet; ComponentIsNull is also used for a
            /// missing line-item collection and for a bill type that is unset or fails to load.
            /// </summary>
            public static long ComponentIsNull = (long)0;
            public static long NOTFOUNDControl = (long)1;
            public static long FAILEDOperation = (long)2;
        }

        #region Control Properties

        /// <summary>
        /// Asks the child delegate bound to the source budget key for its BudgetNumberEditBoxId;
        /// the fixed ID is the fallback only when no such delegate exists.
        /// </summary>
        private string SourceBudgetId
        {
            get
            {
                string id = "uccSourceBudgetNo";
                VisualDelegate del = ChildDelegates.Cast<VisualDelegate>().FirstOrDefault(x => x.Bind == "Fee.SourceBudgetNumber.BudgetNumberKey");
                if (del != null)
                    id = GetDelegateProperty(del, "BudgetNumberEditBoxId") as string;

                return id;
            }
        }
        /// <summary>
        /// Same lookup as SourceBudgetId, but for the delegate bound to the destination budget key.
        /// </summary>
        private string BudgetId
        {
            get
            {
                string id = "uccDestBudgetNo";
                VisualDelegate del = ChildDelegates.Cast<VisualDelegate>().FirstOrDefault(x => x.Bind == "Fee.BudgetNumber.BudgetNumberKey");
                if (del != null)
                    id = GetDelegateProperty(del, "BudgetNumberEditBoxId") as string;

                return id;
            }
        }
        #endregion

        #region Applet Overrides

        protected override Result RetrieveStateSettings()
        {
            return base.RetrieveStateSettings();
        }

        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
        }

        /// <summary>
        /// Removes this applet's own state values after the base cleanup: the page stack and
        /// AvailRefundAmt.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue(m_PageNav);
            ClearStateValue("AvailRefundAmt");
        }

        /// <summary>
        /// Stores a fresh empty page stack before the base defaults run, then rebuilds the
        /// component list. The building application is always added; the working fee, snapshot fee
        /// and unpaid-fee collection are added only when their IDs are absent and the server
        /// returns a component. An exception is shown in an error box and the current result is
        /// returned.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            
            try
            {
                // Instantiate the Stack
                Stack pageStack = new Stack();

                // Save the work page stack
                if (pageStack != null)
                {
                    SaveStateValue(m_PageNav, pageStack);
                }

                // Base class first
                res = base.SetDefaultValues();

                // Clean the component collection.
                if (this.CompList != null)
                {
                    // Clearing first means the GetByID checks below only see components added
                    // after the clear.
                    this.CompList.Clear();
                }

                // Add the needed business component.
                CompList.Add(NewComponent("Welririx.CDR.Building.BuildingApplication", Context.CurrentUser), m_Bldg);
                // A null component from the server is simply not added, so later lookups by this
                // ID return nothing.
                if (CompList.GetByID(m_Fee) == null)
                {
                    IFee fee = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, this.CurrentUser);
                    if (fee != null)
                        this.CompList.Add(fee, m_Fee);
                }

                if (CompList.GetByID(m_OldFee) == null)
                {
                    // A second, separate fee instance kept as the before-image; it stays empty
                    // until a loaded fee is copied into it.
                    IFee fee = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, this.CurrentUser);
                    if (fee != null)
                        this.CompList.Add(fee, m_OldFee);
                }

                if (CompList.GetByID(m_UnpaindFees) == null)
                {
                    IFeeCollection fees = (IFeeCollection)ServerApplication.NewComponent("Welririx.CDR.FeeCollection", null, this.CurrentUser);
                    if (fees != null)
                        this.CompList.Add(fees, m_UnpaindFees);
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return res;
        }

        /// <summary>
        /// Declares the grid page as the main page, bound to the building application component
        /// stored under m_Bldg.
        /// </summary>
        public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
        {
            BusObjColl = new BusObjPageCollection();
            BusObjColl.Add(new BusObjPageItem("BldgAdjustFeeGrid.aspx", "Welririx.CDR.Building.BuildingApplication", m_Bldg));

            return Result.Success;
        }

        /// <summary>
        /// After the base load succeeds, the page on top of the stack selects the work: the grid
        /// page loads the filtered unpaid fees, while either detail page sets control enabling and
        /// then preselects the waive drop-down from the fee's flags.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;

            res += base.InitialLoad();
            if (res.IsSuccess)
            {
                // An empty string, returned when no stack is stored, matches neither branch, so
                // nothing beyond the base load happens.
                string sCurPage = GetCurrentPage();
                if (sCurPage.CompareTo("BldgAdjustFeeGrid.aspx") == 0)
                {
                    // Retrieve unpaild fees for the application
                    res = LoadUnPaidFees();
                }
                else if (sCurPage.CompareTo("BldgAdjustFeeDetailBilling.aspx") == 0 ||
                    sCurPage.CompareTo("BldgAdjustFeeDetail.aspx") == 0)
                {
                    // set the editable fields
                    res = EnableEditableFields();

                    // The waive preselection only runs when enabling succeeded, because
                    // EnableEditableFields may already have reloaded the fee.
                    if (res.IsSuccess)
                    {
                        IFee curFee = this.CompList.GetById<IFee>(m_Fee);
                        if (curFee != null)
                        {
                            DropDownBox ddbWaive = FindControl<DropDownBox>(GetDecoratedName("ddbWaive"));
                            if (ddbWaive != null)
                            {
                                // None, Waive and WaiveHide are the same values
                                // OnWaivedDropDownSelectionChanged maps back onto the fee, so the
                                // two methods must stay in step.
                                String sCurWaived = "None";
                                // A WAIVED status counts as waived even when IsWaived is false.
                                // Example: a waived fee with IsHiddenInApplication true selects
                                // WaiveHide; a waived fee that is not hidden selects Waive; a
                                // hidden fee that is not waived shows None.
                                if (curFee.IsWaived || curFee.FeeStatus == FeeStatus.WAIVED)
                                {
                                    if (curFee.IsHiddenInApplication)
                                    {
                                        sCurWaived = "WaiveHide";
                                    }
                                    else
                                    {
                                        sCurWaived = "Waive";
                                    }
                                }
                                res += Page.AddCommand(new CmdSetDropDownBoxSelectedValue(GetDecoratedName("ddbWaive"), sCurWaived));
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Entry to the grid: objKey must be a boxed int, since the unboxing cast throws for any
        /// other type and the exception is only shown in an error box. The application is loaded by
        /// that key, and only on success the grid window opens and its name is pushed for
        /// InitialLoad.
        /// </summary>
        public override Result InitView(Object objKey)
        {
            Result res = Result.Success;

            try
            {
                int applicationKey = (int)objKey;
                IBuildingApplication bldg = (IBuildingApplication)CompList.GetByID(m_Bldg);
                bldg.BuildingApplicationKey = applicationKey;
                res = bldg.LoadByKey();
                if (res.IsSuccess)
                {
                    res = OpenWindow(this.PagePath + "/" + "BldgAdjustFeeGrid.aspx", 800, 636);
                    // The pushed name becomes the stack top that InitialLoad reads to decide to
                    // load unpaid fees.
                    AddCurrentPage("BldgAdjustFeeGrid.aspx");
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return res;
        }

        /// <summary>
        /// Direct entry to the detail page for a known fee, skipping the grid: it loads the
        /// application, then the fee, copies the loaded fee into the snapshot, and opens the detail
        /// page that matches the user's license.
        /// </summary>
        public Result InitView(int feeKey, int applicationKey)
        {
            Result res = Result.Success;

            try
            {
                IBuildingApplication bldg = (IBuildingApplication)CompList.GetByID(m_Bldg);
                bldg.BuildingApplicationKey = applicationKey;
                res = bldg.LoadByKey();

                if (res.IsSuccess)
                {
                    IFee fee = this.CompList.GetById<IFee>(m_Fee);
                    fee.ApplicationFeeKey = feeKey;
                    res = fee.LoadByKey();
                    if (res.IsSuccess)
                    {
                        // The copy happens immediately after the load and before any control
                        // edits, so the snapshot holds the stored values ModifyFee receives as the
                        // old fee.
                        IFee fee_old = this.CompList.GetById<IFee>(m_OldFee);
                        if (fee_old != null)
                            fee_old.CopyFrom(fee);

                        // Users with the billing license get the page with adjustment-type
                        // controls and others the plain detail page; OnAdjustFeeGridNext makes the
                        // same choice and both must agree.
                        String sOpenWindow = CurrentUser.HasPurchasedServerLicense("CDR Billing")
                            ? "BldgAdjustFeeDetailBilling.aspx" : "BldgAdjustFeeDetail.aspx";
                        res = OpenWindow(this.PagePath + "/" + sOpenWindow, 800, 650);
                        AddCurrentPage(sOpenWindow);
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }

            return res;
        }

        #endregion

        #region Page Navigation

        /// <summary>
        /// Pushes onto the stored stack; when SetDefaultValues has not stored one the call does
        /// nothing.
        /// </summary>
        private void AddCurrentPage(string sCurrentPageUrl)
        {
            Stack pageStack = (Stack)GetStateValue(m_PageNav);
            if (pageStack != null)
            {
                pageStack.Push(sCurrentPageUrl);
            }
        }

        /// <summary>
        /// Pops the current page and returns the new top; Stack.Pop throws on an empty stack and
        /// Peek throws when the pop leaves it empty.
        /// </summary>
        private string GetPreviousPage()
        {
            string sPageUrl = "";
            Stack pageStack = (Stack)GetStateValue(m_PageNav);
            if (pageStack != null)
            {
                pageStack.Pop();
                sPageUrl = (String)pageStack.Peek();
            }

            return sPageUrl;
        }

        /// <summary>
        /// Reads the top without removing it; Peek throws InvalidOperationException on an empty
        /// stack, so a page must be pushed before InitialLoad runs.
        /// </summary>
        private string GetCurrentPage()
        {
            string sPageUrl = "";
            Stack pageStack = (Stack)GetStateValue(m_PageNav);
            if (pageStack != null)
            {
                sPageUrl = (String)pageStack.Peek();
            }

            return sPageUrl;
        }

        /// <summary>
        /// Moves from the grid to a detail page. GetSelectedFee loads the chosen fee and its
        /// snapshot, and only when that neither fails nor returns NoDataFound is the licensed
        /// detail page set and pushed. Example: with no row selected, GetSelectedFee shows a
        /// message and returns NoDataFound, so the view stays on the grid.
        /// </summary>
        public Result OnAdjustFeeGridNext()
        {
            Result res = Result.Success;

            res = GetSelectedFee();
            if (res.IsSuccess && res.Code != Result.NoDataFound.Code)
            {
                IFee fee = (IFee)CompList.GetByID(m_Fee);
                if(!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
                {
                    base.SetViewPage(PagePath + "/" + "BldgAdjustFeeDetail.aspx");
                    AddCurrentPage("BldgAdjustFeeDetail.aspx");
                }
                else
                {
                    base.SetViewPage(PagePath + "/" + "BldgAdjustFeeDetailBilling.aspx");
                    AddCurrentPage("BldgAdjustFeeDetailBilling.aspx");
                }
            }
            
            return res;
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Quantity and value edits both recompute TotalAmount on the working fee and always report
        /// success.
        /// </summary>
        public Result OnQtyChange()
        {
            Result res = Result.Success;

            CalculateTotalAmount();

            return res;
        }

        public Result OnValueChange()
        {
            Result res = Result.Success;

            CalculateTotalAmount();

            return res;
        }

        /// <summary>
        /// Opens the account viewer for the fee's application account. This handler casts to the
        /// concrete Fee class, not IFee, so the component under m_Fee must be that class or the
        /// cast throws.
        /// </summary>
        public Result OnManageAccount()
        {
            Result res = Result.Success;

            Fee fee = (Fee)this.CompList.GetByID(m_Fee);
            if (fee != null)
            {
                // As with the other keys in this applet, a value of 1 or less is treated as no
                // account.
                if (fee.Application.Account > 1) // Is there an account key?
                {
                    res = CallChildApplet("AccountInformation.AccountInformationViewerApplet",
                       null, fee.Application.Account);
                }
                else // there is no account key
                {
                    // No need to localize this message. It is an internal error.
                    OpenMessageBox("No Account Available", CmdShowMessageBox.MessageBoxType.ION_OK);
                }
            }

            return res;
        }

        /// <summary>
        /// Open the Bill Viewer for the fee's billing bill.
        /// Grayed out after a fee's adjustment type has been set and the fee is billed
        /// </summary>
        /// <returns>Result</returns>
        public Result OnOpenBillInfoViewer()
        {
            Result res = Result.Success;

            Fee fee = (Fee)this.CompList.GetByID(m_Fee);
            if (fee != null)
            {
                // A BillKey above 1 is taken as a real bill; anything else produces the message
                // below instead of the viewer.
                if (fee.BillingBill.BillKey > 1)
                {
                    res = CallChildApplet("Billing.BillInfoViewerApplet",
                        null, fee.BillingBill.BillKey);
                }
                else
                    // this fee is not billed
                    OpenMessageBox("The fee is not billed.", CmdShowMessageBox.MessageBoxType.ION_OK);
            }

            return res;
        }

        /// <summary>
        /// Open the Bill Run Viewer for the exact bill run for the fee's billing bill
        /// </summary>
        /// <returns>Result</returns>
        public Result OnOpenBillRunInfoViewer()
        {
            Result res = Result.Success;

            Fee fee = (Fee)this.CompList.GetByID(m_Fee);
            if (fee != null)
            {
                // Same key convention for the bill run: only a BillRunKey above 1 opens the
                // viewer.
                if (fee.BillingBill.BillRun.BillRunKey > 1)
                {
                    res = CallChildApplet("Billing.BillRunInfoviewerApplet",
                        null, fee.BillingBill.BillRun.BillRunKey);
                }
                else
                    // this fee is not billed - no need to localize - it is an internal error.
                    OpenMessageBox("No Bill Run # is available for this fee.", CmdShowMessageBox.MessageBoxType.ION_OK);
            }

            return res;
        }

        /// <summary>
        /// Order matters here. Child-applet and page validation must pass, then the total is
        /// recomputed if the adjust box is checked, the adjustment type is resolved under the
        /// billing license, and the waive choice is written to the fee flags; only after all that
        /// does ModifyFee receive the snapshot and the reason, and the view closes only if every
        /// step succeeded.
        /// </summary>
        public Result OnSave()
        {
            Result res = Result.Success;

            res = ValidateChildApplets();
            if (res.IsSuccess && !(res.Severity == ResultSeverity.Error) &&
                ValidatePageControls())
            {
                IFee fee = (IFee)this.CompList.GetByID(m_Fee);
                IFee feeOld = (IFee)this.CompList.GetByID(m_OldFee);
                // OnValueChange always returns success, so this recalculation never stops the
                // save; it only refreshes TotalAmount from the edited value and quantity.
                if (GetControlValueContaining<bool>("cbAjustFee"))
                    res = OnValueChange();

                if (res.IsSuccess && CurrentUser.HasPurchasedServerLicense("CDR Billing"))
                {
                    // OnAdjustmentTypeChange re-checks the typed code against line-item setups and
                    // sets the fee's setup key; a failure here skips the waive mapping and
                    // ModifyFee.
                    res = OnAdjustmentTypeChange();
                }

                if (res.IsSuccess)
                {
                    res += OnWaivedDropDownSelectionChanged();
                }

                if (feeOld != null && fee != null && res.IsSuccess)
                {
                    string sAdjustmentReason = (string)GetControlValue("ebAdjustmentReason");

                    // A null reason skips ModifyFee, and res then keeps its earlier value, so the
                    // view can still close.
                    if (sAdjustmentReason != null)
                    {
                        res = fee.ModifyFee(feeOld, sAdjustmentReason);
                    }

                    if (res.IsSuccess)
                    {
                        CloseView(true);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Builds the list of line-item setup keys the application's bill type allows for this fee
        /// and opens the line-item search with it, with OnAdjustmentTypePopupClose as callback.
        /// When the bill type key is 1 or less nothing opens and success is returned.
        /// </summary>
        public Result OnAdjustmentTypePopupSelect()
        {
            Result res = Result.Success;

            Fee fee = (Fee)CompList.GetByID(m_Fee);
            int iOriginalBillTypeKey = fee.Application.BillTypeKey;
            // The current text of the adjustment type box is passed along to the search applet.
            string sAdjType = GetControlValue(GetDecoratedName("ebAdjustmentType")).ToString();

            if (fee != null)
            {
                // Penalty and interest fees look for LIEN setups and all other fee classes for
                // ADJUSTMENTS; OnAdjustmentTypeChange applies the same rule, and changing one
                // without the other lets the popup offer types the typed-code check rejects.
                LineItemSetupTypeIndicator eTypeIndicator = LineItemSetupTypeIndicator.ADJUSTMENTS;
                if (fee.FeeTypeVersion.FeeType.FeeClass == ApplicationFeeType.PENALTY ||
                    fee.FeeTypeVersion.FeeType.FeeClass == ApplicationFeeType.INTEREST)
                {
                    eTypeIndicator = LineItemSetupTypeIndicator.LIEN;
                }

                if (iOriginalBillTypeKey > 1)
                {
                    IBillType billType = this.NewComponent("Welririx.Billing.BillType", this.CurrentUser) as IBillType;
                    billType.BillTypeKey = iOriginalBillTypeKey;
                    res += billType.LoadByKey();
                    if (res.IsSuccess)
                    {
                        try
                        {
                            ArrayList arrLineItemKeys = new ArrayList();
                            foreach (IBillTypeLineItemSetup billTypeLineItemSetup in billType.BillTypeLineItemSetups)
                            {
                                if (billTypeLineItemSetup.LineItemSetup.TypeIndicator == eTypeIndicator)
                                {
                                    arrLineItemKeys.Add(billTypeLineItemSetup.LineItemSetup.LineItemSetupKey);
                                }
                            }

                            // With no matching setups on the bill type the search is not opened; a
                            // localized validation message is set on the type box instead.
                            if (arrLineItemKeys.Count > 0)
                            {
                                res += CallChildApplet("Billing.LineItemSearchApplet", new EventDelegate(OnAdjustmentTypePopupClose),
                                eTypeIndicator, sAdjType, true, BillingFamily.BILLING, arrLineItemKeys, true);
                            }
                            else
                            {
                                res += SetLocalValidationMessage("ebAdjustmentType", "NoAdjustmentTypeSetupAssociated");
                            }

                        }
                        catch
                        {
                            // Any exception while walking the setups becomes a Critical
                            // FAILEDOperation result instead of propagating to the caller.
                            res += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical,
                                "Operation Failed to create ArrayList in OnAdjustmentTypePopupSelect().");
                        }
                    }
                    else
                    {
                        // A bill type that fails to load is reported as ComponentIsNull with
                        // Critical severity.
                        res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Critical,
                            "Bill type is null");
                    }
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Critical,
                    "NULL Adjustment object in OnAdjustmentTypePopupSelect().");
            }

            return res;
        }

        /// <summary>
        /// Callback from the line-item search: arrInfo[0] is cast to the grid state, and only the
        /// first selected row is used to fill the code and description boxes and then store the
        /// setup key on the working fee. A close without a selection leaves the controls and the
        /// fee unchanged.
        /// </summary>
        public Result OnAdjustmentTypePopupClose(params Object[] arrInfo)
        {
            Result res = Result.Success;

            if (arrInfo != null && arrInfo.Length > 0)
            {
                GridState grid = (GridState)arrInfo[0];
                if (grid.SelectedRows.Count > 0)
                {
                    // The cell names are the bound field paths of the search grid's columns and
                    // must match that grid's bindings.
                    String sAdjType = Converter.CastToString(grid.SelectedRows[0].Cells["LineItemSetup.Code"].Value);
                    String sAdjDesc = Converter.CastToString(grid.SelectedRows[0].Cells["LineItemSetup.Description"].Value);
                    int iAdjKey = Converter.CastToInt(grid.SelectedRows[0].Cells["LineItemSetup.LineItemSetupKey"].Value);

                    res += SetControlValue("ebAdjustmentType", sAdjType);
                    if (res.IsSuccess)
                    {
                        res += SetControlValue("ebAdjustmentDesc", sAdjDesc);
                    }

                    // Set the key
                    IFee fee = (IFee)CompList.GetByID(m_Fee);
                    // The key is written only when both control updates succeeded, so a failed
                    // update leaves the fee's previous key in place.
                    if (res.IsSuccess && fee != null)
                    {
                        fee.AdjLineItemSetupKey = iAdjKey;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Resolves the typed adjustment code to a line-item setup and stores its key on the fee. A
        /// match fills the code and description; no match clears the description and shows a
        /// validation message; an empty code clears the description and resets the key to 1. A bill
        /// type key of 1 or less is reported as a Critical ComponentIsNull result.
        /// </summary>
        public Result OnAdjustmentTypeChange()
        {
            Result res = Result.Success;

            IFee fee = (IFee)CompList.GetByID(m_Fee);
            int iOriginalBillType = fee.Application.BillTypeKey;
            if (fee != null)
            {
                LineItemSetupTypeIndicator eTypeIndicator = LineItemSetupTypeIndicator.ADJUSTMENTS;
                if (fee.FeeTypeVersion.FeeType.FeeClass == ApplicationFeeType.PENALTY ||
                    fee.FeeTypeVersion.FeeType.FeeClass == ApplicationFeeType.INTEREST)
                {
                    eTypeIndicator = LineItemSetupTypeIndicator.LIEN;
                }

                if (iOriginalBillType > 1)
                {
                    string sAdjType = GetControlValue(GetDecoratedName("ebAdjustmentType")).ToString();
                    if (sAdjType.Length > 0)
                    {
                        ILineItemSetupCollection lineItemSetups =
                            (ILineItemSetupCollection)NewComponent("Welririx.Billing.LineItemSetupCollection",
                             CurrentUser);
                        if (lineItemSetups != null)
                        {
                            // Setups must match the typed code case-sensitively and carry the same
                            // type indicator the popup would use for this fee class.
                            DBOperativeCollection ByAdjType = new DBOperativeCollection();

                            ByAdjType.Add(new IDOperativeByCommonID("Billing",
                                "LineItemSetup.Code", ComparisonOperator.EqualsCaseSensitive, sAdjType));
                            ByAdjType.Add(new IDOperativeByCommonID("Billing",
                                "LineItemSetup.TypeIndicator", ComparisonOperator.Equals, eTypeIndicator));

                            DBOperativeCollection ByEffectiveDate = new DBOperativeCollection();
                            ByEffectiveDate.Add(new IDOperativeByCommonID("Billing",
                                "LineItemSetup.EffectiveDate", ComparisonOperator.LessThanOrEquals, DateTime.Now.Date));
                            ByEffectiveDate.Add(new IDOperativeByCommonID("Billing",
                                "LineItemSetup.EffectiveDate", ComparisonOperator.IsNullValue, "null"));

                            // The two date conditions are grouped as one nested set joined with
                            // OR, so a setup whose effective date is today or earlier, or has no
                            // effective date, qualifies.
                            ByAdjType.Add(new IDOpNestCollection(ByEffectiveDate, Concatinator.OR, Concatinator.NONE));
                            DBOperativeCollection ByLineItemSetupKey = new DBOperativeCollection();
                            ByLineItemSetupKey.Add(new IDOperativeByCommonID("Billing",
                                "LineItemSetup.LineItemSetupKey", OrderByDirection.ASC));

                            // Sorting ascending by key makes lineItemSetups[0] the lowest-keyed
                            // match when several setups share the code.
                            res += lineItemSetups.Load(ByAdjType, ByLineItemSetupKey);
                        }
                        else
                        {
                            res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Critical,
                                "LineItemSetup component is nul in OnAdjustmentTypeChange");
                        }

                        if (res.IsSuccess)
                        {
                            // The matched setup's own code is written back, which normalizes the
                            // box text to the stored value.
                            if (lineItemSetups.Count > 0)
                            {
                                ILineItemSetup lineItemSetup = lineItemSetups[0];

                                res += SetControlValue(GetDecoratedName("ebAdjustmentType"), lineItemSetup.Code);
                                res += SetControlValue(GetDecoratedName("ebAdjustmentDesc"),
                                    lineItemSetup.Description);
                                fee.AdjLineItemSetupKey = lineItemSetup.LineItemSetupKey;
                            }
                            else
                            {
                                res += SetControlValue(GetDecoratedName("ebAdjustmentDesc"), NullDefault.StringDefault);
                                if (res.IsSuccess)
                                {
                                    res += SetLocalValidationMessage("ebAdjustmentType", "InvalidAdjustmentType");
                                }
                            }
                        }
                        else
                        {
                            res += SetControlValue(GetDecoratedName("ebAdjustmentDesc"), NullDefault.StringDefault);
                        }

                    }
                    else
                    {
                        res += SetControlValue(GetDecoratedName("ebAdjustmentDesc"), NullDefault.StringDefault);
                        fee.AdjLineItemSetupKey = 1; // set this key to 1 to clear the field
                    }

                    // When the accumulated result carries code 2016, it is logged and replaced by
                    // success, and the search popup is opened so the user can pick a type from the
                    // list.
                    if (res.Code == 2016)
                    {
                        ServerApplication.LogEntry("OnAdjustTypeChange", res);
                        res = Result.Success;
                        res += OnAdjustmentTypePopupSelect();
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Critical, "Bill type is null");
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Critical,
                    "Adjustment component is nul in OnAdjustmentTypeChange().");
            }

            return res;
        }

        /// <summary>
        /// Loads the localized text for sMessageID, then queues a focus command and a
        /// validation-message command for the control; each step runs only if the earlier ones
        /// succeeded, so a failed string load sends neither command.
        /// </summary>
        private Result SetLocalValidationMessage(string sControlID, string sMessageID)
        {
            Result res = Result.Success;

            string sClientValMsg = NullDefault.StringDefault;
            res += ServerApplication.Strings.LoadLocalString(ref sClientValMsg, this, sMessageID);

            if (res.IsSuccess)
            {
                res += Page.AddCommand(new CmdSetFocus(sControlID));
            }

            if (res.IsSuccess)
            {
                res += Page.AddCommand(new CmdSetValidationMsg(sControlID, sClientValMsg));
            }

            return res;
        }

        /// <summary>
        /// Reads the grid's selected rows and finds the cell bound to Fee.ApplicationFeeKey. A key
        /// above 1 clears and reloads the working fee, seeds its total from TotalCharged and copies
        /// it into the snapshot; a key of 1 or less, or no selection, shows a message and returns
        /// NoDataFound. With several rows selected each is loaded in turn, so the last one wins.
        /// </summary>
        private Result GetSelectedFee()
        {
            Result res = Result.Success;

            string sGridName = "gAdjustFeeGrid";
            if (sGridName != null)
            {
                GridState grid = GetControlValue(sGridName) as GridState;
                if (grid != null)
                {
                    if (grid.SelectedRows.Count > 0)
                    {
                        foreach (GridState.GridRow row in grid.SelectedRows)
                        {
                            foreach (GridState.GridCell cell in row.Cells)
                            {
                                if ((cell.Column).ID != null && cell.Column.Bind.CompareTo("Fee.ApplicationFeeKey") == 0)
                                {
                                    // Int32.Parse throws FormatException for a non-numeric cell
                                    // value, and the exception leaves this method.
                                    int iFeeKey = Int32.Parse(cell.Value.ToString());
                                    if (iFeeKey > 1)
                                    {
                                        IFee fee = (IFee)this.CompList.GetByID(m_Fee);
                                        if (fee != null)
                                        {
                                            // Clear runs before the key is set so no field from a
                                            // previously selected fee survives a partial load.
                                            fee.Clear();
                                            fee.ApplicationFeeKey = iFeeKey;
                                            res = fee.LoadByKey();
                                            // The working total starts equal to TotalCharged until
                                            // CalculateTotalAmount replaces it after a quantity or
                                            // value edit.
                                            fee.TotalAmount = fee.TotalCharged;
                                        }
                                        IFee fee_old = (IFee)this.CompList.GetByID(m_OldFee);
                                        // Copying after the reload makes the snapshot match the
                                        // stored fee before any edits on the detail page.
                                        if (fee_old != null)
                                            fee_old.CopyFrom(fee);
                                    }
                                    else
                                    {
                                        OpenMessageBox("Invalid Application Fee Key");
                                        res = Result.NoDataFound;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("There is no fee selected");
                        res = Result.NoDataFound;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Asks the application for its unpaid building fees and adds only those the user may
        /// adjust to the m_UnpaindFees collection. An application key of 1 or less loads nothing
        /// and returns success. The collection is appended to here, not cleared.
        /// </summary>
        private Result LoadUnPaidFees()
        {
            Result res = Result.Success;

            IBuildingApplication application = (IBuildingApplication)CompList.GetByID(m_Bldg);
            IFeeCollection fees = (IFeeCollection)CompList.GetByID(m_UnpaindFees);
            if (application != null && application.Application.ApplicationKey > 1)
            {
                IFeeCollection unPaidFees;
                res = application.Application.GetUnpaidFees(out unPaidFees, Welririx.CDR.CDRProductFamily.Building);

                if (unPaidFees != null)
                {
                    foreach (IFee thisFee in unPaidFees)
                    {
                        // The privilege hierarchy:
                        // CDR>Building>Application Types>>> 
                        // Building Permit>Fees>{fee type code}>Adjust Fees>Status>{current application status code}
                        // The filed ApplicationStatus.BuildingApplicationStatus.Code here is the CURRENT APP STATUS, 
                        // NOT THE RESULT STATUS (MIGHT BE DIFFERENT DEPEND ON WHETHER CurrentStatus = ResultStatus on this fee type)
                        string sFeeAppCode =
                            string.Format("{0} - {1}", thisFee.FeeTypeVersion.FeeType.FeeCode, thisFee.FeeTypeVersion.FeeType.FeeDescription);
                        String[] sPrivNode =
                        { 
                            "CDR", 
                            "Building", 
                            "Application Types",
                            application.ApplicationType.ApplicationType,
                            m_Fee,
                            sFeeAppCode,
                            "Adjust Fees"     
                        };

                        // The status path ends in the application's current status code, so the
                        // same fee can be adjustable in one status and hidden from the grid in
                        // another.
                        string[] sPrivNodeAccess =
                        {
                            "CDR",
                            "Building",
                            "Status Codes",
                            m_Fee,
                            "Adjust Fees",
                            "Status",
                            application.BuildingApplicationStatus.Code     
                        };

                        // Both paths must grant access; a denial on either drops the fee from the
                        // grid.
                        bool bAppPrivilege = CurrentUser.HasAccess(sPrivNode) &&
                            CurrentUser.HasAccess(sPrivNodeAccess);

                        if (bAppPrivilege)
                        {
                            fees.Add(thisFee);
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Sets TotalAmount to Value times Quantity rounded to two decimals, or to zero when either
        /// is zero. Example: Value 12.50 and Quantity 3 give 37.50; a product of 10.125 becomes
        /// 10.12, since Decimal.Round without a mode rounds halves to the even digit.
        /// </summary>
        private void CalculateTotalAmount()
        {
            IFee fee = (IFee)CompList.GetByID(m_Fee);
            if (fee != null)
            {
                if (fee.Value != (decimal)0.00 && fee.Quantity != 0)
                {
                    fee.TotalAmount = fee.Value * (decimal)fee.Quantity;
                    fee.TotalAmount = Decimal.Round(fee.TotalAmount, 2);
                }
                else
                {
                    fee.TotalAmount = (decimal)0.00;
                }
            }
        }

        /// <summary>
        /// Discards unsaved adjustments by reloading the fee from storage while keeping the
        /// comments, the lien flag and the waive selection, which are captured before the reload
        /// and written back after it. The budget child applets are reloaded with the restored keys,
        /// and the reason box, plus the adjustment type and description boxes under the billing
        /// license, are emptied.
        /// </summary>
        private Result ResetFeeAdjustmentArea(IFee fee)
        {
            Result res = Result.Success;

            bool isBillLiened = fee.IsBillLiened;
            string comments = fee.Comments;
            String selectString = GetControlValueContaining<string>("ddbWaive");
         
            // Get the original Fee information
            res = fee.LoadByKey();

            fee.Comments = comments;
            fee.IsBillLiened = isBillLiened;

            VisualDelegate del = ChildDelegates.Cast<VisualDelegate>().FirstOrDefault(x => x.Bind == "Fee.BudgetNumber.BudgetNumberKey");
            // Each budget child applet is refreshed only when a delegate bound to that budget key
            // exists.
            if (del != null)
                res += CallChildApplet(del, "LoadBudget", fee.BudgetNumber.BudgetNumberKey);
            del = ChildDelegates.Cast<VisualDelegate>().FirstOrDefault(x => x.Bind == "Fee.SourceBudgetNumber.BudgetNumberKey");
            if (del != null)
                res += CallChildApplet(del, "LoadBudget", fee.SourceBudgetNumber.BudgetNumberKey);

            res += SetControlValueContaining("ddbWaive", selectString);
            res += SetControlValueContaining("cbLien", isBillLiened);
            if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
            {
                res += SetControlValueContaining("ebAdjustmentType", "");
                res += SetControlValueContaining("ebAdjustmentDesc", "");
            }
            res += SetControlValueContaining("ebAdjustmentReason", "");

            return res;
        }

        /// <summary>
        /// Computes three permissions and drives the page controls from them. Editing needs the
        /// adjust-fee privilege on both the fee-type and status paths plus a fee that is open,
        /// waived or flagged waived; waiving needs a waivable fee, both waive paths and the same
        /// status test; hiding needs both hide paths. With the adjust box unchecked, the fee is
        /// first reset to stored values, and a failed reset returns immediately.
        /// </summary>
        public Result EnableEditableFields()
        {
            Result res = Result.Success;

            bool bAdjust = GetControlValueContaining<bool>("cbAjustFee");
            bool bEditablePrivilege = false;
            bool bAppPrivilege = false;
            bool bWaivePrivilege = false;
            bool bHidePrivilege = true;

            // Get Privilege info
            IBuildingApplication application = (IBuildingApplication)CompList.GetByID(m_Bldg);
            IFee fee = (IFee)CompList.GetByID(m_Fee);

            if (!bAdjust)
            {
                res = ResetFeeAdjustmentArea(fee);
                if (!res.IsSuccess)
                    return res;
            }

            // The first privilege hierarchy:
            // CDR>Building>Application Types>>> 
            // Building Permit>Fees>{fee type code}>Adjust Fees>Status>{current application status code}
            // The filed ApplicationStatus.BuildingApplicationStatus.Code here is the CURRENT APP STATUS, 
            // NOT THE RESULT STATUS (MIGHT BE DIFFERENT DEPEND ON WHETHER CurrentStatus = ResultStatus on this fee type)
            string sFeeAppCode =
                        string.Format("{0} - {1}", fee.FeeTypeVersion.FeeType.FeeCode, fee.FeeTypeVersion.FeeType.FeeDescription);
            String[] sPrivNode =
                        { 
                            "CDR", 
                            "Building", 
                            "Application Types",
                            application.ApplicationType.ApplicationType,
                            m_Fee,
                            sFeeAppCode,
                            "Adjust Fees"     
                        };

            String[] sPrivNodeAccess =
                        { 
                            "CDR", 
                            "Building",
                            "Status Codes",
                            m_Fee,
                            "Adjust Fees",
                            "Status",
                            application.BuildingApplicationStatus.Code     
                        };

            // These are the same two paths LoadUnPaidFees checks, so a fee shown in the grid
            // passes this part.
            bAppPrivilege = this.CurrentUser.HasAccess(sPrivNode) &&
                            this.CurrentUser.HasAccess(sPrivNodeAccess);

            // The second privilege hierarchy:
            // CDR>Building>Application Types>>>Building Permit>View Application>View Fees>Waive Fees
            // AND Status>Building Permit>View Application>View Fees>Waive Fees>CurrentApplicationStatus
            // The filed ApplicationStatus.BuildingApplicationStatus.Code here is the CURRENT APP STATUS, 
            // NOT THE RESULT STATUS (MIGHT BE DIFFERENT DEPEND ON WHETHER CurrentStatus = ResultStatus on this fee type)
            String[] sWavePrivNode =
                        { 
                            "CDR", 
                            "Building", 
                            "Application Types",
                            application.ApplicationType.ApplicationType,
                            "Application",
                            "View Application",
                            "View Fees",
                            "Waive Fees"        
                        };
            String[] sWavePrivNodeAccess =
                        {
                            "CDR",
                            "Building",
                            "Status Codes",
                            "Application",
                            "View Application",
                            "View Fees",
                            "Waive Fees",
                            "Status",
                            application.BuildingApplicationStatus.Code     
                        };

            // IsWaived is accepted alongside the OPEN and WAIVED statuses so a fee waived earlier
            // in this session can still be changed back.
            bWaivePrivilege = fee.IsWaivable && this.CurrentUser.HasAccess(sWavePrivNode) &&
                            this.CurrentUser.HasAccess(sWavePrivNodeAccess)
                            && (fee.FeeStatus == FeeStatus.OPEN || FeeStatus.WAIVED == fee.FeeStatus || fee.IsWaived);

            // The third privilege hierarchy:
            // CDR>Building>Application Types>>>Building Permit>View Application>View Fees>Hide Fees
            // AND Status>Building Permit>View Application>View Fees>Hide Fees>CurrentApplicationStatus
            // (we dont want to check IsHiddenInApplication == 'Y', as the record may be just getting waived+hidden in the current session)
            // The filed ApplicationStatus.BuildingApplicationStatus.Code here is the CURRENT APP STATUS, 
            // NOT THE RESULT STATUS (MIGHT BE DIFFERENT DEPEND ON WHETHER CurrentStatus = ResultStatus on this fee type)
            String[] sHidePrivNode =
                        { 
                            "CDR", 
                            "Building", 
                            "Application Types",
                            application.ApplicationType.ApplicationType,
                            "Application",
                            "View Application",
                            "View Fees",
                            "Hide Fees"        
                        };
            String[] sHidePrivNodeAccess =
                        { 
                            "CDR",
                            "Building",
                            "Status Codes",
                            "Application",
                            "View Application",
                            "View Fees",
                            "Hide Fees",
                            "Status",
                            application.BuildingApplicationStatus.Code     
                        };

            // Hiding depends only on the two hide paths, not on the fee's current hidden flag.
            bHidePrivilege = this.CurrentUser.HasAccess(sHidePrivNode) &&
                            this.CurrentUser.HasAccess(sHidePrivNodeAccess);
            if (bAppPrivilege)
            {
                if (fee.FeeStatus == FeeStatus.OPEN || FeeStatus.WAIVED == fee.FeeStatus || fee.IsWaived)
                {
                    bEditablePrivilege = true;
                }
            }

            // Save stays enabled when the user can either edit or waive. Example: waive privilege
            // without edit privilege leaves Save and the waive list enabled while quantity, value
            // and budgets stay locked.
            res += Page.AddCommand(new CmdSetInternalButtonDisabled("nbbtnSave", !bEditablePrivilege && !bWaivePrivilege));
            // Amounts and budgets need both edit privilege and the adjust box; lien and comments
            // need only edit privilege, and the reason box only the adjust box.
            res += EnableControl("ebQtyDecVal", bEditablePrivilege && bAdjust);
            res += EnableControl("ebValueDecVal", bEditablePrivilege && bAdjust);
            res += EnableControl(BudgetId, bEditablePrivilege && bAdjust);
            res += EnableControl(SourceBudgetId, bEditablePrivilege && bAdjust);
            res += EnableControl("cbLien", bEditablePrivilege);
            res += EnableControl("ebComments", bEditablePrivilege);
            res += EnableControl("ebAdjustmentReason", bAdjust);

            if (this.CurrentUser.HasPurchasedServerLicense("CDR Billing"))
            {
                res += EnableControl("ebAdjustmentType", bEditablePrivilege && bAdjust);
            }
            res += EnableControl("ddbWaive", bWaivePrivilege);

            // Don't let the user check the adjust box until it has been determined editable privilege
            res += EnableControl("cbAjustFee", bAppPrivilege && bEditablePrivilege);
            // Without hide privilege the WaiveHide entry is removed by its display text, found by
            // scanning for the item whose value is WaiveHide; when no such item exists no command
            // is sent.
            if (!bHidePrivilege)
            {
                // Remove the 'WaiveHide' option from the drop-down list.
                DropDownBox ddbWaive = FindControl<DropDownBox>(GetDecoratedName("ddbWaive"));
                if (ddbWaive != null)
                {
                    string sWaiveOption = "";
                    foreach (DropDownItem ddi in ddbWaive.Items)
                    {
                        if (ddi.Value == "WaiveHide")
                        {
                            sWaiveOption = ddi.Text;
                        }
                    }

                    if (sWaiveOption.Length > 0)
                    {
                        Page.AddCommand(new CmdRemoveDropDownSelection(GetDecoratedName("ddbWaive"), sWaiveOption));
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Maps the drop-down value onto the fee flags: Waive sets waived and not hidden, WaiveHide
        /// sets both, and any other value, None included, clears both. It always returns success,
        /// so in OnSave it never blocks ModifyFee.
        /// </summary>
        public Result OnWaivedDropDownSelectionChanged()
        {
            Result res = Result.Success;

            IFee fee = (IFee)CompList.GetByID(m_Fee);
            if (fee != null)
            {
                String sWaived = GetControlValue("ddbWaive").ToString();
                switch (sWaived)
                {
                    case "Waive":
                        fee.IsWaived = true;
                        fee.IsHiddenInApplication = false;
                        break;
                    case "WaiveHide":
                        fee.IsWaived = true;
                        fee.IsHiddenInApplication = true;
                        break;
                    default:
                        fee.IsWaived = false;
                        fee.IsHiddenInApplication = false;
                        break;
                }
            }

            return res;
        }
        #endregion
    }
}
