<%@ Control language="c#" Inherits="Welririx.Billing.PaymentArrangementTerms" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:GroupArea id="gaPaymentArrangementTerms" runat="server" />
