/*
 * Shows a read-only preview of a payment arrangement's terms in a modal window. SetDefaultValues
 * registers an empty arrangement component in the component list. InitView opens the window and
 * copies the caller's arrangement, with its bill types and template, into that component.
 * InitialLoad has GetGeneratedTerms build one localized sentence per term and adds each sentence
 * as a label in the gaPreviewTerms group area. Steps are chained through accumulated Result
 * values, and most later steps run only while that result is still a success.
 */
namespace Welririx.Billing
{
    using System;
    using System.Collections;
    using Welririx.Core;
    using Core = Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Core.Logging;
    using ClassAttributes = Welririx.Core.ClassAttributes;
    using Welririx.UI.Web.Controls;

    /// <summary>
    /// Applet that will view a Payment Arrangement and its resulting Terms.
    /// </summary>
    public class PaymentArrangementPreviewTermsApplet : Welririx.UI.Web.ChildVisualApplet
    {
        #region Constants
        /// <summary>
        /// Key under which the arrangement is stored in CompList; SetDefaultValues, InitView and
        /// InitialLoad all use this same key to reach one shared component.
        /// </summary>
        private const string m_PAYMENTARRANGEMENT = "PaymentArrangement";
        private const string m_PAYMENTARRANGEMENTMoniker = @"Welririx.Billing.PaymentArrangement";
        private const string m_PREVIEWTERMSGroupArea = @"gaPreviewTerms";
        /// <summary>
        /// Message IDs resolved through GetMessage. DownPayment, PromiseDateTerms,
        /// NumberOfPaymentsTerms, FixedPaymentTerms and FirstPaymentDue are used as String.Format
        /// patterns, so their placeholders must match the argument order in GetGeneratedTerms; the
        /// others serve as text that values are appended to.
        /// </summary>
        private const string m_ARRANGEDBILLTYPES = "Arrangedbilltypes";
        private const string m_TOTALARRANGEDAMOUNT = "TotalArrangedamount";
        private const string m_NEWBILLS = "NewBills";
        private const string m_CURRENTBILL = "CurrentBill";
        private const string m_DOWNPAYMENT = "DownPayment";
        private const string m_FIRSTPAYMENTDUE = "FirstPaymentDue";
        private const string m_PROMISEDATETERMS = "PromiseDateTerms";
        private const string m_NUMBEROFPAYMENTSTERMS = "NumberOfPaymentsTerms";
        private const string m_FIXEDPAYMENTTERMS = "FixedPaymentTerms";

        private const string m_PAYMENTARRANGEMENTPREVIEWTERMSTITLE = "PAYMENTARRANGEMENTPREVIEWTERMSTITLE";
        /// <summary>
        /// Loaded through LoadLocalString with the final payment amount as a parameter, not through
        /// GetMessage.
        /// </summary>
        private const string m_LASTPAYMENT = "LastPayment";
        private const string m_GUARANTORINFO = "GuarantorInfo";

        private const string m_PAYMENTARRANGEMENTPREVIEWTERMSPage = "PaymentArrangementPreviewTerms.aspx";
        /// <summary>
        /// Width and height passed to OpenModalWindow in InitView.
        /// </summary>
        private const int m_WIDTH = 400;
        private const int m_HEIGHT = 250;
        #endregion

        protected override string PageUrl
        {
            get
            {
                return this.PagePath + "/" + m_PAYMENTARRANGEMENTPREVIEWTERMSPage;
            }
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
        }

        protected override Core.Result SetDefaultValues()
        {
            Result eRes = Result.Success;
            eRes += base.SetDefaultValues();
            if (eRes.IsSuccess)
            {
                // If the created component does not implement IPaymentArrangement, nothing is
                // registered, and both InitView and InitialLoad later report a NULLComponent
                // failure.
                IPaymentArrangement oPaymentArrangement = this.NewComponent(m_PAYMENTARRANGEMENTMoniker, this.CurrentUser) as IPaymentArrangement;
                if (oPaymentArrangement != null)
                {
                    this.CompList.Add(oPaymentArrangement, m_PAYMENTARRANGEMENT);
                }
            }
            return eRes;
        }

