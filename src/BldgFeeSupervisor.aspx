<%@ Page Inherits="Welririx.CDR.Building.BldgFeeSupervisor" %>
<wx:GroupBox id="gbFeeSupervisor" runat="server">
	<wx:Grid id="gEscrowAccount" runat="server" Bind="EscrowAccountCollection">
		<wx:GridColumn id="gcAccountNumber" Bind="AccountNumber"/>
		<wx:GridColumn id="gcAccountBalance" Bind="AccountBalance"/>
		<wx:GridColumn id="gcAvailableBalance" Bind="AvailableBalance"/>
	</wx:Grid>
	<wx:EditBox id="ebUserName" runat="server" Bind="SupervisorApproval.Supervisor.UserName" Required="true"/>
	<wx:EditBox id="ebPassword" runat="server" Required="true"/>
</wx:GroupBox>
<wx:GroupBox id="gbComments" runat="server">
	<wx:HTMLComments id="HTMLSupervisorComments" runat="server"/>
</wx:GroupBox>
<wx:NavigationBar id="nbFeeSupervisor" runat="server">
	<wx:Button id="btnOk" runat="server" Text="OK" Predefined="Ok" Event="OnApproval"/>
	<wx:Button id="btnCancel" runat="server" Text="Cancel" Predefined="Cancel" Event="OnPayFeeConfirmCancel"/>
</wx:NavigationBar>
