/*
 * Code-behind for a user control holding a grid of payment-arrangement transactions. It declares
 * the grid and its columns for ASP.NET to bind from the markup and has no logic of its own. The
 * columns cover the arrangement transaction key, type, date, amount, and the payment and bill
 * keys.
 */
using System;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Metadata;
using static Welririx.Core.ServerApplication;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	#region WELRIRIX CUSTOM CODE

	#endregion WELRIRIX CUSTOM CODE

	///	<summary>
	///	Description of PaymentArrangementTransactions.
	///	</summary>
	public class PaymentArrangementTransactions : System.Web.UI.UserControl
	{
		#region Controls

		protected Welririx.UI.Web.Controls.Grid gdPaymentTransactions;
		protected Welririx.UI.Web.Controls.GridColumn gcArrangementTransactionKey;
		protected Welririx.UI.Web.Controls.GridColumn gcTransactionType;
		protected Welririx.UI.Web.Controls.GridColumn gcTransactionDate;
		protected Welririx.UI.Web.Controls.GridColumn gcAmount;
		/// <summary>
		/// Payment and bill key columns; nothing in this class fills or reads any column.
		/// </summary>
		protected Welririx.UI.Web.Controls.GridColumn gcPayKey;
		protected Welririx.UI.Web.Controls.GridColumn gcBillKey;

		#endregion

		#region Web Event Handlers

		///	<summary>
		///	Code for the Load event of the PaymentArrangementTransactions.
		///	</summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{

		}

		#endregion
	}
}
