<%@ Page Inherits="Welririx.CDR.Building.BldgFeeRefundGrid" Title="Fee Refund" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebApNumber" runat="server" Bind="BuildingApplication.ApplicationNumber"/>
	<wx:EditBox id="ebApplicationType" runat="server" Bind="BuildingApplication.ApplicationType.ApplicationType"/>
</wx:GroupBox>
<wx:Grid id="gFeeRefundGrid" runat="server">
	<wx:GridColumn id="gcApplicationFeeKey" Bind="Fee.ApplicationFeeKey"/>
	<wx:GridColumn id="gcFeeDescription" Bind="Fee.FeeDescription"/>
	<wx:GridColumn id="gcTotalAmount" Bind="Fee.TotalAmount"/>
	<wx:GridColumn id="gcPaidAmount" Bind="Fee.TotalPaidAmount"/>
</wx:Grid>
<wx:NavigationBar id="nbBldgFeeRefund" runat="server">
	<wx:Button id="btnNext" runat="server" Text="Next" Predefined="Next" Event="OnFeeRefundGridNext"/>
</wx:NavigationBar>
