/*
 * Code-behind for the modal page that PaymentArrangementUnarrangeConfirmationApplet opens to ask
 * for an unarrange reason. It only declares the form, the reason edit box and a navigation bar,
 * and Page_Load is empty.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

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
	///	Summary description for PaymentArrangementUnarrangeConfirmation.
	///	</summary>
	public class PaymentArrangementUnarrangeConfirmation : Welririx.UI.Web.Controls.Page
	{

		#region Controls

		protected System.Web.UI.HtmlControls.HtmlForm form1;
		/// <summary>
		/// Its ID matches the string the applet reads on save, so change both together.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebUnarrangeReason;
		protected Welririx.UI.Web.Controls.NavigationBar nbUnarrangeConfirm;

		#endregion

		#region Web Event Handlers

		///	<summary>
		///	Code for the Load event of the PaymentArrangementUnarrangeConfirmation.
		///	</summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			
		}

		#endregion
	}
}
