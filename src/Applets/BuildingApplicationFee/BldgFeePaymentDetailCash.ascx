<%@ Control Inherits="System.Web.UI.UserControl" %>
<wx:EditBox id="ebCashComments" runat="server" Bind="FeePayment.Comments"/>
