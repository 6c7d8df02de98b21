<%@ Control Inherits="System.Web.UI.UserControl" %>
<wx:Label id="lbCardAmt" runat="server" Bind="FeePayment.PaymentAmount"/>
<wx:Label id="lbCardType" runat="server" Bind="FeePayment.CardType"/>
<wx:Label id="lbCardNumber" runat="server" Bind="FeePayment.CardNumber"/>
<wx:Label id="lbAmtConfirmed" runat="server" Bind="FeePayment.AmountConfirmed"/>
