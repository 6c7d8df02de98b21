<%@ Page Inherits="Welririx.CDR.Building.BldgFeeRefundDeposits" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebApNumber" runat="server" Bind="BuildingApplication.ApplicationNumber"/>
	<wx:EditBox id="ebApplicationType" runat="server" Bind="BuildingApplication.ApplicationType.ApplicationType"/>
</wx:GroupBox>
<wx:Grid id="gApplicants" runat="server">
	<wx:GridColumn id="gcBldgApplicantKey" Bind="ApplicantKey"/>
	<wx:GridColumn id="gcContactKey" Bind="Contact.ContactKey"/>
	<wx:GridColumn id="gcName" Bind="Name"/>
	<wx:GridColumn id="gcPrimaryApplicant" Bind="IsPrimary"/>
	<wx:GridColumn id="gcRespAccountHolder" Bind="IsResponsible"/>
</wx:Grid>
<wx:Grid id="gDepositAccts" runat="server" Bind="BuildingApplication.Application.Deposits">
	<wx:GridColumn id="gcApplicationFeeKey" Bind="ApplicationFeeKey"/>
	<wx:GridColumn id="gcFeeDescription" Bind="FeeDescription"/>
	<wx:GridColumn id="gcDepositAmt" Bind="TotalDepositAmount"/>
	<wx:GridColumn id="gcAmount" Bind="DepositBalance"/>
	<wx:GridColumn id="gcRefundAmt" Bind="RefundDepositAmount"/>
</wx:Grid>
<wx:GroupBox id="Groupbox2" runat="server">
	<wx:EditBox id="ebAdjReason" runat="server" Bind="FeeTransaction.AdjustmentReason"/>
	<wx:EditBox id="ebAuth" runat="server" Bind="FeeTransaction.Authorization"/>
	<wx:EditBox id="ebComments" runat="server" Bind="FeeTransaction.Comments"/>
</wx:GroupBox>
<wx:NavigationBar id="NBBldgFeeRefundDeposits" runat="server">
	<wx:Button id="btnNext" runat="server" Text="Next" Predefined="Next" Event="OnFeeRefundDetailDepositNext"/>
	<wx:Button id="btnClose" runat="server" Text="Close" Event="OnRefundDepositClose"/>
</wx:NavigationBar>
