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
	///	Description of PaymentArrangementTerms.
	///	</summary>
	public class PaymentArrangementTerms : System.Web.UI.UserControl
	{

		#region Controls

		/// <summary>
		/// The only control here; terms content is laid out inside this group area in the markup.
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupArea gaPaymentArrangementTerms;

		#endregion

		#region Web Event Handlers

		///	<summary>
		///	Code for the Load event of the PaymentArrangementTerms.
		///	</summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{

		}

		#endregion
	}
}
