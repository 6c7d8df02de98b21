<%@ Page Inherits="Welririx.CDR.Building.BldgAdjustFeeDetail" %>
<wx:GroupBox id="gbFeeRefund" runat="server">
	<wx:EditBox id="ebFeeDescription" runat="server" Bind="Fee.FeeDescription"/>
	<wx:CheckBox id="cbAjustFee" runat="server" Event="EnableEditableFields"/>
	<wx:EditBox id="ebQtyDecVal" runat="server" Bind="Fee.Quantity" Event="OnQtyChange"/>
	<wx:EditBox id="ebValueDecVal" runat="server" Bind="Fee.Value" Event="OnValueChange"/>
	<wx:EditBox id="ebFeeAmount" runat="server" Bind="Fee.TotalAmount" Enabled="false"/>
	<wx:DropDownBox id="ddbWaive" runat="server" Event="OnWaivedDropDownSelectionChanged">
		<wx:DropDownItem Value="None" Text="None"/>
		<wx:DropDownItem Value="Waive" Text="Waive"/>
		<wx:DropDownItem Value="WaiveHide" Text="Waive and Hide"/>
	</wx:DropDownBox>
	<wx:CheckBox id="cbLien" runat="server" Bind="Fee.IsBillLiened"/>
	<wx:HTMLComments id="ebComments" runat="server" Bind="Fee.Comments"/>
	<wx:EditBox id="ebAdjustmentReason" runat="server"/>
</wx:GroupBox>
<wx:NavigationBar id="nbAdjustFee" runat="server">
	<wx:Button id="nbbtnSave" runat="server" Text="Save" Event="OnSave"/>
</wx:NavigationBar>
