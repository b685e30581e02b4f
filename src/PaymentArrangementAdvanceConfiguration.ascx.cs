/*
 * Code-behind for a user control that only declares its server controls. ASP.NET fills these
 * fields from the controls with the same IDs in the markup. Page_Load is empty, so the control
 * runs no logic of its own. The fields make up an advance-configuration area: a type drop-down,
 * down-payment and total-arranged entries, oldest-first and include-current check boxes, and
 * fields for who arranged the plan and when. Two nested user-control containers complete the area.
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
	///	Description of PaymentArrangementAdvanceConfiguration.
	///	</summary>
	public class PaymentArrangementAdvanceConfiguration : System.Web.UI.UserControl
	{

		#region Controls

		protected Welririx.UI.Web.Controls.GroupArea gaAdvanceConfiguration;
		protected Welririx.UI.Web.Controls.DropDownBox ddType;
		protected Welririx.UI.Web.Controls.Label lblTemplateConfiguration;
		/// <summary>
		/// Container for a nested arrangement-type user control; this class never loads or reads
		/// it.
		/// </summary>
		protected Welririx.UI.Web.Controls.UserControlContainer uccArrangementType;
		protected Welririx.UI.Web.Controls.GroupArea gaAdvanceTemplate;
		protected Welririx.UI.Web.Controls.EditBox ebDownPayment;
		protected Welririx.UI.Web.Controls.EditBox ebTotalArranged;
        protected Welririx.UI.Web.Controls.EditBox ebDownPaymentDueDate;

		protected Welririx.UI.Web.Controls.CheckBox chkPayOldestFirst;
		protected Welririx.UI.Web.Controls.CheckBox chkIncludeCurrent;
		protected Welririx.UI.Web.Controls.Label lblPreviewTerms;
		protected Welririx.UI.Web.Controls.EditBox ebArrangedDate;
		protected Welririx.UI.Web.Controls.EditBox ebArrangedBy;
		protected Welririx.UI.Web.Controls.EditBox ebStartDateTime;
		protected Welririx.UI.Web.Controls.EditBox ebEndDateTime;
		protected Welririx.UI.Web.Controls.EditBox ebEmployeeName;
		protected Welririx.UI.Web.Controls.UserControlContainer uccGuarantorInfo;

		#endregion

		#region Web Event Handlers

		///	<summary>
		///	Code for the Load event of the PaymentArrangementAdvanceConfiguration.
		///	</summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{

		}

		#endregion
	}
}
