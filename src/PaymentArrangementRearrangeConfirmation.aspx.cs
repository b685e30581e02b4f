using System;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Configuration;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.BusinessLogic;

namespace Welririx.Billing
{
	/// <summary>
	///		Page that asks for the reason of a payment arrangement rearrangement.
	/// </summary>
	public class PaymentArrangementRearrangeConfirmation : Page
	{
		/// <summary>
		/// ebRearrangeReason must keep this ID because the applet reads the reason by it.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlForm		form1;
		protected Welririx.UI.Web.Controls.EditBox			ebRearrangeReason;
		protected Welririx.UI.Web.Controls.NavigationBar		nbRearrangeConfirm;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

	}
}
