using System;
using System.Collections;
using System.Data;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.Core.ConfigurationNew;
using Welririx.Core.ConfigurationNew.Derived.CDR;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.CDR;
using Welririx.Resources;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Summary description for BuildingFeeRefundApplet.
	/// </summary>
	public class BldgFeeRefundApplet : Welririx.UI.Web.ChildVisualApplet
	{
#region Applet States
		/// <summary>
		/// These IDs key the components in CompList. SetDefaultValues registers them and every
		/// handler looks them up by the same strings.
		/// </summary>
		private const string m_Bldg = "BuildingApplication";
		private const string m_FeeTransaction	= "FeeTransaction";
		private const string m_Fee				= "Fee";
		private const string m_SupervisorApproval = "SupervisorApproval";
		private const string m_PageNav			= "PageNav";
		#endregion Applet States

		public BldgFeeRefundApplet()
		{
		}

		protected override Core.Result RetrieveStateSettings()
		{
			return base.RetrieveStateSettings();
		}

		protected override  void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
		}	
	
		/// <summary>
		/// The page stack and available refund amount live in state, so clearing them keeps a later
		/// run from reading stale navigation or a stale amount.
		/// </summary>
		protected override void CleanUpStateSettings ()
		{
			base.CleanUpStateSettings();
			ClearStateValue(m_PageNav);
			ClearStateValue("AvailRefundAmt");
		}

		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;

			try
			{		
				// A fresh navigation stack goes into state first, because AddCurrentPage and
				// GetCurrentPage read it from there.
				Stack stckPageNav = new Stack();
				if (stckPageNav != null)
				{
					this.SaveStateValue(m_PageNav, stckPageNav);
				}
				
				res = base.SetDefaultValues();

				if(CompList != null)
				{
					CompList.Clear();
				}

				CompList.Add(this.NewComponent("Welririx.CDR.Building.BuildingApplication", Context.CurrentUser), m_Bldg);

				//FeeTransaction component
				if(CompList.GetByID(m_FeeTransaction) == null)
				{
					// Each helper is created only when missing and is added only when the cast
					// succeeds. The refund handlers do nothing unless all four components are
					// present.
					IFeeTransaction txn = Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.FeeTransaction", null, CurrentUser)  as IFeeTransaction;
					if(txn != null) 
						CompList.Add(txn, m_FeeTransaction);
				}
				
				//Fee Component		
				if(CompList.GetByID(m_Fee) == null)
				{
					IFee fee = Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser) as IFee;
					if(fee != null) 
						CompList.Add(fee, m_Fee);
				}
				
				//Supervisor approval component		
				if(CompList.GetByID(m_SupervisorApproval) == null)
				{
					ISupervisorApproval sup = Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.Building.SupervisorApproval", null, CurrentUser) as ISupervisorApproval;
					if(sup != null) 
						CompList.Add(sup, m_SupervisorApproval);
				}
			}
			catch(Exception e)
			{
				this.OpenErrorBox(e);
			}
			return res;
		}

		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();

			BusObjColl.Add(new BusObjPageItem("BldgFeeRefundGrid.aspx", "Welririx.CDR.Building.BuildingApplication", m_Bldg));
			BusObjColl.Add(new BusObjPageItem("BldgFeeRefundDetail.aspx", "Welririx.CDR.Building.BuildingApplication", m_FeeTransaction));
			
			return Result.Success;
		}

		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			res += base.InitialLoad();
			
			if (res.IsSuccess)
			{			
				// The page on top of the navigation stack decides what is filled. The grid gets
				// paid fees, the detail pages prefill the amount, and the confirm page shows the
				// available amount.
				string strPage = GetCurrentPage();			
				if(strPage.CompareTo("BldgFeeRefundGrid.aspx") == 0)
				{
					//Load data
					res = LoadPaidFees();
				}
				else if ((strPage.CompareTo("BldgFeeRefundDetail.aspx") == 0)
					|| (strPage.CompareTo("BldgFeeRefundDetailNext.aspx") == 0))
				{
					//Load Fee data control on detail page		
					IFee fee = (IFee)CompList.GetByID(m_Fee);
					if (fee != null)
					{
						// The at-cost amount wins whenever it is non-zero. With 100 paid and 103
						// at cost the default is 103. With 0 at cost it is 100.
						decimal dTotalAmount = fee.TotalPaidAmount;
						if (fee.TotalPaidAtCost != (decimal).0)
							dTotalAmount = fee.TotalPaidAtCost;
						fee.TotalAmount = dTotalAmount;	//refund amount default to the original amount

						EditBox ebFeeAmount = (EditBox)FindControl("ebFeeAmount");
						if (ebFeeAmount != null)
						{					
							((TextBox)ebFeeAmount).Text = dTotalAmount.ToString();
						}
					}
				}
				else if (strPage.CompareTo("BldgFeeRefundConfirmMessage.aspx") == 0)
				{
					decimal dAvailAmount = (decimal)0.0;
					// AvailRefundAmt must already be in state, saved by GetAvailRefundBalance.
					// Unboxing a missing value throws NullReferenceException.
					dAvailAmount = (decimal)GetStateValue("AvailRefundAmt");

					TextButton tbFeeRefundConfirm = (TextButton)FindControl("tbFeeRefundConfirm");
					if (tbFeeRefundConfirm != null)
					{						
						string strMessage = @"Discount fee(s) have been applied to this fee.  $" + dAvailAmount + " can be refunded.\n  Continue?";
						((LinkButton)tbFeeRefundConfirm).Text = strMessage;
						((LinkButton)tbFeeRefundConfirm).Font.Underline = false;
					}
				}
			}	
			return res;
		}

		public override Result InitView(object objKey)
		{
			Result res = Result.Success;
			
			try
			{						
				int iPK = (int) objKey;
				IBuildingApplication bld = (IBuildingApplication) CompList.GetByID(m_Bldg);
				bld.BuildingApplicationKey = iPK;
				res = bld.LoadByKey();
				//Open the window only if the Application info is valid
				if(res.IsSuccess)
				{
					res = OpenWindow(PagePath + "/BldgFeeRefundGrid.aspx", 800, 636);
					// The grid page is pushed as the first stack entry only after the window
					// opens. GetCurrentPage depends on that entry.
					AddCurrentPage("BldgFeeRefundGrid.aspx");
				}
				
			}
			catch(Exception e)
			{
				this.OpenErrorBox(e);				
			}
			return res;
		}

		private void AddCurrentPage(string sCurrentPageUrl)
		{
			Stack stckPageNav = (Stack)GetStateValue(m_PageNav);
			if (stckPageNav != null)
			{		
				stckPageNav.Push(sCurrentPageUrl);	
			}
		}

		private string GetPreviousPage()
		{
			string sPreviousPageUrl = "";
			Stack stckPageNav = (Stack)GetStateValue(m_PageNav);
			if (stckPageNav != null)
			{	
				// Pop drops the current page and Peek returns the one below without removing it,
				// so that page becomes current again. This needs at least two entries, because
				// Stack.Peek throws InvalidOperationException when empty.
				stckPageNav.Pop();
				sPreviousPageUrl = (string)stckPageNav.Peek();
			}
			return sPreviousPageUrl;
		}

		private string GetCurrentPage()
		{
			string sCurrentPageUrl = "";
			Stack stckPageNav = (Stack)GetStateValue(m_PageNav);
			if (stckPageNav != null)
			{				
				sCurrentPageUrl = (string)stckPageNav.Peek();
			}
			return sCurrentPageUrl;
		}

		public Result OnFeeRefundConfirmOK()
		{
			// Both confirm buttons close the modal and pass the choice to CheckValid as its first
			// argument.
			return this.CloseModalView ("CheckValid", true);
		}

		public Result OnFeeRefundConfirmCancel()
		{
			return this.CloseModalView ("CheckValid", false);
		}

		public Result CheckValid(params object[] obj)
		{
			Result res = Result.Success;
			if(obj[0] != null)
			{
				if((bool)obj[0])
				{
					IBuildingApplication bld = (IBuildingApplication)CompList.GetByID(m_Bldg);
					IFeeTransaction txn = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
					IFee fee		= (IFee)CompList.GetByID(m_Fee);
					ISupervisorApproval sup = (ISupervisorApproval)CompList.GetByID(m_SupervisorApproval);

					if ((bld != null) && (txn != null) && (fee != null) && (sup != null))
					{
						txn.Application.ApplicationKey = bld.Application.ApplicationKey;
						sup.BuildingApplication	= bld;
						// The refund uses the available balance computed before the prompt,
						// replacing the amount the user entered.
						fee.TotalAmount = (decimal)GetStateValue("AvailRefundAmt");	//refund amount = the available refund amt

						res = bld.RefundFee(fee, txn, sup);
					
						if (res.IsSuccess)
						{
							this.CloseView(true);
						}
					}
				}
				else
				{					
					this.CloseView(true);
				}
			}
			return res;
		}

		public void OnFeeRefundPrevious()
		{
			string strPreviousPage = "";
			string strNewUrl = "";
			strPreviousPage = GetPreviousPage();

			if(strPreviousPage.Length > 0)
			{
				strNewUrl = PagePath + "/" + strPreviousPage;
				SetViewPage(strNewUrl);
			}
		}

		public Result OnFeeRefundGridNext()
		{
			Result res = Result.Success;
			res = GetSelectedFee();	//Get the fee to refund
			// NoDataFound is screened by code, as in the grid selection above.
			if (res.IsSuccess && res.Code != Result.NoDataFound.Code)
			{
				//To see if this fee needs supervisor approval to refund
				IFee fee = (IFee)CompList.GetByID(m_Fee);
				// Fees needing approval go through DetailNext and then to the supervisor page.
				// Other fees go straight to the detail page.
				if (NeedsApproval(fee))
				{
					SetViewPage(PagePath + "/BldgFeeRefundDetailNext.aspx");
					AddCurrentPage("BldgFeeRefundDetailNext.aspx");
				}
				else
				{
					SetViewPage(PagePath + "/BldgFeeRefundDetail.aspx");
					AddCurrentPage("BldgFeeRefundDetail.aspx");
				}
			}
			return res;
		}

		//To see if this fee requires supervisor approval on refund
		private bool NeedsApproval(IFee fee)
		{	
			// Approval is needed only for non-refundable fees. If the CDR config is missing,
			// approval stays required.
			bool bNeedsApproval = !fee.IsRefundable; //fee is not refundable, requires supervisor approval
			if (bNeedsApproval)
			{
				//check for the configuration item of whether to enforce the supervisor 
				//permission for refunding the non-refundable fee
				CDRConfig cdrConfig = (CDRConfig)ServerApplication.ConfigContext.GetConfig("CDR");
				if(cdrConfig != null)
				{
					if (!cdrConfig.RefundFeeRequiresApproval(fee.Application.CDRProductFamily))	
						bNeedsApproval = false;			
				}
			}		
			return bNeedsApproval;
		}

		public Result OnFeeRefundDetailNext()
		{
			Result res = Result.Success;

			IFee fee = (IFee)CompList.GetByID(m_Fee);
			// The control validation result is the starting point, and the amount checks below can
			// only turn it false.
			bool bValidAmount = ValidatePageControls();
			//Check to ensure valid refund amount
			if (fee.TotalPaidAtCost != (decimal)0.0)
			{
				//Paid with credit card, need to check the cost amt (amount charged including fees)
				if ((fee.TotalAmount < (decimal)0.0) || (fee.TotalAmount > fee.TotalPaidAtCost)) 
				{
					//Throw error if the amount is greater than original paid amount, or negative
					bValidAmount = false;
					SetValidationMessage("ebRefundAmount", "Invalid Refund Amount");
				}
			}
			else //checking against net amount
			{
				if ((fee.TotalAmount > fee.TotalPaidAmount) || (fee.TotalAmount < (decimal)0.0)) 
				{
					//Throw error if the amount is greater than original paid amount, or negative
					bValidAmount = false;
					SetValidationMessage("ebRefundAmount", "Invalid Refund Amount");
				}
			}
			
			if (bValidAmount)
			{
				//Go to BldgFeeRefundSupervisor.aspx Page
				SetViewPage(PagePath + "/BldgFeeRefundSupervisor.aspx");
				AddCurrentPage("BldgFeeRefundSupervisor.aspx");
			}			
			
			// Success is returned even when the amount is rejected. The page stays put and shows
			// the validation message.
			return res;
		}

		public Result OnFeeRefund()
		{
			Result res = Result.Success;
			bool bValidInput = true;

			if (ValidatePageControls())
			{
				IBuildingApplication bld = (IBuildingApplication)CompList.GetByID(m_Bldg);
				IFeeTransaction txn = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
				IFee fee		= (IFee)CompList.GetByID(m_Fee);
				ISupervisorApproval sup = (ISupervisorApproval)CompList.GetByID(m_SupervisorApproval);

				if ((bld != null) && (txn != null) && (fee != null) && (sup != null))
				{
					//a fee that requires supervisor approval cannot be refunded without a supervisor's user name
					if (NeedsApproval(fee) && ((sup.Supervisor.UserName.Length == 0) || (sup.Supervisor.UserName.CompareTo(" ") == 0)))
					{
						SetValidationMessage("ebUserName", "Supervisor user name is required");
						bValidInput = false;
					}

					//if supervisor's user name is provided
					if ((sup.Supervisor.UserName.Length > 0) && (sup.Supervisor.UserName.CompareTo(" ") != 0)) 
					{
						//Perform the available info check
						// 1) is a valid supervisor name
						// 2) if it is a valid employee with the supervisor as the Title
						// 3) if the supervisor's password is correct						
						//Load the user info based on the user name
						res = sup.Supervisor.Load();
						if (res.IsSuccess)
						{
							if (sup.Supervisor.Employee.IsSupervisor == false)
							{
								SetValidationMessage("ebUserName", "This user name does not belong to a supervisor");
								bValidInput = false;
							}
							else
							{
								//Check the password against the user's current password
								IAccessUser userVerifyPassword = Welririx.Core.ServerApplication.NewComponent("Welririx.Core.AccessControl.AccessUser", null, CurrentUser) as IAccessUser;
								if (userVerifyPassword != null)
								{
									string strPassword = "";
									strPassword = (string)GetControlValue("ebPassword");
									userVerifyPassword.UserName = sup.Supervisor.UserName;
									userVerifyPassword.Load();

									// This starts true and is set through the ref argument. The
									// call's result is added to res.
									bool bPasswordMatch = true;
									res += userVerifyPassword.ComparePassword(strPassword, ref bPasswordMatch);
									
									if (res.IsSuccess)
									{	
										if (bPasswordMatch == false)
										{
											SetValidationMessage("ebPassword", "Invalid Password");
											bValidInput = false;
										}								
									}
								}
							}						
						}		
					}
				
					// Amount and balance checks run only when the supervisor checks left both res
					// and the input valid.
					if (res.IsSuccess)
					{
						if (bValidInput)
						{
							//Check to ensure valid refund amount
							if (fee.TotalPaidAtCost != (decimal)0.0)
							{
								//Paid with credit card, need to check the cost amt (amount charged including fees)
								if ((fee.TotalAmount < (decimal)0.0) || (fee.TotalAmount > fee.TotalPaidAtCost)) 
								{
									//Throw error if the amount is greater than original paid amount, or negative
									bValidInput = false;
									SetValidationMessage("ebRefundAmount", "Invalid Refund Amount");
								}
							}
							else //checking against net amount
							{
								if ((fee.TotalAmount > fee.TotalPaidAmount) || (fee.TotalAmount < (decimal)0.0)) 
								{
									//Throw error if the amount is greater than original paid amount, or negative
									bValidInput = false;
									SetValidationMessage("ebRefundAmount", "Invalid Refund Amount");
								}
							}
							if (bValidInput)
							{
								//Make sure the amount available to be refunded is enough to refund
								//This is the total amt available - the amt reserved for discount fees
								//If the refunded amt takes into the discount amt, then user will receive
								//a prompt message to review the refund amt before committing
								bValidInput = CheckAvailRefundBalance();
							}
						}
					}
			
					if (res.IsSuccess)
					{
						if (bValidInput)
						{
							txn.Application.ApplicationKey = bld.Application.ApplicationKey;
							sup.BuildingApplication	= bld;

							res = bld.RefundFee(fee, txn, sup);
							if (res.IsSuccess)
							{
								this.CloseView(true);
							}
						}
					}
				}
			}
			return res;
		}

		private Result GetAvailRefundBalance(out decimal dmAvailRefundBal)
		{
			Result res = Result.Success;
			IFee fee		= (IFee)CompList.GetByID(m_Fee);
			dmAvailRefundBal = fee.TotalAmount;
			decimal dRefundDiscountBalance = (decimal)0.0;
			

			// The fee key goes in slot 1 and the balance is read from slot 1, so keys and balances
			// pair by index.
			decimal[] balances = new decimal[15];
			int[] keys = new int[15];
			if((balances != null) && (fee != null) && (keys != null))
			{
				keys.SetValue(fee.ApplicationFeeKey, 1);
				res = fee.Application.GetAllBalances (balances, APFeeBalanceFlags.APFB_FEEREL | APFeeBalanceFlags.APFB_REFUNDDISCOUNTAMT, keys, CDRProductFamily.CR_PRODUCT_BLDG);
				if(res.IsSuccess && balances != null) 				
				{
					//Get the reserved amount for discount fee					
					dRefundDiscountBalance = (decimal)balances.GetValue(1);
					// The returned balance is added as is. With 0 at cost, 100 paid and a balance
					// of -20, the available amount is 80.
					dmAvailRefundBal = (fee.TotalPaidAtCost != (decimal)0.0 ? fee.TotalPaidAtCost : fee.TotalPaidAmount) + dRefundDiscountBalance;
					SaveStateValue("AvailRefundAmt", dmAvailRefundBal);
				}
			}
			return res;
		}

		/// <summary>
		/// Check to ensure there is enough money available to be refunded.  
		/// This is the total amt available - the amt reserved for discount fee
		/// </summary>
		/// <returns>true if pass the refund amount check</returns>
		private bool CheckAvailRefundBalance()
		{
			bool bReturn = true;
			decimal dmAvailRefundBal = (decimal)0.0;
			IFee fee = (IFee)CompList.GetByID(m_Fee);
			if (fee != null)
			{
				//Get the available amt for refund for this fee
				Result res = GetAvailRefundBalance(out dmAvailRefundBal);

				//If the refund amt will take into the discount amt, or the available amt is unknown,
				//throws out the prompt window to ask for confirmation
				if (!res.IsSuccess || dmAvailRefundBal < fee.TotalAmount)
				{									
					// The confirm page is pushed before the popup opens, so InitialLoad sees it as
					// the current page.
					AddCurrentPage("BldgFeeRefundConfirmMessage.aspx");					
					this.OpenModalPopupWindow(this.PagePath + "/BldgFeeRefundConfirmMessage.aspx", 600, 245, "Refund Fee Confirm Message");
					
					bReturn = false;
				}
			}
			return bReturn;
		}

		private Result GetSelectedFee()
		{
			Result res = Result.Success;
			string dataGridName = "gFeeRefundGrid";
			if (dataGridName != null)
			{
				Welririx.UI.Web.Controls.GridState grdState = this.GetControlValue(dataGridName) as Welririx.UI.Web.Controls.GridState;

				if (grdState != null)
				{
					if (grdState.SelectedRows.Count > 0)
					{
						foreach(GridState.GridRow gridSelectedRow in grdState.SelectedRows)
						{
							foreach(GridState.GridCell gc in gridSelectedRow.Cells)
							{
 								if (gc.Column.ID != null && gc.Column.Bind.CompareTo("Fee.ApplicationFeeKey") == 0)
								{
									int iApFeeKey = Int32.Parse(gc.Value.ToString());
									if (iApFeeKey > 1)
									{
										IFee fee = (IFee)CompList.GetByID(m_Fee);
										if (fee != null)
										{
											// Clearing first keeps fields of a previously loaded
											// fee from carrying over. If several rows are
											// selected, the last one loaded stays.
											fee.Clear();
											fee.ApplicationFeeKey = iApFeeKey;
											res = fee.LoadByKey();	//Load an existing fee											
										}
									}
									else
									{
										this.OpenMessageBox("Invalid Application Fee Key");
										res = Result.NoDataFound;
									}
								}
							}
						}				
					}
					else
					{
						this.OpenMessageBox("There is no fee selected");
						res = Result.NoDataFound;
					}
				}
			}
			return res;
		}

		private Result LoadFeeData(DataSet dsFeeData)
		{
			Result res = Result.Success;

			string dataGridName = "gFeeRefundGrid";
			Welririx.UI.Web.Controls.Grid grd = (Welririx.UI.Web.Controls.Grid)this.FindControl(dataGridName);
			if (grd != null)
			{
				if (dsFeeData.Tables.Count > 0)
				{
					grd.AddData(dsFeeData.Tables[0]);
				}				
			}
			else
			{
				Welririx.UI.Web.Controls.GridState grdState = (Welririx.UI.Web.Controls.GridState)this.GetControlValue(dataGridName);

				if (grdState != null)
				{
					if (dsFeeData.Tables.Count > 0)
					{
						grdState.AddData(dsFeeData.Tables[0]);					
					}
				}
			}
			return res;
		}

		private Result LoadPaidFees()
		{			
			Result res=Result.Success;
			DataSet dsPaidFees;
			IBuildingApplication bld = (IBuildingApplication)CompList.GetByID(m_Bldg);
			if (bld != null)
			{
				// Keys of 1 or less skip the query and return Success with the grid left empty.
				if(bld.Application.ApplicationKey > 1)
				{
					res = bld.Application.GetPaidFees (out dsPaidFees, CDRProductFamily.CR_PRODUCT_BLDG);
					if(res.IsSuccess)
					{
						res = LoadFeeData(dsPaidFees);
					}
				}
			}
			return res;
		}
	}
}
