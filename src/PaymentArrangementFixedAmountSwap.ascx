<%@ Control language="c#" Inherits="Welririx.Billing.PaymentArrangementFixedAmountSwap" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:GroupArea id="gaFixedPeriodSwap" runat="server">
	<wx:EditBox id="ebFixedAmount" runat="server" LabelText="Amount" Format="Currency" Bind="PaymentArrangement.ArrangedPaymentAmount" />
	<wx:DropDownBox id="ddFrequency" runat="server" Bind="PaymentArrangement.Frequency" />
	<wx:RadioButton id="rbMinimum" runat="server" GroupName="FixedAmount" />
	<wx:RadioButton id="rbAverage" runat="server" GroupName="FixedAmount" Bind="PaymentArrangement.isPaymentsAveraged" />
	<wx:CheckBox id="chkPaymentsOnly" runat="server" Bind="PaymentArrangement.isPaymentsOnly" OnChange="OnClickPaymentOnly" />
</wx:GroupArea>
