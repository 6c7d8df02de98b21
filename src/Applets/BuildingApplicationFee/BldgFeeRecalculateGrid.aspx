<%@ Page Inherits="Welririx.UI.Web.Controls.Page" Title="Recalculate Fees" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebApNumber" runat="server" Bind="BuildingApplication.ApplicationNumber"/>
	<wx:EditBox id="ebApplicationType" runat="server" Bind="BuildingApplication.ApplicationType.ApplicationType"/>
</wx:GroupBox>
<wx:Grid id="gFeeRecalcGrid" runat="server">
	<wx:GridColumn id="gcApplicationFeeKey" Bind="Fee.ApplicationFeeKey"/>
	<wx:GridColumn id="gcFeeDescription" Bind="Fee.FeeDescription"/>
	<wx:GridColumn id="gcQuantity" Bind="Fee.Quantity"/>
	<wx:GridColumn id="gcValue" Bind="Fee.Value"/>
	<wx:GridColumn id="gcTotalAmount" Bind="Fee.TotalAmount"/>
</wx:Grid>
<wx:NavigationBar id="nbBldgFeeRecalc" runat="server">
	<wx:Button id="btnRecalculate" runat="server" Text="Recalculate" Event="OnFeeRecalculate"/>
	<wx:Button id="btnClose" runat="server" Text="Close" Event="OnFeeRecalcClose"/>
</wx:NavigationBar>
