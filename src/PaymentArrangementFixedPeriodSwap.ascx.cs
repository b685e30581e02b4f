/*
 * Code-behind for the fixed period terms control: it declares references to three radio button
 * options with their entry boxes and lists, and runs no logic of its own.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.BusinessLogic;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
	/// <summary>
	///		Terms entry for a fixed period payment arrangement.
	/// </summary>
	public class PaymentArrangementFixedPeriodSwap : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.GroupArea		gaFixedPeriodSwap;
		/// <summary>
		/// Each radio button is declared just ahead of the inputs that follow it; this class sets
		/// no link between them.
		/// </summary>
		protected Welririx.UI.Web.Controls.RadioButton	rbPayments;
		protected Welririx.UI.Web.Controls.EditBox		ebPayments;
		protected Welririx.UI.Web.Controls.DropDownBox	ddFPFrequency;
		protected Welririx.UI.Web.Controls.RadioButton	rbPaymentAmount;
		protected Welririx.UI.Web.Controls.EditBox		ebPaymentAmount;
		protected Welririx.UI.Web.Controls.DropDownBox	ddAmountFrequency;
		protected Welririx.UI.Web.Controls.RadioButton	rbFullAmount;
		protected Welririx.UI.Web.Controls.EditBox		ebDueBy;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

	
	}
}
