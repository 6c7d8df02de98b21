<%@ Page Inherits="Welririx.CDR.Building.BldgFeeClearDeposits" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebApNumber" runat="server" Bind="BuildingApplication.ApplicationNumber"/>
	<wx:EditBox id="ebApplicationType" runat="server" Bind="BuildingApplication.ApplicationType.ApplicationType"/>
</wx:GroupBox>
<wx:Grid id="gDepositAccts" runat="server" Bind="BuildingApplication.Application.Deposits">
	<wx:GridColumn id="gcApplicationFeeKey" Bind="ApplicationFeeKey"/>
	<wx:GridColumn id="gcFeeDescription" Bind="FeeDescription"/>
	<wx:GridColumn id="gcDepositAmt" Bind="TotalDepositAmount"/>
	<wx:GridColumn id="gcAmount" Bind="DepositBalance"/>
</wx:Grid>
<wx:GroupBox id="Groupbox2" runat="server">
	<wx:EditBox id="ebAdjReason" runat="server" Bind="FeeTransaction.AdjustmentReason"/>
	<wx:EditBox id="ebAuth" runat="server" Bind="FeeTransaction.Authorization"/>
	<wx:EditBox id="ebComments" runat="server" Bind="FeeTransaction.Comments"/>
	<wx:EditBox id="ebBudgetNo" runat="server" Bind="FeeTransaction.BudgetNumber"/>
</wx:GroupBox>
<wx:NavigationBar id="NBBldgFeeClearDeposits" runat="server">
	<wx:Button id="btnClear" runat="server" Text="Clear" Event="OnClearDeposits"/>
</wx:NavigationBar>
