<%@ Page language="c#" Inherits="Welririx.Billing.PaymentArrangementTransactionType" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<form id="form1" runat="server">
	<wx:DropDownBox id="ddbTransactionType" runat="server">
		<wx:DropDownItem id="DropDownItem1" runat="server" Text="Down payment" Value="DownPayment" />
		<wx:DropDownItem id="DropDownItem2" runat="server" Text="Installment" Value="Installment" />
	</wx:DropDownBox>
	<wx:NavigationBar id="NavigationBar1" runat="server">
		<wx:Button id="btnTypeSave" runat="server" Text="Save" OnClick="OnClickTypeSave" />
		<wx:Button id="btnTypeClose" runat="server" Text="Close" OnClick="OnClickTypeClose" />
	</wx:NavigationBar>
</form>
