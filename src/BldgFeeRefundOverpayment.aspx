<%@ Page Inherits="Welririx.CDR.Building.BldgFeeRefundOverpayment" Title="Refund Overpayment" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebOverpaymentAmt" runat="server" Bind="BuildingApplication.Application.TotalOverpayments"/>
	<wx:EditBox id="ebRefundAmt" runat="server" Bind="FeeTransaction.Amount"/>
	<wx:EditBox id="ebAdjReason" runat="server" Bind="FeeTransaction.AdjustmentReason"/>
	<wx:EditBox id="ebAuth" runat="server" Bind="FeeTransaction.Authorization"/>
	<wx:EditBox id="ebComments" runat="server" Bind="FeeTransaction.Comments"/>
</wx:GroupBox>
<wx:NavigationBar id="nbBldgRefundOverpaymentDetail" runat="server">
	<wx:Button id="btnPrevious" runat="server" Text="Previous" Predefined="Previous" Event="OnFeeRefundPrevious"/>
	<wx:Button id="btnNext" runat="server" Text="Next" Predefined="Next" Event="OnFeeRefundDetailOverpaymentNext"/>
	<wx:Button id="btnRefund" runat="server" Text="Refund" Event="OnFeeRefundDetailOverpaymentNext"/>
</wx:NavigationBar>
