<%@ Page Inherits="Welririx.CDR.Building.BldgFeeReverseDetail" Title="Reverse Fee Payment" %>
<wx:GroupBox id="gbPayment" runat="server">
	<wx:EditBox id="ebAdjReason" runat="server" Bind="FeeTransaction.AdjustmentReason"/>
	<wx:EditBox id="ebAuth" runat="server" Bind="FeeTransaction.Authorization"/>
	<wx:EditBox id="ebComments" runat="server" Bind="FeeTransaction.Comments"/>
</wx:GroupBox>
<wx:NavigationBar id="nbFeePaymentReverse" runat="server">
	<wx:Button id="btnPrevious" runat="server" Text="Previous" Predefined="Previous" Event="OnFeeReversePrevious"/>
	<wx:Button id="btnReverse" runat="server" Text="Reverse" Event="OnFeePaymentReverse"/>
	<wx:Button id="btnClose" runat="server" Text="Close" Event="OnFeeReverseClose"/>
</wx:NavigationBar>
