<%@ Page Inherits="Welririx.UI.Web.Controls.Page" Title="Create Fee" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebFeeGroup" runat="server" Event="OnFeeGroupPopup"/>
	<wx:EditBox id="ebFeeCode" runat="server" Bind="Fee.FeeCode" Event="OnFeeTextChange"/>
	<wx:EditBox id="ebFeeDescription" runat="server" Bind="Fee.FeeDescription" Event="OnFeeDescPopup"/>
	<wx:EditBox id="ebValueDecVal" runat="server" Bind="Fee.Value" Event="OnValueChange"/>
	<wx:EditBox id="ebQtyDecVal" runat="server" Bind="Fee.Quantity" Event="OnQtyChange"/>
	<wx:EditBox id="ebFeeAmount" runat="server" Bind="Fee.TotalAmount"/>
	<wx:DropDownBox id="ddbWaive" runat="server" Enabled="false" Event="OnWaivedDropDownSelectionChanged">
		<wx:DropDownItem Value="None" Text="None"/>
		<wx:DropDownItem Value="Waive" Text="Waive"/>
		<wx:DropDownItem Value="WaiveHide" Text="Waive and Hide"/>
	</wx:DropDownBox>
	<wx:CheckBox id="cbWaived" runat="server" Event="OnWaivedCheckboxChange"/>
	<wx:HTMLComments id="hcComments" runat="server" Bind="Fee.Comments"/>
</wx:GroupBox>
<wx:NavigationBar id="nbBldgFeeCreate" runat="server">
	<wx:Button id="btnSave" runat="server" Text="Save" Predefined="Save" Event="OnBldgFeeCreate"/>
	<wx:Button id="btnSaveClose" runat="server" Text="Save and Close" Event="OnSaveAndClose"/>
	<wx:Button id="btnClose" runat="server" Text="Close" Predefined="Close" Event="CloseBldgFeeCreateWindow"/>
</wx:NavigationBar>
