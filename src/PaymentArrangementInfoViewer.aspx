<%@ Page language="c#" Inherits="Welririx.Billing.PaymentArrangementInfoViewer" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<form id="form1" runat="server">
	<wx:ColorGroupArea id="cgaPaymentArrangementTerms" runat="server">
		<wx:UserControlContainer id="uccPaymentArrangementTerms" runat="server" />
		<wx:Label id="lblEditTerms" runat="server" Text="Edit terms" OnClick="OnClickEdit" />
		<wx:Label id="lblRearrange" runat="server" Text="Rearrange" OnClick="OnClickRearrange" />
		<wx:Label id="lblRecord" runat="server" Text="Record" OnClick="OnClickRecord" />
		<wx:Label id="lblUnArrange" runat="server" Text="Unarrange" OnClick="OnClickUnarrange" />
	</wx:ColorGroupArea>
	<wx:GroupArea id="gaPaymentTranasction" runat="server">
		<wx:GroupArea id="gaPaymentTransactions" runat="server">
			<wx:UserControlContainer id="uccPaymentArrangementTransactions" runat="server">
				<wx:Grid id="gdPaymentTransactions" runat="server" KeyColumn="gcArrangementTransactionKey">
					<wx:GridColumn id="gcArrangementTransactionKey" runat="server" HideAlways="true" />
					<wx:GridColumn id="gcTransactionType" runat="server" Caption="Type" />
					<wx:GridColumn id="gcTransactionDate" runat="server" Caption="Date" Format="Date" />
					<wx:GridColumn id="gcAmount" runat="server" Caption="Amount" Format="Currency" />
					<wx:GridColumn id="gcPayKey" runat="server" Caption="Payment" />
					<wx:GridColumn id="gcBillKey" runat="server" Caption="Bill" />
					<wx:GridColumn id="gcRowState" runat="server" HideAlways="true" />
					<wx:GridColumn id="gcBalance" runat="server" Caption="Balance" Format="Currency" />
				</wx:Grid>
			</wx:UserControlContainer>
			<wx:Label id="lblUpdateTransaction" runat="server" Text="Save schedule" OnClick="OnSaveArrangementReview" />
		</wx:GroupArea>
		<wx:GroupArea id="gaStatusHistory" runat="server">
			<wx:Grid id="gdStatusHistory" runat="server" KeyColumn="gcStatusHistoryKey">
				<wx:GridColumn id="gcStatusHistoryKey" runat="server" HideAlways="true" />
				<wx:GridColumn id="gcPreviousStatus" runat="server" Caption="Previous status" />
				<wx:GridColumn id="gcStatus" runat="server" Caption="Status" />
				<wx:GridColumn id="gcDate" runat="server" Caption="Date" Format="Date" />
				<wx:GridColumn id="gcChangedBy" runat="server" Caption="Changed by" />
				<wx:GridColumn id="gcOverride" runat="server" Caption="Override" />
				<wx:GridColumn id="gcClosed" runat="server" Caption="Closed" />
				<wx:GridColumn id="gcHistoricRecord" runat="server" Caption="Historic record" />
				<wx:GridColumn id="gcReason" runat="server" Caption="Reason" />
			</wx:Grid>
		</wx:GroupArea>
	</wx:GroupArea>
	<wx:NavigationBar id="nbPaymentArrangement" runat="server">
		<wx:Button id="btnPrevious" runat="server" Text="Previous" OnClick="OnInfoPrevious" />
		<wx:Button id="btnNext" runat="server" Text="Next" OnClick="OnInfoNext" />
		<wx:Button id="btnSpacer" runat="server" Text="" Visible="false" />
		<wx:Button id="btnClose" runat="server" Text="Close" HostAction="Close" />
	</wx:NavigationBar>
</form>