        /// <summary>
        /// The argument is cast directly to IPaymentArrangement, so any other type throws
        /// InvalidCastException instead of returning a failed Result.
        /// </summary>
        public override Core.Result InitView(object p_objPaymentArrangement)
        {
            Result objResult = Result.Success;
            string sTitle = NullDefault.StringDefault;
            // The title is loaded first; if that fails, the window is not opened and no data is
            // copied.
            objResult += GetMessage(m_PAYMENTARRANGEMENTPREVIEWTERMSTITLE, out sTitle);
            if (objResult.IsSuccess)
            {
                objResult += this.OpenModalWindow(this.PageUrl, m_WIDTH, m_HEIGHT, sTitle);
            }
            if (objResult.IsSuccess)
            {
                IPaymentArrangement oPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                if (oPaymentArrangement != null)
                {
                    // Data moves into the component registered by SetDefaultValues, so this
                    // component is what InitialLoad later reads. Bill types and template are
                    // transferred only after this copy succeeds.
                    objResult += oPaymentArrangement.CopyFrom((IPaymentArrangement)p_objPaymentArrangement);
                    if (objResult.IsSuccess)
                    {
                        objResult += oPaymentArrangement.ArrangementBillTypes.CopyFrom(((IPaymentArrangement)p_objPaymentArrangement).ArrangementBillTypes);
                        // Assigned even when the bill type copy above fails. GetGeneratedTerms
                        // reads this template's key and DownPaymentDueDays when no explicit down
                        // payment date is set.
                        oPaymentArrangement.ArrangementTemplate = ((IPaymentArrangement)p_objPaymentArrangement).ArrangementTemplate;
                    }
                }
                else
                {
                    objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Failure, @"Payment Arrangement object not found in InitView().");
                }
            }
            return objResult;
        }

