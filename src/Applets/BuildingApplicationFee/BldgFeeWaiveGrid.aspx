<%@ Page Inherits="Welririx.UI.Web.Controls.Page" Title="Waive Fees" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebApNumber" runat="server" Bind="BuildingApplication.ApplicationNumber"/>
	<wx:EditBox id="ebApplicationType" runat="server" Bind="BuildingApplication.ApplicationType.ApplicationType"/>
</wx:GroupBox>
<wx:Grid id="gFeeWaiveGrid" runat="server" Event="OnFeeSelect">
	<wx:GridColumn id="gcApplicationFeeKey" Bind="Fee.ApplicationFeeKey"/>
	<wx:GridColumn id="gcFeeDescription" Bind="Fee.FeeDescription"/>
	<wx:GridColumn id="gcTotalAmount" Bind="Fee.TotalAmount"/>
</wx:Grid>
<wx:EditBox id="ebTotalSelectedFees" runat="server"/>
<wx:EditBox id="ebWaiveComment" runat="server"/>
<wx:CheckBox id="cbHideInApplication" runat="server"/>
<wx:NavigationBar id="nbBldgFeeWaive" runat="server">
	<wx:Button id="btnWaive" runat="server" Text="Waive" Event="OnFeeWaive"/>
	<wx:Button id="btnWaivePenalty" runat="server" Text="Waive Penalty" Event="OnWaiveLineItemPenalty"/>
	<wx:Button id="btnClose" runat="server" Text="Close" Event="OnFeeWaiveClose"/>
</wx:NavigationBar>
