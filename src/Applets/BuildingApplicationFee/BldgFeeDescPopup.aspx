<%@ Page Inherits="Welririx.UI.Web.Controls.Page" Title="Fee Description" %>
<wx:UserControlContainer id="uccFeeDescPopup" runat="server" Src="BldgFeeDescPopup.ascx"/>
<wx:NavigationBar id="nbFeeDescPopup" runat="server">
	<wx:Button id="btnSelect" runat="server" Text="Select" Event="OnFeeDescSelect"/>
	<wx:Button id="btnClose" runat="server" Text="Close" Predefined="Close" Event="OnFeeDescClose"/>
</wx:NavigationBar>
