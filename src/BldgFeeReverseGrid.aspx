<%@ Page Inherits="Welririx.CDR.Building.BldgFeeReverseGrid" Title="Reverse Fee Payment" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebApNumber" runat="server" Bind="BuildingApplication.ApplicationNumber"/>
	<wx:EditBox id="ebApplicationType" runat="server" Bind="BuildingApplication.ApplicationType.ApplicationType"/>
</wx:GroupBox>
<wx:Grid id="gFeeReverseGrid" runat="server">
	<wx:GridColumn id="gcPaymentKey" Bind="FeePayment.PaymentKey"/>
	<wx:GridColumn id="gcPaymentMethod" Bind="FeePayment.PaymentMethod"/>
	<wx:GridColumn id="gcPaymentDate" Bind="FeePayment.PaymentDateTime"/>
	<wx:GridColumn id="gcPaymentAmt" Bind="FeePayment.PaymentAmount"/>
</wx:Grid>
<wx:NavigationBar id="nbBldgFeeReverseGrid" runat="server">
	<wx:Button id="btnNext" runat="server" Text="Next" Predefined="Next" Event="OnFeeReverseGridNext"/>
	<wx:Button id="btnClose" runat="server" Text="Close" Event="OnFeeReverseClose"/>
</wx:NavigationBar>
