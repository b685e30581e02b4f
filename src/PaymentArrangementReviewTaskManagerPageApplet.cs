namespace Welririx.Billing
{
    using System;
    using Welririx.Core;
    using Core = Welririx.Core;
    using ClassAttributes = Welririx.Core.ClassAttributes;
    using Welririx.UI.Web.Events;
    using Welririx.Core.Business;
    using System.Xml.Serialization;
    using System.IO;
    using System.Text;
    using Welririx.Core.AccessControl;
    using Welririx.Core.Logging;

    /// <summary>
    /// Holds the review task condition in state between requests and hands it to the calendar task
    /// host, either as the object or as XML.
    /// </summary>
    public class PaymentArrangementReviewTaskManagerPageApplet : Welririx.UI.Web.ContainedVisualApplet,
        Welririx.Core.BatchProcessing.ICalendarBasedTaskApplet
    {
        #region Constants
        private const string m_SVPAYMENTARRANGEMENTRUNTASKCONDITION = "PaymentArrangementRunTaskCondition";
        private const string m_PAYMENTARRANGEMENTREVIEWTASKMANAGERASCX = @"PaymentArrangementReviewTaskManager.ascx";
        private const string m_REQUESTTYPELookApplet = @"Welririx.CRM.RequestTypeLookupApplet";
        private const string m_NOTICEEditBox = @"ebNotice";
        private const string m_BROKENEditBox = @"ebBroken";
        private const string m_NOTICECheckBox = @"chkNotice";
        private const string m_BROKENNOTICECheckBox = @"chkBrokenNotice";
        private const string m_NOTICEREQUESTTYPEEditBox = @"ebNoticeRequestType";
        private const string m_BROKENREQUESTTYPEEditBox = @"ebBrokenRequestType";
        private const string m_CLOSEBROKENCheckBox = @"chkCloseBroken";
        #endregion

        protected override string PageUrl
        {
            get
            {
                return this.PagePath + "/" + m_PAYMENTARRANGEMENTREVIEWTASKMANAGERASCX;
            }
        }
        
        /// <summary>
        /// This member will allow us to pass around the PaymentArrangementRunConfig object in one call (Get/Set)
        /// </summary>
        public string TaskConfig
        {
            get
            {
                // Create an XML Serializer to serialize the object
                XmlSerializer oXS = new XmlSerializer(typeof(PaymentArrangementReviewTaskCondition));

                // Create a StringBuilder to build the serialized output of the object
                StringBuilder oSB = new StringBuilder();

                // Create a StringWriter with the output from the StringBuilder
                StringWriter oSrWriter = new StringWriter(oSB);

                Result res = Result.Success;
                // Get the StateValue from page to make sure we're getting all of the values
                res = this.GetPaymentArrangementRunStateValue(m_SVPAYMENTARRANGEMENTRUNTASKCONDITION, out m_PaymentArrangementRunConfig);
                // Serialize the object
                if (res.IsSuccess && m_PaymentArrangementRunConfig != null)
                {
                    oXS.Serialize(oSrWriter, m_PaymentArrangementRunConfig);
                }
                
                // Return the StringBuilder as a string to be saved in Notification.TaskConfig
                return oSB.ToString();
            }
            set
            {
                // Create an XML Serializer to serialize the object
                XmlSerializer oXS = new XmlSerializer(typeof(PaymentArrangementReviewTaskCondition));

                StringReader oSrReader = null;
                // Set the string value of the TaskConfig to a StringReader for deserialization
                if (value.Length > 0)
                {
                    oSrReader = new StringReader(value);
                    // Assign the DeserializedPaymentArrangementRunTaskCondition object to m_PaymentArrangementRunConfig
                    m_PaymentArrangementRunConfig = (PaymentArrangementReviewTaskCondition)oXS.Deserialize(oSrReader);
                }
                else
                {
                    // An empty configuration is a new task, which starts from a new condition.
                    m_PaymentArrangementRunConfig = new PaymentArrangementReviewTaskCondition();
                }

                this.SaveStateValue(m_SVPAYMENTARRANGEMENTRUNTASKCONDITION, m_PaymentArrangementRunConfig);
            }
        }

        /// <summary>
        /// This member will return the name of the ASCX page used for its dynamic controls
        /// </summary>
        public string TaskConfigPageName
        {
            get
            {
                return m_PAYMENTARRANGEMENTREVIEWTASKMANAGERASCX;
            }
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            // Drops the stored condition so a later task setup does not pick up values from a
            // previous one.
            this.ClearStateValue(m_SVPAYMENTARRANGEMENTRUNTASKCONDITION);
        }

        /// <summary>
        /// Initializes the View when called from a Page
        /// </summary>
        /// <param name="p_Key"></param>
        /// <param name="p_Id"></param>
        /// <param name="p_sConfig"></param>
        /// <returns></returns>
        public Welririx.Core.Result InitViewEx(object p_Key, string p_Id, string p_sConfig)
        {
            // Defaults the task key to 1.
            return this.InitViewEx(p_Key, p_Id, p_sConfig, 1);
        }

        /// <summary>
        /// Initializes the View when called from a Page using a taskKey with parameters
        /// </summary>
        /// <param name="p_Key"></param>
        /// <param name="p_Id"></param>
        /// <param name="p_sConfig"></param>
        /// <param name="taskKey"></param>
        /// <returns></returns>
        public Core.Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int taskKey)
        {
            return this.InitViewEx(p_Key, p_Id, p_sConfig, taskKey, null);
        }

        protected override Result InitialLoad()
        {
            Result eRes = Result.Success;
            
            // Controls are filled only when a condition already exists, for example after
            // TaskConfig was set; otherwise they keep their markup defaults.
            if (m_PaymentArrangementRunConfig != null)
            {
                eRes += this.SetControlValues();
            }
            return eRes;
        }

        public override Core.Result OnValidate()
        {
            Result objResult = Result.Success;
            
            objResult = this.GetControlValues();
            
            return objResult;
        }

        /// <summary>
        /// Invoked from the calling XXXNotification Server Side Code
        /// <para>
        /// ITaskApplet's member
        /// </para>
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public Core.Result GetCondition(int scheduleKey, out object condition)
        {
            Result eRes = Result.Success;
            condition = null;

            // Reads the controls first, which saves the updated condition to state, then reloads
            // it from state so the condition returned carries these values. If no state value
            // exists, condition stays null and the result fails.
            eRes += this.GetControlValues();
            eRes += this.GetPaymentArrangementRunStateValue(m_SVPAYMENTARRANGEMENTRUNTASKCONDITION, out m_PaymentArrangementRunConfig);
            if (eRes.IsSuccess)
            {
                condition = m_PaymentArrangementRunConfig;
            }            
            return eRes;
        }

        /// <summary>
        /// Get the Request Type e.X. DELQ.NOTICE.RP
        /// </summary>
        /// <returns>Result</returns>
        public Result OnRequestTypePopup()
        {
            Result eRes = Result.Success;

			string sSearch = NullDefault.StringDefault;
			// The source control's current text is passed to the lookup as the search text.
			object oSearch = this.GetControlValue(this.VContext.SourceID);
			if (oSearch != null)
			{
				sSearch = Converter.CastToString(oSearch);
			}
            eRes = this.CallChildApplet(m_REQUESTTYPELookApplet, new EventDelegate(this.OnSelectRequestType), sSearch);

            return eRes;
        }

        /// <summary>
        /// Sets the selected Request Type on the edit box that opened the lookup
        /// </summary>
        /// <param name="p_objRequestType">A list of results. Only the first result is used.</param>
        public Result OnSelectRequestType(params object[] p_objRequestType)
        {
            Result eRes = Result.Success;
			if (p_objRequestType != null && p_objRequestType.Length > 0)
			{
                string sSelectRequestType = Welririx.Core.Converter.CastToString(p_objRequestType[0]);
                // The event source id is matched by substring because controls carry decorated
                // names; the notice box is checked before the broken box.
                if (this.VContext.SourceID.Contains(m_NOTICEREQUESTTYPEEditBox))
                {
                    eRes += this.SetControlValueContaining(m_NOTICEREQUESTTYPEEditBox, sSelectRequestType);
                }
                else if (this.VContext.SourceID.Contains(m_BROKENREQUESTTYPEEditBox))
                {
                    eRes += this.SetControlValueContaining(m_BROKENREQUESTTYPEEditBox, sSelectRequestType);
                }
			}
            return eRes;
        }

        /// <summary>
        /// This private member will retrieve the PaymentArrangementReviewTaskCondition 
        /// property from the state value.
        /// </summary>
        /// <param name="p_sValueType"></param>
        /// <param name="p_objStateValue"></param>
        /// <returns></returns>
        private Result GetPaymentArrangementRunStateValue(string p_sValueType, out PaymentArrangementReviewTaskCondition p_objStateValue)
        {
            Result eRes = Result.Success;
            
            PaymentArrangementReviewTaskCondition oPaymentArrangementRunTaskCondition = null;
            
            object oStateValue = base.GetStateValue(p_sValueType);
            if (oStateValue != null)
            {
                // A stored value of another type throws an invalid cast here and is not reported
                // as a failure result.
                oPaymentArrangementRunTaskCondition = (PaymentArrangementReviewTaskCondition)oStateValue;
            }
            else
            {
                eRes += new Result(
                    this,
                    AppletResultCodes.NULLComponent,
                    ResultSeverity.Failure,
                    @"StateValue NOT FOUND in GetPaymentArrangementRunStateValue().");
            }

            p_objStateValue = oPaymentArrangementRunTaskCondition;

            return eRes;
        }

        /// <summary>
        /// Gets the data the user has entered either previously or while in the applet
        /// and sets the appropriate members of PaymentArrangementRunTaskCondition
        /// </summary>
        /// <returns></returns>
        private Result GetControlValues()
        {
            Result eRes = Result.Success;

            string sTemp = NullDefault.StringDefault;
            bool bTemp = NullDefault.BoolDefault;

            // Requires a condition already in state; without one nothing is read and the failure
            // result is returned.
            eRes = this.GetPaymentArrangementRunStateValue(m_SVPAYMENTARRANGEMENTRUNTASKCONDITION, out m_PaymentArrangementRunConfig);
            
            if (eRes.IsSuccess && m_PaymentArrangementRunConfig != null)
            {
                eRes += this.GetFormControlValue(m_NOTICEEditBox, ref sTemp);
                if (eRes.IsSuccess)
                {
                    // Each value is stored only after the read succeeds, and the first failed read
                    // stops the rest, so the condition can be partly updated. Non-numeric day text
                    // is converted by Converter.CastToInt.
                    m_PaymentArrangementRunConfig.DaysBehind_Notice = Converter.CastToInt(sTemp);
                    eRes += this.GetFormControlValue(m_BROKENEditBox, ref sTemp);
                }
                if (eRes.IsSuccess)
                {
                    m_PaymentArrangementRunConfig.DaysBehind_Broken = Converter.CastToInt(sTemp);
                    eRes += this.GetFormControlValue(m_NOTICECheckBox, ref bTemp);
                }
                if (eRes.IsSuccess)
                {
                    m_PaymentArrangementRunConfig.FlagForNotice_Notice = bTemp;
                    eRes += this.GetFormControlValue(m_BROKENNOTICECheckBox, ref bTemp);
                }
                if (eRes.IsSuccess)
                {
                    m_PaymentArrangementRunConfig.FlagForNotice_Broken = bTemp;
                    eRes += this.GetFormControlValue(m_NOTICEREQUESTTYPEEditBox, ref sTemp);
                }
                if (eRes.IsSuccess)
                {
                    m_PaymentArrangementRunConfig.SRRequestType_Notice = sTemp;
                    eRes += this.GetFormControlValue(m_BROKENREQUESTTYPEEditBox, ref sTemp);
                }
                if (eRes.IsSuccess)
                {
                    m_PaymentArrangementRunConfig.SRRequestType_Broken = sTemp;
                    eRes += this.GetFormControlValue(m_CLOSEBROKENCheckBox, ref bTemp);
                }
                if (eRes.IsSuccess)
                {
                    m_PaymentArrangementRunConfig.CanCloseBrokenArrangement = bTemp;

                    // A blank employee id is recorded as "****" so RunBy is never empty.
                    m_PaymentArrangementRunConfig.RunBy = (CurrentUser.Employee.EmployeeID.Trim().Equals(NullDefault.StringDefault)) ? "****" : CurrentUser.Employee.EmployeeID;
                    
                    this.SaveStateValue(m_SVPAYMENTARRANGEMENTRUNTASKCONDITION, m_PaymentArrangementRunConfig);
                }
            }
			return eRes;
        }

        /// <summary>
        /// Sets the user's inputs when the applet loads again
        /// </summary>
        /// <returns></returns>
        private Result SetControlValues()
        {
            // Control order matches GetControlValues; the first failure stops the remaining
            // controls from being set.
            Result eRes = Result.Success;

            eRes = this.GetPaymentArrangementRunStateValue(m_SVPAYMENTARRANGEMENTRUNTASKCONDITION, out m_PaymentArrangementRunConfig);
            
            if (eRes.IsSuccess && m_PaymentArrangementRunConfig != null)
            {
                eRes += this.SetControlValue(m_NOTICEEditBox, m_PaymentArrangementRunConfig.DaysBehind_Notice);
                if (eRes.IsSuccess)
                {
                    eRes += this.SetControlValue(m_BROKENEditBox, m_PaymentArrangementRunConfig.DaysBehind_Broken);
                }
                if (eRes.IsSuccess)
                {
                    eRes += this.SetControlValue(m_NOTICECheckBox, m_PaymentArrangementRunConfig.FlagForNotice_Notice);
                }
                if (eRes.IsSuccess)
                {
                    eRes += this.SetControlValue(m_BROKENNOTICECheckBox, m_PaymentArrangementRunConfig.FlagForNotice_Broken);
                }
                if (eRes.IsSuccess)
                {
                    eRes += this.SetControlValue(m_NOTICEREQUESTTYPEEditBox, m_PaymentArrangementRunConfig.SRRequestType_Notice);
                }
                if (eRes.IsSuccess)
                {
                    eRes += this.SetControlValue(m_BROKENREQUESTTYPEEditBox, m_PaymentArrangementRunConfig.SRRequestType_Broken);
                }
                if (eRes.IsSuccess)
                {
                    eRes += this.SetControlValue(m_CLOSEBROKENCheckBox, m_PaymentArrangementRunConfig.CanCloseBrokenArrangement);
                }
            }
			return eRes;
        }

        /// <summary>
        /// This method will get the form controls from the Constructor View state by ID, then 
        /// get the value for that control and set the initial value of a variable.
        /// </summary>
        /// <param name="p_sControlID"></param>
        /// <param name="p_sControlValue"></param>
        /// <returns></returns>
        private Result GetFormControlValue(string p_sControlID, ref string p_sControlValue)
        {
            Result eRes = Result.Success;
            
            string sControlValue = NullDefault.StringDefault;
            // Controls are looked up by their decorated name. A missing control gives an empty
            // value and a failure result.
            object oFormControlValue = this.GetControlValue(base.GetDecoratedName(p_sControlID));
            if (oFormControlValue != null)
            {
                sControlValue = Converter.CastToString(oFormControlValue);
            }
            else
            {
                eRes += new Result(
                    this,
                    AppletResultCodes.NOTFOUNDControl,
                    ResultSeverity.Failure,
                    @"Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
            }

            p_sControlValue = sControlValue;

            return eRes;
        }

        /// <summary>
        /// This method will get the form controls from the Constructor View state by ID, then 
        /// get the value for that control and set the initial value of a variable.
        /// </summary>
        /// <param name="p_sControlID"></param>
        /// <param name="p_bControlValue"></param>
        /// <returns></returns>
        private Result GetFormControlValue(string p_sControlID, ref bool p_bControlValue)
        {
            Result eRes = Result.Success;

            bool bControlValue = NullDefault.BoolDefault;
            object oFormControlValue = base.GetControlValue(base.GetDecoratedName(p_sControlID));
            if (oFormControlValue != null)
            {
                // Assumes the checkbox value is a boxed bool; any other type throws an invalid
                // cast here.
                bControlValue = (bool)oFormControlValue;
            }
            else
            {
                eRes += new Result(
                    this,
                    AppletResultCodes.NOTFOUNDControl,
                    ResultSeverity.Failure,
                    @"Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
            }

            p_bControlValue = bControlValue;

            return eRes;
        }

        #region SetPaymentArrangementReviewTaskCondition - Obsolete
        /// <summary>
        /// Resets every field to defaults with status "active" and saves the result to state; fails
        /// when no condition is loaded.
        /// </summary>
        private Result SetPaymentArrangementReviewTaskCondition()
        {
            Result eRes = Result.Success;

            if (m_PaymentArrangementRunConfig != null)
            {
                m_PaymentArrangementRunConfig.CommitInterval =  NullDefault.IntDefault;
                m_PaymentArrangementRunConfig.Status = @"active";
                m_PaymentArrangementRunConfig.CanCloseBrokenArrangement = NullDefault.BoolDefault;
                m_PaymentArrangementRunConfig.DaysBehind_Broken = NullDefault.IntDefault;
                m_PaymentArrangementRunConfig.DaysBehind_Notice = NullDefault.IntDefault;
                m_PaymentArrangementRunConfig.FlagForNotice_Broken = NullDefault.BoolDefault;
                m_PaymentArrangementRunConfig.FlagForNotice_Notice = NullDefault.BoolDefault;
                m_PaymentArrangementRunConfig.SRRequestType_Broken = NullDefault.StringDefault;
                m_PaymentArrangementRunConfig.SRRequestType_Notice = NullDefault.StringDefault;
                
                this.SaveStateValue(m_SVPAYMENTARRANGEMENTRUNTASKCONDITION, m_PaymentArrangementRunConfig);
            }
            else
            {
                eRes += new Result(
                    this,
                    AppletResultCodes.NULLComponent,
                    ResultSeverity.Failure,
                    @"PaymentArrangementRunConfig is NULL in SetPaymentArrangementReviewTaskCondition().");
            }
            
            return eRes;
        }
        #endregion

        /// <summary>
        /// This member will hold the PaymentArrangementReviewTaskCondition object to be returned
        /// to the server side code
        /// </summary>
        PaymentArrangementReviewTaskCondition m_PaymentArrangementRunConfig = null;

        private struct AppletResultCodes
        {
            public const long NULLComponent = 0L;
            public const long NOTFOUNDControl = 1L;
        }
    }
}
