<%@ Control Inherits="System.Web.UI.UserControl" %>
<wx:EditBox id="ebCheckAmt" runat="server" Bind="FeePayment.PaymentAmount"/>
<wx:EditBox id="ebCheckNumber" runat="server" Bind="FeePayment.CheckNumber"/>
<wx:EditBox id="ebCheckIssuingBank" runat="server" Bind="FeePayment.CheckIssuingBank"/>
<wx:EditBox id="ebAmtConfirmed" runat="server" Bind="FeePayment.AmountConfirmed"/>
<wx:EditBox id="ebConfirmAmt" runat="server" ValueType="Decimal"/>