        protected override Result InitialLoad()
        {
            Result eRes = Result.Success;
            eRes += base.InitialLoad();
            if (eRes.IsSuccess)
            {
                IPaymentArrangement oPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
                if (oPaymentArrangement != null)
                {
                    ArrayList arrCurrentBullets = new ArrayList();
                    eRes += GetGeneratedTerms(oPaymentArrangement, out arrCurrentBullets);
                    if (eRes.IsSuccess)
                    {
                        GroupArea gaPreviewGroupArea = this.FindControl(m_PREVIEWTERMSGroupArea) as GroupArea;
                        if (gaPreviewGroupArea != null)
                        {
                            // Removes whatever the group area already holds, so loading again does
                            // not stack a second set of term lines under the first.
                            gaPreviewGroupArea.Controls.Clear();
                            DynamicGUI oDGUI = new DynamicGUI(gaPreviewGroupArea);
                            for (int i = 0; i < arrCurrentBullets.Count; i++)
                            {
                                // The index keeps control IDs unique: the first term gets
                                // sTermTemplate0 and sTermID0, the second sTermTemplate1 and
                                // sTermID1. A failure on one line is accumulated, but the loop
                                // still adds the rest.
                                eRes += this.AddTermsTextTemplate(oDGUI, @"sTermTemplate" + i, @"sTermID" + i, Converter.CastToString(arrCurrentBullets[i]), m_PREVIEWTERMSGroupArea);
                            }
                        }
                        else
                        {
                            eRes += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Failure, @"Payment Arrangement Preview object not found in InitialLoad().");
                        }
                    }
                }
                else
                {
                    eRes += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Failure, @"Payment Arrangement object not found in InitialLoad().");
                }
            }
            return eRes;
        }

        #region Generate Terms Text
        /// <summary>
        /// Adds a text template with pattern {0} and width 340, makes it the current parent so the
        /// label lands inside it, then restores the group area as parent so the next template is
        /// added beside this one, not nested inside it.
        /// </summary>
        private Result AddTermsTextTemplate(DynamicGUI p_objDynamicGui, string p_sTextTemplatetId, string p_sLabelId, string p_sLabelText, string p_sGroupAreaId)
        {
            Result objResult = Result.Success;

            objResult += p_objDynamicGui.AddTextTemplate(p_sTextTemplatetId, @"{0}", 340, true);
            p_objDynamicGui.SetParent(p_sTextTemplatetId);
            objResult += p_objDynamicGui.AddLabel(p_sLabelId, p_sLabelText, NullDefault.StringDefault, true);
            p_objDynamicGui.SetParent(p_sGroupAreaId);

            return objResult;
        }

        /// <summary>
        /// Builds the term sentences in display order: bill types, total amount, down payment,
        /// type-specific terms, first due date, guarantor. A line is skipped when its condition
        /// fails. Because Result accumulates, one failed step also suppresses the later steps that
        /// test IsSuccess.
        /// </summary>
        private Result GetGeneratedTerms(IPaymentArrangement p_objPaymentArrangement, out ArrayList p_arrCurrentBullets)
        {
            Result objResult = Result.Success;

            p_arrCurrentBullets = new ArrayList();

            string sPreviewString = NullDefault.StringDefault;
            string sMessage = NullDefault.StringDefault;

            #region Building terms information text.
            //arranged bills
            if (p_objPaymentArrangement.ArrangementBillTypes.Count > 0)
            {
                string sBillTypes = NullDefault.StringDefault;
                // The first bill type name is taken alone and later names follow a comma and
                // space, so types X and Y give "X, Y".
                foreach (IArrangementBillType oArrangementBillType in p_objPaymentArrangement.ArrangementBillTypes)
                {					
                    if(sBillTypes.Equals(NullDefault.StringDefault))
                    {
                        sBillTypes = oArrangementBillType.BillType.BillType;
                    }
                    else
                    {
                        sBillTypes = sBillTypes + @", " + oArrangementBillType.BillType.BillType;
                    }
                }

                objResult += GetMessage(m_ARRANGEDBILLTYPES, out sMessage);
                // An empty ArrangedBillTypes message drops the bill type line entirely.
                if (objResult.IsSuccess && sMessage.Length > 0)
                {


                    if (sBillTypes.Length > NullDefault.IntDefault)
                    {
                        sPreviewString = sMessage + sBillTypes;
                    }
                    else
                    {
                        sPreviewString = sMessage;
                    }

                    p_arrCurrentBullets.Add(sPreviewString);
                }
            }

            //Total Arranged Amount
            objResult += GetMessage(m_TOTALARRANGEDAMOUNT, out sMessage);
            if (objResult.IsSuccess && sMessage.Length > 0)
            {
                // The "C" format renders the amount as currency in the current culture.
                sPreviewString = sMessage + p_objPaymentArrangement.ArrangedTotalAmount.ToString(@"C");

				//if not PayOldestFirst then add new bill info
				if(!p_objPaymentArrangement.isPayOldestFirst)
				{						
					//Check for Payments ONLY
					if(!p_objPaymentArrangement.isPaymentsOnly)
					{
						// Appended directly with no separator, and only when the arrangement is
						// neither pay-oldest-first nor payments-only.
						objResult += GetMessage(m_NEWBILLS, out sMessage);
						sPreviewString = sPreviewString + sMessage;
					}
				}
				else
				{
					//PayOldestFirst and IncludeCurrent
					if(p_objPaymentArrangement.isIncludeCurrent)
					{
						// Appended after a space, and only for pay-oldest-first arrangements that
						// include the current bill.
						objResult += GetMessage(m_CURRENTBILL, out sMessage);
						sPreviewString = sPreviewString + " " + sMessage;
					}
				}

                p_arrCurrentBullets.Add(sPreviewString);
            }

            //DownPayment
            if (objResult.IsSuccess && p_objPaymentArrangement.DownPaymentAmount > NullDefault.DecimalDefault)
            {
                objResult += GetMessage(m_DOWNPAYMENT, out sMessage);
                if (objResult.IsSuccess)
                {
                    // The date placeholder is filled in this order: the explicit down payment due
                    // date if set; otherwise, for a template key above 1, today plus the
                    // template's DownPaymentDueDays (10 days gives today + 10); otherwise an empty
                    // value.
                    if (p_objPaymentArrangement.DownPaymentDueDateTime != NullDefault.DateTimeDefault)
                    {
                        sPreviewString = String.Format(sMessage, p_objPaymentArrangement.DownPaymentAmount.ToString("C"), p_objPaymentArrangement.DownPaymentDueDateTime.ToShortDateString());
                    }
                    else if (p_objPaymentArrangement.ArrangementTemplate.ArrangementTemplateKey > 1)
                    {
                        sPreviewString = String.Format(sMessage, p_objPaymentArrangement.DownPaymentAmount.ToString("C"), DateTime.Today.AddDays(p_objPaymentArrangement.ArrangementTemplate.DownPaymentDueDays).ToShortDateString());
                    }
                    else
                    {
                        sPreviewString = String.Format(sMessage, p_objPaymentArrangement.DownPaymentAmount.ToString("C"), NullDefault.StringDefault);
                    }
                    p_arrCurrentBullets.Add(sPreviewString);
                }
            }

            //PromiseDateTerms || FixedPayments || PerOfPayments
            switch (p_objPaymentArrangement.ArrangementType)
            { 
                case ArrangementType.Promise:
                    //PromiseDateTerms
                    objResult += GetMessage(m_PROMISEDATETERMS, out sMessage);
                    if (objResult.IsSuccess)
                    {
                        // The promised amount is what remains after the down payment; a total of
                        // 500 with 100 down formats 400 as currency, due on StartDateTime.
                        sPreviewString = String.Format(sMessage, (p_objPaymentArrangement.ArrangedTotalAmount - p_objPaymentArrangement.DownPaymentAmount).ToString("C"), p_objPaymentArrangement.StartDateTime.ToShortDateString());
                        p_arrCurrentBullets.Add(sPreviewString);
                    }
                    break;
                case ArrangementType.PercentOfBalance:
                case ArrangementType.PercentOfBillType:
                    //NumberOfPaymentsTerms
                    decimal dPaymentAmount = NullDefault.DecimalDefault;
                    decimal dFinalPaymentAmount = NullDefault.DecimalDefault;
                    DateTime dDueDate = NullDefault.DateTimeDefault;
                    DateTime dEndDate = NullDefault.DateTimeDefault;
                    int iTotalPayments = NullDefault.IntDefault;
                    // Fills the regular payment amount, final payment amount and payment count
                    // through its ref arguments.
                    objResult += p_objPaymentArrangement.GetArrangePayments(ref dPaymentAmount, ref dFinalPaymentAmount, ref iTotalPayments, ref dDueDate, ref dEndDate);
                    if (objResult.IsSuccess)
                    {
                        objResult += GetMessage(m_NUMBEROFPAYMENTSTERMS, out sMessage);
                        if (objResult.IsSuccess)
                        {
                            // When the final payment differs, the count drops by one and the last
                            // payment text follows the amount. For example, 4 payments of 100 with
                            // a final of 50 give count 3, amount 100 and a last payment of 50.
                            // Placeholders are {0} count, {1} frequency, {2} amount text.
                            if (dFinalPaymentAmount != dPaymentAmount)
                            {
                                //Last payment equals x.xx use LastPayment message
                                string sLastPaymentMessage = NullDefault.StringDefault;
                                objResult += this.LoadLocalString(ref sLastPaymentMessage, m_LASTPAYMENT, new string[] { dFinalPaymentAmount.ToString("C") });
                                if (objResult.IsSuccess)
                                {
                                    // With a zero regular amount, the full count and zero amount
                                    // are shown and the last payment text is left out.
                                    if (dPaymentAmount > 0.00M)
                                    {
                                        sPreviewString = String.Format(sMessage, iTotalPayments - 1, p_objPaymentArrangement.Frequency, dPaymentAmount.ToString("C") + @" " + sLastPaymentMessage);
                                    }
                                    else
                                    {
                                        sPreviewString = String.Format(sMessage, iTotalPayments, p_objPaymentArrangement.Frequency, dPaymentAmount.ToString("C"));
                                    }
                                }
                            }
                            else
                            {
                                sPreviewString = String.Format(sMessage, iTotalPayments, p_objPaymentArrangement.Frequency, dPaymentAmount.ToString("C"));
                            }
                            p_arrCurrentBullets.Add(sPreviewString);
                        }
                    }
                    break;
                case ArrangementType.FixedPayments:
                    //FixedPaymentTerms
                    objResult += GetMessage(m_FIXEDPAYMENTTERMS, out sMessage);
                    if (objResult.IsSuccess)
                    {
                        // Placeholders are {0} frequency and {1} the fixed payment amount.
                        sPreviewString = String.Format(sMessage, p_objPaymentArrangement.Frequency, p_objPaymentArrangement.ArrangedPaymentAmount.ToString("C"));
                        p_arrCurrentBullets.Add(sPreviewString);
                    }
                    break;
                // Any other arrangement type adds no type-specific line.
                default:
                    break;
            }

            objResult += GetMessage(m_FIRSTPAYMENTDUE, out sMessage);
            if (objResult.IsSuccess)
            {
                // An unset start date fills the placeholder with the default string instead of a
                // date.
                if (p_objPaymentArrangement.StartDateTime != NullDefault.DateTimeDefault)
                {
                    sPreviewString = String.Format(sMessage, p_objPaymentArrangement.StartDateTime.ToShortDateString());
                }
                else
                {	
                    sPreviewString = String.Format(sMessage, NullDefault.StringDefault);
                }
                p_arrCurrentBullets.Add(sPreviewString);
            }

			// The guarantor line appears only when a guarantor exists and its IdentityKey is above
			// 1.
			if (objResult.IsSuccess && ((p_objPaymentArrangement.Guarantor != null) && (p_objPaymentArrangement.Guarantor.IdentityKey > 1)))
			{
                sPreviewString = NullDefault.StringDefault;
				objResult += GetMessage(m_GUARANTORINFO, out sMessage);
				if (objResult.IsSuccess)
				{
                    // If the message is empty, the value reset above is still added as a line
                    // rather than skipped.
                    if (sMessage.Length > 0)
                    {
                        sPreviewString = sMessage + @" " + p_objPaymentArrangement.Guarantor.FirstName + " " + p_objPaymentArrangement.Guarantor.LastName;
                    }
					p_arrCurrentBullets.Add(sPreviewString);
				}
			}
            #endregion

            return objResult;
        }

        /// <summary>
        /// An empty message ID skips the lookup and returns success with the default string;
        /// otherwise the text is loaded from the server string table for this applet.
        /// </summary>
        private Result GetMessage(string p_sMsgID, out string sMsg)
        {
            Result eRes = Result.Success;
            sMsg = NullDefault.StringDefault;
            if (p_sMsgID.Length > 0)
            {
                eRes += Core.ServerApplication.Strings.LoadLocalString(ref sMsg, this, p_sMsgID);
            }
            return eRes;
        }
        #endregion

        /// <summary>
        /// Code attached to the failures this applet raises when a component or control is not
        /// found.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long NULLComponent = 0L;
        }
    }
}
