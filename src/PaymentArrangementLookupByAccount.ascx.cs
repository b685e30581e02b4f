using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using static Welririx.Core.ServerApplication;
using Welririx.Core.User;
using Welririx.Presentation;
using Welririx.UI.Web.Controls;
using Welririx.Presentation.WebControl;
using Welririx.Resources;
using Welririx.Sql;


namespace Welririx.Billing
{
	/// <summary>
	///		Lists the payment arrangements of an account.
	/// </summary>
	public class PaymentArrangementLookupByAccount : System.Web.UI.UserControl
	{
		/// <summary>
		/// Fields are bound by ID to controls declared in the lookup markup; renaming one breaks
		/// the binding.
		/// </summary>
		protected Welririx.UI.Web.Controls.SearchGridLayout	AssetPopup;
		protected Welririx.UI.Web.Controls.NavigationBar		NavigationBar1;
		protected Welririx.UI.Web.Controls.GridColumn			gcFloorID;
		protected Welririx.UI.Web.Controls.GridColumn			gcFloorKey;
		protected Welririx.UI.Web.Controls.SearchGridLayout	SearchGridLayout1;
		protected Welririx.UI.Web.Controls.GridColumn			gcRoomID;
		protected Welririx.UI.Web.Controls.Grid				gAssetPopup;

		private void Page_Load( object sender, System.EventArgs e )
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before base.OnInit so the Load handler is wired before the
		/// control's load phase.
		/// </summary>
		override protected void OnInit( EventArgs e )
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit( e );
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new EventHandler(this.Page_Load);
		}
		#endregion

	}


}
