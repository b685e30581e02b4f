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
	/// Summary description for PaymentArrangementTemplateIDSearch.
	/// </summary>
	public class PaymentArrangementTemplateIDSearch : System.Web.UI.UserControl
	{

		#region Web Controls

		protected Welririx.UI.Web.Controls.SearchGridLayout sglTemplateID;
		protected Welririx.UI.Web.Controls.GroupArea gaTemplateID;
		protected Welririx.UI.Web.Controls.EditBox ebTemplateID;
		protected Welririx.UI.Web.Controls.Grid gdTemplateID;
		protected Welririx.UI.Web.Controls.GridColumn gcAddressTemplateKey;
		protected Welririx.UI.Web.Controls.GridColumn gcTemplateID;		
	
		#endregion Web Controls

		#region EventsHandlers

		protected void Page_Load(object sender, EventArgs e)
		{}

		/// <summary>
		/// InitializeComponent wires Page_Load before base.OnInit runs.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	
		#endregion EventsHandlers

	}
}
