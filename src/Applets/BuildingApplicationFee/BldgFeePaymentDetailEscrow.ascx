<%@ Control Inherits="System.Web.UI.UserControl" %>
<wx:Grid id="gEscrowAccount" runat="server" Bind="EscrowAccountCollection">
	<wx:GridColumn id="gcAccountNumber" Bind="AccountNumber"/>
	<wx:GridColumn id="gcAccountBalance" Bind="AccountBalance"/>
	<wx:GridColumn id="gcMinimumBalance" Bind="MinimumAccountBalanceValue"/>
	<wx:GridColumn id="gcAvailableBalance" Bind="AvailableBalance"/>
</wx:Grid>
