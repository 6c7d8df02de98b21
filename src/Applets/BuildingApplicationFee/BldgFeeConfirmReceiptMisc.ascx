<%@ Control Inherits="System.Web.UI.UserControl" %>
<wx:Label id="lbMiscAmt" runat="server" Bind="FeePayment.PaymentAmount"/>
<wx:Label id="lbMiscComments" runat="server" Bind="FeePayment.Comments"/>
<wx:Label id="lbAmtConfirmed" runat="server" Bind="FeePayment.AmountConfirmed"/>
