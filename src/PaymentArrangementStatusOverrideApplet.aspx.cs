/*
 * Drives the status override dialog for one payment arrangement. SetDefaultValues registers a
 * PaymentArrangement component in CompList under "PaymentArrangement", and InitView then sets its
 * key and opens the page in a modal window, so InitView relies on SetDefaultValues having run
 * first. On initial load the status drop-down is filled from ArrangementStatus names and then set,
 * with the reason box, from the newest status history record. OnStatusChanged shows the close
 * check box only for Brokenbyothers. OnSaveClick closes the dialog and returns the chosen status,
 * the reason and whether to close the arrangement.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	/// <summary>
	/// Summary description for PaymentArrangementStatusOverride.
	/// </summary>
	public class PaymentArrangementStatusOverrideApplet : ChildVisualApplet
	{
		#region AppletResultCodes
		/// <summary>
		/// Codes for error Results: NULLComponent when the arrangement component is missing from
		/// CompList, and NOTFOUNDControl when a control lookup by ID fails.
		/// </summary>
		public struct AppletResultCodes
		{
			public const long NULLComponent = 0;
			public const long NOTFOUNDControl = 1;
		}

		#endregion AppletResultCodes

		#region attributes

		private const string m_PAYMENTARRANGEMENT = "PaymentArrangement";
		private const string m_PAYMENTARRANGEMENTMoniker = "Welririx.Billing.PaymentArrangement";
	
		/// <summary>
		/// The leading slash is part of the constant because PageUrl appends it directly to
		/// PagePath.
		/// </summary>
		private const string m_STATUSOVERRIDEPAGE = "/PaymentArrangementStatusOverride.aspx";

		private const string m_REASONEditBox = "ebReason";
		private const string m_STATUSDropDownBox = "ddStatus";
		private const string m_CLOSECheckBox = "ckClose";
		private const int m_WIDTH = 350;
		private const int m_HEIGHT = 250;
		private const string m_PAGETITLE = "PageTitle";

        #endregion attributes

		#region Browser Override Methods
		protected override string PageUrl
		{
			get
			{
                return PagePath + m_STATUSOVERRIDEPAGE;
			}
		}	
		
		/// <summary>
		/// This method does all initialization and set defaults values for the applet
		/// </summary>
        protected override Result SetDefaultValues()
        {
            Result l_objResult = Result.Success;
            l_objResult += base.SetDefaultValues();

            if (l_objResult.IsSuccess)
            {
				// If the moniker yields no IPaymentArrangement, nothing is added and success is
				// still returned; SetControlsValues later reports NULLComponent.
				IPaymentArrangement l_objPaymentArrangement = NewComponent(m_PAYMENTARRANGEMENTMoniker, base.CurrentUser) as IPaymentArrangement;
                if (l_objPaymentArrangement != null)
                {
					CompList.Add(l_objPaymentArrangement, m_PAYMENTARRANGEMENT);
				}
            }

            return l_objResult;

        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
        }

        #endregion


		/// <summary>
		///  This method should be called right after an instance of this class has been 
		///  made.
		/// </summary>
		public Result InitView(int p_iPaymentArrangementKey) 
		{
            Result l_objResult = Result.Success;

			// A missing component is skipped without an error here, and the modal window opens
			// anyway.
			IPaymentArrangement l_objPaymentarrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;

			if (l_objPaymentarrangement != null)
			{
				l_objPaymentarrangement.PaymentArrangementKey = p_iPaymentArrangementKey;
			}

            string l_sTitle = NullDefault.StringDefault;
			// The window title is read from this applet's local string resource keyed PageTitle.
			ServerApplication.Strings.LoadLocalString(ref l_sTitle, this, m_PAGETITLE);
			l_objResult += OpenModalWindow(PageUrl, m_WIDTH, m_HEIGHT, l_sTitle );
			
			return l_objResult;
		}

        protected override Result InitialLoad()
        {
            Result l_objResult = Result.Success;

            l_objResult += base.InitialLoad();

            if (l_objResult.IsSuccess)
            {
                // The drop-down is filled before SetControlsValues sets its SelectedValue, so the
                // status to select is already among the items.
                l_objResult += PopulateStatusDropDown();
            }

			if (l_objResult.IsSuccess)
			{
				l_objResult += SetControlsValues();
			}

            return l_objResult;
        }


		/// <summary>
		/// On Save button click
		/// </summary>
		public Result OnSaveClick()
		{
			Result l_objResult = Result.Success;

			if (ValidatePageControls())
			{
				// Enum.Parse throws if the selected value is not an ArrangementStatus name;
				// PopulateStatusDropDown puts only such names in the list.
				ArrangementStatus l_eArrangementStatus = (ArrangementStatus)Enum.Parse(typeof(ArrangementStatus), Converter.CastToString(GetControlValueContaining(m_STATUSDropDownBox)));
				bool l_bCloseArrangement = false;

				// The arrangement is closed for status Closed, or for Brokenbyothers when ckClose
				// is checked. The null check avoids unboxing a missing value. For example,
				// Brokenbyothers with the box unchecked leaves the flag false.
				if (l_eArrangementStatus == ArrangementStatus.Closed)
				{
					l_bCloseArrangement = true;
				}
				else if (l_eArrangementStatus == ArrangementStatus.Brokenbyothers &&
					GetControlValContaining(m_CLOSECheckBox) != null && 
					(bool)GetControlValContaining(m_CLOSECheckBox))
				{
					l_bCloseArrangement = true;
				}

				// The dialog result is an object array in the order status, reason text, close
				// flag.
				l_objResult += CloseModalView(new object[] {l_eArrangementStatus, GetControlValueContaining(m_REASONEditBox),
								l_bCloseArrangement});
			}

			return l_objResult;
		}

		public Result OnStatusChanged()
		{
			ArrangementStatus l_eArrangementStatus = (ArrangementStatus)Enum.Parse(typeof(ArrangementStatus), Converter.CastToString(GetControlValueContaining(m_STATUSDropDownBox)));

			if (l_eArrangementStatus == ArrangementStatus.Brokenbyothers)
			{
				// This visibility rule matches OnSaveClick, where the check box counts only for
				// Brokenbyothers.
				SetControlAttribute(m_CLOSECheckBox, "visible", true);
			}
			else
			{
				SetControlAttribute(m_CLOSECheckBox, "visible", false);
			}

			return Result.Success;

		}


		/// <summary>
		/// This method populates the Status Drop Down box
		/// </summary>
		private Result PopulateStatusDropDown()
		{
			Result l_objResult = Result.Success;

			DropDownBox l_objStatusDropDown= FindControl(m_STATUSDropDownBox) as DropDownBox;

			if (l_objStatusDropDown != null)
			{

				string[] statusList = Enum.GetNames(typeof(ArrangementStatus));   
				//Populate the status Drop down 
				foreach (string status in statusList)
				{
					// Intelligentbilling and PendingAPI are left out of the choices; each
					// remaining name becomes both the text and the value of an item.
					if (status != Converter.CastToString(ArrangementStatus.Intelligentbilling) &&
						status != Converter.CastToString(ArrangementStatus.PendingAPI))
					{
						l_objStatusDropDown.Items.Add(new DropDownItem(status, status, NullDefault.StringDefault));
					}
				}
			}
			else
			{
				l_objResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control not found in PopulateStatusDropDown()");
			}

			return l_objResult;
		}


		/// <summary>
		/// This method sets the control values to the corresponding component values
		/// </summary>
		private Result SetControlsValues()
		{
			Result l_objResult = Result.Success;
			
			// These defaults stay if the arrangement has no history record; Intelligentbilling is
			// not among the drop-down items.
			ArrangementStatus l_eArrangementStatus = ArrangementStatus.Intelligentbilling;
			string l_sReason = NullDefault.StringDefault;

			IPaymentArrangement l_objPaymentarrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;

			if (l_objPaymentarrangement != null)
			{
				// The arrangement is loaded by the key set in InitView before its status histories
				// are read.
				l_objResult += l_objPaymentarrangement.LoadByKey();

				if (l_objResult.IsSuccess)
				{
					l_objResult += GetLatestArrangementHistoryRecord(l_objPaymentarrangement.ArrangementStatusHistories, 
						out  l_eArrangementStatus, out l_sReason);
				}

				if (l_objResult.IsSuccess)
				{
					DropDownBox l_objStatusDropDown = FindControl(m_STATUSDropDownBox) as DropDownBox;
					if (l_objStatusDropDown != null)
					{
						l_objStatusDropDown.SelectedValue = Converter.CastToString(l_eArrangementStatus);
					}
					else
					{
						// Both control lookups run even when the first fails, so each missing
						// control adds its own error.
						l_objResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control not found in SetControlsValues()");
					}

					EditBox l_objReasonEdit = FindControl(m_REASONEditBox) as EditBox;
					if (l_objReasonEdit != null)
					{
						l_objReasonEdit.Text = l_sReason;
					}
					else
					{
						l_objResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Control not found in SetControlsValues()");
					}
				}
			}
			else
			{
				l_objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null PaymentArrangement object in SetControlsValues()");
			}

			return l_objResult;
		}

		/// <summary>
		/// This method sets the Reason and the Status to the latest record in the arrangementStatusHistory detail table
		/// </summary>
		private Result GetLatestArrangementHistoryRecord (IArrangementStatusHistoryCollection p_objArrangementStatusHistory, 
			out ArrangementStatus p_eArrangementStatus, out string p_sReason)
		{

			Result l_objResult = Result.Success;

			// initialize the out variables
			p_eArrangementStatus = ArrangementStatus.Intelligentbilling;
			p_sReason = NullDefault.StringDefault;

			// History is read whenever it has a record; with none the outputs keep their defaults.
			if (p_objArrangementStatusHistory.Count >= 1)
			{
				// Sorting by AddedDateTime descending makes the first loaded record the newest
				// one; the loop below takes it and breaks.
				l_objResult += p_objArrangementStatusHistory.SetOrderBy("AddedDateTime",
																					OrderByDirection.Descending);
				if (l_objResult.IsSuccess)
				{
					l_objResult += p_objArrangementStatusHistory.Load();
				}

				if (l_objResult.IsSuccess)
				{
					foreach (IArrangementStatusHistory l_objArrangementStatusHistory in p_objArrangementStatusHistory)
					{
						p_eArrangementStatus = l_objArrangementStatusHistory.Status;
						p_sReason = l_objArrangementStatusHistory.Reason;
						break;
					}
				}
			}

			return l_objResult;

		}

	}
}
