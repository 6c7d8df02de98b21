<%@ Page Inherits="Welririx.CDR.Building.BldgFeeConfirmDetail" %>
<wx:GroupBox id="gbPayment" runat="server">
	<wx:EditBox id="ebPaymentMethod" runat="server" Bind="FeePayment.PaymentMethod"/>
	<wx:EditBox id="ebPaymentRecdDate" runat="server" Bind="FeePayment.PaymentDateTime"/>
	<wx:UserControlContainer id="uccFeePaymentSwap" runat="server"/>
</wx:GroupBox>
<wx:NavigationBar id="nbFeePaymentConfirm" runat="server">
	<wx:Button id="btnPrevious" runat="server" Text="Previous" Predefined="Previous" Event="OnFeeConfirmPrevious"/>
	<wx:Button id="btnConfirm" runat="server" Text="Confirm" Event="OnFeePaymentConfirm"/>
	<wx:Button id="btnClose" runat="server" Text="Close" Event="OnFeeConfirmClose"/>
</wx:NavigationBar>
