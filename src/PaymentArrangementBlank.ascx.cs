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
	///	Description of PaymentArrangementBlank.
	///	</summary>
	public class PaymentArrangementBlank : System.Web.UI.UserControl
	{

		#region Controls

		#endregion

		#region Web Event Handlers

		///	<summary>
		///	Code for the Load event of the PaymentArrangementBlank.
		///	</summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{

		}

		#endregion
	}
}
