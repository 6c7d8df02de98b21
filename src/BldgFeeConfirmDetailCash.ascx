<%@ Control Inherits="Welririx.CDR.Building.BldgFeeConfirmDetailCash" %>
<wx:EditBox id="ebCashAmt" runat="server" Bind="FeePayment.PaymentAmount"/>
<wx:EditBox id="ebAmtConfirmed" runat="server" Bind="FeePayment.AmountConfirmed"/>
<wx:EditBox id="ebConfirmAmt" runat="server" ValueType="Decimal"/>
<wx:EditBox id="ebComments" runat="server" Bind="FeePayment.Comments"/>
