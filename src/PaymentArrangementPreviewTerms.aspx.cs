/*
 * Code-behind for the modal page that previews arrangement terms. It declares the server controls
 * that the page's markup binds to, and its load handler is empty, so the applet supplies the
 * visible term lines.
 */
namespace Welririx.Billing
{
    using System;
    using Core = Welririx.Core;
    using ClassAttributes = Welririx.Core.ClassAttributes;
    using Welririx.UI.Web.Controls;
    
    /// <summary>
    /// Payment Arrangement Preview Terms.
    /// </summary>
    public class PaymentArrangementPreviewTerms : Welririx.UI.Web.Controls.Page
    {
        /// <summary>
        /// The preview applet finds this group area by the ID gaPreviewTerms, then clears and
        /// refills it on initial load, so the name must stay in step with that lookup.
        /// </summary>
        protected Welririx.UI.Web.Controls.GroupArea gaPreviewTerms;
        protected Welririx.UI.Web.Controls.NavigationBar NvPaymentArrangement;
        protected Welririx.UI.Web.Controls.Button btnSpace;
        protected Welririx.UI.Web.Controls.Button btnClose;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        /// <summary>
        /// Page Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
