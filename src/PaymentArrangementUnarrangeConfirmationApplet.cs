/*
 * Child applet that opens PaymentArrangementUnarrangeConfirmation.aspx as a fixed-size modal
 * window and hands the entered unarrange reason back through CloseModalView. InitView loads a
 * localized title and opens the window. OnUnarrangeConfirmSave closes with the reason only after
 * page validation passes, and OnUnarrangeConfirmCancel closes without it. Each method adds every
 * call's Result into one running result.
 */
using System;
using System.Web.UI;
using System.Xml.Schema;
using System.Xml.Serialization;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configurator;
using Welririx.Core.DataPortal;
using Welririx.Core.Metadata;
using static Welririx.Core.ServerApplication;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	#region	Applet Framework Declaration

	#endregion Applet Framework Declaration
	///	<summary>
	///	Description of PaymentArrangementUnarrangeConfirmationApplet.
	///	</summary>
	public class PaymentArrangementUnarrangeConfirmationApplet : Welririx.UI.Web.ChildVisualApplet
	{
		#region Metadata

		
		#endregion Metadata

		#region Controls Constants

		private const string m_UNARRANGECONFIRMATIONPage = "PaymentArrangementUnarrangeConfirmation.aspx";

		private const string m_UNARRANGEREASONEditBox = "ebUnarrangeReason";

		/// <summary>
		/// Window size passed to OpenModalWindow in InitView.
		/// </summary>
		private const int m_UNARRANGECONFIRMWidth = 370;
		private const int m_UNARRANGECONFIRMHeight = 120;

		private const string m_UNARRANGECONFIRMATIONPAGETITLE = "UNARRANGECONFIRMATIONPAGETITLE";

		#endregion

		#region	Exception Constants

		#endregion

		#region	Constructors

		#endregion	Constructors

		#region	Class Properties

		protected override string PageUrl
		{
			get
			{
				// Built the same way as in the transaction-type applet: PagePath, one slash, then
				// the page file name.
				return PagePath + "/" + m_UNARRANGECONFIRMATIONPage;
			}
		}

		#endregion	Class Properties

		#region	Clean Up Methods

		/// <summary>
		/// Only delegates to the base class.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
		}
		#endregion Clean Up Methods

		#region Set Defaults

		protected override Result SetDefaultValues()
		{
			Result returnResult = Result.Success;

			#region	Set Default Control Properties

			returnResult += base.SetDefaultValues();

			#endregion	Set Default Control Properties

			return returnResult;
		}

		#endregion Set Defaults

		#region Page Event Handlers

		#region OnView
		///	<summary>
		///	View Event Handler to open Unarrange Confirmation Modal.
		///	</summary>
		public override Result InitView()
		{

			Result returnResult = Result.Success;

			string titleCaption = NullDefault.StringDefault;
			returnResult += Strings.LoadLocalString(ref titleCaption, this, m_UNARRANGECONFIRMATIONPAGETITLE);
			// Unlike the transaction-type applet, the window opens even when the title lookup
			// fails. In that case titleCaption may still hold its initial
			// NullDefault.StringDefault, and both results are merged into the return value.
			returnResult += OpenModalWindow(PageUrl, m_UNARRANGECONFIRMWidth, m_UNARRANGECONFIRMHeight, titleCaption);

			return returnResult;
		}

		#endregion OnView

		protected override Result InitialLoad()
		{
			Result returnResult = Result.Success;

			returnResult += base.InitialLoad();

			return returnResult;
		}

		#region OnClick
		#region Save
		public Result OnUnarrangeConfirmSave()
		{
			Result returnResult = Result.Success;

			// When validation fails, the method returns Success and the modal stays open.
			if (ValidatePageControls())
			{
                // The raw object read from the edit box goes to CloseModalView without conversion,
                // unlike the string cast in the transaction-type save.
                returnResult += CloseModalView(GetControlValueContaining(m_UNARRANGEREASONEditBox));
			}

			return returnResult;
		}
		#endregion Save

		#region Cancel
		public Result OnUnarrangeConfirmCancel()
		{
			Result returnResult = Result.Success;
		

			// Invalidate data and close modal bypassing form validation.
			returnResult += CloseModalView();


			return returnResult;
		}
		#endregion Cancel

		#endregion OnClick
		#endregion Page Event Handlers
	}
}
