<%@ Page Inherits="Welririx.CDR.Building.BldgFeeRefundOverpaymentReceipt" Title="Refund Overpayment Receipt" %>
<wx:GroupBox id="gbInfo" runat="server">
	<wx:Label id="lbCustomer" runat="server"/>
	<wx:Label id="lbAddr" runat="server"/>
	<wx:Label id="lbOverpayAmt" runat="server"/>
	<wx:Label id="lbRefundAmt" runat="server"/>
	<wx:Label id="lbTransNo" runat="server"/>
	<wx:Label id="lbTransDateTime" runat="server"/>
</wx:GroupBox>
<wx:NavigationBar id="nbBldgFeeConfirmReceipt" runat="server">
	<wx:Button id="btnClose" runat="server" Text="Close" Event="OnRefundOverpaymentClose"/>
</wx:NavigationBar>
