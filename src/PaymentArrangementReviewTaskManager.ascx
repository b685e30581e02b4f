<%@ Control language="c#" Inherits="Welririx.Billing.PaymentArrangementReviewTaskManager" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:GroupArea id="gaPaymentArrangement" runat="server">
	<wx:Label id="lblDays" runat="server" Text="Days behind" />
	<wx:EditBox id="ebNotice" runat="server" LabelText="Notice" />
	<wx:EditBox id="ebBroken" runat="server" LabelText="Broken" />
	<wx:Label id="lblStatus" runat="server" Text="Flag for notice" />
	<wx:CheckBox id="chkNotice" runat="server" />
	<wx:CheckBox id="chkBrokenNotice" runat="server" />
	<wx:Label id="lblServiceRequest" runat="server" Text="Service request type" />
	<wx:EditBox id="ebNoticeRequestType" runat="server" LabelText="Notice" OnPopup="OnRequestTypePopup" />
	<wx:EditBox id="ebBrokenRequestType" runat="server" LabelText="Broken" OnPopup="OnRequestTypePopup" />
	<wx:CheckBox id="chkCloseBroken" runat="server" />
</wx:GroupArea>
