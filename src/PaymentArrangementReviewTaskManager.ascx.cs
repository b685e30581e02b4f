/*
 * Code-behind for the review task manager user control. It declares the edit boxes and check boxes
 * for notice and broken-arrangement settings, and its load handler is empty.
 */
namespace Welririx.Billing
{
    using System;
    using Core = Welririx.Core;
    using ClassAttributes = Welririx.Core.ClassAttributes;
    using Welririx.UI.Web.Controls;
    
    public class PaymentArrangementReviewTaskManager : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GroupArea gaPaymentArrangement;
        protected Welririx.UI.Web.Controls.Label lblStatus;
        protected Welririx.UI.Web.Controls.Label lblServiceRequest;
        protected Welririx.UI.Web.Controls.Label lblDays;
        /// <summary>
        /// These field names are the control IDs that the task applet reads and writes by name, so
        /// renaming one breaks that lookup.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebBroken;
        protected Welririx.UI.Web.Controls.EditBox ebNoticeRequestType;
        protected Welririx.UI.Web.Controls.EditBox ebBrokenRequestType;
        protected Welririx.UI.Web.Controls.EditBox ebNotice;
        protected Welririx.UI.Web.Controls.CheckBox chkNotice;
        protected Welririx.UI.Web.Controls.CheckBox chkBrokenNotice;
        protected Welririx.UI.Web.Controls.CheckBox chkCloseBroken;

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
