<%@ Control Inherits="System.Web.UI.UserControl" %>
<wx:Label id="lbCashAmt" runat="server" Bind="FeePayment.PaymentAmount"/>
<wx:Label id="lbAmtConfirmed" runat="server" Bind="FeePayment.AmountConfirmed"/>
