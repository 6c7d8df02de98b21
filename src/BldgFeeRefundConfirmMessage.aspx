<%@ Page Inherits="Welririx.CDR.BldgFeeRefundConfirmMessage" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:TextButton id="tbFeeRefundConfirm" runat="server"/>
</wx:GroupBox>
<wx:NavigationBar id="NavigationBar1" runat="server">
	<wx:Button id="btnOk" runat="server" Text="OK" Predefined="Ok" Event="OnFeeRefundConfirmOK"/>
	<wx:Button id="btnCancel" runat="server" Text="Cancel" Predefined="Cancel" Event="OnFeeRefundConfirmCancel"/>
</wx:NavigationBar>
