/*
 * Code-behind for the template-configuration user control: it declares the controls ASP.NET binds
 * by ID from the markup and adds no behavior, since Page_Load is empty. The fields cover a
 * template entry, the first payment due date, who arranged the plan and when, a terms preview
 * label and a guarantor container.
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
	///	Description of PaymentArrangementTemplateConfiguration.
	///	</summary>
	public class PaymentArrangementTemplateConfiguration : System.Web.UI.UserControl
	{

		#region Controls

		protected Welririx.UI.Web.Controls.GroupArea gaTemplateConfiguration;
		protected Welririx.UI.Web.Controls.EditBox ebArrangementTemplate;
		protected Welririx.UI.Web.Controls.Label lblAdvanceConfiguration;
		protected Welririx.UI.Web.Controls.EditBox ebFirstPaymentDueDate;
		protected Welririx.UI.Web.Controls.EditBox ebArrangedDate;
		protected Welririx.UI.Web.Controls.EditBox ebArrangedBy;
		protected Welririx.UI.Web.Controls.EditBox ebEmployeeName;
		protected Welririx.UI.Web.Controls.Label lblPreviewTerms;
		/// <summary>
		/// Holds the nested guarantor user control; this class neither loads nor reads it.
		/// </summary>
		protected Welririx.UI.Web.Controls.UserControlContainer uccGuarantorInfo;

		#endregion

		#region Web Event Handlers

		///	<summary>
		///	Code for the Load event of the PaymentArrangementTemplateConfiguration.
		///	</summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{

		}

		#endregion
	}
}
