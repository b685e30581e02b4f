<%@ Control language="c#" Inherits="Welririx.Billing.PaymentArrangementBlank" %>
