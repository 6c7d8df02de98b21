<%@ Page Inherits="Welririx.UI.Web.Controls.Page" Title="Void Fee Payment" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebApNumber" runat="server" Bind="BuildingApplication.ApplicationNumber"/>
	<wx:EditBox id="ebApplicationType" runat="server" Bind="BuildingApplication.ApplicationType.ApplicationType"/>
</wx:GroupBox>
<wx:Grid id="gFeeVoidGrid" runat="server">
	<wx:GridColumn id="gcPaymentKey" Bind="FeePayment.PaymentKey"/>
	<wx:GridColumn id="gcPaymentMethod" Bind="FeePayment.PaymentMethod"/>
	<wx:GridColumn id="gcPaymentDate" Bind="FeePayment.PaymentDateTime"/>
	<wx:GridColumn id="gcPaymentAmt" Bind="FeePayment.PaymentAmount"/>
</wx:Grid>
<wx:NavigationBar id="nbBldgFeeVoid" runat="server">
	<wx:Button id="btnVoid" runat="server" Text="Void" Event="OnFeeVoidPayment"/>
	<wx:Button id="btnClose" runat="server" Text="Close" Event="OnFeeVoidClose"/>
</wx:NavigationBar>
