<%@ Page Inherits="Welririx.CDR.Building.BldgFeeTransferOverpayment" Title="Transfer Overpayment" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebApNumber" runat="server" Bind="BuildingApplication.ApplicationNumber"/>
	<wx:EditBox id="ebApplicationType" runat="server" Bind="BuildingApplication.ApplicationType.ApplicationType"/>
	<wx:EditBox id="ebOverpaymentAmt" runat="server" Bind="BuildingApplication.Application.TotalOverpayments"/>
	<wx:EditBox id="ebTransferAmt" runat="server" Bind="FeeTransaction.Amount"/>
	<wx:EditBox id="ebTransferTo" runat="server" Bind="TransTo.ApplicationNumber" Event="BldgApplicationsPopup"/>
	<wx:EditBox id="ebAdjReason" runat="server" Bind="FeeTransaction.AdjustmentReason"/>
	<wx:EditBox id="ebAuth" runat="server" Bind="FeeTransaction.Authorization"/>
	<wx:EditBox id="ebComments" runat="server" Bind="FeeTransaction.Comments"/>
</wx:GroupBox>
<wx:NavigationBar id="nbBldgFeeTransfer" runat="server">
	<wx:Button id="btnTransfer" runat="server" Text="Transfer" Event="OnFeeTransferOverpayment"/>
</wx:NavigationBar>
