<%@ Page Inherits="Welririx.CDR.Building.BldgFeeRefundSupervisor" %>
<wx:GroupBox id="gbFeeRefundSupervisor" runat="server">
	<wx:EditBox id="ebUserName" runat="server" Bind="SupervisorApproval.Supervisor.UserName"/>
	<wx:EditBox id="ebPassword" runat="server"/>
</wx:GroupBox>
<wx:GroupBox id="gbComments" runat="server">
	<wx:HTMLComments id="HTMLSupervisorComments" runat="server"/>
</wx:GroupBox>
<wx:NavigationBar id="nbFeeRefundSupervisor" runat="server">
	<wx:Button id="btnPrevious" runat="server" Text="Previous" Predefined="Previous" Event="OnFeeRefundPrevious"/>
	<wx:Button id="btnRefund" runat="server" Text="Refund" Event="OnFeeRefund"/>
</wx:NavigationBar>
