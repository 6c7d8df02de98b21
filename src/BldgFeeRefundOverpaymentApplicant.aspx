<%@ Page Inherits="Welririx.CDR.Building.BldgFeeRefundOverpaymentApplicant" Title="Refund Overpayment - Applicants" %>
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
<wx:NavigationBar id="nbBldgRefundOverpayment" runat="server">
	<wx:Button id="btnNext" runat="server" Text="Next" Predefined="Next" Event="OnRefundOverpaymentApplicantNext"/>
	<wx:Button id="btnClose" runat="server" Text="Close" Event="OnRefundOverpaymentClose"/>
</wx:NavigationBar>
