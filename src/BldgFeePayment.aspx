<%@ Page Inherits="Welririx.CDR.Building.BldgFeePayment" Title="Pay Fee" %>
<wx:GroupBox id="GroupBox1" runat="server">
	<wx:EditBox id="ebApNumber" runat="server" Bind="BuildingApplication.ApplicationNumber"/>
	<wx:EditBox id="ebApplicationType" runat="server" Bind="BuildingApplication.ApplicationType.ApplicationType"/>
	<wx:Grid id="gFeePayGrid" runat="server" Event="OnFeeSelect">
		<wx:GridColumn id="gcApplicationFeeKey" Bind="Fee.ApplicationFeeKey"/>
		<wx:GridColumn id="gcFeeDescription" Bind="Fee.FeeDescription"/>
		<wx:GridColumn id="gcFeeStatus" Bind="Fee.FeeStatus"/>
		<wx:GridColumn id="gcBudgetNumber" Bind="Fee.BudgetNumber"/>
		<wx:GridColumn id="gcFeeType" Bind="Fee.FeeType"/>
		<wx:GridColumn id="gcTotalAmount" Bind="Fee.TotalAmount"/>
		<wx:GridColumn id="gcUnpaidAmt" Bind="Fee.UnpaidAmount"/>
	</wx:Grid>
	<wx:Grid id="gApplicants" runat="server" Event="OngApplicantsSelect" SingleSelect="true">
		<wx:GridColumn id="gcBldgApplicantKey" Bind="ApplicantKey"/>
		<wx:GridColumn id="gcContactKey" Bind="Contact.ContactKey"/>
		<wx:GridColumn id="gcName" Bind="Name"/>
		<wx:GridColumn id="gcPrimaryApplicant" Bind="IsPrimary"/>
		<wx:GridColumn id="gcRespAccountHolder" Bind="IsResponsible"/>
	</wx:Grid>
</wx:GroupBox>
<wx:GroupBox id="Groupbox2" runat="server">
	<wx:Grid id="gFeePayments" runat="server" Event="OnFeePaymentChangeRow" DeleteEvent="OnFeePaymentDeleteRow">
		<wx:GridColumn id="gcPaymentKey"/>
		<wx:GridColumn id="gcPaymentMethod"/>
		<wx:GridColumn id="gcPaymentDate"/>
		<wx:GridColumn id="gcPaymentAmt"/>
		<wx:GridColumn id="gcPaymentDesc"/>
	</wx:Grid>
	<wx:EditBox id="ebTotalSelectedFees" runat="server"/>
	<wx:EditBox id="ebOverPayments" runat="server"/>
	<wx:EditBox id="ebAmountOwed" runat="server"/>
	<wx:EditBox id="ebTotalPayments" runat="server"/>
	<wx:EditBox id="ebBalance" runat="server"/>
</wx:GroupBox>
<wx:GroupBox id="Groupbox3" runat="server">
	<wx:Grid id="gAtCostFees" runat="server" Event="OnAtCostFeeSelect">
		<wx:GridColumn id="gcApplicationFeeKey" Bind="Fee.ApplicationFeeKey"/>
		<wx:GridColumn id="gcFeeDescription" Bind="Fee.FeeDescription"/>
		<wx:GridColumn id="gcFeeStatus" Bind="Fee.FeeStatus"/>
		<wx:GridColumn id="gcBudgetNumber" Bind="Fee.BudgetNumber"/>
		<wx:GridColumn id="gcFeeType" Bind="Fee.FeeType"/>
		<wx:GridColumn id="gcTotalAmount" Bind="Fee.TotalAmount"/>
		<wx:GridColumn id="gcUnpaidAmt" Bind="Fee.UnpaidAmount"/>
	</wx:Grid>
	<wx:EditBox id="ebDepositBalance" runat="server" Bind="BuildingApplication.Application.TotalDeposits"/>
	<wx:EditBox id="ebTotalAtCostSelected" runat="server"/>
</wx:GroupBox>
<wx:NavigationBar id="NavigationBar1" runat="server">
	<wx:Button id="btnAddPayment" runat="server" Text="Add Payment" Event="OnFeePaymentAddRow"/>
	<wx:Button id="btnPay" runat="server" Text="Pay" Event="ConfirmPayment"/>
	<wx:Button id="btnClose" runat="server" Text="Close" Predefined="Close" Event="OnFeePayClose"/>
</wx:NavigationBar>
