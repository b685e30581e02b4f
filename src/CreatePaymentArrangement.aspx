<%@ Page language="c#" Inherits="Welririx.Billing.CreatePaymentArrangement" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<form id="form1" runat="server">
	<wx:ColorGroupArea id="cgaAging" runat="server">
		<wx:EditBox id="ebAgingCurrent" runat="server" LabelText="Current" Format="Currency" Enabled="false" />
		<wx:EditBox id="ebAging1" runat="server" Format="Currency" Enabled="false" />
		<wx:EditBox id="ebAging2" runat="server" Format="Currency" Enabled="false" />
		<wx:EditBox id="ebAging3" runat="server" Format="Currency" Enabled="false" />
		<wx:EditBox id="ebAging4" runat="server" Format="Currency" Enabled="false" />
	</wx:ColorGroupArea>
	<wx:ColorGroupArea id="cgaBilledAverages" runat="server">
		<wx:EditBox id="ebYearly" runat="server" LabelText="Yearly" Format="Currency" Enabled="false" />
		<wx:EditBox id="ebMonthly" runat="server" LabelText="Monthly" Format="Currency" Enabled="false" />
		<wx:EditBox id="ebWeekly" runat="server" LabelText="Weekly" Format="Currency" Enabled="false" />
		<wx:EditBox id="ebDaily" runat="server" LabelText="Daily" Format="Currency" Enabled="false" />
	</wx:ColorGroupArea>
	<wx:GroupArea id="gaBillTypeGrid" runat="server">
		<wx:Grid id="gdBillType" runat="server" KeyColumn="gcBillTypeKey" MultiSelect="true">
			<wx:GridColumn id="gcSelect" runat="server" Caption="" OnClick="OnClickSelect" />
			<wx:GridColumn id="gcBillTypeKey" runat="server" HideAlways="true" />
			<wx:GridColumn id="gcBillType" runat="server" Caption="Bill type" />
			<wx:GridColumn id="gcCurrentAmount" runat="server" Caption="Current" Format="Currency" />
			<wx:GridColumn id="gcDelinquentAmount" runat="server" Caption="Delinquent" Format="Currency" />
			<wx:GridColumn id="gcOldestBill" runat="server" Caption="Oldest due" />
		</wx:Grid>
	</wx:GroupArea>
	<wx:ColorGroupArea id="cgaDelinquencyAmount" runat="server">
		<wx:Label id="lblDelinquencyBalance" runat="server" Text="Delinquency balance" />
		<wx:EditBox id="ebDelinquencyBalance" runat="server" Format="Currency" Bind="PaymentArrangement.DelinquentBalance" Enabled="false" />
	</wx:ColorGroupArea>
	<wx:GroupArea id="gaPaymentArrangement" runat="server">
		<wx:Label id="lblPaymentArrangement" runat="server" Text="Payment arrangement" />
		<wx:UserControlContainer id="uccPaymentArrangement" runat="server" />
	</wx:GroupArea>
	<wx:NavigationBar id="NvPaymentArrangement" runat="server">
		<wx:Button id="btnSave" runat="server" Text="Save" OnClick="OnSavePaymentArrangement" />
		<wx:Button id="btnClose" runat="server" Text="Close" HostAction="Close" />
	</wx:NavigationBar>
</form>
