/*
 * Code-behind for the modal page that PaymentArrangementTransactionTypeApplet opens through its
 * PageUrl to pick a transaction type. It only declares the form, a drop-down with two items, a
 * navigation bar and save and close buttons, and Page_Load is empty. The applet reads the chosen
 * value on save.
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
	///	Description of PaymentArrangementTransactionType.
	///	</summary>
	public class PaymentArrangementTransactionType : Welririx.UI.Web.Controls.Page
	{

		#region Controls

		protected System.Web.UI.HtmlControls.HtmlForm form1;
		/// <summary>
		/// Its ID, ddbTransactionType, is the string the applet passes to GetControlValueContaining
		/// on save, so renaming one means renaming the other.
		/// </summary>
		protected Welririx.UI.Web.Controls.DropDownBox ddbTransactionType;
		protected Welririx.UI.Web.Controls.DropDownItem DropDownItem1;
		protected Welririx.UI.Web.Controls.DropDownItem DropDownItem2;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.Button btnTypeSave;
		protected Welririx.UI.Web.Controls.Button btnTypeClose;

		#endregion

		#region Web Event Handlers

		///	<summary>
		///	Code for the Load event of the PaymentArrangementTransactionType.
		///	</summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{

		}

		#endregion
	}
}
