<%@ Page language="c#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<%-- Stand-in view of the account information viewer. --%>
<form id="form1" runat="server">
	<wx:EditBox id="ebAccountNumber" runat="server" Bind="Account.Number" Enabled="false" />
	<wx:EditBox id="ebServiceAddress" runat="server" Bind="Account.ServiceAddressAsString" Enabled="false" />
	<wx:EditBox id="ebCurrent" runat="server" Format="Currency" Bind="Account.AgingBalanceCurrent" Enabled="false" />
	<wx:EditBox id="ebPastDue1" runat="server" Format="Currency" Bind="Account.AgingBalanceBlock1" Enabled="false" />
	<wx:EditBox id="ebPastDue2" runat="server" Format="Currency" Bind="Account.AgingBalanceBlock2" Enabled="false" />
	<wx:EditBox id="ebPastDue3" runat="server" Format="Currency" Bind="Account.AgingBalanceBlock3" Enabled="false" />
	<wx:EditBox id="ebPastDue4" runat="server" Format="Currency" Bind="Account.AgingBalanceBlock4" Enabled="false" />
	<wx:Button id="btnAccountClose" runat="server" Text="Close" OnClick="OnClose" />
</form>
