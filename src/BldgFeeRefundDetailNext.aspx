<%@ Page Inherits="Welririx.CDR.Building.BldgFeeRefundDetailNext" %>
<wx:GroupBox id="gbFeeRefund" runat="server">
	<wx:EditBox id="ebFeeDescription" runat="server" Bind="Fee.FeeDescription"/>
	<wx:EditBox id="ebFeeAmount" runat="server"/>
	<wx:EditBox id="ebRefundAmount" runat="server" Bind="Fee.TotalAmount"/>
	<wx:EditBox id="ebAdjReason" runat="server" Bind="FeeTransaction.AdjustmentReason"/>
	<wx:EditBox id="ebAuth" runat="server" Bind="FeeTransaction.Authorization"/>
	<wx:EditBox id="ebComments" runat="server" Bind="FeeTransaction.Comments"/>
</wx:GroupBox>
<wx:NavigationBar id="nbFeeRefund" runat="server">
	<wx:Button id="btnPrevious" runat="server" Text="Previous" Predefined="Previous" Event="OnFeeRefundPrevious"/>
	<wx:Button id="btnNext" runat="server" Text="Next" Predefined="Next" Event="OnFeeRefundDetailNext"/>
</wx:NavigationBar>
