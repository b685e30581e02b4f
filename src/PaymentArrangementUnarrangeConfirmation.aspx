<%@ Page language="c#" Inherits="Welririx.Billing.PaymentArrangementUnarrangeConfirmation" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<form id="form1" runat="server">
	<wx:EditBox id="ebUnarrangeReason" runat="server" LabelText="Reason" Required="true" />
	<wx:NavigationBar id="nbUnarrangeConfirm" runat="server">
		<wx:Button id="btnUnarrangeSave" runat="server" Text="Save" OnClick="OnUnarrangeConfirmSave" />
		<wx:Button id="btnUnarrangeCancel" runat="server" Text="Cancel" OnClick="OnUnarrangeConfirmCancel" />
	</wx:NavigationBar>
</form>
