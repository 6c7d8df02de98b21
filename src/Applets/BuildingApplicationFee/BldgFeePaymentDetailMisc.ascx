<%@ Control Inherits="System.Web.UI.UserControl" %>
<wx:EditBox id="ebMiscComments" runat="server" Bind="FeePayment.Comments"/>
