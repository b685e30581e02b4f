/*
 * Declares the controls of the page on which a payment arrangement's status is overridden: a
 * status drop-down, a reason box, and a navigation bar with Save, spacer and Close buttons.
 * Page_Load is empty; PaymentArrangementStatusOverrideApplet fills and reads ddStatus and ebReason
 * by their IDs.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	public class PaymentArrangementStatusOverride : Welririx.UI.Web.Controls.Page
	{
		#region Web Controls

		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected Welririx.UI.Web.Controls.GroupArea gaStatusOverride;
		protected Welririx.UI.Web.Controls.DropDownBox ddStatus;
		protected Welririx.UI.Web.Controls.EditBox ebReason;
		protected Welririx.UI.Web.Controls.NavigationBar nbSatusOverride;
		protected Welririx.UI.Web.Controls.Button btnSave;
		protected Welririx.UI.Web.Controls.Button btnSpace;
		protected Welririx.UI.Web.Controls.Button btnClose;

		#endregion Web Controls

		#region Eventshandler
		protected void Page_Load(object sender, EventArgs e)
		{}
		#endregion Eventshandler

	}
}
