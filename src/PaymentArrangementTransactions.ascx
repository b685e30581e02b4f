<%@ Control language="c#" Inherits="Welririx.Billing.PaymentArrangementTransactions" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gdPaymentTransactions" runat="server" KeyColumn="gcArrangementTransactionKey" OnAdd="OnClickGridAdd" OnEdit="OnClickGridEdit" OnDelete="OnClickGridDelete">
	<wx:GridColumn id="gcArrangementTransactionKey" runat="server" HideAlways="true" />
	<wx:GridColumn id="gcTransactionType" runat="server" Caption="Type" OnPopup="OnClickType" />
	<wx:GridColumn id="gcTransactionDate" runat="server" Caption="Date" Format="Date" />
	<wx:GridColumn id="gcAmount" runat="server" Caption="Amount" Format="Currency" />
	<wx:GridColumn id="gcPayKey" runat="server" Caption="Payment" />
	<wx:GridColumn id="gcBillKey" runat="server" Caption="Bill" />
	<wx:GridColumn id="gcRowState" runat="server" HideAlways="true" />
	<wx:GridColumn id="gcBalance" runat="server" Caption="Balance" Format="Currency" />
</wx:Grid>
