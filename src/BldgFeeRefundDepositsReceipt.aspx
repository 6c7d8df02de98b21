<%@ Page Inherits="Welririx.CDR.Building.BldgFeeRefundDepositsReceipt" %>
<wx:Label id="lbCustomer" runat="server"/>
<wx:Label id="lbAddr" runat="server"/>
<wx:GroupBox id="gbInfo" runat="server"/>
<wx:NavigationBar id="NBBldgFeeRefundDepositsReceipt" runat="server">
	<wx:Button id="btnClose" runat="server" Text="Close" Event="OnRefundDepositClose"/>
</wx:NavigationBar>
