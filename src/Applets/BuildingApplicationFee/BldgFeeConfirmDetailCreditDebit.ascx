<%@ Control Inherits="System.Web.UI.UserControl" %>
<wx:EditBox id="ebCardAmt" runat="server" Bind="FeePayment.PaymentAmount"/>
<wx:EditBox id="ebCardType" runat="server" Bind="FeePayment.CardType"/>
<wx:EditBox id="ebCardNumber" runat="server" Bind="FeePayment.CardNumber"/>
<wx:EditBox id="ebAmtConfirmed" runat="server" Bind="FeePayment.AmountConfirmed"/>
<wx:EditBox id="ebConfirmAmt" runat="server" ValueType="Decimal"/>
<wx:EditBox id="ebComments" runat="server" Bind="FeePayment.Comments"/>
