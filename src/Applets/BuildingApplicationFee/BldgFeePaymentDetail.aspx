<%@ Page Inherits="Welririx.UI.Web.Controls.Page" Title="Fee Payment" %>
<wx:GroupBox id="gbPayment" runat="server">
	<wx:DropDownBox id="ddbPaymentMethod" runat="server" Bind="FeePayment.PaymentMethod" Event="OnPaymentMethodSelect">
		<wx:DropDownItem Value="Cash" Text="Cash"/>
		<wx:DropDownItem Value="Check" Text="Check"/>
		<wx:DropDownItem Value="CreditCard" Text="Credit Card"/>
		<wx:DropDownItem Value="DebitCard" Text="Debit Card"/>
		<wx:DropDownItem Value="Escrow" Text="Escrow"/>
		<wx:DropDownItem Value="Miscellaneous" Text="Miscellaneous"/>
	</wx:DropDownBox>
	<wx:EditBox id="ebPaymentAmount" runat="server" Bind="FeePayment.PaymentAmount"/>
	<wx:EditBox id="ebPaymentDate" runat="server" Bind="FeePayment.PaymentDateTime"/>
	<wx:UserControlContainer id="uccFeePaymentSwap" runat="server"/>
</wx:GroupBox>
<wx:NavigationBar id="nbFeePaymentDetail" runat="server">
	<wx:Button id="btnSave" runat="server" Text="Save" Predefined="Save" Event="OnFeePaymentDetailSave"/>
	<wx:Button id="btnClose" runat="server" Text="Close" Predefined="Close" Event="OnFeePaymentDetailClose"/>
</wx:NavigationBar>
