<%@ Page language="c#" Inherits="Welririx.Billing.PaymentArrangementPreviewTerms" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<form id="form1" runat="server">
	<wx:GroupArea id="gaPreviewTerms" runat="server" />
	<wx:NavigationBar id="NvPaymentArrangement" runat="server">
		<wx:Button id="btnSpace" runat="server" Text="" Visible="false" />
		<wx:Button id="btnClose" runat="server" Text="Close" HostAction="Close" />
	</wx:NavigationBar>
</form>
