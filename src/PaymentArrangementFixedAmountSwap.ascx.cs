/*
 * Code-behind for the fixed amount terms control; it only references its markup controls, and its
 * load handler does nothing.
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
	///		Terms entry for a fixed amount payment arrangement.
	/// </summary>
	public class PaymentArrangementFixedAmountSwap : System.Web.UI.UserControl
	{
		/// <summary>
		/// ASP.NET binds each protected field to the markup control with the same ID, so renaming a
		/// field cuts it off from its control.
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupArea		gaFixedPeriodSwap;
		protected Welririx.UI.Web.Controls.EditBox		ebFixedAmount;
		protected Welririx.UI.Web.Controls.DropDownBox	ddFrequency;
		protected Welririx.UI.Web.Controls.RadioButton	rbMinimum;
		protected Welririx.UI.Web.Controls.RadioButton	rbAverage;
		protected Welririx.UI.Web.Controls.CheckBox		chkPaymentsOnly;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

			
	}
}
