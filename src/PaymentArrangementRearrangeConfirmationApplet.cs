using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Core.User;
using static Welririx.Core.ServerApplication;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Resources;
using Welririx.SnapIn;
using Welririx.Billing;

namespace Welririx.Billing
{
	/// <summary>
	/// Modal view that asks for the reason of a payment arrangement rearrangement
	/// </summary>
	public class PaymentArrangementRearrangeConfirmationApplet : ChildVisualApplet
	{
		#region pages
		/// <summary>
		/// Page opened in the modal window; PageUrl joins it to the applet's page path.
		/// </summary>
		private const string m_REARRANGECONFIRMATIONPage = "PaymentArrangementRearrangeConfirmation.aspx";		
		#endregion

		#region Control IDs
		/// <summary>
		/// Matched by containment, not exact ID, so a renamed control must keep this text in its
		/// ID.
		/// </summary>
		private const string m_REARRANGEREASONEditBox = "ebRearrangeReason";
		#endregion

		#region Localizables
		private const string m_REARRANGECONFIRMATIONPAGETITLE = "REARRANGECONFIRMATIONPAGETITLE";
		#endregion

		#region Modal Window Size
		/// <summary>
		/// Modal window size in pixels, sized for one reason box and a navigation bar.
		/// </summary>
		private		const	int	m_REARRANGECONFIRMWidth	= 370;
		private		const	int	m_REARRANGECONFIRMHeight = 120;		
		#endregion

		/// <summary>
		/// This method returns the URL to this VisualApplet
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return this.PagePath + "/" + m_REARRANGECONFIRMATIONPage;
			}
		}
		#region Init methods

		public PaymentArrangementRearrangeConfirmationApplet()
		{
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();
		}

		protected override Result SetDefaultValues()
		{
			Result result							= Result.Success;

			result									+= base.SetDefaultValues ();

			return result;
		}

		/// <summary>
		/// Applet should open initial view base on this method
		/// </summary>
		public override Result InitView()
		{
			Result result							= Result.Success;

			string strTitle							= NullDefault.StringDefault;

			// The load result is added but the window still opens if the title fails to load, then
			// with the default title.
			result									+= Strings.LoadLocalString ( ref strTitle, this, m_REARRANGECONFIRMATIONPAGETITLE );

			result									+= base.OpenModalWindow ( this.PageUrl, m_REARRANGECONFIRMWidth, m_REARRANGECONFIRMHeight, strTitle );			

			return result;
		}

		/// <summary>
		/// Applet performs the Work flow initial load from this method
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result							= Result.Success;

			result									+= base.InitialLoad ();

			return result;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Validates the page and closes the modal view, returning the
		/// entered rearrange reason
		/// </summary>
		/// <returns>Result</returns>
		public Result OnRearrangeConfirmSave()
		{
			Result result							= Result.Success;


			// When validation fails the modal stays open and Success is returned, so the user can
			// correct the reason.
			if( base.ValidatePageControls() == true )
			{
				// The entered reason is the modal's return value; the opener receives it only
				// through this close.
				result								+= base.CloseModalView ( this.GetControlValueContaining ( m_REARRANGEREASONEditBox ) );
			}

			return result;
		}

		/// <summary>
		/// Closes the modal view without a reason
		/// </summary>
		/// <returns>Result</returns>
		public Result OnRearrangeConfirmCancel()
		{
			Result result							= Result.Success;

			// Closes with no return value, which the opener can tell apart from a saved reason.
			result									+= base.CloseModalView ();

			return result;

		}

		#endregion
	}
}
