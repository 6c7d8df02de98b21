<%@ Control Inherits="System.Web.UI.UserControl" %>
<wx:EditBox id="ebCardType" runat="server" Bind="FeePayment.CardType"/>
<wx:EditBox id="ebCardNumber" runat="server" Bind="FeePayment.CardNumber"/>
<wx:EditBox id="ebCardholderName" runat="server" Bind="FeePayment.CardholderName"/>
<wx:EditBox id="ebCardExpirationDate" runat="server" Bind="FeePayment.CardExpirationDate"/>
<wx:EditBox id="ebCardBank" runat="server" Bind="FeePayment.CardBank"/>
<wx:EditBox id="ebCardAuthorization" runat="server" Bind="FeePayment.CardAuthorization"/>
