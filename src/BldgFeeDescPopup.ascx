<%@ Control Inherits="Welririx.CDR.Building.BldgFeeDescPopup" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebFeeGroup" runat="server" Bind="FeeType.FeeGroup.Code"/>
	<wx:EditBox id="ebFeeDesc" runat="server" Bind="FeeType.FeeDescription"/>
</wx:GroupBox>
<wx:Grid id="gFeeDescription" runat="server" Event="OnFeeDescSelect">
	<wx:GridColumn id="APBLDGFEETYPEKEY" Bind="FeeType.FeeTypeKey"/>
	<wx:GridColumn id="gcFeeGroup" Bind="FeeType.FeeLibraryType.FeeGroup"/>
	<wx:GridColumn id="gcFeeCode" Bind="FeeType.FeeLibraryType.FeeCode"/>
	<wx:GridColumn id="gcFeeDescription" Bind="FeeType.FeeLibraryType.FeeDescription"/>
</wx:Grid>
