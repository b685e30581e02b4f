<%@ Page language="c#" Inherits="Welririx.Billing.PaymentArrangementRearrangeConfirmation" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<form id="form1" runat="server">
	<wx:EditBox id="ebRearrangeReason" runat="server" LabelText="Reason" Required="true" />
	<wx:NavigationBar id="nbRearrangeConfirm" runat="server">
		<wx:Button id="btnRearrangeSave" runat="server" Text="Save" OnClick="OnRearrangeConfirmSave" />
		<wx:Button id="btnRearrangeCancel" runat="server" Text="Cancel" OnClick="OnRearrangeConfirmCancel" />
	</wx:NavigationBar>
</form>
