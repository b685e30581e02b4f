<%@ Control language="c#" Inherits="Welririx.Billing.PaymentArrangementFixedPeriodSwap" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:GroupArea id="gaFixedPeriodSwap" runat="server">
	<wx:RadioButton id="rbPayments" runat="server" GroupName="FixedPeriod" OnChange="OnSelectPayments" />
	<wx:EditBox id="ebPayments" runat="server" LabelText="Number of payments" Bind="PaymentArrangement.NumberOfPayments" />
	<wx:DropDownBox id="ddFPFrequency" runat="server" OnChange="OnSelectPaymentsFrequency" />
	<wx:RadioButton id="rbPaymentAmount" runat="server" GroupName="FixedPeriod" OnChange="OnSelectPaymentAmount" />
	<wx:EditBox id="ebPaymentAmount" runat="server" LabelText="Payment amount" Format="Currency" Bind="PaymentArrangement.ArrangedPaymentAmount" />
	<wx:DropDownBox id="ddAmountFrequency" runat="server" OnChange="OnSelectPaymentAmountFrequency" />
	<wx:RadioButton id="rbFullAmount" runat="server" GroupName="FixedPeriod" OnChange="OnSelectFullAmountDueBy" />
	<wx:EditBox id="ebDueBy" runat="server" LabelText="Full amount due by" Format="Date" OnChange="OnChangeFullAmountDue" />
</wx:GroupArea>
