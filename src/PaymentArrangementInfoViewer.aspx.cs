/*
 * Code-behind for the payment arrangement viewer page, derived from InfoViewerPage. It declares
 * references to a terms area that hosts a user control, a set of action labels, a transaction
 * grid, a status history grid and a navigation bar with previous, next and close buttons. Its load
 * handler is empty, so this class itself fills no grid and handles no button.
 */
using System;
using System.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.BusinessLogic;
using Welririx.Billing;
using Welririx.Resources;
using Welririx.Core;
using Welririx.Core.Business;
using static Welririx.Core.ServerApplication;
using Welririx.Core.Configuration;
using Welririx.Core.User;
using Welririx.Sql;
using Welririx.Sql.Transactions;


namespace Welririx.Billing
{
	/// <summary>
	/// This is the view against the Payment Arrangement object
	/// </summary>
	public class PaymentArrangementInfoViewer : InfoViewerPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm					form1;
		protected Welririx.UI.Web.Controls.GroupArea						gaPaymentTranasction;
		protected Welririx.UI.Web.Controls.ColorGroupArea					cgaPaymentArrangementTerms;
		/// <summary>
		/// Holds a user control that carries the arrangement terms; which control it loads is not
		/// set in this class.
		/// </summary>
		protected Welririx.UI.Web.Controls.UserControlContainer			uccPaymentArrangementTerms;
		/// <summary>
		/// These labels are plain Label controls, and this class attaches no click or navigation
		/// behaviour to them.
		/// </summary>
		protected Welririx.UI.Web.Controls.Label							lblRearrange;
		protected Welririx.UI.Web.Controls.Label							lblUnArrange;
		protected Welririx.UI.Web.Controls.Label							lblRecord;
		protected Welririx.UI.Web.Controls.Label							lblEditTerms;
		protected Welririx.UI.Web.Controls.GroupArea						gaPaymentTransactions;
		protected Welririx.UI.Web.Controls.Grid							gdPaymentTransactions;
		protected Welririx.UI.Web.Controls.GridColumn						gcArrangementTransactionKey;
		protected Welririx.UI.Web.Controls.GridColumn						gcTransactionType;
		protected Welririx.UI.Web.Controls.GridColumn						gcTransactionDate;
		protected Welririx.UI.Web.Controls.GridColumn						gcAmount;
		protected Welririx.UI.Web.Controls.GridColumn						gcPayKey;
		protected Welririx.UI.Web.Controls.GridColumn						gcBillKey;
		protected Welririx.UI.Web.Controls.GroupArea						gaStatusHistory;
		protected Welririx.UI.Web.Controls.Label							lblUpdateTransaction;
		protected Welririx.UI.Web.Controls.Grid							gdStatusHistory;
		protected Welririx.UI.Web.Controls.GridColumn						gcStatusHistoryKey;
		protected Welririx.UI.Web.Controls.GridColumn						gcPreviousStatus;
		protected Welririx.UI.Web.Controls.GridColumn						gcStatus;
		protected Welririx.UI.Web.Controls.GridColumn						gcDate;
		protected Welririx.UI.Web.Controls.GridColumn						gcChangedBy;
		protected Welririx.UI.Web.Controls.GridColumn						gcOverride;
		protected Welririx.UI.Web.Controls.GridColumn						gcClosed;
		protected Welririx.UI.Web.Controls.GridColumn						gcHistoricRecord;
		protected Welririx.UI.Web.Controls.GridColumn						gcReason;
		/// <summary>
		/// Navigation bar for the previous, next, spacer and close buttons declared below.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar					nbPaymentArrangement;
		protected Welririx.UI.Web.Controls.Button							btnPrevious;
		protected Welririx.UI.Web.Controls.Button							btnNext;
		protected Welririx.UI.Web.Controls.Button							btnSpacer;
		protected Welririx.UI.Web.Controls.Button							btnClose;
	
		/// <summary>
		/// Empty handler, so nothing is loaded or bound by this class when the page loads.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}


	}
}
