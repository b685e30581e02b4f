/*
 * Declares the server controls of the page for creating a payment arrangement. These are a bill
 * type grid with select, key, type, current amount, delinquent amount and oldest bill columns; a
 * container for the arrangement user control; boxes for billed averages, aging and the delinquency
 * balance; and a navigation bar. The class has no logic of its own, and Page_Load is empty, so
 * nothing in this class fills or reads the controls.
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
	/// <summary>
	/// Summary description for CreatePaymentArrangement.
	/// </summary>
	public class CreatePaymentArrangement : Welririx.UI.Web.Controls.Page
	{

		#region Web Controls

		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected Welririx.UI.Web.Controls.GroupArea gaBillTypeGrid;
		/// <summary>
		/// The GridColumn fields declared after it carry the gc prefix; gcSelect is listed first
		/// among them.
		/// </summary>
		protected Welririx.UI.Web.Controls.Grid gdBillType;
		protected Welririx.UI.Web.Controls.GridColumn gcSelect;
		protected Welririx.UI.Web.Controls.GridColumn gcBillTypeKey;
		protected Welririx.UI.Web.Controls.GridColumn gcBillType;
		protected Welririx.UI.Web.Controls.GridColumn gcCurrentAmount;
		protected Welririx.UI.Web.Controls.GridColumn gcDelinquentAmount;
		protected Welririx.UI.Web.Controls.GridColumn gcOldestBill;
		protected Welririx.UI.Web.Controls.Label lblPaymentArrangement;
		protected Welririx.UI.Web.Controls.GroupArea gaPaymentArrangement;
		protected Welririx.UI.Web.Controls.UserControlContainer uccPaymentArrangement;
		protected Welririx.UI.Web.Controls.ColorGroupArea cgaBilledAverages;
		protected Welririx.UI.Web.Controls.EditBox ebYearly;
		protected Welririx.UI.Web.Controls.EditBox ebMonthly;
		protected Welririx.UI.Web.Controls.EditBox ebWeekly;
		protected Welririx.UI.Web.Controls.EditBox ebDaily;
		protected Welririx.UI.Web.Controls.ColorGroupArea cgaAging;
		/// <summary>
		/// ebAgingCurrent and ebAging1 to ebAging4 are declared together with the cgaAging group
		/// area before them.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebAgingCurrent;
		protected Welririx.UI.Web.Controls.EditBox ebAging1;
		protected Welririx.UI.Web.Controls.EditBox ebAging2;
		protected Welririx.UI.Web.Controls.EditBox ebAging3;
		protected Welririx.UI.Web.Controls.EditBox ebAging4;
		protected Welririx.UI.Web.Controls.ColorGroupArea cgaDelinquencyAmount;
		protected Welririx.UI.Web.Controls.Label lblDelinquencyBalance;
		protected Welririx.UI.Web.Controls.EditBox ebDelinquencyBalance;
		protected Welririx.UI.Web.Controls.NavigationBar NvPaymentArrangement;

		#endregion Web Controls

		#region Eventshandler
		/// <summary>
		/// Empty handler; no control is loaded or bound here.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
		}
		#endregion Eventshandler

	}
}
