<%@ Page Inherits="Welririx.UI.Web.Controls.Page" Title="Fee Payment Receipt" %>
<wx:GroupBox id="gbInfo" runat="server">
	<wx:Label id="lbCustomer" runat="server"/>
	<wx:Label id="lbAddr" runat="server"/>
	<wx:EditBox id="ebPaymentMethod" runat="server" Bind="FeePayment.PaymentMethod"/>
	<wx:UserControlContainer id="uccFeePaymentSwap" runat="server"/>
</wx:GroupBox>
<wx:Grid id="gFeesPaid" runat="server">
	<wx:GridColumn id="gcFeeKey"/>
	<wx:GridColumn id="gcFeeDesc"/>
	<wx:GridColumn id="gcBudgetNo"/>
	<wx:GridColumn id="gcPaymentAmt"/>
</wx:Grid>
<wx:NavigationBar id="nbBldgFeeConfirmReceipt" runat="server">
	<wx:Button id="btnClose" runat="server" Text="Close" Event="OnFeeConfirmClose"/>
</wx:NavigationBar>
