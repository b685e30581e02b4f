<%@ Control language="c#" Inherits="Welririx.Billing.PaymentArrangementLookupByAccount" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:SearchGridLayout id="AssetPopup" runat="server">
		<wx:Grid id="gAssetPopup" runat="server" KeyColumn="gcPaymtArrgmtKey">
			<wx:GridColumn id="gcPaymtArrgmtKey" runat="server" Caption="Arrangement" />
			<wx:GridColumn id="gcStatus" runat="server" Caption="Status" />
			<wx:GridColumn id="gcStatusDate" runat="server" Caption="Status date" />
			<wx:GridColumn id="gcDaysBehind" runat="server" Caption="Days behind" />
			<wx:GridColumn id="gcArrangedBy" runat="server" Caption="Arranged by" />
			<wx:GridColumn id="gcTotalArranged" runat="server" Caption="Total" Format="Currency" />
			<wx:GridColumn id="gcBalance" runat="server" Caption="Balance" Format="Currency" />
			<wx:GridColumn id="gcClosedDate" runat="server" Caption="Closed" />
			<wx:GridColumn id="gcSendNotice" runat="server" Caption="Notice" />
			<wx:GridColumn id="gcFloorID" runat="server" HideAlways="true" />
			<wx:GridColumn id="gcFloorKey" runat="server" HideAlways="true" />
			<wx:GridColumn id="gcRoomID" runat="server" HideAlways="true" />
		</wx:Grid>
	</wx:SearchGridLayout>
	<wx:NavigationBar id="NavigationBar1" runat="server">
		<wx:Button id="btnLookupClose" runat="server" Text="Close" OnClick="OnSearchCancel" />
	</wx:NavigationBar>
</wx:SearchGridLayout>
