<%@ Control language="c#" Inherits="Welririx.Billing.PaymentArrangementTemplateConfiguration" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:GroupArea id="gaTemplateConfiguration" runat="server">
	<wx:EditBox id="ebArrangementTemplate" runat="server" LabelText="Template" Bind="PaymentArrangement.ArrangementTemplate.ID" OnPopup="OnClickPopupArrangementTemplateIDs" />
	<wx:Label id="lblAdvanceConfiguration" runat="server" Text="Advance configuration" OnClick="OnClickAdvanceConfiguration" />
	<wx:EditBox id="ebFirstPaymentDueDate" runat="server" LabelText="First payment due" Format="Date" Bind="PaymentArrangement.StartDateTime" Required="true" />
	<wx:EditBox id="ebArrangedDate" runat="server" LabelText="Arranged" Format="Date" Bind="PaymentArrangement.ArrangedDateTime" Enabled="false" />
	<wx:EditBox id="ebArrangedBy" runat="server" LabelText="Arranged by" Bind="PaymentArrangement.ArrangedBy.EmployeeID" OnPopup="OnClickArrangedByPopup" />
	<wx:EditBox id="ebEmployeeName" runat="server" Enabled="false" />
	<wx:UserControlContainer id="uccGuarantorInfo" runat="server" Moniker="Welririx.Resources.ContactIdentityControlApplet" Bind="PaymentArrangement.GuarantorKey" />
	<wx:Label id="lblPreviewTerms" runat="server" Text="Preview terms" OnClick="OnClickTemplatePreviewTerms" />
</wx:GroupArea>
