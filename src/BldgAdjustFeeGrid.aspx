<%@ Page Inherits="Welririx.CDR.Building.BldgAdjustFeeGrid" Title="Adjust Fee" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebApNumber" runat="server" Bind="BuildingApplication.ApplicationNumber"/>
	<wx:EditBox id="ebApplicationType" runat="server" Bind="BuildingApplication.ApplicationType.ApplicationType"/>
</wx:GroupBox>
<wx:Grid id="gAdjustFeeGrid" runat="server" Bind="UnpaidFees">
	<wx:GridColumn id="gcApplicationFeeKey" Bind="Fee.ApplicationFeeKey"/>
	<wx:GridColumn id="gcFeeCode" Bind="Fee.FeeTypeVersion.FeeType.FeeCode"/>
	<wx:GridColumn id="gcFeeDescription" Bind="Fee.FeeDescription"/>
	<wx:GridColumn id="gcTotalAmount" Bind="Fee.TotalAmount"/>
</wx:Grid>
<wx:NavigationBar id="nbBldgAdjustFee" runat="server">
	<wx:Button id="btnNext" runat="server" Text="Next" Predefined="Next" Event="OnAdjustFeeGridNext"/>
</wx:NavigationBar>
