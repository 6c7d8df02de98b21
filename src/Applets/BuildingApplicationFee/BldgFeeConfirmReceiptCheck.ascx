<%@ Control Inherits="System.Web.UI.UserControl" %>
<wx:Label id="lbCheckAmt" runat="server" Bind="FeePayment.PaymentAmount"/>
<wx:Label id="lbCheckNumber" runat="server" Bind="FeePayment.CheckNumber"/>
<wx:Label id="lbAmtConfirmed" runat="server" Bind="FeePayment.AmountConfirmed"/>
