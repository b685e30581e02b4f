<%@ Page language="c#" Inherits="Welririx.Billing.PaymentArrangementStatusOverride" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<form id="form1" runat="server">
	<wx:GroupArea id="gaStatusOverride" runat="server">
		<wx:DropDownBox id="ddStatus" runat="server" OnChange="OnStatusChanged" />
		<wx:EditBox id="ebReason" runat="server" LabelText="Reason" Required="true" />
		<wx:CheckBox id="ckClose" runat="server" Visible="false" />
	</wx:GroupArea>
	<wx:NavigationBar id="nbSatusOverride" runat="server">
		<wx:Button id="btnSave" runat="server" Text="Save" OnClick="OnSaveClick" />
		<wx:Button id="btnSpace" runat="server" Text="" Visible="false" />
		<wx:Button id="btnClose" runat="server" Text="Close" HostAction="Close" />
	</wx:NavigationBar>
</form>
