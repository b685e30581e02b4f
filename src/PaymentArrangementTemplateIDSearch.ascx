<%@ Control language="c#" Inherits="Welririx.Billing.PaymentArrangementTemplateIDSearch" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:SearchGridLayout id="sglTemplateID" runat="server">
	<wx:GroupArea id="gaTemplateID" runat="server">
		<wx:EditBox id="ebTemplateID" runat="server" LabelText="Template ID" Bind="ArrangementTemplate.ID" />
		<wx:Button id="btnTemplateSearch" runat="server" Text="Search" OnClick="PerformSearch" />
	</wx:GroupArea>
	<wx:Grid id="gdTemplateID" runat="server" KeyColumn="gcAddressTemplateKey">
		<wx:GridColumn id="gcAddressTemplateKey" runat="server" Caption="Key" Bind="ArrangementTemplate.ArrangementTemplateKey" />
		<wx:GridColumn id="gcTemplateID" runat="server" Caption="Template ID" Bind="ArrangementTemplate.ID" />
	</wx:Grid>
	<wx:Button id="btnTemplateSelect" runat="server" Text="Select" OnClick="OnSearchSelect" />
	<wx:Button id="btnTemplateCancel" runat="server" Text="Cancel" OnClick="OnSearchCancel" />
</wx:SearchGridLayout>
