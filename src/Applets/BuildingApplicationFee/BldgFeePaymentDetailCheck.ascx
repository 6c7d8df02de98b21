<%@ Control Inherits="System.Web.UI.UserControl" %>
<wx:EditBox id="ebCheckNumber" runat="server" Bind="FeePayment.CheckNumber"/>
<wx:EditBox id="ebCheckIssuingBank" runat="server" Bind="FeePayment.CheckIssuingBank"/>
<wx:EditBox id="ebCheckAccountholderName" runat="server" Bind="FeePayment.CheckAccountholderName"/>
<wx:EditBox id="ebCheckwriterID" runat="server" Bind="FeePayment.CheckwriterID"/>
