/*
 * Drives a modal web screen that creates or edits a payment arrangement covering an account's
 * unpaid bill types. SetDefaultValues creates one arrangement component and registers it in
 * CompList, and nearly every handler fetches that same component back by id. View state keys carry
 * decisions between postbacks: advanced or template mode, rearrange, the per-bill-type pending
 * amounts, the pending warning box, the rollback choice and the disallow flag. An InitView
 * overload runs CheckBeforeInitialLoad, which can block the screen or raise a Yes/No/Cancel
 * warning before the window opens. InitialLoad then fills the aging blocks, billed averages and
 * bill type grid and swaps in the template or advanced sub-view. Grid selection rebuilds the bill
 * types and total, and OnSavePaymentArrangement validates, may ask about rolling back the last
 * installment, and then adds, updates or hands off to a rearrange confirmation applet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Welririx.Core;
using Welririx.Logging;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Core.AccessControl;
using Welririx.Core.Resources;
using Welririx.Resources;
using Welririx.Billing.BillingCommon;

namespace Welririx.Billing
{
    /// <summary>
    /// Child visual applet whose public handlers are bound to controls on the create-arrangement
    /// page and its swapped user controls. All fields are constants. Anything that must survive a
    /// postback is kept in view state through SaveStateValue or in CompList, never in instance
    /// fields, because each request may run on a fresh applet instance.
    /// </summary>
    public class CreatePaymentArrangementApplet : ChildVisualApplet
    {
        #region Constants
        /// <summary>
        /// CompList id under which the single arrangement component is stored. Nearly every method
        /// fetches the arrangement with this id and reports NULLComponent when the lookup or cast
        /// yields null.
        /// </summary>
        private const string m_PAYMENTARRANGEMENT = "PaymentArrangement";
        /// <summary>
        /// Monikers passed to NewComponent or ServerApplication.NewComponent to create business
        /// components: the arrangement itself, arrangement collections, account transactions,
        /// arrangement bill types, status history rows, bill collections and the account. Callers
        /// cast the returned component with as or a direct cast and check for null where they guard
        /// against a missing component.
        /// </summary>
        private const string m_PAYMENTARRANGEMENTMoniker = "Welririx.Billing.PaymentArrangement";
        private const string m_PAYMENTARRANGEMENTSMoniker = "Welririx.Billing.PaymentArrangementCollection";
        private const string m_ACCOUNTTRANSACTIONSMoniker = "Welririx.Billing.AccountTransactionCollection";
        private const string m_ARRANGEMENTBILLTYPEMoniker = "Welririx.Billing.ArrangementBillType";
        private const string m_ARRANGEMENTSTATUSHISTORYMoniker = "Welririx.Billing.ArrangementStatusHistory";
        private const string m_BILLSMoniker = "Welririx.Billing.BillCollection";
        private const string m_ACCOUNTMoniker = "Welririx.Billing.Account";

        /// <summary>
        /// Monikers of the child applets opened with CallChildApplet: the terms preview, template
        /// search, rearrange confirmation and unarrange confirmation. AgingBlocksSetup, listed
        /// among them, is a business component loaded by PopulateAgingBlock, not an applet.
        /// </summary>
        private const string m_PAYMENTARRANGEMENTPREVIEWTERMSAPPLETMoniker = "Welririx.Billing.PaymentArrangementPreviewTermsApplet";
        private const string m_PAYMENTARRANGEMENTTEMPLATESEARCHAPPLETMoniker = "Welririx.Billing.PaymentArrangementTemplateSearchApplet";
        private const string m_PAYMENTARRANGEMENTREARRANGECONFIRMATIONAPPLETMoniker = "Welririx.Billing.PaymentArrangementRearrangeConfirmationApplet";
        private const string m_AGINGBLOCKSSETUPMoniker = "Welririx.Billing.AgingBlocksSetup";
        private const string m_PAYMENTARRANGEMENTUNARRANGECONFIRMATIONAPPLETMoniker = "Welririx.Billing.PaymentArrangementUnarrangeConfirmationApplet";

        // Message IDs that cannot be done in ResourceDescriptors
        // Icannot use ResourceDescriptors as it is not as flexible as constructing the message locally
        // Especially where construction of message from code is required
        private const string m_SUCCESS = "Success";
        /// <summary>
        /// Resource ids turned into localized text by GetMessage and shown by DisplayMessage,
        /// either as a popup or as a validation message on a control. A text containing a {0}
        /// placeholder is formatted with DisplayMessage's filler argument, as happens for the
        /// invalid template message, which receives the typed template id.
        /// </summary>
        private const string m_NOARRANGEMENTBILLTYPES = "NoArrangementBillTypes";
        private const string m_REQUIREDPAYMENTS = "REQUIREDPayments";
        private const string m_REQUIREDPAYMENTAMOUNT = "REQUIREDPaymentAmount";
        private const string m_USEDBILLTYPE = "UsedBillType";
        private const string m_PROMPTUNARRANGEBILLTYPETITLE = "UnarrangeBillTypePromptTitle";
        private const string m_PROMPTUNARRANGEBILLTYPE = "UnarrangeBillTypePrompt";
        /// <summary>
        /// Loaded directly through ServerApplication.Strings rather than DisplayMessage, because
        /// OnSavePaymentArrangement formats it with four values: the regular payment amount, the
        /// last installment date, the final payment amount and the final payment date.
        /// </summary>
        private const string m_ROLLBACKLASTINSTALLMENT = "RollBackLastInstallment";
        private const string m_REQUIREDARRANGEMENTTEMPLATE = "RequiredArrangementTemplate";
        private const string m_INVALIDARRANGEMENTTEMPLATE = "InValidArrangementTemplate";
        private const string m_REQUIREDFULLAMOUNTDUEBY = "RequiredFullAmountDueBy";
        private const string m_INVALIDDOWNPAYMENT = "INVALIDDownPayment";
        private const string m_VALIDATETOTALARRANGEDAMOUNT = "ValidateTotalArrangedAmount";
        private const string m_PAYMENTARRANGEMENTTITLE = "ParentArrangementTitle";
        private const string m_INVALIDARRANGETOTALAMOUNT = "InvalidArrangeTotalAmount";
        private const string m_ARRANGEMENTCREATED = "ArrangementCreated";
        private const string m_REQUIREDDOWNPAYMENTDUEDATE = "RequiredDownPaymentDueDate";
        private const string m_REQUIREDDOWNPAYMENTAMOUNT = "RequiredDownPaymentAmount";
        /// <summary>
        /// Resource id of the word appended to each aging block label. A block value of 30 gives
        /// the label "30 " followed by this localized text, and the last block gets a plus sign
        /// before the space.
        /// </summary>
        private const string m_Days = "Days";

        /// <summary>
        /// Texts shown for the two entries that FillArrangementType adds to the ddType drop-down.
        /// The item values come from TempArrangementType, not from these texts, so translating the
        /// texts does not affect the type mapping in SetArrangeType.
        /// </summary>
        private const string m_FIXEDAMOUNT = "FixedAmount";
        private const string m_FIXEDPERIOD = "FixedPeriod";
        /// <summary>
        /// Further messages raised during validation: an invalid bimonthly start day, a down
        /// payment greater than the arranged total, a blocked arrangement, the pending warning box
        /// with its title, a down payment due on or after the start date, and the two guarantor
        /// messages.
        /// </summary>
        private const string m_INVALIDStartDate = "InvalidStartDate";
        private const string m_DOWNGREATERTHANARRANGED = "DownPmtGreaterThanArrangedAmt";
        private const string m_DISALLOWARRANGEMENTS = "DisallowArrangement";
        private const string m_PENDINGSTATEWARNING = "PendingStateWarning";
        private const string m_PENDINGSTATEWARNINGTITLE = "PendingStateWarningTitle";
        private const string m_STARTANDDOWNPMTDATESCONFLICT = "StartAndDownPaymentDatesConflict";
        private const string m_GUARANTORISREQUIRED = "GuarantorRequired";
        private const string m_INVALIDGUARANTOR = "InValidGuarantor";

        /// <summary>
        /// View state keys. AdvancedConfig selects the advanced sub-view over the template one.
        /// Rearrange marks an existing arrangement reopened for rearrangement. WarnBillType holds a
        /// Hashtable from bill type key to {pending unpaid, unapproved unpaid}. WarningMessageBox
        /// is true while the pending warning is shown, and AddWarnedBalance records a Yes answer to
        /// it. RollBackLast carries the rollback choice across the rearrange confirmation.
        /// ExistingPA marks a loaded arrangement. ExistingArrangedBillType holds the bill type
        /// waiting to be unarranged. DisallowArrangement blocks the screen.
        /// </summary>
        private const string m_ISADVANCEDCONFIG = "AdvancedConfig";
        private const string m_ISREARRANGE = "Rearrange";
        private const string m_SVWarnBillType = "WarnBillType";
        /// <summary>
        /// Button values compared with what the message boxes return to their close handlers.
        /// OnCloseRollBackFinalAmount does not use these and compares an uppercased "YES" literal
        /// instead.
        /// </summary>
        private const string m_YES = "Yes";
        private const string m_NO = "No";
        private const string m_CANCEL = "Cancel";
        private const string m_SVMessageBox = "WarningMessageBox";
        private const string m_SVAddWarnedBalance = "AddWarnedBalance";
        private const string m_SVRollBackLastPayment = "RollBackLast";
        private const string m_SVExistingPA = "ExistingPA";
        private const string m_SVExistingArrangedBillType = "ExistingArrangedBillType";
        private const string m_SVDisallowArrangement = "DisallowArrangement";
        private const string m_SVProceed = "Proceed";

        // Web Page
        private const string m_CREATEPAYMENTARRANGEMENTPage = "CreatePaymentArrangement.aspx";

        // Constant values of user control names
        private const string m_FIXEDAMOUNTSWAPPage = "PaymentArrangementFixedAmountSwap.ascx";
        /// <summary>
        /// Sub-views swapped into the arrangement type container inside the advanced view.
        /// RendersOnArrangeType chooses between them and prefixes each with PagePath and a slash.
        /// </summary>
        private const string m_FIXEDPERIODSWAPPage = "PaymentArrangementFixedPeriodSwap.ascx";
        /// <summary>
        /// Sub-views swapped into the uccPaymentArrangement container. These names already begin
        /// with a slash because they are appended to PagePath directly.
        /// </summary>
        private const string m_PAYMENTARRANGEMENTADVANCECONFIGURATIONPage = "/PaymentArrangementAdvanceConfiguration.ascx";
        private const string m_PAYMENTARRANGEMENTTEMPLATECONFIGURATIONPage = "/PaymentArrangementTemplateConfiguration.ascx";
        /// <summary>
        /// Blank view swapped in before the advanced or template view in the click handlers and in
        /// the template path, so the container is emptied before the target view is loaded into it.
        /// </summary>
        private const string m_PAYMENTARRANGEMENTBLANKPage = "/PaymentArrangementBlank.ascx";
        private const string m_GUARANTORINFOPage = "/PaymentArrangementGuarantorInfo.ascx";

        // EditBox names
        private const string m_ARRANGEMENTTEMPLATEEditBox = "ebArrangementTemplate";
        /// <summary>
        /// Read-only boxes that SetBilledAverages fills with the principal billed over the past
        /// year and with that sum divided by 12, 52 and 365.
        /// </summary>
        private const string m_YEARLYBILLEDEditBox = "ebYearly";
        private const string m_MONTHLYBILLEDEditBox = "ebMonthly";
        private const string m_WEEKLYBILLEDEditBox = "ebWeekly";
        private const string m_DAILYBILLEDEditBox = "ebDaily";
        private const string m_DELINQUENCYBALANCEEditBox = "ebDelinquencyBalance";

        // Grid name
        private const string m_BILLTYPEGrid = "gdBillType";

        // Constant values for user control names and their equivalent EditBox component names
        private const string m_PAYMENTARRANGEMENTTERMSUserContainer = "uccPaymentArrangementTerms";
        /// <summary>
        /// Container whose content is switched between the blank, advanced configuration and
        /// template configuration views.
        /// </summary>
        private const string m_PAYMENTARRANGEMENTUserContainer = "uccPaymentArrangement";
        private const string m_PAYMENTTERMSGroupArea = "gaPaymentTerms";
        /// <summary>
        /// Id of the arrangement type container inside the advanced view. RendersOnArrangeType
        /// builds its client id by reusing the decorated prefix of the arranged date box.
        /// </summary>
        private const string m_ArrangementTypeUCC = "uccArrangementType";
        /// <summary>
        /// Frequency drop-downs. ddFrequency belongs to the fixed amount sub-view. ddFPFrequency
        /// and ddAmountFrequency belong to the fixed period sub-view, serving its Payments and
        /// Payment Amount options respectively.
        /// </summary>
        private const string m_FREQUENCYDropDown = "ddFrequency";
        private const string m_AVERAGERadioButton = "rbAverage";
        private const string m_MINIMUMRadioButton = "rbMinimum";
        private const string m_FPFREQUENCYDropDown = "ddFPFrequency";
        private const string m_AMOUNTFREQUENCYDropDown = "ddAmountFrequency";
        private const string m_TYPEDropDown = "ddType";
        /// <summary>
        /// Radio buttons for the three fixed period variants. SetEnabledDisabledControls reads them
        /// in the order Payments, Payment Amount, Full Amount Due By and configures the page for
        /// the first one found checked.
        /// </summary>
        private const string m_PAYMENTSRadioButton = "rbPayments";
        private const string m_PAYMENTAMOUNTRadioButton = "rbPaymentAmount";
        private const string m_FULLAMOUNTDUEBYRadioButton = "rbFullAmount";
        private const string m_PAYMENTSEditBox = "ebPayments";
        private const string m_PAYMENTAMOUNTEditBox = "ebPaymentAmount";
        private const string m_FIXEDAMOUNTEditBox = "ebFixedAmount";
        private const string m_DUEBYEditBox = "ebDueBy";
        /// <summary>
        /// Pay Oldest First and Include Current change how SetTotalArrangedAmount derives the total
        /// through the arrangement's flags. Include Current is cleared and disabled whenever Pay
        /// Oldest First is unchecked.
        /// </summary>
        private const string m_PAYOLDESTFIRSTCheckBox = "chkPayOldestFirst";
        private const string m_INCLUDECURRENTCheckBox = "chkIncludeCurrent";
        /// <summary>
        /// Box for the current aging balance. Aging blocks 1 to 4 use ebAging followed by the block
        /// number instead.
        /// </summary>
        private const string m_AGINGCURRENTEditBox = "ebAgingCurrent";
        private const string m_EMPLOYEENAMEEditBox = "ebEmployeeName";
        private const string m_ARRANGEDDATEEditBox = "ebArrangedDate";
        private const string m_STARTDATETIMEEditBox = "ebStartDateTime";
        private const string m_ENDDATETIMEEditBox = "ebEndDateTime";
        private const string m_DOWNPAYMENTDUEDATEEditBox = "ebDownPaymentDueDate";
        private const string m_DOWNPAYMENTEditBox = "ebDownPayment";
        private const string m_GUARANTORINFOUserContainer = "uccGuarantorInfo";

        /// <summary>
        /// Prefix of the aging block boxes. PopulateAgingBlock appends the loop index to it, so i =
        /// 3 looks up ebAging3.
        /// </summary>
        private const string m_AGING = "ebAging";
        /// <summary>
        /// Markers stored in the grid's gcSelect column. A row holding DESELECT is included in the
        /// arrangement: SetArrangementBillTypeCollection adds only those rows, and
        /// SetTotalArrangedAmount sums and selects only them. SELECT marks an excluded row, and any
        /// other value is also treated as excluded.
        /// </summary>
        private const string m_DESELECT = "DESELECT";
        private const string m_SELECT = "SELECT";

        /// <summary>
        /// Width and height passed to OpenModalWindow each time an InitView overload opens the
        /// page.
        /// </summary>
        private const int m_WIDTH = 900;
        private const int m_HEIGHT = 730;
        #endregion

        #region Result Codes
        /// <summary>
        /// Codes attached to the error Results this class creates. NULLComponent covers missing
        /// components and missing state values, NOTFOUNDControl covers missing controls or control
        /// values, FAILEDOperation is not raised here, and FAILEDLoad covers load and DataTable
        /// failures.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long NULLComponent = 0L;
            public const long NOTFOUNDControl = 1L;
            public const long FAILEDOperation = 2L;
            public const long NODATAFOUND = 3L;
            public const long FAILEDLoad = 3L;
        }
        #endregion

        #region Enumerations
        /// <summary>
        /// Values stored as drop-down item values in ddType and compared as strings in
        /// SetArrangeType. FixedAmount selects ArrangementType.FixedAmount, while FixedPeriod maps
        /// to one of Payments, PaymentAmount or FullAmount.
        /// </summary>
        public enum TempArrangementType
        {
            FixedPeriod = 80,
            FixedAmount = 65
        }

        #endregion

        #region Properties
        /// <summary>
        /// Url of the page displayed by this applet
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                // Page path, a slash and the page file. Every InitView overload opens this URL in
                // the modal window.
                return PagePath + "/" + m_CREATEPAYMENTARRANGEMENTPage;
            }
        }
        #endregion

        #region Constructor / Deconstructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CreatePaymentArrangementApplet()
            : base()
        {

        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Clean up any State information when this VisualApplet View is closed
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Base cleanup runs first. Then each of the nine view state keys this applet writes is
            // cleared, so a later opening of the view starts without leftover flags such as an
            // earlier disallow or rearrange decision.
            base.CleanUpStateSettings();

            ClearStateValue(m_ISADVANCEDCONFIG);
            ClearStateValue(m_ISREARRANGE);
            ClearStateValue(m_SVWarnBillType);
            ClearStateValue(m_SVMessageBox);
            ClearStateValue(m_SVAddWarnedBalance);
            ClearStateValue(m_SVRollBackLastPayment);
            ClearStateValue(m_SVExistingPA);
            ClearStateValue(m_SVExistingArrangedBillType);
            ClearStateValue(m_SVDisallowArrangement);
        }

        /// <summary>
        /// Sets Default Values
        /// </summary>
        protected override Result SetDefaultValues()
        {
            // Seeds the boolean view state flags before any other step, then creates the
            // arrangement component that the rest of the class fetches from CompList.
            Result result = Result.Success;

            result += base.SetDefaultValues();
            // These keys must exist before InitView, InitialLoad and FillArrangementType cast them
            // straight to bool. Unboxing a missing state value would throw instead of reading
            // false.
            SaveStateValue(m_SVMessageBox, false);
            SaveStateValue(m_SVAddWarnedBalance, false);
            SaveStateValue(m_SVRollBackLastPayment, false);
            SaveStateValue(m_SVExistingPA, false);
            SaveStateValue(m_SVDisallowArrangement, false);
            SaveStateValue(m_ISREARRANGE, false);

            if (result.IsSuccess)
            {
                // Created only when the base defaults succeeded. If NewComponent yields nothing,
                // no component is registered, and later lookups through m_PAYMENTARRANGEMENT
                // report NULLComponent.
                IPaymentArrangement paymentArrangement = NewComponent(m_PAYMENTARRANGEMENTMoniker, CurrentUser) as IPaymentArrangement;
                if (paymentArrangement != null)
                {
                    CompList.Add(paymentArrangement, m_PAYMENTARRANGEMENT);
                }
            }
            return result;
        }

        /// <summary>
        /// Sets up the view based on context data and prepares the view for display
        /// Stores window data in view state
        /// </summary>
        public override Result InitView()
        {
            // Parameterless overload used by OnCloseWarnMessage after the pending warning is
            // answered. It opens the page without rerunning CheckBeforeInitialLoad, so the warning
            // is not raised a second time. The mode flags set by the earlier overload stay in view
            // state.
            Result result = Result.Success;
            string title = NullDefault.StringDefault;

            result += GetMessage(m_PAYMENTARRANGEMENTTITLE, out title);
            if (result.IsSuccess)
            {
                // The window opens only when the title text loaded successfully.
                result += OpenModalWindow(PageUrl, m_WIDTH, m_HEIGHT, title);
            }

            return result;
        }

        /// <summary>
        /// Sets up the view based on context data and prepares the view for display
        /// Stores window data in view state
        /// </summary>
        public Result InitView(int p_iAccountKey)
        {
            // Entry for a new arrangement on an account. It sets the account key on the fresh
            // arrangement, selects template mode and scans pending items. The window opens only
            // when no warning box is up and arranging is not disallowed.
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                // The account key drives every later load: the account's bills, its aging
                // balances, bill type counts and the search for other arrangements on the account.
                paymentArrangement.Account.AccountKey = p_iAccountKey;

                // A new arrangement starts in template configuration mode. The user can switch
                // with OnClickAdvanceConfiguration.
                SaveStateValue(m_ISADVANCEDCONFIG, false);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement object in InitView().");
            }

            if (result.IsSuccess)
            {
                // This call can set WarningMessageBox or DisallowArrangement and show its own box.
                // The checks below then keep the page from opening now. With a pending warning,
                // the page opens later through OnCloseWarnMessage once Yes or No is chosen.
                result += CheckBeforeInitialLoad();
            }

            if (result.IsSuccess)
            {
                // Both casts rely on SetDefaultValues having stored these flags.
                bool messageState = (bool)(GetStateValue(m_SVMessageBox));
                bool disAllowArrangement = (bool)(GetStateValue(m_SVDisallowArrangement));

                if (!messageState && !disAllowArrangement)
                {
                    string title = NullDefault.StringDefault;

                    result += GetMessage(m_PAYMENTARRANGEMENTTITLE, out title);
                    if (result.IsSuccess)
                    {
                        result += OpenModalWindow(PageUrl, m_WIDTH, m_HEIGHT, title);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sets up the view based on context data and prepares the view for display after a Rearrange has occurred
        /// </summary>
        public Result InitView(int p_iPaymentArrangementKey, bool p_bIsRearrange)
        {
            // Entry for an existing arrangement. It loads the arrangement by key and picks
            // advanced mode when it has no real template. It then marks the arrangement as
            // existing and follows the same pending check and window opening as the account
            // overload.
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                paymentArrangement.PaymentArrangementKey = p_iPaymentArrangementKey;
                // Stored for UpdatePaymentArrangement, which routes a rearrange through the
                // confirmation applet instead of calling Update directly.
                SaveStateValue(m_ISREARRANGE, p_bIsRearrange);

                result += paymentArrangement.LoadByKey();
                if (result.IsSuccess)
                {
                    // Keys of 1 or less are treated as no saved arrangement. In that case nothing
                    // further happens, and no error is added even though the load reported
                    // success.
                    if (paymentArrangement.PaymentArrangementKey > 1)
                    {
                        // A template key above 1 means the arrangement was made from a template. A
                        // key of 1 or less, which is the value ClearPaymentArrangement writes,
                        // means it was configured by hand, so the advanced view is restored.
                        if (paymentArrangement.ArrangementTemplate.ArrangementTemplateKey > 1)
                        {
                            SaveStateValue(m_ISADVANCEDCONFIG, false);
                        }
                        else
                        {
                            SaveStateValue(m_ISADVANCEDCONFIG, true);
                        }

                        // FillArrangementType reads this flag to preselect Fixed Period for loaded
                        // arrangements that are not Fixed Amount.
                        SaveStateValue(m_SVExistingPA, true);

                        if (result.IsSuccess)
                        {
                            result += CheckBeforeInitialLoad();
                        }

                        if (result.IsSuccess)
                        {
                            bool messageState = (bool)(GetStateValue(m_SVMessageBox));
                            bool disAllowArrangement = (bool)(GetStateValue(m_SVDisallowArrangement));

                            if (!messageState && !disAllowArrangement)
                            {
                                string title = NullDefault.StringDefault;

                                result += GetMessage(m_PAYMENTARRANGEMENTTITLE, out title);
                                if (result.IsSuccess)
                                {
                                    result += OpenModalWindow(PageUrl, m_WIDTH, m_HEIGHT, title);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A failed load adds a FAILEDLoad error on top of the load's own result. A
                    // load that reports success but yields a key of 1 or less produces no error at
                    // all.
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Load Failed Payment Arrangement object in InitView().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement object in InitView().");
            }

            return result;
        }

        /// <summary>
        /// Must be inherited and defined with what should happen
        /// upon the loading of the view
        /// </summary>
        protected override Result InitialLoad()
        {
            // Renders the page only when neither the pending warning box nor the disallow flag is
            // active. Otherwise the base load runs, but none of the grids, averages or sub-views
            // are filled.
            Result result = Result.Success;

            result += base.InitialLoad();

            if (result.IsSuccess)
            {
                if (!(bool)GetStateValue(m_SVMessageBox) && !(bool)GetStateValue(m_SVDisallowArrangement))
                {
                    result += RenderPageControl();
                }
            }

            return result;
        }

        /// <summary>
        /// Warn the user that if they continue, any pending items will 
        /// become arrangeable and will be applied to the arrangement
        /// </summary>
        public Result WarnBeforeMakingAmountArrangeable()
        {
            // Sets the message box flag first, so InitView and InitialLoad skip opening and
            // rendering while the Yes/No/Cancel box is up. Cancel is the default button, and
            // OnCloseWarnMessage receives whichever button is chosen.
            Result result = Result.Success;

            string message = NullDefault.StringDefault;
            string title = NullDefault.StringDefault;

            SaveStateValue(m_SVMessageBox, true);

            result += GetMessage(m_PENDINGSTATEWARNING, out message);

            if (result.IsSuccess)
            {
                result += GetMessage(m_PENDINGSTATEWARNINGTITLE, out title);
            }

            if (result.IsSuccess)
            {
                result += OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.YesNoCancel, title, string.Empty,
                                            new EventDelegate(OnCloseWarnMessage), CmdShowMessageBox.MessageBoxButton.Cancel);
            }

            return result;
        }

        /// <summary>
        /// Warns the user that the previous action will become 
        /// used and will be applied to the arrangement
        /// </summary>
        public Result OnCloseWarnMessage(params object[] buttons)
        {
            // Yes and No both clear the box flag and open the page through the parameterless
            // InitView. Yes also lets unapproved unpaid amounts be added to each bill type's
            // delinquent amount in PopulateBillTypesGrid, and it sets IsWarnedAllowed when the
            // arrangement is added. Any other button, such as Cancel, leaves the flag set, so the
            // page is not opened.
            Result result = Result.Success;

            if (buttons[0] != null)
            {
                SaveStateValue(m_SVMessageBox, false);
                // Button values are compared with the Yes and No constants by exact,
                // case-sensitive string equality.
                if (Converter.CastToString(buttons[0]).Equals(m_YES))
                {
                    SaveStateValue(m_SVAddWarnedBalance, true);
                    result += InitView();
                }
                else if (Converter.CastToString(buttons[0]).Equals(m_NO))
                {
                    SaveStateValue(m_SVAddWarnedBalance, false);
                    result += InitView();
                }
            }

            return result;
        }

        /// <summary>
        /// Opens the generic search popup screen to 
        /// display a list of available payment arrangement
        /// template ids
        /// </summary>
        public Result OnClickPopupArrangementTemplateIDs()
        {
            // Passes the current text of the template box to the search applet as its starting
            // value. The chosen row returns to OnClosePaymentArrangementTemplateID.
            Result result = Result.Success;

            String sArrangementTemplateID = Converter.CastToString(GetControlValueContaining(m_ARRANGEMENTTEMPLATEEditBox));

            result += CallChildApplet(m_PAYMENTARRANGEMENTTEMPLATESEARCHAPPLETMoniker,
                new EventDelegate(OnClosePaymentArrangementTemplateID), sArrangementTemplateID);

            return result;
        }

        /// <summary>
        /// Populates the ArrangementTemplate component based
        /// on the arrangement template id
        /// </summary>
        public Result OnClosePaymentArrangementTemplateID(params object[] p_objPaymentArrangementTemplateID)
        {
            // Receives the search applet's GridState and copies the first selected row's template
            // id and key into the arrangement's template. It then reloads the template by key and
            // writes its id back into the template box. An empty argument list means the search
            // closed without a choice, and nothing changes.
            Result result = Result.Success;

            if (p_objPaymentArrangementTemplateID.Length > 0)
            {
                IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                if (paymentArrangement != null)
                {
                    GridState gsArrangementTemplate = p_objPaymentArrangementTemplateID[0] as GridState;
                    if (gsArrangementTemplate != null)
                    {
                        // Only the first selected row is used. Cells are read by the search grid's
                        // binding names for the template id and key.
                        GridState.GridRow arrangementTemplateDetails = gsArrangementTemplate.SelectedRows[0];

                        paymentArrangement.ArrangementTemplate.ID = Converter.CastToString(arrangementTemplateDetails.Cells["ArrangementTemplate.ID"].Value);
                        paymentArrangement.ArrangementTemplate.ArrangementTemplateKey = Converter.CastToInt(arrangementTemplateDetails.Cells["ArrangementTemplate.ArrangementTemplateKey"].Value);
                        result += paymentArrangement.ArrangementTemplate.LoadByKey();
                        if (result.IsSuccess)
                        {
                            result += SetControlValueContaining(GetDecoratedName(m_ARRANGEMENTTEMPLATEEditBox), paymentArrangement.ArrangementTemplate.ID);
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Arrangement Template grid State Control not found in OnClosePaymentArrangementTemplateID().");
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement object not found in OnClosePaymentArrangementTemplateID().");
                }
            }

            return result;
        }

        /// <summary>
        /// Displays a popup window and populates the employee name with 
        /// the employee name selected from the popup.
        /// </summary>
        public Result OnClickArrangedByPopup()
        {
            // Opens the framework's generic search window with both flags set. The chosen employee
            // row is handed to OnArrangedByClose.
            Result result = Result.Success;

            result += OpenGenericSearchWindow(new EventDelegate(OnArrangedByClose), true, true);

            return result;
        }

        /// <summary>
        /// Opens the control screen to allow the entry of arrangement types
        /// PaymentsOnly, PayOldestFirst, Include Current, No of Payments, Frequency
        /// </summary>
        public Result OnClickAdvanceConfiguration()
        {
            // Switches to advanced mode. It resets the arrangement, records the mode, swaps in the
            // blank view and then the advanced view, fills the type drop-down, applies the
            // selected type and shows the arranging employee. Each step runs only when the
            // previous one succeeded.
            Result result = Result.Success;

            result += ClearPaymentArrangement();
            if (result.IsSuccess)
            {
                SaveStateValue(m_ISADVANCEDCONFIG, true);

                result += SwapView(m_PAYMENTARRANGEMENTUserContainer, PagePath + m_PAYMENTARRANGEMENTBLANKPage);

                if (result.IsSuccess)
                {
                    result += SwapView(m_PAYMENTARRANGEMENTUserContainer, PagePath + m_PAYMENTARRANGEMENTADVANCECONFIGURATIONPage);
                    if (result.IsSuccess)
                    {
                        // Cast without a null check. ClearPaymentArrangement above returns an
                        // error when the component is missing, so execution reaches this line only
                        // when it exists.
                        IPaymentArrangement paymentArrangement
                            = (IPaymentArrangement)CompList.GetByID(m_PAYMENTARRANGEMENT);

                        result += FillArrangementType(paymentArrangement);
                        if (result.IsSuccess)
                        {
                            // Resets the frequency and payment fields, derives the arrangement
                            // type from ddType and renders the matching fixed amount or fixed
                            // period sub-view.
                            result += OnSelectArrangeType();
                        }

                        if (result.IsSuccess)
                        {
                            result += SetDefaultEmployeeName();
                        }

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the Control screen to allow the selection of 
        /// arrangement templates, which dictates the type of
        /// arrangement that must be made.  
        /// </summary>
        public Result OnClickTemplateConfiguration()
        {
            // Switches to template mode. It clears the arrangement, loads the default template
            // into it, swaps in the blank view and then the template view, and shows the arranging
            // employee.
            Result result = Result.Success;

            result += ClearPaymentArrangement();
            if (result.IsSuccess)
            {
                SaveStateValue(m_ISADVANCEDCONFIG, false);
                if (result.IsSuccess)
                {
                    // Assignment rather than +=, so from here on the result is whatever
                    // SetDefaultTemplate returned.
                    result = SetDefaultTemplate();
                }
                // This swap runs even when loading the default template failed, but the template
                // view swap and employee name below depend on the combined result.
                result += SwapView(m_PAYMENTARRANGEMENTUserContainer, PagePath + m_PAYMENTARRANGEMENTBLANKPage);

                if (result.IsSuccess)
                {
                    result += SwapView(m_PAYMENTARRANGEMENTUserContainer, PagePath + m_PAYMENTARRANGEMENTTEMPLATECONFIGURATIONPage);
                    if (result.IsSuccess)
                    {
                        result += SetDefaultEmployeeName();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Validates the information being entered in the controls
        /// Sets the arrangement bill type using the billtype grid
        /// Opens the popup window to display information based
        /// on entered data
        /// </summary>
        public Result OnClickTemplatePreviewTerms()
        {
            // Template-mode preview. It loads the template by the id held in the arrangement and
            // copies the template's terms into the arrangement when the template has a frequency.
            // It then rebuilds the bill types from the grid, checks the bimonthly start day and
            // opens the preview applet with the arrangement when at least one bill type is
            // included.
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                // No template id gives a required-field message attached to the template box.
                if (!paymentArrangement.ArrangementTemplate.ID.Equals(NullDefault.StringDefault))
                {
                    result += paymentArrangement.ArrangementTemplate.LoadByID();
                    // A load that finds no row counts as an invalid template, and the typed id is
                    // inserted into that message.
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        #region Set Values to Paymentarrangement object
                        // A template frequency of None is treated as carrying no terms. Only a
                        // Monthly frequency is set, and the arrangement keeps its other values.
                        if (paymentArrangement.ArrangementTemplate.Frequency != ArrangementTimeUnit.None)
                        {
                            paymentArrangement.Frequency = paymentArrangement.ArrangementTemplate.Frequency;
                            paymentArrangement.DownPaymentAmount = paymentArrangement.ArrangementTemplate.DownPaymentAmount;
                            paymentArrangement.isPaymentsOnly = paymentArrangement.ArrangementTemplate.isPaymentsOnly;
                            paymentArrangement.isIncludeCurrent = paymentArrangement.ArrangementTemplate.isIncludeCurrent;
                            paymentArrangement.isPayOldestFirst = paymentArrangement.ArrangementTemplate.isPayOldestFirst;
                            paymentArrangement.NumberOfPayments = paymentArrangement.ArrangementTemplate.NumberOfPayments;
                            paymentArrangement.ArrangedPaymentAmount = paymentArrangement.ArrangementTemplate.ArrangedPaymentAmount;
                            paymentArrangement.ArrangementType = paymentArrangement.ArrangementTemplate.ArrangementType;

                            // The down payment due date is counted from the arranged date, or from
                            // the server's current date when none is set. An arranged date plus a
                            // template DownPaymentDueDays of 14 gives a due date 14 days later.
                            DateTime startDateTime = (paymentArrangement.ArrangedDateTime != NullDefault.DateTimeDefault) ? paymentArrangement.ArrangedDateTime : ServerApplication.GetDateNow();
                            paymentArrangement.DownPaymentDueDateTime = startDateTime.AddDays(paymentArrangement.ArrangementTemplate.DownPaymentDueDays);

                            // Recomputes ArrangedTotalAmount from the grid rows marked DESELECT,
                            // using the oldest-first, include-current and payments-only flags just
                            // copied from the template.
                            result = SetTotalArrangedAmount(false);
                        }
                        else
                        {
                            paymentArrangement.Frequency = ArrangementTimeUnit.Monthly;
                        }

                        #endregion

                        // Rebuilds ArrangementBillTypes from the rows marked DESELECT. The count
                        // checked below comes from this rebuild.
                        result += SetArrangementBillTypeCollection();

                        bool isFurther = true;

                        #region Validation

                        // Bimonthly start dates must fall on day 1 or day 16. A start on the 10th
                        // shows the invalid start date message and blocks the preview, while the
                        // 1st or the 16th passes.
                        if (paymentArrangement.Frequency.Equals(ArrangementTimeUnit.BiMonthly))
                        {
                            if (!paymentArrangement.StartDateTime.Day.Equals(1))
                            {
                                if (!paymentArrangement.StartDateTime.Day.Equals(16))
                                {
                                    isFurther = false;
                                    result += DisplayMessage(m_INVALIDStartDate, m_STARTDATETIMEEditBox, false,
                                        NullDefault.StringDefault);
                                }
                            }
                        }
                        #endregion

                        if (result.IsSuccess)
                        {
                            if (isFurther)
                            {

                                // With no bill type included, the preview is not opened and a
                                // popup explains why.
                                if (paymentArrangement.ArrangementBillTypes.Count > 0)
                                {
                                    result += CallChildApplet(m_PAYMENTARRANGEMENTPREVIEWTERMSAPPLETMoniker,
                                        null, paymentArrangement);
                                }
                                else
                                {
                                    result += DisplayMessage(m_NOARRANGEMENTBILLTYPES,
                                    NullDefault.StringDefault, true, NullDefault.StringDefault);
                                }
                            }
                        }
                    }
                    else
                    {
                        result += DisplayMessage(m_INVALIDARRANGEMENTTEMPLATE,
                                    m_ARRANGEMENTTEMPLATEEditBox, false, paymentArrangement.ArrangementTemplate.ID);
                    }
                }
                else
                {
                    result += DisplayMessage(m_REQUIREDARRANGEMENTTEMPLATE,
                                m_ARRANGEMENTTEMPLATEEditBox, false, NullDefault.StringDefault);
                }

            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement object not found in OnClickPreviewTerms().");
            }

            return result;
        }

        /// <summary>
        /// Validates the information in all the controls.
        /// </summary>
        public Result OnClickAdvanceConfigPreviewTerms()
        {
            // Advanced-mode preview. ValidateUserInput must leave the proceed flag true. Then the
            // bill types are rebuilt from the grid, and the preview applet receives the
            // arrangement. No close callback is passed, so nothing in this class runs when the
            // preview closes.
            Result result = Result.Success;

            bool bProceedFurther = true;

            result += ValidateUserInput(ref bProceedFurther);
            if (result.IsSuccess)
            {
                if (bProceedFurther)
                {
                    IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                    if (paymentArrangement != null)
                    {
                        result += SetArrangementBillTypeCollection();

                        if (result.IsSuccess)
                        {
                            if (paymentArrangement.ArrangementBillTypes.Count > 0)
                            {
                                result += CallChildApplet(m_PAYMENTARRANGEMENTPREVIEWTERMSAPPLETMoniker,
                                                           null, paymentArrangement);
                            }
                            else
                            {
                                result += DisplayMessage(m_NOARRANGEMENTBILLTYPES, NullDefault.StringDefault, true, NullDefault.StringDefault);
                            }
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement object not found in OnClickPreviewTerms().");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the payment arrangement bill type based on user selection
        /// </summary>
        public Result OnClickSelect()
        {
            // Grid selection handler. SetArrangedBillTypeCollection re-marks each row from the
            // current selection, checks selected bill types against other open arrangements on the
            // account and refreshes the total.
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                result += SetArrangedBillTypeCollection(paymentArrangement);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement object not found in OnClickSelect().");
            }
            return result;
        }

        /// <summary>
        /// Sets the arrangemt type based on the value selected by user
        /// sets the enabling of controls based on arrangement selection
        /// </summary>
        public Result OnSelectArrangeType()
        {
            // Handler for ddType. It clears the payment count, payment amount and frequency left
            // from the old type. It then maps the drop-down value to an ArrangementType, swaps in
            // the sub-view and enables the start and end date boxes.
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                result += ResetValueForArrangeType(paymentArrangement);
                if (result.IsSuccess)
                {
                    // Assignment: the reset's result is replaced here, which loses nothing because
                    // this line runs only when the reset succeeded.
                    result = SetArrangeType(paymentArrangement);
                }

                if (result.IsSuccess)
                {
                    result += EnabledStartDateTime(true);
                    result += SetEditBoxEnabledProperty(m_ENDDATETIMEEditBox, true);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "ArrangementTemplate not found in onSelectArrangeType().");
            }

            return result;
        }

        /// <summary>
        /// Sets the arrangement type to Payments Only based on user selection
        /// </summary>
        public Result OnSelectPayments()
        {
            // Payments option handler. Controls are toggled before the reset, so the Payments
            // frequency drop-down first shows the current frequency. ResetValueForArrangeType then
            // sets Monthly, and it resets both fixed period drop-downs only when the previous type
            // was one of the fixed period types.
            Result result = Result.Success;

            result += SetEnabledDisabledControls();
            if (result.IsSuccess)
            {
                IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                if (paymentArrangement != null)
                {
                    result += ResetValueForArrangeType(paymentArrangement);
                    if (result.IsSuccess)
                    {
                        paymentArrangement.ArrangementType = ArrangementType.Payments;
                    }

                    if (result.IsSuccess)
                    {
                        result += EnabledStartDateTime(true);
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "ArrangementTemplate not found in onSelectPayments().");
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the arrangement type to Payment Amount based on user selection
        /// </summary>
        public Result OnSelectPaymentAmount()
        {
            // Same sequence as OnSelectPayments, with PaymentAmount set as the type.
            Result result = Result.Success;

            result += SetEnabledDisabledControls();
            if (result.IsSuccess)
            {
                IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                if (paymentArrangement != null)
                {
                    result += ResetValueForArrangeType(paymentArrangement);
                    if (result.IsSuccess)
                    {
                        paymentArrangement.ArrangementType = ArrangementType.PaymentAmount;
                    }

                    if (result.IsSuccess)
                    {
                        result += EnabledStartDateTime(true);
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "ArrangementTemplate not found in onSelectPaymentAmount().");
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the arrangement type to Full Amount Due based on user selection
        /// </summary>
        public Result OnSelectFullAmountDueBy()
        {
            // Same sequence, but the type becomes FullAmount and the Due By date becomes the start
            // date. The start and end date boxes are disabled, and the start date stops being
            // required, because the due-by date replaces them.
            Result result = Result.Success;

            result += SetEnabledDisabledControls();
            if (result.IsSuccess)
            {
                IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                if (paymentArrangement != null)
                {
                    result += ResetValueForArrangeType(paymentArrangement);
                    if (result.IsSuccess)
                    {
                        paymentArrangement.ArrangementType = ArrangementType.FullAmount;

                        object objFullAmountDueBy = GetControlValueContaining(m_DUEBYEditBox);
                        if (objFullAmountDueBy != null)
                        {
                            // Direct unbox, so the posted Due By value must be a DateTime. A null
                            // value is reported as NOTFOUNDControl and leaves the start date boxes
                            // as they were.
                            paymentArrangement.StartDateTime = (DateTime)objFullAmountDueBy;
                        }
                        else
                        {
                            result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Amount Due By not found in OnSelectFullAmountDueBy().");
                        }

                        if (result.IsSuccess)
                        {
                            result += EnabledStartDateTime(false);
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement not found in OnSelectFullAmountDueBy().");
                }
            }
            return result;
        }

        /// <summary>
        /// sets the payments frequency based on user selection
        /// </summary>
        public Result OnSelectPaymentsFrequency()
        {
            // Parses the Payments frequency drop-down value with Enum.Parse. FillFrequency stores
            // the string form of each ArrangementTimeUnit as the item value, so the selected value
            // parses back to the same member, for example BiWeekly.
            Result result = Result.Success;

            object objPayFrequency = GetControlValueContaining(m_FPFREQUENCYDropDown);
            if (objPayFrequency != null)
            {
                result += SetArrangementTypeFrequency((ArrangementTimeUnit)Enum.Parse(typeof(ArrangementTimeUnit), Converter.CastToString(objPayFrequency)));
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Empty PaymentsFrequency in onSelectPaymentsFrequency().");
            }

            return result;
        }

        /// <summary>
        /// sets the paymentamount frequency based on user selection
        /// </summary>
        public Result OnSelectPaymentAmountFrequency()
        {
            // Same as OnSelectPaymentsFrequency, for the Payment Amount frequency drop-down.
            Result result = Result.Success;

            object objPaymentAmountFrequency = GetControlValueContaining(m_AMOUNTFREQUENCYDropDown);
            if (objPaymentAmountFrequency != null)
            {
                result += SetArrangementTypeFrequency((ArrangementTimeUnit)Enum.Parse(typeof(ArrangementTimeUnit), Converter.CastToString(objPaymentAmountFrequency)));
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Empty PaymentsFrequency in onSelectPaymentAmountFrequency().");
            }
            return result;
        }

        /// <summary>
        /// Sets the arrangedby employee id and 
        /// populates the employee full name in the controls
        /// </summary>
        public Result OnArrangedByClose(params object[] objParam)
        {
            // Takes the employee search result. Cell 0 becomes the arranging employee id, and
            // cells 2, 3 and 1 are joined with single spaces into the displayed name. With no row
            // selected, or no arguments, nothing changes.
            Result result = Result.Success;

            if (objParam != null && objParam.Length > 0)
            {
                GridState gsEmployee = objParam[0] as GridState;
                if (gsEmployee.SelectedRows.Count > 0)
                {
                    IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                    if (paymentArrangement != null)
                    {
                        paymentArrangement.ArrangedBy.EmployeeID = Converter.CastToString(gsEmployee.SelectedRows[0].Cells[0].Value);
                        result += SetControlValueContaining(m_EMPLOYEENAMEEditBox, gsEmployee.SelectedRows[0].Cells[2].Value + " " + gsEmployee.SelectedRows[0].Cells[3].Value + " " + gsEmployee.SelectedRows[0].Cells[1].Value);
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null component Payment Arrangement in OnArrangedByClose().");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sets Include current flag as default on select of Pay Oldest First check box
        /// </summary>
        public Result OnSelectPayOldestFirst()
        {
            // Checking Pay Oldest First enables Include Current, and unchecking it clears and
            // disables Include Current. The total is then recomputed from the arrangement's flags
            // rather than from the check boxes themselves.
            Result result = Result.Success;

            bool bPayOldestFirst = NullDefault.BoolDefault;

            // The decorated name is used, and the value is unboxed directly, so the check box must
            // post a bool.
            bPayOldestFirst = (bool)GetControlValueContaining(GetDecoratedName(m_PAYOLDESTFIRSTCheckBox));
            if (bPayOldestFirst)
            {
                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_INCLUDECURRENTCheckBox), "enabled", bPayOldestFirst));
            }
            else
            {
                result += SetControlValueContaining(GetDecoratedName(m_INCLUDECURRENTCheckBox), false);
                if (result.IsSuccess)
                {
                    result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_INCLUDECURRENTCheckBox), "enabled", bPayOldestFirst));
                }
            }

            if (result.IsSuccess)
            {
                result += SetTotalArrangedAmount(false);
            }

            return result;
        }

        /// <summary>
        /// Recomputes the arranged total when Include Current changes. SetTotalArrangedAmount reads
        /// the arrangement's isIncludeCurrent flag to decide whether current amounts count.
        /// </summary>
        public Result OnSelectIncludeCurrent()
        {
            Result result = Result.Success;

            bool bIncludeCurrent = NullDefault.BoolDefault;

            bIncludeCurrent = (bool)GetControlValueContaining(GetDecoratedName(m_INCLUDECURRENTCheckBox));
            if (result.IsSuccess)
            {
                result += SetTotalArrangedAmount(false);
            }

            return result;
        }

        /// <summary>
        /// Save path. Page validation, the guarantor check, the bill type rebuild, copying template
        /// terms, recomputing the total and ValidateUserInput must pass in that order. Fixed Amount
        /// arrangements that are not payments-only, and Payment Amount arrangements, then get their
        /// installment schedule and may trigger a rollback question. All other arrangements are
        /// saved at once.
        /// </summary>
        public Result OnSavePaymentArrangement()
        {
            Result result = Result.Success;

            if (ValidatePageControls())
            {
                IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                if (paymentArrangement != null)
                {
                    bool bIsValidGuarantor = NullDefault.BoolDefault;

                    // Validates the guarantor child control and binds its key into the
                    // arrangement. An invalid guarantor shows a popup and stops the save with
                    // bIsValidGuarantor false.
                    result += ValidateGuarantor(paymentArrangement, out bIsValidGuarantor);
                    if (result.IsSuccess)
                    {
                        if (bIsValidGuarantor)
                        {
                            result += SetArrangementBillTypeCollection();
                            // Checked even when the rebuild above failed. Zero included bill types
                            // shows the no-bill-types popup and saves nothing.
                            if (paymentArrangement.ArrangementBillTypes.Count > 0)
                            {
                                bool bProceedFurther = true;

                                if (result.IsSuccess)
                                {
                                    // For template arrangements, the template's terms overwrite
                                    // whatever the page holds. A template save therefore uses the
                                    // template's frequency, counts, amounts, flags and type, with
                                    // the down payment due date counted from the arranged date as
                                    // in the preview.
                                    if (paymentArrangement.ArrangementTemplate.ArrangementTemplateKey > 1)
                                    {
                                        DateTime startDateTime = (paymentArrangement.ArrangedDateTime != NullDefault.DateTimeDefault) ? paymentArrangement.ArrangedDateTime : ServerApplication.GetDateNow();
                                        paymentArrangement.DownPaymentDueDateTime = startDateTime.AddDays(paymentArrangement.ArrangementTemplate.DownPaymentDueDays);
                                        paymentArrangement.Frequency = paymentArrangement.ArrangementTemplate.Frequency;
                                        paymentArrangement.DownPaymentAmount = paymentArrangement.ArrangementTemplate.DownPaymentAmount;
                                        paymentArrangement.isPaymentsOnly = paymentArrangement.ArrangementTemplate.isPaymentsOnly;
                                        paymentArrangement.isIncludeCurrent = paymentArrangement.ArrangementTemplate.isIncludeCurrent;
                                        paymentArrangement.isPayOldestFirst = paymentArrangement.ArrangementTemplate.isPayOldestFirst;
                                        paymentArrangement.NumberOfPayments = paymentArrangement.ArrangementTemplate.NumberOfPayments;
                                        paymentArrangement.ArrangedPaymentAmount = paymentArrangement.ArrangementTemplate.ArrangedPaymentAmount;
                                        paymentArrangement.ArrangementType = paymentArrangement.ArrangementTemplate.ArrangementType;
                                    }

                                    // A new arrangement gets today's date as its status date,
                                    // while a loaded one keeps its own.
                                    if (paymentArrangement.StatusDateTime == DateTime.MinValue)
                                    {
                                        paymentArrangement.StatusDateTime = DateTime.Today;
                                    }

                                    paymentArrangement.ProcessCollectionsRecursively = true;

                                    // Recomputed after the template terms are copied, because
                                    // payments-only and oldest-first change how the total is
                                    // derived.
                                    result += SetTotalArrangedAmount(false);

                                    #region Validation
                                    if (result.IsSuccess)
                                    {
                                        result += ValidateUserInput(ref bProceedFurther);
                                    }
                                    #endregion

                                    if (result.IsSuccess)
                                    {
                                        if (bProceedFurther)
                                        {
                                            // Fixed Amount arrangements that are not
                                            // payments-only, and Payment Amount arrangements, go
                                            // through the installment check below. Payments,
                                            // FullAmount and payments-only Fixed Amount
                                            // arrangements skip it and are saved directly.
                                            if ((paymentArrangement.ArrangementType == ArrangementType.FixedAmount &&
                                                !paymentArrangement.isPaymentsOnly) ||
                                                paymentArrangement.ArrangementType == ArrangementType.PaymentAmount)
                                            {
                                                string strMessage = NullDefault.StringDefault;

                                                if (ServerApplication.Strings != null)
                                                {
                                                    // The rollback text is loaded only when
                                                    // ServerApplication.Strings exists. The four
                                                    // placeholders are filled after the schedule is
                                                    // computed.
                                                    result += ServerApplication.Strings.LoadLocalString(ref strMessage, this, m_ROLLBACKLASTINSTALLMENT);
                                                }

                                                if (result.IsSuccess)
                                                {
                                                    decimal arrangePaymentAmt = NullDefault.DecimalDefault;
                                                    decimal finalPayment = NullDefault.DecimalDefault;
                                                    DateTime dtLastInstallmentDate = NullDefault.DateTimeDefault;
                                                    DateTime finalPaymentDate = NullDefault.DateTimeDefault;
                                                    int nbrOfPayment = NullDefault.IntDefault;
                                                    // The component computes, by ref, the regular
                                                    // payment amount, the final payment, the number of
                                                    // payments, and the dates of the last regular
                                                    // installment and the final payment.
                                                    result += paymentArrangement.GetArrangePayments(ref arrangePaymentAmt,
                                                                                                    ref finalPayment,
                                                                                                    ref nbrOfPayment,
                                                                                                    ref dtLastInstallmentDate,
                                                                                                    ref finalPaymentDate);

                                                    if (result.IsSuccess)
                                                    {
                                                        strMessage = string.Format(strMessage,
                                                                    arrangePaymentAmt.ToString("N2"),
                                                                    dtLastInstallmentDate.ToShortDateString(),
                                                                    finalPayment.ToString("N2"),
                                                                    finalPaymentDate.ToShortDateString());
                                                    }
                                                    // With regular payments of 100.00 and a final
                                                    // payment of 150.00, the user is asked whether to
                                                    // roll back, with No as the default. A final payment
                                                    // of 40.00 saves at once. A regular amount equal to
                                                    // the decimal null default also skips the question.
                                                    if (arrangePaymentAmt < finalPayment && arrangePaymentAmt != NullDefault.DecimalDefault)
                                                    {
                                                        result += OpenMessageBox(strMessage,
                                                                    new EventDelegate(OnCloseRollBackFinalAmount), CmdShowMessageBox.MessageBoxButton.No);
                                                    }
                                                    else
                                                    {
                                                        result += SavePaymentArrangement(false);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                result += SavePaymentArrangement(false);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                result += DisplayMessage(m_NOARRANGEMENTBILLTYPES, NullDefault.StringDefault, true, NullDefault.StringDefault);
                            }
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement object in SavePaymentArrangement().");
                }
            }
            return result;
        }

        /// <summary>
        /// Close handler for the rollback question. Any answer other than Yes, including No and
        /// Cancel, saves without rollback. An empty argument list saves nothing.
        /// </summary>
        public Result OnCloseRollBackFinalAmount(params object[] keys)
        {
            Result result = Result.Success;

            if (keys.Length > 0)
            {
                // The button value is uppercased before the comparison, so any casing of yes
                // triggers the rollback save.
                if (keys[0].ToString().ToUpper().Equals("YES"))
                {
                    result += SavePaymentArrangement(true);
                }
                else
                {
                    result += SavePaymentArrangement(false);
                }
            }
            return result;
        }

        /// <summary>
        /// Runs after the rearrange confirmation applet closes. It adds a Rearranged status history
        /// row holding the returned reason and the previous latest status. It then updates the
        /// arrangement with the rollback choice stored before the confirmation opened, shows
        /// success and closes the modal view.
        /// </summary>
        public Result OnCloseConfirmation(params object[] keys)
        {
            Result result = Result.Success;

            if (keys.Length > 0)
            {
                IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                if (result.IsSuccess)
                {
                    IArrangementStatusHistory arrangementStatusHistory = NewComponent(m_ARRANGEMENTSTATUSHISTORYMoniker, CurrentUser) as IArrangementStatusHistory;
                    if (arrangementStatusHistory != null)
                    {
                        ArrangementStatus prevArrangementStatus = ArrangementStatus.None;
                        // Finds the newest status by reloading the history collection ordered by
                        // AddedDateTime descending and taking its first item. An empty history
                        // gives None.
                        result += GetLatestArrangementHistoryStatus(paymentArrangement.ArrangementStatusHistories, out prevArrangementStatus);

                        if (result.IsSuccess)
                        {
                            // The history row carries a copy of the arrangement as it stands after
                            // the page edits, including the status set to Active in
                            // UpdatePaymentArrangement.
                            arrangementStatusHistory.PaymentArrangement.CopyFrom(paymentArrangement);
                            arrangementStatusHistory.PreviousStatus = prevArrangementStatus;
                            // The reason is the first value returned by the confirmation applet.
                            arrangementStatusHistory.Reason = keys[0].ToString();
                            arrangementStatusHistory.Status = ArrangementStatus.Rearranged;
                            arrangementStatusHistory.ChangedDateTime = DateTime.Today;
                            arrangementStatusHistory.ChangedBy = CurrentUser.Employee;
                            result += paymentArrangement.ArrangementStatusHistories.Add(arrangementStatusHistory);
                        }

                        if (result.IsSuccess)
                        {
                            // Convert.ToBoolean turns a missing state value into false, so a
                            // missing rollback choice updates without rollback.
                            bool rollBack = Convert.ToBoolean(GetStateValue(m_SVRollBackLastPayment));
                            result += paymentArrangement.Update(rollBack);
                        }

                        if (result.IsSuccess)
                        {
                            result += DisplayMessage(m_SUCCESS, NullDefault.StringDefault, true,
                                NullDefault.StringDefault);
                            if (result.IsSuccess)
                            {
                                result += CloseModalView();
                            }
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement status history object in OnCloseConfirmation().");
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement object in OnCloseConfirmation().");
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps StartDateTime equal to the Due By date whenever that box changes while the full
        /// amount option is in use.
        /// </summary>
        public Result OnChangeFullAmountDue()
        {
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (result.IsSuccess)
            {
                object objFullAmountDueBy = GetControlValueContaining(m_DUEBYEditBox);
                if (objFullAmountDueBy != null)
                {
                    paymentArrangement.StartDateTime = (DateTime)objFullAmountDueBy;
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Amount Due By not found in OnChangeFullAmountDue().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement object in OnChangeFullAmountDue().");
            }
            return result;
        }

        /// <summary>
        /// Payments-only handler. Checking it clears the total and end date, disables the end date
        /// box and enables the Average and Minimum choice. Unchecking it recomputes the total from
        /// the grid, re-enables the end date and disables that choice.
        /// </summary>
        public Result OnClickPaymentOnly()
        {
            Result result = Result.Success;
            bool bIsPaymentOnly = NullDefault.BoolDefault;

            // The control is read by a literal id that has no constant, with its decorated name,
            // and the value is unboxed directly to bool.
            bIsPaymentOnly = (bool)GetControlValueContaining(GetDecoratedName("chkPaymentsOnly"));

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                if (bIsPaymentOnly)
                {
                    paymentArrangement.ArrangedTotalAmount = NullDefault.DecimalDefault;

                    result += SetEditBoxEnabledProperty(m_ENDDATETIMEEditBox, false);

                    paymentArrangement.EndDateTime = NullDefault.DateTimeDefault;
                    result += SetRadioButtonEnabledProperty(m_AVERAGERadioButton, true);
                    result += SetRadioButtonEnabledProperty(m_MINIMUMRadioButton, true);
                }
                else
                {
                    result += SetTotalArrangedAmount(false);

                    result += SetEditBoxEnabledProperty(m_ENDDATETIMEEditBox, true);

                    result += SetRadioButtonEnabledProperty(m_AVERAGERadioButton, false);
                    result += SetRadioButtonEnabledProperty(m_MINIMUMRadioButton, false);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement object in OnClickPaymentOnly().");
            }

            return result;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Add Textemplate to the Page Control in Self Manage Form
        /// </summary>
        private Result AddTermsTextTemplate(DynamicGUI p_objDynamicGui, string p_sTextTemplatetId, string p_sLabelId, string p_sLabelText, string p_sGroupAreaId)
        {
            Result result = Result.Success;

            result += p_objDynamicGui.AddTextTemplate(p_sTextTemplatetId, "{0}", 350, true);
            p_objDynamicGui.SetParent(p_sTextTemplatetId);
            result += p_objDynamicGui.AddLabel(p_sLabelId, p_sLabelText, NullDefault.StringDefault, true);
            p_objDynamicGui.SetParent(p_sGroupAreaId);

            return result;
        }

        /// <summary>
        /// Sets the paymentarrangement object to default values
        /// </summary>
        private Result ClearPaymentArrangement()
        {
            // Resets the template, dates, down payment, flags and type, so switching between
            // template and advanced mode starts from defaults. Payment count, payment amount and
            // frequency are left for ResetValueForArrangeType.
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                // Template key 1 is the value the rest of the class reads as no template, since
                // every template check tests for a key above 1.
                paymentArrangement.ArrangementTemplate.ArrangementTemplateKey = 1;
                paymentArrangement.ArrangementTemplate.ID = Welririx.Core.Business.NullDefault.StringDefault;
                paymentArrangement.DownPaymentDueDateTime = Welririx.Core.Business.NullDefault.DateTimeDefault;
                paymentArrangement.StartDateTime = Welririx.Core.Business.NullDefault.DateTimeDefault;
                paymentArrangement.EndDateTime = Welririx.Core.Business.NullDefault.DateTimeDefault;
                paymentArrangement.DownPaymentAmount = Welririx.Core.Business.NullDefault.DecimalDefault;
                paymentArrangement.isPayOldestFirst = Welririx.Core.Business.NullDefault.BoolDefault;
                paymentArrangement.isIncludeCurrent = Welririx.Core.Business.NullDefault.BoolDefault;
                paymentArrangement.isPaymentsOnly = Welririx.Core.Business.NullDefault.BoolDefault;
                paymentArrangement.isPaymentsAveraged = Welririx.Core.Business.NullDefault.BoolDefault;
                paymentArrangement.ArrangementType = ArrangementType.None;
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement object in ClearPaymentArrangement().");
            }

            return result;
        }

        /// <summary>
        /// Creates schema for the bill type info data table
        /// </summary>
        private Result CreateBillTypeInfoDataTable(DataTable p_dtBillTypeInfo)
        {
            // Builds the grid table's six columns. gcBillTypeKey is the primary key, which lets
            // UpdatedSelectedRecords find rows with Rows.Find and makes a second row with the same
            // bill type key fail on insert.
            Result result = Result.Success;

            try
            {
                // Column order must match the object array in FillTypeInfoDataTable, which adds
                // values by position: marker, key, bill type name, current amount, delinquent
                // amount, oldest bill date.
                p_dtBillTypeInfo.Columns.Add(new DataColumn("gcSelect", typeof(String)));
                DataColumn col = new DataColumn("gcBillTypeKey", typeof(Int32));
                p_dtBillTypeInfo.Columns.Add(col);
                DataColumn[] cols = new DataColumn[1];
                cols[0] = (p_dtBillTypeInfo.Columns["gcBillTypeKey"]);
                p_dtBillTypeInfo.PrimaryKey = cols;
                p_dtBillTypeInfo.Columns.Add(new DataColumn("gcBillType", typeof(string)));
                p_dtBillTypeInfo.Columns.Add(new DataColumn("gcCurrentAmount", typeof(decimal)));
                p_dtBillTypeInfo.Columns.Add(new DataColumn("gcDelinquentAmount", typeof(decimal)));
                p_dtBillTypeInfo.Columns.Add(new DataColumn("gcOldestBill", typeof(string)));
                p_dtBillTypeInfo.AcceptChanges();
            }
            catch (Exception Ex)
            {
                result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Failed to create Bill Type Info DataTable Column in CreateBillTypeInfoDataTable().", Ex);
            }

            return result;
        }

        /// <summary>
        /// Opens messagebox to display message or displays message on control
        /// </summary>
        private Result DisplayMessage(string p_sMsgID, string p_sControlName, bool p_bDisplayPopup, string p_sFiller)
        {
            // Loads a message by id and fills {0} with the filler when one is given. It then
            // either shows the text in an OK popup titled with the arrangement title, or attaches
            // it as a validation message to the named control. An empty message shows nothing in
            // either mode.
            Result result = Result.Success;
            string sMessage = NullDefault.StringDefault;

            result += GetMessage(p_sMsgID, out sMessage);
            if (result.IsSuccess && sMessage.Length > 0 && !p_sFiller.Equals(NullDefault.StringDefault))
            {
                // For example, an invalid template text containing {0}, with filler T1, becomes
                // that text naming T1. Without a filler the text is used unformatted, so literal
                // braces in it are left alone.
                sMessage = string.Format(sMessage, p_sFiller);
            }

            if (p_bDisplayPopup)
            {
                if (result.IsSuccess && sMessage != null && sMessage.Length > NullDefault.IntDefault)
                {
                    string title = NullDefault.StringDefault;
                    result += GetMessage(m_PAYMENTARRANGEMENTTITLE, out title);
                    if (result.IsSuccess)
                    {
                        result += OpenMessageBox(sMessage, CmdShowMessageBox.MessageBoxType.OK, title, NullDefault.StringDefault, null, null);
                    }
                }
            }
            else
            {
                if (result.IsSuccess && sMessage != null && sMessage.Length > NullDefault.IntDefault)
                {
                    // The validation text is sent to the client as a page command addressed to the
                    // control's decorated id.
                    result += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(p_sControlName), sMessage));
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the enabling of contact control
        /// </summary>
        private Result EnabledContact(bool p_bEnabled)
        {
            Result result = Result.Success;

            if (result.IsSuccess)
            {
                result += SetEditBoxEnabledProperty("uccContactIdentityControl", true);
                if (result.IsSuccess)
                {
                    result += SetEditBoxEnabledProperty(m_ENDDATETIMEEditBox, p_bEnabled);
                }

                #region Set start datetime required
                if (result.IsSuccess)
                {
                    result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_STARTDATETIMEEditBox), "Required", p_bEnabled));
                }
                #endregion
            }

            return result;
        }

        /// <summary>
        /// Enables or disables both the start and end date boxes, and makes the start date required
        /// only when enabled. Full Amount Due By passes false, so no start date is demanded there.
        /// </summary>
        private Result EnabledStartDateTime(bool p_bEnabled)
        {
            Result result = Result.Success;

            if (result.IsSuccess)
            {
                result += SetEditBoxEnabledProperty(m_STARTDATETIMEEditBox, p_bEnabled);
                if (result.IsSuccess)
                {
                    result += SetEditBoxEnabledProperty(m_ENDDATETIMEEditBox, p_bEnabled);
                }

                #region Set start datetime required
                if (result.IsSuccess)
                {
                    result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_STARTDATETIMEEditBox), "Required", p_bEnabled));
                }
                #endregion
            }
            return result;
        }

        /// <summary>
        /// Fills the arrangement type ddl with Fixed Amount and Fixed Period 
        /// </summary>
        private Result FillArrangementType(IPaymentArrangement paymentArrangement)
        {
            // Adds Fixed Amount and Fixed Period items to ddType, with the string form of the
            // TempArrangementType values as item values. For a loaded arrangement that is not
            // Fixed Amount it preselects Fixed Period; otherwise the control's default selection
            // stays.
            Result result = Result.Success;

            #region Retrieve Message

            string strDescription = NullDefault.StringDefault;

            #endregion

            object ctrlArrangementType = FindControl(m_TYPEDropDown);
            if (ctrlArrangementType != null)
            {
                DropDownBox ddArrangementType = ctrlArrangementType as DropDownBox;
                #region Drop Down Box items
                result += GetMessage(m_FIXEDAMOUNT, out strDescription);
                ddArrangementType.Items.Add(new DropDownItem(strDescription,
                                            Converter.CastToString(TempArrangementType.FixedAmount),
                                            Welririx.Core.Business.NullDefault.StringDefault));
                result += GetMessage(m_FIXEDPERIOD, out strDescription);
                ddArrangementType.Items.Add(new DropDownItem(strDescription,
                                            Converter.CastToString(TempArrangementType.FixedPeriod),
                                            Welririx.Core.Business.NullDefault.StringDefault));
                #endregion

                // The existing-arrangement flag is unboxed directly, relying on SetDefaultValues
                // having stored it.
                if ((bool)GetStateValue(m_SVExistingPA) && paymentArrangement.ArrangementType != ArrangementType.FixedAmount)
                {
                    ddArrangementType.SelectedValue = Converter.CastToString(TempArrangementType.FixedPeriod);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "ddArrangementType not found in FillArrangementType().");
            }

            return result;
        }

        /// <summary>
        /// Fills the frequency drop down list with Frequency
        /// </summary>
        private Result FillFrequency(string p_ControlID)
        {
            // Adds five frequencies in the order Monthly, BiMonthly, Daily, Weekly, BiWeekly. Each
            // item uses the same string as its text and value, so a selected value parses back to
            // ArrangementTimeUnit in the frequency handlers.
            Result result = Result.Success;

            object ctrlFrequency = FindControl(p_ControlID);
            if (ctrlFrequency != null)
            {
                DropDownBox ddFrequency = ctrlFrequency as DropDownBox;

                ddFrequency.Items.Add(new DropDownItem(Converter.CastToString(ArrangementTimeUnit.Monthly),
                                                     Converter.CastToString(ArrangementTimeUnit.Monthly),
                                                     Welririx.Core.Business.NullDefault.StringDefault));
                ddFrequency.Items.Add(new DropDownItem(Converter.CastToString(ArrangementTimeUnit.BiMonthly),
                                                     Converter.CastToString(ArrangementTimeUnit.BiMonthly),
                                                     Welririx.Core.Business.NullDefault.StringDefault));
                ddFrequency.Items.Add(new DropDownItem(Converter.CastToString(ArrangementTimeUnit.Daily),
                                                     Converter.CastToString(ArrangementTimeUnit.Daily),
                                                     Welririx.Core.Business.NullDefault.StringDefault));
                ddFrequency.Items.Add(new DropDownItem(Converter.CastToString(ArrangementTimeUnit.Weekly),
                                                     Converter.CastToString(ArrangementTimeUnit.Weekly),
                                                     Welririx.Core.Business.NullDefault.StringDefault));
                ddFrequency.Items.Add(new DropDownItem(Converter.CastToString(ArrangementTimeUnit.BiWeekly),
                                                     Converter.CastToString(ArrangementTimeUnit.BiWeekly),
                                                     Welririx.Core.Business.NullDefault.StringDefault));
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Frequency drop down not found in FillFrequency().");
            }

            return result;
        }

        /// <summary>
        /// Fills bill type info object into bill type info data table.
        /// </summary>
        private Result FillTypeInfoDataTable(DataTable p_dtBillTypeInfo, int p_iBillTypeKey,
                                            string p_sBillType, decimal p_dUnpaidAmount,
                                            decimal p_dDelinquentAmount, DateTime p_dOldestDelinquentDate,
                                            string p_sSelect)
        {
            // Adds one grid row. An unset oldest date shows as the null-default string and any
            // other date as a short date. A duplicate bill type key throws inside Rows.Add and is
            // returned as a FAILEDLoad result.
            Result result = Result.Success;

            try
            {
                p_dtBillTypeInfo.Rows.Add(new object[]
                                            {
                                            p_sSelect,
                                            p_iBillTypeKey,
                                            p_sBillType,
                                            p_dUnpaidAmount,
                                            p_dDelinquentAmount,
                                            (p_dOldestDelinquentDate != NullDefault.DateTimeDefault) ? p_dOldestDelinquentDate.ToShortDateString() : NullDefault.StringDefault
                                            });
            }
            catch (Exception ex)
            {
                result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Failed to Fill Bill Type Info object in FillTypeInfoDataTable().", ex);
            }

            return result;
        }

        /// <summary>
        /// Gets the selected value from the drop down
        /// </summary>
        private Result GetDropDownSelectedValue(string p_sControlID, out string p_sValue)
        {
            // Reads from the server control when it is in the current control tree, otherwise from
            // the posted value under the decorated name. If neither exists, the value stays at the
            // null default and the result is still success.
            Result result = Result.Success;

            p_sValue = NullDefault.StringDefault;

            object objControl = FindControl(p_sControlID);
            if (objControl != null)
            {
                DropDownBox dropDownBox = objControl as DropDownBox;
                p_sValue = Converter.CastToString(dropDownBox.SelectedValue);
            }
            else
            {
                object objdropDown = GetControlValueContaining(GetDecoratedName(p_sControlID));
                if (objdropDown != null)
                {
                    p_sValue = Converter.CastToString(objdropDown);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the latest Arrangement History Status
        /// </summary>
        private Result GetLatestArrangementHistoryStatus(IArrangementStatusHistoryCollection p_objArrangementStatusHistory,
                                                        out ArrangementStatus p_eArrangementStatus)
        {
            // Returns None for an empty history. Otherwise it sets descending AddedDateTime order,
            // reloads the collection and takes the first item, which is the newest status.
            Result result = Result.Success;

            p_eArrangementStatus = ArrangementStatus.None;
            if (p_objArrangementStatusHistory.Count >= 1)
            {
                result += p_objArrangementStatusHistory.SetOrderBy("AddedDateTime", OrderByDirection.Desc);

                if (result.IsSuccess)
                {
                    result += p_objArrangementStatusHistory.Load();
                }

                if (result.IsSuccess)
                {
                    foreach (IArrangementStatusHistory arrangementStatusHistory in p_objArrangementStatusHistory)
                    {
                        p_eArrangementStatus = arrangementStatusHistory.Status;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the Message
        /// </summary>
        private Result GetMessage(string p_sMessageID, out string p_sMessage)
        {
            // Loads localized text for the id from ServerApplication.Strings, scoped to this
            // applet. The output is set to the null-default string first, so a failed load still
            // leaves it defined.
            Result result = Result.Success;

            p_sMessage = NullDefault.StringDefault;

            if (p_sMessageID.Length > NullDefault.IntDefault)
            {
                result += ServerApplication.Strings.LoadLocalString(ref p_sMessage, this, p_sMessageID);
            }

            return result;
        }

        /// <summary>
        /// Retrieves the checked value of the radio button
        /// </summary>
        private Result GetRadioButtonCheckedProperty(string p_sControlID, out bool p_bStatus)
        {
            // Same server-control-then-posted-value lookup as GetDropDownSelectedValue. A radio
            // button found in neither place reads as unchecked.
            Result result = Result.Success;

            p_bStatus = false;
            object objControl = FindControl(p_sControlID);
            if (objControl != null)
            {
                RadioButton radioButton = objControl as RadioButton;
                p_bStatus = radioButton.Checked;
            }
            else
            {
                object objradioButton = GetControlValueContaining(GetDecoratedName(p_sControlID));
                if (objradioButton != null)
                {
                    p_bStatus = (bool)objradioButton;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines if a billtype is selected already or not
        /// </summary>
        private Result GetSelectedBillType(int p_iBillTypeKey, bool p_bUsedBillTypeFlag, out string p_sSelected)
        {
            // Decides the starting gcSelect marker for a grid row. For a new arrangement (key 1 or
            // less), a bill type not used elsewhere starts included as DESELECT, and a used one
            // starts excluded as SELECT. For an existing arrangement, a GetBillTypeCount result of
            // 0 gives SELECT. A count of 1 or more gives DESELECT when the type is not used
            // elsewhere, and otherwise leaves the null-default string, which
            // SetTotalArrangedAmount also treats as excluded.
            Result result = Result.Success;

            p_sSelected = NullDefault.StringDefault;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                if (paymentArrangement.PaymentArrangementKey > 1)
                {
                    IArrangementBillType arrangementBillType = NewComponent(m_ARRANGEMENTBILLTYPEMoniker, CurrentUser) as IArrangementBillType;
                    if (arrangementBillType != null)
                    {
                        int selectedBillType = NullDefault.IntDefault;

                        result += arrangementBillType.GetBillTypeCount(p_iBillTypeKey, paymentArrangement.PaymentArrangementKey, true,
                                                                                              paymentArrangement.Account.AccountKey, ref selectedBillType);
                        if (result.IsSuccess)
                        {
                            if (selectedBillType >= 1)
                            {
                                if (!p_bUsedBillTypeFlag)
                                {
                                    p_sSelected = m_DESELECT;
                                }
                            }
                            else
                            {
                                p_sSelected = m_SELECT;
                            }
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement bill type not found in GetSelectedBillType().");
                    }
                }
                else
                {
                    if (!p_bUsedBillTypeFlag)
                    {
                        p_sSelected = m_DESELECT;
                    }
                    else
                    {
                        p_sSelected = m_SELECT;
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement not found in GetSelectedBillType().");
            }
            return result;
        }

        /// <summary>
        /// Populates the Aging Block Range
        /// </summary>
        private Result PopulateAgingBlock(int p_iAccountKey)
        {
            // Loads the account and one aging block setup. It writes the current balance to
            // ebAgingCurrent and blocks 1 to 4 to the numbered boxes, with labels built from the
            // setup. A missing box stops the loop with NOTFOUNDControl.
            Result result = Result.Success;

            IAccount account = NewComponent(m_ACCOUNTMoniker, CurrentUser) as IAccount;
            if (account != null)
            {
                account.AccountKey = p_iAccountKey;
                result += account.LoadByKey();
                if (result.IsSuccess)
                {
                    IAgingBlocksSetup agingBlocks = NewComponent(m_AGINGBLOCKSSETUPMoniker, CurrentUser) as IAgingBlocksSetup;
                    if (agingBlocks != null)
                    {
                        // Every account is labelled from this single setup record rather than from
                        // one tied to the account.
                        agingBlocks.AgingBlocksKey = 1000; //Specific aging block key
                        result += agingBlocks.LoadByKey();
                        if (result.IsSuccess)
                        {
                            // Index 0 is the current balance, and 1 to 4 map to the numbered
                            // boxes. For example, i = 2 fills ebAging2 with AgingBalanceBlock2 and
                            // labels it with AgingBlock2.
                            for (int i = 0; i < 5; i++)
                            {
                                if (i == 0)
                                {
                                    object objControl = FindControl(m_AGINGCURRENTEditBox);
                                    if (objControl != null)
                                    {
                                        EditBox currentBlockEditBox = (EditBox)objControl;
                                        currentBlockEditBox.Text = Converter.CastToString(account.AgingBalanceCurrent);
                                    }
                                    else
                                    {
                                        result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Current Aging Block not found in PopulateAgingBlock().");
                                        break;
                                    }
                                }
                                else
                                {
                                    if (result.IsSuccess)
                                    {
                                        object objControl = FindControl(m_AGING + i);
                                        if (objControl != null)
                                        {
                                            EditBox agingBlockEditBox = (EditBox)objControl;
                                            string sDays = NullDefault.StringDefault;

                                            result += GetMessage(m_Days, out sDays);
                                            switch (i)
                                            {
                                                case 1:
                                                    agingBlockEditBox.Text = Converter.CastToString(account.AgingBalanceBlock1);
                                                    agingBlockEditBox.LabelText = agingBlocks.AgingBlock1 + " " + sDays;
                                                    break;
                                                case 2:
                                                    agingBlockEditBox.Text = Converter.CastToString(account.AgingBalanceBlock2);
                                                    agingBlockEditBox.LabelText = agingBlocks.AgingBlock2 + " " + sDays;
                                                    break;
                                                case 3:
                                                    agingBlockEditBox.Text = Converter.CastToString(account.AgingBalanceBlock3);
                                                    agingBlockEditBox.LabelText = agingBlocks.AgingBlock3 + " " + sDays;
                                                    break;
                                                case 4:
                                                    agingBlockEditBox.Text = Converter.CastToString(account.AgingBalanceBlock4);
                                                    // The last block is open-ended: a setup value of 90
                                                    // gives the label "90+ " followed by the days text.
                                                    agingBlockEditBox.LabelText = agingBlocks.AgingBlock4 + "+ " + sDays;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Current Aging Block not found in PopulateAgingBlock().");
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Aging Block Setup in PopulateAgingBlock().");
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Account object in PopulateAgingBlock().");
            }

            return result;
        }

        /// <summary>
        /// Sums the principal line item amounts of bills dated within one year back from today,
        /// then hands the sum to SetBilledAverages for the yearly, monthly, weekly and daily
        /// figures.
        /// </summary>
        private Result PopulateBilledAverages(IBillCollection p_objBills)
        {
            Result result = Result.Success;

            decimal dBillAmount = NullDefault.DecimalDefault;
            foreach (IBill bill in p_objBills)
            {
                // A bill dated exactly one year before today counts, because the comparison is >=.
                if (bill.BillDate >= DateTime.Today.AddYears(-1))
                {
                    dBillAmount += bill.PrincipalLineItemsAmount;
                }
            }

            if (result.IsSuccess)
            {
                result += SetBilledAverages(dBillAmount);
            }

            return result;
        }

        /// <summary>
        /// Populates the BillTypesGrid with the Delinquent Amount of each billtype
        /// for a particular account.
        /// </summary>
        private Result PopulateBillTypesGrid(IPaymentArrangement p_objPaymentArrangement, IBillCollection p_objBills)
        {
            // Builds one row per distinct bill type among the account's bills, using current and
            // past-due balances. It adds pending unpaid amounts, plus unapproved ones when the
            // user accepted the warning, and skips types with nothing owed. It then finds the
            // oldest due date, picks the row's starting marker and binds the table to the grid.
            Result result = Result.Success;

            DataTable dtBillTypeInfo = new DataTable();
            ArrayList arrBillTypes = new ArrayList();
            DateTime dOldestDelinquentDate = NullDefault.DateTimeDefault;
            Hashtable htWarnBillType = new Hashtable();

            #region Populate the Datatable
            result += CreateBillTypeInfoDataTable(dtBillTypeInfo);

            if (result.IsSuccess)
            {
                // Precondition: CheckBeforeInitialLoad has stored an entry for each bill type
                // present in these bills.
                htWarnBillType = (Hashtable)GetStateValue(m_SVWarnBillType);

                foreach (IBill bill in p_objBills)
                {
                    // The ArrayList keeps only the first bill of each type, so later bills of the
                    // same type are skipped. Balances are queried per account and bill type, not
                    // per bill.
                    if (!arrBillTypes.Contains(bill.BillType.BillTypeKey))
                    {
                        object[] values = (object[])htWarnBillType[bill.BillType.BillTypeKey];
                        arrBillTypes.Add(bill.BillType.BillTypeKey);

                        // values[0] holds the pending unpaid amount and values[1] the unapproved
                        // unpaid amount, in the order CheckBeforeInitialLoad stored them.
                        decimal dUnpaidPending = Convert.ToDecimal(values[0]);
                        decimal dUnpaidUnApproved = Convert.ToDecimal(values[1]);

                        decimal dUnpaidAmount = NullDefault.DecimalDefault;
                        decimal dDelinquentAmount = NullDefault.DecimalDefault;

                        #region Get Current and Overdue Amounts

                        /// Current amount
                        AccountBalance accountBalance =
                            new AccountBalance(CurrentUser, DateTime.Now);
                        dUnpaidAmount = accountBalance.GetCurrentBalance(bill.Account.AccountKey, bill.BillType.BillTypeKey);
                        dDelinquentAmount = accountBalance.GetPastDueBalance(bill.Account.AccountKey,
                                                                            bill.BillType.BillTypeKey);

                        // Example: past due 200, pending 30 and unapproved 50 give a delinquent
                        // amount of 230, or 280 when AddWarnedBalance is true.
                        dDelinquentAmount += dUnpaidPending;

                        if ((bool)GetStateValue(m_SVAddWarnedBalance))
                        {
                            dDelinquentAmount += dUnpaidUnApproved;
                        }

                        #endregion

                        // A bill type whose current plus delinquent amount is not above the
                        // decimal null default gets no row and is not offered for arrangement.
                        if (dUnpaidAmount + dDelinquentAmount > NullDefault.DecimalDefault)
                        {
                            #region Retrieve Bills for Account for BillType
                            if (result.IsSuccess)
                            {
                                IBillCollection billTypeBills = NewComponent(m_BILLSMoniker, CurrentUser) as IBillCollection;
                                if (billTypeBills != null)
                                {
                                    billTypeBills.BillType = bill.BillType.BillTypeKey;
                                    billTypeBills.Account = bill.Account.AccountKey;
                                    result += billTypeBills.Load();
                                    if (result.IsSuccess)
                                    {
                                        billTypeBills.GetOldestDueDate(ref dOldestDelinquentDate);
                                    }
                                }
                                else
                                {
                                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Bill Collection object in PopulateBillTypesGrid().");
                                }
                            }
                            #endregion

                            #region Populate Datatable
                            if (result.IsSuccess)
                            {
                                bool bBillTypeUsed = NullDefault.BoolDefault;
                                string sSelect = NullDefault.StringDefault;

                                // Whether the type is used elsewhere, together with the
                                // arrangement's own count, picks the row's starting marker in
                                // GetSelectedBillType.
                                result += ValidateBillType(bill.BillType.BillTypeKey, out bBillTypeUsed);
                                if (result.IsSuccess)
                                {
                                    result += GetSelectedBillType(bill.BillType.BillTypeKey, bBillTypeUsed, out sSelect);
                                }
                                if (result.IsSuccess)
                                {
                                    result += FillTypeInfoDataTable(dtBillTypeInfo, bill.BillType.BillTypeKey, bill.BillType.BillType,
                                                                    dUnpaidAmount, dDelinquentAmount,
                                                                    dOldestDelinquentDate, sSelect);
                                }
                            }
                            #endregion
                        }
                    }
                }
            }

            #endregion

            #region Add Datatable to Grid

            if (result.IsSuccess)
            {
                object objgdBillType = FindControl(m_BILLTYPEGrid);
                if (objgdBillType != null)
                {
                    Grid gdBillType = objgdBillType as Grid;
                    // The table, with its key column, becomes the grid state that later handlers
                    // read back through GetControlValueContaining.
                    result += gdBillType.AddData(dtBillTypeInfo);
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Bill Type Info Grid not found in PopulateBillTypesGrid().");
                }
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Performs actions needed before calling the initial load event
        /// </summary>
        private Result CheckBeforeInitialLoad()
        {
            // Loads the account's bills and, per bill type, takes the line items listed under
            // LineItemPendingStatus.None and asks for each one's pending action. Pending amounts
            // add to the pending unpaid total. Unapproved amounts add to the unapproved total and
            // raise the warning. A NoArrangement action blocks arranging. The totals per type go
            // into WarnBillType view state for PopulateBillTypesGrid.
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            IBillCollection bills = NewComponent(m_BILLSMoniker, CurrentUser) as IBillCollection;

            #region validation
            if (paymentArrangement == null)
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement object in CheckBeforeInitialLoad().");
            }

            #endregion

            if (result.IsSuccess)
            {
                if (bills != null)
                {
                    // paymentArrangement cannot be null here, because the null case added an error
                    // above and this block runs only on success.
                    bills.Account = paymentArrangement.Account.AccountKey;
                    result += bills.LoadAccountBills();
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Bill Collection object in CheckBeforeInitialLoad().");
                }
            }

            #region Pending and UnApproved Item Warning
            if (result.IsSuccess)
            {
                Hashtable htWarnBillType = new Hashtable();
                ArrayList arrBillTypes = new ArrayList();

                bool bIsPendingFound = false;
                bool bDisallowArrangement = false;

                ///Check for each billtype separately
                foreach (IBill bill in bills)
                {
                    // One pass per distinct bill type. Later bills of a type already seen are
                    // skipped.
                    if (!arrBillTypes.Contains(bill.BillType.BillTypeKey))
                    {
                        arrBillTypes.Add(bill.BillType.BillTypeKey);

                        decimal dUnpaidPending = NullDefault.DecimalDefault;
                        decimal dUnpaidUnApproved = NullDefault.DecimalDefault;

                        base.NewComponent(m_ACCOUNTTRANSACTIONSMoniker, this.CurrentUser);

                        #region Set Unpaid Breakdown from Collection
                        if (result.IsSuccess)
                        {
                            Dictionary<LineItemPendingStatus, ArrayList> transactionLineItems = new Dictionary<LineItemPendingStatus, ArrayList>();
                            result += bill.Account.GetAllLineItemPendingStatesForBillType(bill.BillType.BillTypeKey, ref transactionLineItems);

                            ArrayList lineItemList = new ArrayList();
                            if (result.IsSuccess)
                            {
                                // If the None key is absent, TryGetValue sets lineItemList to
                                // null, and the bill type contributes zero to both totals.
                                transactionLineItems.TryGetValue(LineItemPendingStatus.None, out lineItemList);

                                if (lineItemList != null)
                                {
                                    ILineItem tempLineItem = (ILineItem)Welririx.Core.ServerApplication.NewComponent(Common.
                                        MonikerLineItem, this.CurrentUser);
                                    ILineItemPendingStates tempLineItemPendingStates = (ILineItemPendingStates)
                                        Welririx.Core.ServerApplication.NewComponent(Common.MonikerLineItemPendingStates, this.CurrentUser);
                                    LineItemPendingStateAction pendingState = LineItemPendingStateAction.Pending;
                                    // The loop stops at the first failing call as well as at the
                                    // end of the list.
                                    for (int i = 0; i < lineItemList.Count && result.IsSuccess; i++)
                                    {
                                        // One line item component is reused for every key. It is
                                        // cleared, given the next key, and loaded only when its
                                        // action is Pending or UnApproved.
                                        result += tempLineItem.Clear();
                                        if (result.IsSuccess)
                                        {
                                            tempLineItem.LineItemKey = Converter.CastToLong(lineItemList[i]);
                                            result += tempLineItemPendingStates.GetLineItemPendingStateAction(LineItemPendingStatus.Pending,
                                                tempLineItem.LineItemKey, ref pendingState);
                                        }
                                        if (result.IsSuccess)
                                        {
                                            if (pendingState.Equals(LineItemPendingStateAction.Pending) ||
                                                pendingState.Equals(LineItemPendingStateAction.UnApproved))
                                            {
                                                result += tempLineItem.LoadByKey();
                                                if (result.IsSuccess)
                                                {
                                                    if (pendingState.Equals(LineItemPendingStateAction.Pending))
                                                    {
                                                        dUnpaidPending += tempLineItem.Unpaid;
                                                    }
                                                    else
                                                    {
                                                        dUnpaidUnApproved += tempLineItem.Unpaid;
                                                        // Only unapproved amounts raise the warning. Pending
                                                        // amounts are added to the delinquent amount in
                                                        // PopulateBillTypesGrid without asking.
                                                        bIsPendingFound = true;
                                                    }
                                                }
                                            }
                                            else if (pendingState.Equals(LineItemPendingStateAction.NoArrangement))
                                            {
                                                bDisallowArrangement = true;
                                                // Leaves the line item loop. The check below then
                                                // leaves the bill loop too, so no further bill types
                                                // are scanned.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (!result.IsSuccess || bDisallowArrangement)
                            {
                                break;
                            }

                            #endregion

                            // Index 0 holds the pending total and index 1 the unapproved total.
                            // PopulateBillTypesGrid reads them in that order.
                            object[] warnedBalance = {
                                            dUnpaidPending,
                                            dUnpaidUnApproved
                                        };
                            // The table is saved after each bill type, so view state holds every
                            // entry built so far.
                            htWarnBillType.Add(bill.BillType.BillTypeKey, warnedBalance);

                            SaveStateValue(m_SVWarnBillType, htWarnBillType);
                        }
                    }
                }

                if (result.IsSuccess)
                {
                    // Disallow takes precedence over the pending warning. The screen is blocked
                    // with a popup, and the flag stops InitView from opening the page.
                    if (bDisallowArrangement)
                    {
                        SaveStateValue(m_SVDisallowArrangement, true);
                        result += DisplayMessage(m_DISALLOWARRANGEMENTS, NullDefault.StringDefault,
                            true, NullDefault.StringDefault);
                    }
                    else if (bIsPendingFound)
                    {
                        result += WarnBeforeMakingAmountArrangeable();
                    }
                }
            }

            #endregion

            return result;
        }

        /// <summary>
        /// Populates the PA with the default values from the paymentarrangement
        /// </summary>
        private Result RenderPageControl()
        {
            // Fills the page from the account and the arrangement: aging blocks, billed averages,
            // the bill type grid with its initial total, and defaults for arranged date and
            // employee. It then swaps in the advanced or template sub-view and sets its controls
            // from the arrangement.
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                IBillCollection bills = NewComponent(m_BILLSMoniker, CurrentUser) as IBillCollection;
                if (bills != null)
                {
                    bills.Account = paymentArrangement.Account.AccountKey;
                    result += bills.LoadAccountBills();
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Bill Collection object in RenderPageControl().");
                }

                if (result.IsSuccess)
                {
                    result += PopulateAgingBlock(paymentArrangement.Account.AccountKey);
                }

                if (result.IsSuccess)
                {
                    result += PopulateBilledAverages(bills);
                }


                if (result.IsSuccess)
                {
                    result += PopulateBillTypesGrid(paymentArrangement, bills);
                    if (result.IsSuccess)
                    {
                        // Initial-load mode reads the grid server control directly, selects the
                        // rows marked DESELECT and does not write the total box.
                        result += SetTotalArrangedAmount(true);
                    }

                    if (result.IsSuccess)
                    {
                        result += SetPaymentArrangementDefaultValues(paymentArrangement);
                    }
                }

                if (result.IsSuccess)
                {
                    // A missing advanced flag is reported as an error here. The InitView overloads
                    // set it before the page opens.
                    object isAdvancedConfig = GetStateValue(m_ISADVANCEDCONFIG);

                    if (isAdvancedConfig != null)
                    {
                        if ((bool)isAdvancedConfig)
                        {
                            result += SwapView(m_PAYMENTARRANGEMENTUserContainer,
                                PagePath + m_PAYMENTARRANGEMENTADVANCECONFIGURATIONPage);

                            if (result.IsSuccess)
                            {
                                result += FillArrangementType(paymentArrangement);
                            }

                            // For a loaded Fixed Amount arrangement, the type drop-down is
                            // switched to Fixed Amount before SetArrangeType reads it. Without
                            // this, FillArrangementType's default would leave the arrangement
                            // mapped to the wrong type.
                            if (result.IsSuccess && paymentArrangement.ArrangementType == ArrangementType.FixedAmount)
                            {
                                result += SetDropDownDisplayProperty(m_TYPEDropDown, Converter.CastToString(TempArrangementType.FixedAmount));
                            }

                            if (result.IsSuccess)
                            {
                                result += SetArrangeType(paymentArrangement);
                            }

                            // The Due By box is filled for FullAmount and cleared for the other
                            // fixed period types. Fixed Amount has no such box.
                            if (result.IsSuccess && paymentArrangement.ArrangementType != ArrangementType.FixedAmount)
                            {
                                result += SetFullAmountDueBy(paymentArrangement);
                            }

                            if (result.IsSuccess && paymentArrangement.isPaymentsOnly)
                            {
                                result += SetEditBoxEnabledProperty(m_ENDDATETIMEEditBox, false);
                            }
                        }
                        else
                        {
                            if (result.IsSuccess)
                            {
                                // Loads the default template into the arrangement and then swaps
                                // in the template view. The swap runs even when the template load
                                // failed.
                                result += SetDefaultTemplate();
                            }
                            result += SwapView(m_PAYMENTARRANGEMENTUserContainer,
                                PagePath + m_PAYMENTARRANGEMENTTEMPLATECONFIGURATIONPage);
                        }

                        if (result.IsSuccess)
                        {
                            result += SetDefaultEmployeeName();
                        }

                        // Runs whatever the earlier result, so a loaded oldest-first arrangement
                        // always has Include Current enabled.
                        if (paymentArrangement.isPayOldestFirst)
                        {
                            result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_INCLUDECURRENTCheckBox), "enabled", true));
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Advance Config state object in RenderPageControl().");
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement object in RenderPageControl().");
            }

            return result;
        }

        /// <summary>
        /// Sets the drop down value for frequency, DropDown items and
        /// if existing arrangement then the saved values
        /// </summary>
        private Result RendersOnArrangeType(IPaymentArrangement paymentArrangement)
        {
            // Swaps the fixed amount or fixed period sub-view into the arrangement type container
            // and fills its frequency drop-downs. For Fixed Amount it also selects the
            // arrangement's frequency and checks Minimum when payments are not averaged.
            Result result = Result.Success;

            string strArrangedDateTime = GetDecoratedName(m_ARRANGEDDATEEditBox);
            // Derives the container's client id by replacing the arranged date box id inside its
            // own decorated name. For example, prefix_ebArrangedDate becomes
            // prefix_uccArrangementType.
            string strArrangementTypeContainer = strArrangedDateTime.Replace(m_ARRANGEDDATEEditBox, m_ArrangementTypeUCC);


            if (paymentArrangement.ArrangementType == ArrangementType.FixedAmount)
            {
                result += SwapView(strArrangementTypeContainer, PagePath + "/" + m_FIXEDAMOUNTSWAPPage);

                if (result.IsSuccess)
                {
                    #region retrieval Frequency drop down control from the dynamic user controls

                    result += FillFrequency(m_FREQUENCYDropDown);

                    #endregion
                }
                #region Set Frequency drop down control from the paymentarrangement

                if (result.IsSuccess)
                {
                    result += SetFrequencyForDropDown(m_FREQUENCYDropDown);
                }
                #endregion

                if (!paymentArrangement.isPaymentsAveraged)
                {
                    if (result.IsSuccess)
                    {
                        RadioButton rbMinimum = FindControl(m_MINIMUMRadioButton) as RadioButton;
                        if (rbMinimum != null)
                        {
                            rbMinimum.Checked = true;
                        }
                    }
                }
            }
            else
            {
                result += SwapView(strArrangementTypeContainer, PagePath + "/" + m_FIXEDPERIODSWAPPage);

                if (result.IsSuccess)
                {
                    result += FillFrequency(m_FPFREQUENCYDropDown);
                }
                if (result.IsSuccess)
                {
                    result += FillFrequency(m_AMOUNTFREQUENCYDropDown);
                }
            }
            return result;
        }

        /// <summary>
        /// Resets the values on switch between Arrangement types.
        /// </summary>
        private Result ResetValueForArrangeType(IPaymentArrangement paymentArrangement)
        {
            // Clears the payment count and payment amount and sets Monthly, then acts on the type
            // being left. A fixed period type also resets both fixed period frequency drop-downs
            // to Monthly. Fixed Amount also clears the averaged and payments-only flags.
            Result result = Result.Success;

            paymentArrangement.NumberOfPayments = NullDefault.IntDefault;
            paymentArrangement.ArrangedPaymentAmount = NullDefault.DecimalDefault;
            paymentArrangement.Frequency = ArrangementTimeUnit.Monthly;
            // The type tested here is still the old one. Callers set the new type only after this
            // method returns.
            if (paymentArrangement.ArrangementType == ArrangementType.PaymentAmount ||
                paymentArrangement.ArrangementType == ArrangementType.Payments ||
                paymentArrangement.ArrangementType == ArrangementType.FullAmount)
            {
                result += SetDropDownFrequency(m_FPFREQUENCYDropDown, paymentArrangement.Frequency);
                if (result.IsSuccess)
                {
                    result += SetDropDownFrequency(m_AMOUNTFREQUENCYDropDown, paymentArrangement.Frequency);
                }
            }
            else if (paymentArrangement.ArrangementType == ArrangementType.FixedAmount)
            {
                paymentArrangement.isPaymentsAveraged = NullDefault.BoolDefault;
                paymentArrangement.isPaymentsOnly = NullDefault.BoolDefault;
            }
            return result;
        }

        /// <summary>
        /// Calls Update/Add for persisting the arrangement to the database based on whether this arrangement object
        /// is set with a key or not. If rollBack is true then the last installment will be rolled back.
        /// </summary>
        private Result SavePaymentArrangement(bool rollBack)
        {
            // Updates arrangements with keys above 1, or routes them to the rearrange
            // confirmation, and adds all others. On success it shows a popup and closes the modal
            // view. The exception is the rearrange path, which leaves updated false, so
            // OnCloseConfirmation finishes the job later.
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {

                bool updated = true;
                if (paymentArrangement.PaymentArrangementKey > 1)
                {
                    result += UpdatePaymentArrangement(rollBack, out updated);
                }
                else
                {
                    result += AddPaymentArrangement(rollBack);
                }

                if (result.IsSuccess)
                {
                    if (updated)
                    {
                        result += DisplayMessage(m_SUCCESS, NullDefault.StringDefault, true, NullDefault.StringDefault);
                        if (result.IsSuccess)
                        {
                            result += CloseModalView();
                        }
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement object in SavePaymentArrangement().");
            }

            return result;
        }

        /// <summary>
        /// For a rearrange, stores the rollback choice, marks the arrangement Active and opens the
        /// confirmation applet, whose close runs OnCloseConfirmation. updated stays false so the
        /// caller does not close the window. Otherwise it updates directly and sets updated on
        /// success.
        /// </summary>
        private Result UpdatePaymentArrangement(bool rollBack, out bool updated)
        {
            Result result = Result.Success;

            updated = false;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                object isRearrange = GetStateValue(m_ISREARRANGE);
                if (isRearrange != null)
                {
                    if ((bool)isRearrange)
                    {
                        SaveStateValue(m_SVRollBackLastPayment, rollBack);
                        paymentArrangement.ArrangementStatus = ArrangementStatus.Active;
                        result += CallChildApplet(m_PAYMENTARRANGEMENTREARRANGECONFIRMATIONAPPLETMoniker,
                                                        new EventDelegate(OnCloseConfirmation), null);
                    }
                    else
                    {
                        result += paymentArrangement.Update(rollBack);
                        if (result.IsSuccess)
                        {
                            updated = true;
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null IsRearrange object in OnSavePaymentArrangement().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement object in SavePaymentArrangement().");
            }
            return result;
        }

        /// <summary>
        /// Passes the localized created text and the rollback choice to Add, and sets
        /// IsWarnedAllowed from the answer to the pending warning. The cast relies on
        /// SetDefaultValues having stored AddWarnedBalance.
        /// </summary>
        private Result AddPaymentArrangement(bool rollBack)
        {
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {

                string message = NullDefault.StringDefault;

                result += GetMessage(m_ARRANGEMENTCREATED, out message);

                paymentArrangement.IsWarnedAllowed = (bool)GetStateValue(m_SVAddWarnedBalance);
                result += paymentArrangement.Add(NullDefault.StringDefault, message, rollBack);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Payment Arrangement object in SavePaymentArrangement().");
            }

            return result;
        }

        /// <summary>
        /// Sets the Arrangement bill type collection object
        /// </summary>
        private Result SetArrangedBillTypeCollection(IPaymentArrangement p_objPaymentArrangement)
        {
            // Re-marks every grid row from the grid's current selection. A selected bill type
            // becomes DESELECT unless another open arrangement holds it, in which case the user is
            // told or asked whether to unarrange it. Unselected rows become SELECT. The total and
            // grid are refreshed afterwards.
            Result result = Result.Success;

            object objgdBillType = GetControlValueContaining(m_BILLTYPEGrid);
            if (objgdBillType != null)
            {
                decimal dSelectedDelinquentBillTypeAmount = NullDefault.DecimalDefault;
                decimal dSelectedCurrentBillTypeAmount = NullDefault.DecimalDefault;

                GridState gsBillType = (GridState)objgdBillType;

                // Cleared here, but no bill types are added back in this method.
                // SetArrangementBillTypeCollection rebuilds them from the markers when previewing
                // or saving.
                result += p_objPaymentArrangement.ArrangementBillTypes.Clear();

                if (result.IsSuccess)
                {
                    foreach (DataRow dr in gsBillType.Data.Table.Rows)
                    {
                        bool bSelect = gsBillType.RowIsSelected(Converter.CastToString(dr["gcBillTypeKey"]));
                        if (bSelect)
                        {
                            IArrangementBillType arrangementBillType = NewComponent(m_ARRANGEMENTBILLTYPEMoniker, CurrentUser) as IArrangementBillType;
                            arrangementBillType.BillType.BillTypeKey = Converter.CastToInt(dr["gcBillTypeKey"]);
                            dSelectedDelinquentBillTypeAmount += (decimal)dr["gcDelinquentAmount"];
                            dSelectedCurrentBillTypeAmount += (decimal)dr["gcCurrentAmount"];
                            if (result.IsSuccess)
                            {
                                bool bBillTypeUsed = NullDefault.BoolDefault;
                                IPaymentArrangement existingArrangement = null;

                                int iBillTypeKey = Converter.CastToInt(dr["gcBillTypeKey"]);
                                // A positive count from ValidateBillType is confirmed by looking
                                // for an open arrangement on the account that lists the type. If
                                // none is found, the type counts as free and can be included.
                                result += ValidateBillType(iBillTypeKey, out bBillTypeUsed);
                                if (bBillTypeUsed)
                                {
                                    //Get any current existing arrangement
                                    result += GetExistingArrangementForBillType(iBillTypeKey, p_objPaymentArrangement.Account, out existingArrangement);
                                    bBillTypeUsed = existingArrangement != null;
                                }

                                if (result.IsSuccess && !bBillTypeUsed)
                                {
                                    result += UpdatedSelectedRecords(gsBillType, Converter.CastToString(dr["gcSelect"]),
                                                                                 Converter.CastToInt(dr["gcBillTypeKey"]),
                                                                                 bBillTypeUsed, true);
                                }
                                else
                                {
                                    // With a null arrangement
                                    // DisplayInformationOnExistingArrangement does nothing, so a
                                    // failed lookup adds no message and leaves the row's marker
                                    // unchanged.
                                    result += DisplayInformationOnExistingArrangement(iBillTypeKey, existingArrangement);
                                }
                            }
                        }
                        else
                        {
                            // Unselected rows are marked SELECT, which excludes them from the
                            // total and from the bill types saved.
                            result += UpdatedSelectedRecords(gsBillType, Converter.CastToString(dr["gcSelect"]),
                                                                         Converter.CastToInt(dr["gcBillTypeKey"]), false, false);
                        }
                    }
                }

                if (result.IsSuccess)
                {
                    result += SetTotalArrangedAmount(false);
                }

                if (result.IsSuccess)
                {
                    result += gsBillType.Refresh(true);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Bill Type grid Control not found in SetArrangedBillTypeCollection().");
            }
            return result;
        }

        /// <summary>
        /// For an existing arrangement (key above 1) that is not Broken, a popup only says the bill
        /// type is in use. For a Broken one, the bill type key is stored, and a Yes/No/Cancel box
        /// asks whether to unarrange it, with No as the default.
        /// </summary>
        private Result DisplayInformationOnExistingArrangement(int billTypeKey, IPaymentArrangement existingArrangement)
        {
            Result result = Result.Success;

            if (existingArrangement != null && existingArrangement.PaymentArrangementKey > 1)
            {
                if (existingArrangement.ArrangementStatus != ArrangementStatus.Broken)
                {
                    result += DisplayMessage(m_USEDBILLTYPE, NullDefault.StringDefault, true, NullDefault.StringDefault);
                }
                else
                {
                    SaveStateValue(m_SVExistingArrangedBillType, billTypeKey);

                    result += OpenMessageBox(LoadLocalString(m_PROMPTUNARRANGEBILLTYPE), CmdShowMessageBox.MessageBoxType.YesNoCancel, LoadLocalString(m_PROMPTUNARRANGEBILLTYPETITLE), String.Empty, 
                                    new Welririx.UI.Web.Events.EventDelegate(OnCloseUnarrangeBillTypePrompt),
                                    CmdShowMessageBox.MessageBoxButton.No);
                }
            }

            return result;
        }

        /// <summary>
        /// Loads every arrangement on the account and returns one that is not closed and lists the
        /// bill type. If several match, the last one in collection order is returned, because the
        /// break only leaves the inner loop.
        /// </summary>
        private Result GetExistingArrangementForBillType(int billTypeKey, IAccount account, out IPaymentArrangement existingArrangement)
        {
            Result result = Result.Success;
            existingArrangement = null;

            IPaymentArrangementCollection arrangements =
                            (IPaymentArrangementCollection)ServerApplication.NewComponent(m_PAYMENTARRANGEMENTSMoniker, base.CurrentUser);
            // Assignment, so this method's result is the collection load's result.
            result = arrangements.GetPaymentArrangements(account.AccountKey);
            if (result.IsSuccess && arrangements.Count > 0)
            {
                foreach (IPaymentArrangement tmpArrangement in arrangements)
                {
                    //If arrangements are closed or rearranged then omit
                    if (!tmpArrangement.IsClosed)
                    {
                        foreach (IArrangementBillType billType in tmpArrangement.ArrangementBillTypes)
                        {
                            if (billType.BillType.BillTypeKey == billTypeKey)
                            {
                                existingArrangement = tmpArrangement;
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Only Yes opens the unarrange confirmation applet. No or Cancel leaves the row's marker
        /// as it was before the selection.
        /// </summary>
        public Result OnCloseUnarrangeBillTypePrompt(params object[] buttons)
        {
            Result result = Result.Success;
            if (buttons[0] != null && Converter.CastToString(buttons[0]).Equals(m_YES))
            {
                result += CallChildApplet(m_PAYMENTARRANGEMENTUNARRANGECONFIRMATIONAPPLETMoniker,
                    new EventDelegate(OnCloseUnarrange), null, true);
            }
            return result;
        }

        /// <summary>
        /// After the confirmation, finds the open arrangement that holds the stored bill type and
        /// marks it Unarranged, with a closed history row moving from Broken and carrying the
        /// returned reason. It then includes the bill type in this arrangement by marking its row
        /// DESELECT and selecting it.
        /// </summary>
        public Result OnCloseUnarrange(params object[] returnParams)
        {
            Result result = Result.Success;
            if (returnParams.Length > 0 && GetControlValueContaining(m_BILLTYPEGrid) != null)
            {
                GridState gsBillType = (GridState)GetControlValueContaining(m_BILLTYPEGrid);
                if (gsBillType != null)
                {
                    //Un-arrange is being requested.
                    int existingBillTypeKey = base.GetStateValue<int>(m_SVExistingArrangedBillType);
                    // A stored key of 0 or less means no bill type is waiting to be unarranged,
                    // and nothing changes.
                    if (existingBillTypeKey > 0)
                    {
                        IPaymentArrangement activeArrangement
                                                    = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                        //Find the other payment arrangement not this one from which to unarrange this billtype
                        IPaymentArrangement existingArrangement;
                        result = GetExistingArrangementForBillType(existingBillTypeKey, activeArrangement.Account, out existingArrangement);
                        if (result.IsSuccess && existingArrangement != null)
                        {
                            existingArrangement.ArrangementStatus = ArrangementStatus.Unarranged;
                            IArrangementStatusHistory arrangementStatusHistory
                                = ServerApplication.NewComponent(m_ARRANGEMENTSTATUSHISTORYMoniker, CurrentUser) as IArrangementStatusHistory;
                            if (arrangementStatusHistory != null)
                            {
                                arrangementStatusHistory.Status = ArrangementStatus.Unarranged;
                                arrangementStatusHistory.PreviousStatus = ArrangementStatus.Broken;
                                arrangementStatusHistory.ChangedDateTime = System.DateTime.Today;
                                arrangementStatusHistory.ChangedBy = CurrentUser.Employee;
                                // The history row points at the same key for both the arrangement
                                // and its historic copy.
                                arrangementStatusHistory.isClosed = true;
                                arrangementStatusHistory.PaymentArrangement.PaymentArrangementKey = existingArrangement.PaymentArrangementKey;
                                arrangementStatusHistory.HistoricArrangement.PaymentArrangementKey = existingArrangement.PaymentArrangementKey;
                                arrangementStatusHistory.Reason = Converter.CastToString(returnParams[0]);
                                result += existingArrangement.UpdateArrangementStatus(arrangementStatusHistory);
                            }
                        }

                        //Unselect that particular bill type from this grid.
                        foreach (DataRow dr in gsBillType.Data.Table.Rows)
                        {
                            // Only the first row with the key is updated. Keys are unique because
                            // gcBillTypeKey is the table's primary key.
                            if (Converter.CastToInt(dr["gcBillTypeKey"]) == existingBillTypeKey)
                            {
                                result += UpdatedSelectedRecords(gsBillType, Converter.CastToString(dr["gcSelect"]),
                                                            existingBillTypeKey, false, true);
                                gsBillType.SelectRow(dr, true);
                                gsBillType.Refresh(true);  //So it wont repopup the message box again.
                                break;
                            }
                        }

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the Arrangement bill type collection object
        /// </summary>
        private Result SetArrangementBillTypeCollection()
        {
            // Clears the arrangement's bill types, then adds a new bill type component for each
            // grid row marked DESELECT, stopping at the first failure. Preview and save read
            // ArrangementBillTypes.Count after this call to require at least one.
            Result result = Result.Success;

            object objgdBillType = GetControlValueContaining(m_BILLTYPEGrid);
            if (objgdBillType != null)
            {
                IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                if (paymentArrangement != null)
                {
                    GridState gsBillType = (GridState)objgdBillType;

                    result += paymentArrangement.ArrangementBillTypes.Clear();

                    if (result.IsSuccess)
                    {
                        foreach (DataRow dr in gsBillType.Data.Table.Rows)
                        {
                            if (!result.IsSuccess)
                            {
                                break;
                            }
                            // Markers are compared after uppercasing, so deselect in any case
                            // counts as included.
                            if (Converter.CastToString(dr["gcSelect"]).ToUpper().Equals(m_DESELECT))
                            {
                                IArrangementBillType arrangementBillType = NewComponent(m_ARRANGEMENTBILLTYPEMoniker, CurrentUser) as IArrangementBillType;
                                if (arrangementBillType != null)
                                {
                                    arrangementBillType.BillType.BillTypeKey = Converter.CastToInt(dr["gcBillTypeKey"]);
                                }
                                else
                                {
                                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Arranged Bill type Collection object in SetArrangementBillTypeCollection().");
                                }

                                if (result.IsSuccess)
                                {
                                    result += paymentArrangement.ArrangementBillTypes.Add(arrangementBillType);
                                }
                            }
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement not found in SetArrangementBillTypeCollection().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Payment Arrangement bill type grid not found in SetArrangementBillTypeCollection().");
            }
            return result;
        }

        /// <summary>
        /// Sets the frequency value
        /// </summary>
        private Result SetArrangementTypeFrequency(ArrangementTimeUnit p_eArrangementTimeUnit)
        {
            // Stores the parsed frequency on the arrangement. A missing arrangement gives
            // NULLComponent.
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                paymentArrangement.Frequency = p_eArrangementTimeUnit;
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement not found in SetArrangementTypeFrequency().");
            }
            return result;
        }

        /// <summary>
        /// Sets the Arrangement Type Drop down value
        /// </summary>
        private Result SetArrangeType(IPaymentArrangement p_objPaymentArrangement)
        {
            // Maps ddType to the arrangement type. Fixed Amount sets FixedAmount, while Fixed
            // Period keeps PaymentAmount or FullAmount and otherwise sets Payments. It then
            // renders the sub-view and, for the fixed period types, checks the matching radio
            // button and toggles its controls. Any other drop-down value leaves the type
            // unchanged.
            Result result = Result.Success;

            string strArrangementType = NullDefault.StringDefault;

            result += GetDropDownSelectedValue(m_TYPEDropDown, out strArrangementType);
            if (result.IsSuccess)
            {
                if (strArrangementType.Equals(Converter.CastToString(TempArrangementType.FixedAmount)))
                {
                    p_objPaymentArrangement.ArrangementType = ArrangementType.FixedAmount;
                }
                else if (strArrangementType.Equals(Converter.CastToString(TempArrangementType.FixedPeriod)))
                {
                    // Example: an arrangement loaded as PaymentAmount stays PaymentAmount when
                    // Fixed Period is chosen, while one at None or FixedAmount becomes Payments.
                    if (p_objPaymentArrangement.ArrangementType != ArrangementType.PaymentAmount &&
                        p_objPaymentArrangement.ArrangementType != ArrangementType.FullAmount)
                    {
                        p_objPaymentArrangement.ArrangementType = ArrangementType.Payments;
                    }
                }
            }

            if (result.IsSuccess)
            {
                result += RendersOnArrangeType(p_objPaymentArrangement);
            }

            #region Set the arrangementtype and set payment terms list
            if (result.IsSuccess)
            {
                if (p_objPaymentArrangement.ArrangementType != ArrangementType.FixedAmount)
                {
                    if (p_objPaymentArrangement.ArrangementType == ArrangementType.Payments)
                    {
                        result += SetRadioButtonCheckedProperty(m_PAYMENTSRadioButton, true);
                    }
                    else if (p_objPaymentArrangement.ArrangementType == ArrangementType.PaymentAmount)
                    {
                        result += SetRadioButtonCheckedProperty(m_PAYMENTAMOUNTRadioButton, true);
                    }
                    else if (p_objPaymentArrangement.ArrangementType == ArrangementType.FullAmount)
                    {
                        result += SetRadioButtonCheckedProperty(m_FULLAMOUNTDUEBYRadioButton, true);
                    }

                    if (result.IsSuccess)
                    {
                        result += SetEnabledDisabledControls();
                    }
                }
            }

            #endregion

            return result;
        }

        /// <summary>
        /// Example: 1200 billed over the year shows 1200, 100 monthly, about 23.08 weekly and about
        /// 3.29 daily. The decimal divisions are not rounded here. A missing box stops the
        /// remaining figures with NOTFOUNDControl.
        /// </summary>
        private Result SetBilledAverages(decimal p_dBillAmount)
        {
            Result result = Result.Success;

            object objYearlyControl = FindControl(m_YEARLYBILLEDEditBox);
            if (objYearlyControl != null)
            {
                EditBox yearlyEditBox = objYearlyControl as EditBox;
                yearlyEditBox.Text = Converter.CastToString(p_dBillAmount);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Yearly Average control not found in SetBilledAverages().");
            }

            if (result.IsSuccess)
            {
                object objMonthlyControl = FindControl(m_MONTHLYBILLEDEditBox);
                if (objMonthlyControl != null)
                {
                    EditBox monthlyEditBox = objMonthlyControl as EditBox;
                    monthlyEditBox.Text = Converter.CastToString(p_dBillAmount / 12);
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Monthly Average control not found in SetBilledAverages().");
                }
            }

            if (result.IsSuccess)
            {
                object objWeeklyControl = FindControl(m_WEEKLYBILLEDEditBox);
                if (objWeeklyControl != null)
                {
                    EditBox weeklyEditBox = objWeeklyControl as EditBox;
                    weeklyEditBox.Text = Converter.CastToString(p_dBillAmount / 52);
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Weekly Average control not found in SetBilledAverages().");
                }
            }

            if (result.IsSuccess)
            {
                object objDailyControl = FindControl(m_DAILYBILLEDEditBox);
                if (objDailyControl != null)
                {
                    EditBox dailyEditBox = objDailyControl as EditBox;
                    dailyEditBox.Text = Converter.CastToString(p_dBillAmount / 365);
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Daily Average control not found in SetBilledAverages().");
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the employeename control with the logon user name
        /// </summary>
        private Result SetDefaultEmployeeName()
        {
            // Shows the arranging employee's name from the arrangement's ArrangedBy.
            // SetPaymentArrangementDefaultValues fills ArrangedBy with the current user's employee
            // id when it is empty. Nothing happens when the box is not in the current view.
            Result result = Result.Success;

            object objControl = FindControl(m_EMPLOYEENAMEEditBox);
            if (objControl != null)
            {
                EditBox ebEmployeeName = (EditBox)objControl;

                IPaymentArrangement paymentArrangement = (IPaymentArrangement)CompList.GetByID(m_PAYMENTARRANGEMENT);
                if (paymentArrangement != null)
                {
                    ebEmployeeName.Text = paymentArrangement.ArrangedBy.Name;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the default value for arrangement template based on IsDefault attribute
        /// </summary>
        private Result SetDefaultTemplate()
        {
            // Loads the default template with arguments true and 1, and makes the first result the
            // arrangement's template when data was found. Otherwise the arrangement's template is
            // left as it was.
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                IArrangementTemplateCollection arrangementTemplates =
                    (IArrangementTemplateCollection)ServerApplication.NewComponent(Common.MonikerArrangementTemplateCollection, base.CurrentUser);
                if (arrangementTemplates != null)
                {
                    result += arrangementTemplates.LoadArrangementTemplateDefault(true, 1);
                    if (!result.IsNoDataFound)
                    {
                        paymentArrangement.ArrangementTemplate = (IArrangementTemplate)arrangementTemplates[0];
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement not found in SetDefaultTemplate().");
            }

            return result;
        }

        /// <summary>
        /// Sets the drop down control with the specified value
        /// </summary>
        private Result SetDropDownDisplayProperty(string p_sControlID, string p_sDisplayValue)
        {
            // Sets the server control's selection when the control exists, otherwise sets the
            // posted value under the decorated id.
            Result result = Result.Success;

            object objControl = FindControl(p_sControlID);
            if (objControl != null)
            {
                DropDownBox dropDownBox = objControl as DropDownBox;
                dropDownBox.SelectedValue = p_sDisplayValue;
            }
            else
            {
                SetControlValueContaining(GetDecoratedName(p_sControlID), p_sDisplayValue);
            }

            return result;
        }

        /// <summary>
        /// Uses the server control when present, otherwise sends an enabled attribute command to
        /// the client. SetRadioButtonEnabledProperty and SetEditBoxEnabledProperty follow the same
        /// pattern.
        /// </summary>
        private Result SetDropDownEnabledProperty(string p_sControlID, bool p_bEnable)
        {
            Result result = Result.Success;

            object objControl = FindControl(p_sControlID);
            if (objControl != null)
            {
                DropDownBox dropdownBox = objControl as DropDownBox;
                dropdownBox.Enabled = p_bEnable;
            }
            else
            {
                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(p_sControlID), "enabled", p_bEnable));
            }

            return result;
        }

        /// <summary>
        /// Sets controls enabled and disabled property based on the arrangement type selected
        /// </summary>
        private Result SetEnabledDisabledControls()
        {
            // Checks the Payments, Payment Amount and Full Amount Due By radio buttons in that
            // order and configures the controls for the first one checked. Payments enables the
            // count and its frequency, Payment Amount enables the amount and its frequency, and
            // Full Amount enables only Due By. If none is checked, nothing changes.
            Result result = Result.Success;

            bool bStatus = true;

            #region Retrieval of Arrangement payments and due date type radio button from the dynamic user controls

            #region Payments radio button.
            if (result.IsSuccess)
            {
                bool bIsPayments = false;
                result += GetRadioButtonCheckedProperty(m_PAYMENTSRadioButton, out bIsPayments);
                if (bIsPayments && result.IsSuccess)
                {
                    // Clearing bStatus skips the remaining radio checks, so only one option
                    // configures the controls.
                    bStatus = false;
                    result += SetEditBoxEnabledProperty(m_PAYMENTAMOUNTEditBox, false);
                    result += SetDropDownEnabledProperty(m_AMOUNTFREQUENCYDropDown, false);
                    result += SetEditBoxEnabledProperty(m_DUEBYEditBox, false);
                    result += SetEditBoxEnabledProperty(m_PAYMENTSEditBox, true);
                    result += SetDropDownEnabledProperty(m_FPFREQUENCYDropDown, true);
                    // Shows the arrangement's frequency, or Monthly when it is None.
                    result += SetFrequencyForDropDown(m_FPFREQUENCYDropDown);
                }
            }
            #endregion

            #region Payment Amount radio button
            if (bStatus)
            {
                bool bIsPaymentAmount = false;
                result += GetRadioButtonCheckedProperty(m_PAYMENTAMOUNTRadioButton, out bIsPaymentAmount);
                if (bIsPaymentAmount && result.IsSuccess)
                {
                    bStatus = false;

                    result += SetEditBoxEnabledProperty(m_PAYMENTAMOUNTEditBox, true);
                    result += SetDropDownEnabledProperty(m_AMOUNTFREQUENCYDropDown, true);
                    result += SetFrequencyForDropDown(m_AMOUNTFREQUENCYDropDown);
                    result += SetEditBoxEnabledProperty(m_DUEBYEditBox, false);
                    result += SetEditBoxEnabledProperty(m_PAYMENTSEditBox, false);
                    result += SetDropDownEnabledProperty(m_FPFREQUENCYDropDown, false);
                }
            }
            #endregion

            #region Full amount due by.
            if (bStatus)
            {
                bool bIsFullAmountDueBy = false;
                result += GetRadioButtonCheckedProperty(m_FULLAMOUNTDUEBYRadioButton, out bIsFullAmountDueBy);
                if (bIsFullAmountDueBy && result.IsSuccess)
                {
                    bStatus = false;
                    result += SetEditBoxEnabledProperty(m_PAYMENTAMOUNTEditBox, false);
                    result += SetDropDownEnabledProperty(m_AMOUNTFREQUENCYDropDown, false);
                    result += SetEditBoxEnabledProperty(m_DUEBYEditBox, true);
                    result += SetEditBoxEnabledProperty(m_PAYMENTSEditBox, false);
                    result += SetDropDownEnabledProperty(m_FPFREQUENCYDropDown, false);
                }
            }
            #endregion

            #endregion
            return result;
        }

        /// <summary>
        /// Sets the enabling of radio button in the control screen
        /// </summary>
        private Result SetRadioButtonEnabledProperty(string p_sControlID, bool p_bEnable)
        {
            Result result = Result.Success;

            object objControl = FindControl(p_sControlID);
            if (objControl != null)
            {
                RadioButton radioButton = objControl as RadioButton;
                radioButton.Enabled = p_bEnable;
            }
            else
            {
                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(p_sControlID), "enabled", p_bEnable));
            }
            return result;
        }

        /// <summary>
        /// Sets the Enabling of Edit Box control on the screen
        /// </summary>
        private Result SetEditBoxEnabledProperty(string p_sControlID, bool p_bEnable)
        {
            Result result = Result.Success;

            object objControl = FindControl(p_sControlID);
            if (objControl != null)
            {
                EditBox editBox = objControl as EditBox;
                editBox.Enabled = p_bEnable;
            }
            else
            {
                result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(p_sControlID), "enabled", p_bEnable));
            }

            return result;
        }

        /// <summary>
        /// Sets the frequency drop down with the value from the payment arrangement object
        /// </summary>
        private Result SetFrequencyForDropDown(string p_sControlID)
        {
            // A frequency of None is shown as Monthly. The arrangement itself is not changed.
            Result result = Result.Success;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                if (paymentArrangement.Frequency == ArrangementTimeUnit.None)
                {
                    result += SetDropDownDisplayProperty(p_sControlID, Converter.CastToString(ArrangementTimeUnit.Monthly));
                }
                else
                {
                    result += SetDropDownDisplayProperty(p_sControlID, Converter.CastToString(paymentArrangement.Frequency));
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement not found in SetFrequencyForFixedPeriod().");
            }

            return result;
        }

        /// <summary>
        ///  Sets the defaults for Payment Arrangement
        /// </summary>
        private Result SetPaymentArrangementDefaultValues(IPaymentArrangement p_objPaymentArrangement)
        {
            // Fills the arranged date with now and the arranging employee with the current user
            // only when they are unset. A loaded arrangement keeps its own values.
            Result result = Result.Success;

            if (p_objPaymentArrangement.ArrangedDateTime == DateTime.MinValue)
            {
                p_objPaymentArrangement.ArrangedDateTime = DateTime.Now;
            }

            if (p_objPaymentArrangement.ArrangedBy.EmployeeID.Trim().Length == NullDefault.IntDefault)
            {
                p_objPaymentArrangement.ArrangedBy.EmployeeID = CurrentUser.Employee.EmployeeID;
            }


            return result;
        }

        /// <summary>
        /// Uses the server control when present, otherwise sets the posted value under the
        /// decorated id.
        /// </summary>
        private Result SetRadioButtonCheckedProperty(string p_sControlID, bool p_bStatus)
        {
            Result result = Result.Success;

            object objControl = FindControl(p_sControlID);
            if (objControl != null)
            {
                RadioButton radioButton = objControl as RadioButton;
                radioButton.Checked = p_bStatus;
            }
            else
            {
                result += SetControlValueContaining(GetDecoratedName(p_sControlID), p_bStatus);
            }

            return result;
        }

        /// <summary>
        /// Sums the delinquent and current amounts of rows marked DESELECT, selects exactly those
        /// rows and stores the delinquent sum as DelinquentBalance. It then derives
        /// ArrangedTotalAmount from the flags. Initial load reads the grid server control, while
        /// later calls read the posted grid state, clear its selection first and write the total
        /// box when it is present.
        /// </summary>
        private Result SetTotalArrangedAmount(bool p_bInitialLoad)
        {
            Result result = Result.Success;

            // Sums are kept as double and cast back to decimal when stored.
            double dDelinquentAmount = NullDefault.DoubleDefault;
            double dCurrentAmount = NullDefault.DoubleDefault;

            #region Get Current and Delinquent Amount
            ///Initial load only sets up the rows as selected/unselected only.
            if (p_bInitialLoad)
            {
                object objgdBillType = FindControl(m_BILLTYPEGrid);
                if (objgdBillType != null)
                {
                    Grid gdBillType = (Grid)objgdBillType;
                    foreach (DataRow dr in gdBillType.State.Data.Table.Rows)
                    {
                        #region Set the selected state of the Row
                        if (Converter.CastToString(dr["gcSelect"]).ToUpper().Equals(m_DESELECT))
                        {
                            dDelinquentAmount += Converter.CastToDouble(dr["gcDelinquentAmount"]);
                            dCurrentAmount += Converter.CastToDouble(dr["gcCurrentAmount"]);
                            result += gdBillType.State.SelectRowByKey(dr["gcBillTypeKey"], true);
                        }
                        else
                        {
                            result += gdBillType.State.SelectRowByKey(dr["gcBillTypeKey"], false);
                        }
                        #endregion
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Payment Arrangement bill Type grid not found in SetTotalArrangedAmount().");
                }
            }
            else
            {
                ///Rows are added/removed dynamically as the AR screen is open. As rows get added/removed, we need to
                ///again update the overall selected state of the grid rows.

                object objgdBillType = GetControlValueContaining(m_BILLTYPEGrid);
                if (objgdBillType != null)
                {
                    GridState gsBillType = (GridState)objgdBillType;
                    // Clearing first means rows unmarked since the last call lose their selection.
                    gsBillType.SelectedRows.Clear();
                    foreach (DataRow dr in gsBillType.Data.Table.Rows)
                    {
                        #region Set the selected state of the Row
                        if (Converter.CastToString(dr["gcSelect"]).ToUpper().Equals(m_DESELECT))
                        {
                            dDelinquentAmount += Converter.CastToDouble(dr["gcDelinquentAmount"]);
                            dCurrentAmount += Converter.CastToDouble(dr["gcCurrentAmount"]);
                            result += gsBillType.SelectRowByKey(dr["gcBillTypeKey"], true);
                        }
                        else
                        {
                            result += gsBillType.SelectRowByKey(dr["gcBillTypeKey"], false);
                        }
                        #endregion
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Payment Arrangement bill Type grid not found in SetTotalArrangedAmount().");
                }
            }
            #endregion

            #region Set Arrangement Bill Type Objects

            if (result.IsSuccess)
            {
                IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                if (paymentArrangement != null)
                {
                    paymentArrangement.DelinquentBalance = (decimal)dDelinquentAmount;

                    // Example with delinquent 300 and current 200: without oldest first the total
                    // is 500; oldest first without current gives 300; oldest first with current
                    // gives 500. Payments-only then overrides any of these with the decimal null
                    // default.
                    if (!paymentArrangement.isPayOldestFirst)
                    {
                        paymentArrangement.ArrangedTotalAmount = (decimal)(dDelinquentAmount + dCurrentAmount);
                    }
                    if (paymentArrangement.isPayOldestFirst && !paymentArrangement.isIncludeCurrent)
                    {
                        paymentArrangement.ArrangedTotalAmount = (decimal)(dDelinquentAmount);
                    }
                    if (paymentArrangement.isPayOldestFirst && paymentArrangement.isIncludeCurrent)
                    {
                        paymentArrangement.ArrangedTotalAmount = (decimal)(dDelinquentAmount + dCurrentAmount);
                    }
                    if (paymentArrangement.isPaymentsOnly)
                    {
                        paymentArrangement.ArrangedTotalAmount = NullDefault.DecimalDefault;
                    }

                    // The total box is written only after initial load, and only when it is on the
                    // page.
                    if (!p_bInitialLoad && FindControl(GetDecoratedName("ebTotalArranged")) != null)
                    {
                        result += SetControlValueContaining("ebTotalArranged", paymentArrangement.ArrangedTotalAmount);
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement not found in SetTotalArrangedAmount().");
                }
            }

            #endregion
            return result;
        }

        /// <summary>
        /// For FullAmount, shows the start date as the Due By date and disables the start and end
        /// date boxes. For other types, clears the box.
        /// </summary>
        private Result SetFullAmountDueBy(IPaymentArrangement p_objPaymentArrangement)
        {
            Result result = Result.Success;

            object objFullAmountDueBy = FindControl(m_DUEBYEditBox);
            if (objFullAmountDueBy != null)
            {
                EditBox editBox = (EditBox)objFullAmountDueBy;

                if (p_objPaymentArrangement.ArrangementType != ArrangementType.FullAmount)
                {
                    editBox.Text = NullDefault.StringDefault;
                }
                else
                {
                    editBox.Text = p_objPaymentArrangement.StartDateTime.ToShortDateString();
                    result += EnabledStartDateTime(false);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Payment Arrangement Full Amount Due By not found in SetFullAmountDueBy().");
            }

            return result;
        }

        /// <summary>
        /// Works on posted values only. A drop-down with no posted value returns NULLComponent,
        /// which stops the caller's follow-up steps.
        /// </summary>
        private Result SetDropDownFrequency(string p_sFrequencyControlName, ArrangementTimeUnit p_eArrangementTimeUnit)
        {
            Result result = Result.Success;

            object objDropDown = GetControlValueContaining(p_sFrequencyControlName);
            if (objDropDown != null)
            {
                result += SetControlValueContaining(p_sFrequencyControlName, p_eArrangementTimeUnit);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Frequency Control object not found in SetDropDownFrequency().");
            }


            return result;

        }

        /// <summary>
        /// Validates the value entered in the controls for the selected ArrangementType
        /// </summary>
        private Result ValidateUserInput(ref bool p_bProceedFurther)
        {
            // Runs type-specific checks only in advanced mode. The bimonthly, down payment versus
            // total and down payment versus start date checks run in both modes. Each failure sets
            // p_bProceedFurther false and shows a message on a control or in a popup. Invalid
            // input is reported through the flag, not the Result.
            Result result = Result.Success;

            #region Validation
            object isAdvancedConfig = GetStateValue(m_ISADVANCEDCONFIG);
            if (isAdvancedConfig != null)
            {
                IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                if (paymentArrangement != null)
                {

                    #region Advance Configurations
                    if ((bool)(isAdvancedConfig))
                    {
                        switch (paymentArrangement.ArrangementType)
                        {

                            #region Payments

                            case ArrangementType.Payments:
                                // A number of payments equal to the int null default counts as not
                                // entered.
                                if (paymentArrangement.NumberOfPayments == NullDefault.IntDefault)
                                {
                                    p_bProceedFurther = false;
                                    result += DisplayMessage(m_REQUIREDPAYMENTS, GetDecoratedName(m_PAYMENTSEditBox), false,
                                        NullDefault.StringDefault);

                                }
                                break;

                            #endregion

                            #region Payment Amount

                            case ArrangementType.PaymentAmount:
                                if (paymentArrangement.ArrangedPaymentAmount == NullDefault.DecimalDefault)
                                {
                                    p_bProceedFurther = false;
                                    result += DisplayMessage(m_REQUIREDPAYMENTAMOUNT, GetDecoratedName(m_PAYMENTAMOUNTEditBox),
                                        false, NullDefault.StringDefault);
                                }

                                #region  No payment made
                                // Example: total 500, down payment 100 and payment amount 450 fail
                                // because 400 < 450, while a payment amount of 400 passes.
                                if (paymentArrangement.ArrangedTotalAmount - paymentArrangement.DownPaymentAmount
                                                                        < paymentArrangement.ArrangedPaymentAmount)
                                {
                                    p_bProceedFurther = false;
                                    result += DisplayMessage(m_VALIDATETOTALARRANGEDAMOUNT,
                                        NullDefault.StringDefault, true, NullDefault.StringDefault);
                                }
                                #endregion

                                break;

                            #endregion

                            #region Full Amount

                            case ArrangementType.FullAmount:
                                if (paymentArrangement.StartDateTime == NullDefault.DateTimeDefault)
                                {
                                    p_bProceedFurther = false;
                                    result += DisplayMessage(m_REQUIREDFULLAMOUNTDUEBY, GetDecoratedName(m_DUEBYEditBox),
                                        false, NullDefault.StringDefault);
                                }
                                break;

                            #endregion

                            #region Fixed Amount

                            case ArrangementType.FixedAmount:
                                if (paymentArrangement.ArrangedPaymentAmount == NullDefault.DecimalDefault)
                                {
                                    p_bProceedFurther = false;

                                    result += DisplayMessage(m_REQUIREDPAYMENTAMOUNT, GetDecoratedName(m_FIXEDAMOUNTEditBox),
                                        false, NullDefault.StringDefault);
                                }

                                

                                #region  No payment made
                                // Same check as for Payment Amount, but skipped after an earlier
                                // failure and for payments-only arrangements, whose total is
                                // cleared.
                                if (p_bProceedFurther && !paymentArrangement.isPaymentsOnly && paymentArrangement.ArrangedTotalAmount - paymentArrangement.DownPaymentAmount
                                                                        < paymentArrangement.ArrangedPaymentAmount)
                                {
                                    p_bProceedFurther = false;
                                    result += DisplayMessage(m_VALIDATETOTALARRANGEDAMOUNT,
                                        NullDefault.StringDefault, true, NullDefault.StringDefault);
                                }
                                #endregion


                                break;

                            #endregion
                            #region Other
                            default:
                                break;
                            #endregion
                        }

                        #region Down Payment Validation

                        // A down payment needs a due date, and a due date needs a down payment.
                        // The second check runs only when the first passed.
                        if (paymentArrangement.DownPaymentAmount > NullDefault.DecimalDefault 
                            && paymentArrangement.DownPaymentDueDateTime == NullDefault.DateTimeDefault)
                        {
                            p_bProceedFurther = false;
                            result += DisplayMessage(m_REQUIREDDOWNPAYMENTDUEDATE, GetDecoratedName(m_DOWNPAYMENTDUEDATEEditBox),
                                false, NullDefault.StringDefault);
                        }

                        if (p_bProceedFurther && paymentArrangement.DownPaymentAmount == NullDefault.DecimalDefault
                            && paymentArrangement.DownPaymentDueDateTime != NullDefault.DateTimeDefault)
                        {
                            p_bProceedFurther = false;
                            result += DisplayMessage(m_REQUIREDDOWNPAYMENTAMOUNT, GetDecoratedName(m_DOWNPAYMENTEditBox),
                                false, NullDefault.StringDefault);
                        }

                        #endregion

                    }
                    #endregion

                    #region Validation for Bimonthly

                    // Same day 1 or day 16 rule as the template preview. It runs even after
                    // earlier failures, so several messages can appear at once.
                    if (paymentArrangement.Frequency.Equals(ArrangementTimeUnit.BiMonthly))
                    {
                        if (!paymentArrangement.StartDateTime.Day.Equals(1))
                        {
                            if (!paymentArrangement.StartDateTime.Day.Equals(16))
                            {
                                p_bProceedFurther = false;
                                result += DisplayMessage(m_INVALIDStartDate, GetDecoratedName(m_STARTDATETIMEEditBox), false,
                                    NullDefault.StringDefault);
                            }
                        }
                    }

                    #endregion

                    #region Down Payment Greater than Arranged Amount Validation

                    if (p_bProceedFurther && !paymentArrangement.isPaymentsOnly)
                    {
                        // Payments-only arrangements skip both checks, because their total is the
                        // null default.
                        if (paymentArrangement.DownPaymentAmount > paymentArrangement.ArrangedTotalAmount)
                        {
                            p_bProceedFurther = false;
                            result += DisplayMessage(m_INVALIDDOWNPAYMENT,
                                NullDefault.StringDefault, true, NullDefault.StringDefault);
                        }

                        if (p_bProceedFurther && paymentArrangement.ArrangedTotalAmount <= NullDefault.DecimalDefault)
                        {
                            p_bProceedFurther = false;
                            result += DisplayMessage(m_INVALIDARRANGETOTALAMOUNT,
                                NullDefault.StringDefault, true, NullDefault.StringDefault);
                        }

                    }

                    #endregion

                    #region DownPayment and start date conflict validation

                    if (p_bProceedFurther)
                    {
                        // The down payment must fall due strictly before the start date, compared
                        // by date only. A down payment due on the start day fails.
                        if (paymentArrangement.DownPaymentDueDateTime.Date >= paymentArrangement.StartDateTime.Date)
                        {
                            p_bProceedFurther = false;
                            result += DisplayMessage(m_STARTANDDOWNPMTDATESCONFLICT,
                                NullDefault.StringDefault, true, NullDefault.StringDefault);
                        }
                    }

                    #endregion
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement not found in ValidateUserInput().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Advance config value in state object not found in ValidateUserInput().");
            }
            #endregion validation

            return result;
        }

        /// <summary>
        /// Validates billtype before allowing user to use it.
        /// </summary>
        private Result ValidateBillType(int p_iBillTypeKey, out bool p_bBillTypeUsed)
        {
            // Sets used when GetBillTypeCount, with its flag false, reports one or more for this
            // bill type, arrangement key and account.
            Result result = Result.Success;

            p_bBillTypeUsed = false;

            IPaymentArrangement paymentArrangement = CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                IArrangementBillType arrangementBillType = NewComponent(m_ARRANGEMENTBILLTYPEMoniker, CurrentUser) as IArrangementBillType;
                if (arrangementBillType != null)
                {
                    int existingBillType = NullDefault.IntDefault;

                    result += arrangementBillType.GetBillTypeCount(p_iBillTypeKey, paymentArrangement.PaymentArrangementKey, false, paymentArrangement.Account.AccountKey, ref existingBillType);

                    if (existingBillType >= 1)
                    {
                        p_bBillTypeUsed = true;
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement bill type not found in ValidateBillType().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Payment Arrangement not found in ValidateBillType().");
            }
            return result;
        }

        /// <summary>
        /// Finds the row by primary key and sets its marker. Used bill types and unselected rows
        /// get SELECT, and selected free ones get DESELECT.
        /// </summary>
        private Result UpdatedSelectedRecords(GridState p_gsBillType, string p_sCurrentStatus, int p_iBillTypeKey, bool p_bBillTypeUsed, bool p_bSelected)
        {
            Result result = Result.Success;

            DataRow dr = p_gsBillType.Data.Table.Rows.Find(p_iBillTypeKey);
            dr.BeginEdit();

            if (p_bBillTypeUsed)
            {
                dr["gcSelect"] = m_SELECT;
            }
            else if (p_bSelected)
            {
                dr["gcSelect"] = m_DESELECT;
            }
            else
            {
                dr["gcSelect"] = m_SELECT;
            }
            // AcceptChanges commits the marker change at once, so the posted grid state holds no
            // pending row edit.
            p_gsBillType.Data.Table.AcceptChanges();

            return result;
        }

        /// <summary>
        /// Calls OnValidate on the contact identity child applet. Unless that returns a failure or
        /// a warning, the applet's PrimaryKey is bound into the arrangement. A failure or warning
        /// marks the guarantor invalid and shows a popup. The flag starts true, so a valid result
        /// with a guarantor key of 1 or less still counts as valid.
        /// </summary>
        private Result ValidateGuarantor(IPaymentArrangement p_objPaymentArrangement,
                                        out bool p_bIsValidGuarantor)
        {
            Result result = Result.Success;

            bool bIsValidGuarantor = true;

            if (result.IsSuccess)
            {
                string sGuarantorInfoRouteID = "Welririx.Resources.ContactIdentityControlApplet";
                VisualDelegate web_delegate = FindChild(sGuarantorInfoRouteID);
                result += VisualApplet.CallEventProc(web_delegate.AppletID, web_delegate.Moniker, "OnValidate", VContext.Data, null, VContext.Page, null);

                // A warning severity counts as invalid even though IsSuccess is true.
                if (result.IsSuccess && result.Severity != ResultSeverity.Warning)
                {
                    result += SetComponentProperty(web_delegate.Bind, GetDelegateProperty(web_delegate, "PrimaryKey"));
                    if (result.IsSuccess && p_objPaymentArrangement.Guarantor.IdentityKey > 1)
                    {
                        bIsValidGuarantor = true;
                    }
                }
                else
                {
                    bIsValidGuarantor = false;
                    result += DisplayMessage(m_INVALIDGUARANTOR,
                                    NullDefault.StringDefault, true, NullDefault.StringDefault);
                }
            }

            p_bIsValidGuarantor = bIsValidGuarantor;
            return result;
        }
        #endregion
    }
}
