<%@ Control language="c#" Inherits="Welririx.Billing.PaymentArrangementAdvanceConfiguration" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:GroupArea id="gaAdvanceConfiguration" runat="server">
	<wx:DropDownBox id="ddType" runat="server" OnChange="OnSelectArrangeType" />
	<wx:Label id="lblTemplateConfiguration" runat="server" Text="Template configuration" OnClick="OnClickTemplateConfiguration" />
	<wx:UserControlContainer id="uccArrangementType" runat="server" />
	<wx:GroupArea id="gaAdvanceTemplate" runat="server">
		<wx:EditBox id="ebTotalArranged" runat="server" LabelText="Total arranged" Format="Currency" Bind="PaymentArrangement.ArrangedTotalAmount" Enabled="false" />
		<wx:CheckBox id="chkPayOldestFirst" runat="server" Bind="PaymentArrangement.isPayOldestFirst" OnChange="OnSelectPayOldestFirst" />
		<wx:CheckBox id="chkIncludeCurrent" runat="server" Bind="PaymentArrangement.isIncludeCurrent" OnChange="OnSelectIncludeCurrent" Enabled="false" />
		<wx:EditBox id="ebDownPayment" runat="server" LabelText="Down payment" Format="Currency" Bind="PaymentArrangement.DownPaymentAmount" />
		<wx:EditBox id="ebDownPaymentDueDate" runat="server" LabelText="Down payment due" Format="Date" Bind="PaymentArrangement.DownPaymentDueDateTime" />
		<wx:EditBox id="ebStartDateTime" runat="server" LabelText="Start" Format="Date" Bind="PaymentArrangement.StartDateTime" />
		<wx:EditBox id="ebEndDateTime" runat="server" LabelText="End" Format="Date" Bind="PaymentArrangement.EndDateTime" />
		<wx:EditBox id="ebArrangedDate" runat="server" LabelText="Arranged" Format="Date" Bind="PaymentArrangement.ArrangedDateTime" Enabled="false" />
		<wx:EditBox id="ebArrangedBy" runat="server" LabelText="Arranged by" Bind="PaymentArrangement.ArrangedBy.EmployeeID" OnPopup="OnClickArrangedByPopup" />
		<wx:EditBox id="ebEmployeeName" runat="server" Enabled="false" />
		<wx:UserControlContainer id="uccGuarantorInfo" runat="server" Moniker="Welririx.Resources.ContactIdentityControlApplet" Bind="PaymentArrangement.GuarantorKey" />
	</wx:GroupArea>
	<wx:Label id="lblPreviewTerms" runat="server" Text="Preview terms" OnClick="OnClickAdvanceConfigPreviewTerms" />
</wx:GroupArea>
