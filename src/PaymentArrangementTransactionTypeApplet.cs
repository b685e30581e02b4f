/*
 * Child applet that opens PaymentArrangementTransactionType.aspx as a fixed-size modal window and
 * returns the chosen transaction type to its caller. InitView loads a localized title and opens
 * the window only if that load succeeded. OnClickTypeSave reads the drop-down's value and closes
 * the modal with it as a string; OnClickTypeClose closes without a value. Each method adds every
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
	///	Description of PaymentArrangementTransactionTypeApplet.
	///	</summary>
  public class PaymentArrangementTransactionTypeApplet : Welririx.UI.Web.ChildVisualApplet
	{
		#region Metadata

		
		#endregion Metadata

		#region Controls Constants

		private const string m_TRANSACTIONTYPEPage = "PaymentArrangementTransactionType.aspx";

        private const string m_TRANSACTIONTYPEDropDownBox = "ddbTransactionType";

		private const int m_TRANSACTIONTYPEWidth = 350;
		private const int m_TRANSACTIONTYPEHeight = 100;

		private const string m_TRANSACTIONTYPEPAGETITLE = "TRANSACTIONTYPEPAGETITLE";
		#endregion

		#region	Exception Constants

		#region	Applet Exceptions
		/// <summary>
		/// Result codes raised by this applet; NOTFOUNDControl (1) marks a save where the drop-down
		/// value came back null.
		/// </summary>
		public struct ResultCodesApplet
		{

			public const long NOTFOUNDControl = 1L;
		}
		#endregion Applet Exceptions

		#endregion

		#region	Constructors

		#endregion	Constructors

		#region	Class Properties

		/// <summary>
		/// Joins PagePath and the page file name with one slash, so a PagePath that already ends in
		/// a slash yields a double slash.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/" + m_TRANSACTIONTYPEPage;
			}
		}

		#endregion	Class Properties

		#region	Clean Up Methods

		/// <summary>
		/// Only delegates to the base class; this applet keeps no state of its own to clear.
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


		public override Result InitView()
		{

			Result returnResult = Result.Success;

			string titleCaption = NullDefault.StringDefault;
			returnResult += Strings.LoadLocalString(ref titleCaption, this, m_TRANSACTIONTYPEPAGETITLE);

			// The modal opens only when the title loaded; otherwise the failed result is returned
			// and no window appears.
			if (returnResult.IsSuccess)
			{
				returnResult += OpenModalWindow(PageUrl, m_TRANSACTIONTYPEWidth, m_TRANSACTIONTYPEHeight, titleCaption);
			}
			return returnResult;
		}


		protected override Result InitialLoad()
		{
			Result returnResult = Result.Success;

			returnResult += base.InitialLoad();

			return returnResult;
		}
		#endregion Set Defaults

		#region Page Event Handlers

		#region OnClick
		#region Save
		public Result OnClickTypeSave()
		{
			Result returnResult = Result.Success;

            object oControlValue = GetControlValueContaining(m_TRANSACTIONTYPEDropDownBox);

			// A null value leaves the modal open and adds an error result instead of closing.
			if (oControlValue != null)
			{
				returnResult += CloseModalView(true, Converter.CastToString(oControlValue));
			}
			else
			{
				returnResult += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Transaction Type not found in OnClickTypeSave().");
			}


			return returnResult;
		}
		#endregion Save

		#region Cancel
		public Result OnClickTypeClose()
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
