/*
 * Shows payment arrangements that need review in a multi-select to-do grid and carries out the
 * review commands on the rows the user selected. SetDefaultValues registers an arrangement
 * collection and a single arrangement under fixed IDs, and later lookups depend on those IDs. Grid
 * setup runs InitializeToDoListGrid, then InitPaymentArrangementGrid, then
 * PopulatePaymentArrangementGrid, which loads the current employee's arrangements into the grid.
 * Flag and unflag commands go straight to PerformAction. Unarrange, create-service-request and
 * status-override commands open a child applet first, and its callback works on the selected rows
 * of the grid whose ID is the event source ID with "action" replaced by "grid".
 */
using System;
using System.Collections.Specialized;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CRM;
using System.Web.UI.WebControls;

namespace Welririx.Billing
{
	/// <summary>
	/// Summary description for PaymentArrangementReviewToDoApplet.
	/// </summary>
    public class PaymentArrangementReviewToDoApplet : VisualApplet, IToDoList
	{
        /// <summary>
        /// Result codes for the errors this applet builds. FAILEDOperation marks a grid that could
        /// not be found in the create-service-request and PerformAction paths. NULLComponent marks
        /// a missing component or grid everywhere else.
        /// </summary>
        public struct ResultCodesApplet
        {
            /// <summary>
            /// Failed operation
            /// </summary>
            public const long FAILEDOperation = 0x00000001;
            public static long NULLComponent;
        }

        #region Constants

        // Component IDs
        private const string m_ComponentID_PaymentArrangementCollection = "PaymentArrangements";
        /// <summary>
        /// The collection ID is also the grid's Bind value in InitializeToDoListGrid. The
        /// single-arrangement ID is looked up only in PopulateToDoListActionCommands, where that
        /// component's permission flags decide which menu commands appear.
        /// </summary>
        private const string _componentIDPaymentArrangement = "PaymentArrangement";

        // Component Monikers
        private const string m_PAYMENTARRANGEMENTMoniker = "Welririx.Billing.PaymentArrangement";
		/// <summary>
		/// The single-arrangement moniker serves two uses: the component registered in
		/// SetDefaultValues, and the fresh per-action instances created in PerformAction and the
		/// close callbacks.
		/// </summary>
		private const string m_PAYMENTARRANGEMENTSMoniker = "Welririx.Billing.PaymentArrangementCollection";
        private const string m_ARRANGEMENTSTATUSHISTORYMoniker = "Welririx.Billing.ArrangementStatusHistory";
        /// <summary>
        /// Child applets opened by the command handlers. Each call passes an EventDelegate back
        /// into this class, and that delegate finishes the command once the child closes.
        /// </summary>
        private const string m_REQUESTTYPELookApplet = "Welririx.CRM.RequestTypeLookupApplet";
        private const string m_PAYMENTARRANGEMENTUNARRANGECONFIRMATIONAPPLETMoniker = "Welririx.Billing.PaymentArrangementUnarrangeConfirmationApplet";
        private const string m_STATUSOVERRIDEAPPLETMoniker = "Welririx.Billing.PaymentArrangementStatusOverrideApplet";
        // Message catalogues
        private const string m_INVALIDSELECTION = "InvalidSelection";

        #endregion
        #region Component initializations

        /// <summary>
        /// Does no work here. Components are registered in SetDefaultValues and the grid is built
        /// through InitializeToDoListGrid.
        /// </summary>
        public PaymentArrangementReviewToDoApplet()
		{
		}
        /// <summary>
        /// Base defaults run first. Then the collection and the single arrangement are registered
        /// under their IDs, so CompList.GetByID finds them in PopulatePaymentArrangementGrid and
        /// PopulateToDoListActionCommands. The results of the Add calls are not added to the
        /// returned result.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result lobjRslt = Result.Success;
            lobjRslt += base.SetDefaultValues();


            base.CompList.Add(NewComponent(m_PAYMENTARRANGEMENTSMoniker), m_ComponentID_PaymentArrangementCollection);

            base.CompList.Add(NewComponent(m_PAYMENTARRANGEMENTMoniker), _componentIDPaymentArrangement);

            return lobjRslt;
        }

        #endregion
        #region Applet Lifecycle

        /// <summary>
        /// Returns Success directly. Grid columns and data come from InitializeToDoListGrid
        /// instead.
        /// </summary>
        public override Result InitView()
        {
            Result lobjRslt = Result.Success;

            return lobjRslt;
        }

        /// <returns>Result</returns>
        protected override Result InitialLoad()
        {
            // Only the base load runs. Arrangement data is fetched later, when the grid is
            // populated.
            Result lobjRslt = Result.Success;
            lobjRslt += base.InitialLoad();

            return lobjRslt;
        }

        /// <summary>
        /// Initialises the Payment Arrangement Review Grid
        /// </summary>
        /// <returns>Welririx Framework Result</returns>
        private Result InitPaymentArrangementGrid(Grid gPaymentArrangements)
        {
            // Adds columns in display order, loads the data and returns the combined result. Every
            // localized header comes from GetMessage, and once any lookup fails, eResult stays
            // failed and each later localized block is skipped.
            Result eResult = Result.Success;
            string sMsg = NullDefault.StringDefault;

            // The account key, cycle, route and service address columns are added only when the
            // current user holds this license. Without it the grid starts with the arrangement key
            // column.
            if (CurrentUser.HasLicense("Utility Billing"))
            {
                // This column is always hidden, but it still carries each row's account key. The
                // Account # column added at the end names "AccountKey" as its ZoomColumn, so that
                // zoom needs this column to be present.
                GridColumn _objAcctKeyColumn = new GridColumn("AccountKey", "Account Key");
                _objAcctKeyColumn.DataType = DataType.Entity;
                _objAcctKeyColumn.Format = EditBox.TextFormats.MaskedEdit;
                _objAcctKeyColumn.HideAlways = true;
                _objAcctKeyColumn.SortMethod = GridColumnSortMethod.NotSortable;
                _objAcctKeyColumn.Bind = "PaymentArrangement.Account.AccountKey";
                gPaymentArrangements.Columns.Add(_objAcctKeyColumn);


                // Cycle, route and address are read-only text columns bound through the
                // arrangement's Account. Their SortMethod is None, unlike the hidden key, which is
                // NotSortable.
                GridColumn _objCycleColumn = new GridColumn("Cycle", "Cycle");
                _objCycleColumn.DataType = DataType.CodeValue;
                _objCycleColumn.Format = EditBox.TextFormats.General;
                _objCycleColumn.Width = Unit.Pixel(70);
                _objCycleColumn.HideAlways = false;
                _objCycleColumn.ToolTip = "Meter Reading Cycle";
                _objCycleColumn.Bind = "PaymentArrangement.Account.MeterReadingCycle";
                _objCycleColumn.SortMethod = GridColumnSortMethod.None;
                gPaymentArrangements.Columns.Add(_objCycleColumn);

                GridColumn _objRouteColumn = new GridColumn("Route", "Route");
                _objRouteColumn.DataType = DataType.CodeValue;
                _objRouteColumn.Format = EditBox.TextFormats.General;
                _objRouteColumn.Width = Unit.Pixel(70);
                _objRouteColumn.HideAlways = false;
                _objRouteColumn.ToolTip = "Meter Reading Route";
                _objRouteColumn.Bind = "PaymentArrangement.Account.MeterReadingRoute";
                _objRouteColumn.SortMethod = GridColumnSortMethod.None;
                gPaymentArrangements.Columns.Add(_objRouteColumn);

                GridColumn ColumnServiceAddress = new GridColumn("ServiceAddress", "Service Address");
                ColumnServiceAddress.DataType = DataType.CodeValue;
                ColumnServiceAddress.Width = Unit.Pixel(200);
                ColumnServiceAddress.Format = EditBox.TextFormats.General;
                ColumnServiceAddress.HideAlways = false;
                ColumnServiceAddress.ToolTip = "Service Address";
                ColumnServiceAddress.Bind = "PaymentArrangement.Account.ServiceAddressAsString";
                ColumnServiceAddress.SortMethod = GridColumnSortMethod.None;
                gPaymentArrangements.Columns.Add(ColumnServiceAddress);
            }

            // Example of the skip rule: if the "Status" lookup fails, then Status, Status Date,
            // Days Behind, both amount columns, Send Notice and Arranged By are all left out. The
            // licensed Account # column is still added because its block does not check eResult.
            eResult += GetMessage("ArrangementKey", out sMsg);
            if (eResult.IsSuccess == true)
            {
                // This column is the grid's key. The command handlers read
                // Cells["PaymentArrangementKey"] on each selected row, and the status override
                // passes that value to its child applet. If the "ArrangementKey" lookup fails,
                // KeyColumn is never set.
                GridColumn _objPaymentArrangementColumn = new GridColumn("PaymentArrangementKey", sMsg);
                _objPaymentArrangementColumn.DataType = DataType.Entity;
                _objPaymentArrangementColumn.Width = Unit.Pixel(90);
                // Clicking a key opens the arrangement info viewer, using this same column's value
                // as the zoom key.
                _objPaymentArrangementColumn.Zoom = "Welririx.Billing.PaymentArrangementInfoViewerApplet";
                _objPaymentArrangementColumn.ZoomColumn = "PaymentArrangementKey";
                _objPaymentArrangementColumn.Bind = "PaymentArrangement.PaymentArrangementKey";
                _objPaymentArrangementColumn.Format = EditBox.TextFormats.MaskedEdit;
                gPaymentArrangements.Columns.Add(_objPaymentArrangementColumn);
                gPaymentArrangements.KeyColumn = "PaymentArrangementKey";
            }

            if (eResult.IsSuccess == true)
            {
                eResult += GetMessage("Status", out sMsg);
                if (eResult.IsSuccess == true)
                {
                    GridColumn _objStatusColumn = new GridColumn("PaymentArrangementStatus", sMsg);
                    // Uses the status-specific data type instead of CodeValue, so the cell renders
                    // the ArrangementStatus value bound from the arrangement.
                    _objStatusColumn.DataType = DataType.PaymentArrangementStatus;
                    _objStatusColumn.Width = Unit.Pixel(80);
                    _objStatusColumn.Bind = "PaymentArrangement.ArrangementStatus";
                    _objStatusColumn.Format = EditBox.TextFormats.General;
                    gPaymentArrangements.Columns.Add(_objStatusColumn);
                }
            }

            if (eResult.IsSuccess == true)
            {
                eResult += GetMessage("StatusDate", out sMsg);
                if (eResult.IsSuccess == true)
                {
                    GridColumn _objStatusDttmColumn = new GridColumn("StatusDttm", sMsg);
                    _objStatusDttmColumn.DataType = DataType.DateTime;
                    _objStatusDttmColumn.Width = Unit.Pixel(80);
                    _objStatusDttmColumn.Format = EditBox.TextFormats.Date;
                    _objStatusDttmColumn.Bind = "PaymentArrangement.StatusDateTime";
                    gPaymentArrangements.Columns.Add(_objStatusDttmColumn);
                }
            }

            if (eResult.IsSuccess == true)
            {
                eResult += GetMessage("DaysBehind", out sMsg);
                if (eResult.IsSuccess == true)
                {
                    // Bound to DaysBehind and shown as masked entity text, not as a number column.
                    // It is not sortable.
                    GridColumn _objNoOfDaysBehind = new GridColumn("NoOfDaysBehind", sMsg);
                    _objNoOfDaysBehind.DataType = DataType.Entity;
                    _objNoOfDaysBehind.Width = Unit.Pixel(120);
                    _objNoOfDaysBehind.Bind = "PaymentArrangement.DaysBehind";
                    _objNoOfDaysBehind.Format = EditBox.TextFormats.MaskedEdit;
                    _objNoOfDaysBehind.SortMethod = GridColumnSortMethod.None;
                    gPaymentArrangements.Columns.Add(_objNoOfDaysBehind);
                }
            }

            if (eResult.IsSuccess == true)
            {
                eResult += GetMessage("TotalArrangeAmount", out sMsg);
                if (eResult.IsSuccess == true)
                {
                    // Currency column with two decimal places. For example, an arranged total of
                    // 1234.5 shows as 1234.50 in currency format.
                    GridColumn _objArrangedTotalAmt = new GridColumn("ArrangedTotalAmt", sMsg);
                    _objArrangedTotalAmt.DataType = DataType.Currency;
                    _objArrangedTotalAmt.Width = Unit.Pixel(140);
                    _objArrangedTotalAmt.Format = EditBox.TextFormats.Currency;
                    _objArrangedTotalAmt.DecimalPlaces = 2;
                    _objArrangedTotalAmt.Bind = "PaymentArrangement.ArrangedTotalAmount";
                    gPaymentArrangements.Columns.Add(_objArrangedTotalAmt);

                }
            }

            if (eResult.IsSuccess == true)
            {
                eResult += GetMessage("BalanceThroughDate", out sMsg);
                if (eResult.IsSuccess == true)
                {
                    // The header comes from "BalanceThroughDate", but the cell binds to the
                    // arrangement's Balance property.
                    GridColumn _objBalanceThroughToday = new GridColumn("BalanceThroughToday", sMsg);
                    _objBalanceThroughToday.DataType = DataType.Currency;
                    _objBalanceThroughToday.Width = Unit.Pixel(150);
                    _objBalanceThroughToday.Format = EditBox.TextFormats.Currency;
                    _objBalanceThroughToday.DecimalPlaces = 2;
                    _objBalanceThroughToday.Bind = "PaymentArrangement.Balance";
                    _objBalanceThroughToday.SortMethod = GridColumnSortMethod.None;
                    gPaymentArrangements.Columns.Add(_objBalanceThroughToday);
                }
            }
            if (eResult.IsSuccess == true)
            {
                eResult += GetMessage("SendNotice", out sMsg);
                if (eResult.IsSuccess == true)
                {
                    // Shows the flag that OnClickFlagSendNotice and OnClickUnFlagSendNotice set
                    // through FlagForNotice(true/false). After either action the grid reloads, so
                    // the column reflects the change.
                    GridColumn _objSendNoticesFlag = new GridColumn("SendNoticesFlag", sMsg);
                    _objSendNoticesFlag.DataType = DataType.Flag;
                    _objSendNoticesFlag.Width = Unit.Pixel(80);
                    _objSendNoticesFlag.Bind = "PaymentArrangement.isFlaggedForSendNotice";
                    _objSendNoticesFlag.Format = EditBox.TextFormats.General;
                    gPaymentArrangements.Columns.Add(_objSendNoticesFlag);
                }
            }
            if (eResult.IsSuccess == true)
            {
                eResult += GetMessage("ArrangeBy", out sMsg);
                if (eResult.IsSuccess == true)
                {
                    // Binds through ArrangedBy to its Name, showing the employee name instead of a
                    // key.
                    GridColumn _objArrangedBy = new GridColumn("ArrangedBy", sMsg);
                    _objArrangedBy.DataType = DataType.CodeValue;
                    _objArrangedBy.Width = Unit.Pixel(80);
                    _objArrangedBy.Bind = "PaymentArrangement.ArrangedBy.Name";
                    _objArrangedBy.Format = EditBox.TextFormats.General;
                    _objArrangedBy.SortMethod = GridColumnSortMethod.None;
                    gPaymentArrangements.Columns.Add(_objArrangedBy);
                }
            }

            // A second license check. Placing it here makes Account # the last column, and it
            // zooms to the account viewer using the hidden AccountKey column added at the top.
            if (CurrentUser.HasLicense("Utility Billing"))
            {
                GridColumn _objAccountNumber = new GridColumn("AccountNumber", "Account #");
                _objAccountNumber.DataType = DataType.CodeValue;
                _objAccountNumber.Width = Unit.Pixel(160);
                _objAccountNumber.Format = EditBox.TextFormats.General;
                _objAccountNumber.ToolTip = "Customer Account";
                _objAccountNumber.ZoomAccessID = 36321;
                _objAccountNumber.ZoomColumn = "AccountKey";
                _objAccountNumber.Zoom = "Welririx.Billing.AccountInformationViewerApplet";
                _objAccountNumber.Bind = "PaymentArrangement.Account.Number";
                gPaymentArrangements.Columns.Add(_objAccountNumber);
            }

            // Called with null because the grid is found as a control by the ID set in
            // InitializeToDoListGrid. The GridState branch is used only on refreshes. Population
            // runs even when a header lookup failed, and its result is added to that failure.
            eResult += PopulatePaymentArrangementGrid(null);
            return eResult;
        }



        /// <summary>
        /// The method will populate the PaymentArrangementReview Grid with data
        /// </summary>
        /// <param name="myWelririxGrid">WelririxGrid</param>
        /// <returns>Welririx.Core.Result object </returns>
        private Result PopulatePaymentArrangementGrid(GridState myWelririxGrid)
        {
            // Re-queries the collection on every call, filtered to the current user's employee ID,
            // and pushes the rows into whichever target is available. If the registered collection
            // cannot be found, nothing is loaded and Success is returned.
            Result result = Result.Success;
            IPaymentArrangementCollection paymentArrangements = base.CompList.GetByID(m_ComponentID_PaymentArrangementCollection) as IPaymentArrangementCollection;
            if (paymentArrangements != null)
            {
                result += paymentArrangements.LoadBrokenInNoticePaymentArrangementForReview(base.CurrentUser.Employee.EmployeeID);
                if (result.IsSuccess == true)
                {
                    // A live Grid control under the fixed ID takes priority. The GridState
                    // argument is used only when no such control is found, as during command
                    // callbacks.
                    Grid grdPaymentArrangements = base.FindControl("grdPaymentArrangementReview") as Grid;
                    if (grdPaymentArrangements != null)
                    {
                        result += grdPaymentArrangements.AddData(paymentArrangements);
                    }
                    else if (myWelririxGrid != null)
                    {
                        // Assigning here rather than adding drops nothing, because this branch
                        // runs only after the load succeeded. The two false arguments are passed
                        // to AddData as given.
                        result = myWelririxGrid.AddData(paymentArrangements, false, false);
                        result += myWelririxGrid.Refresh(true);
                        // Selections are cleared after the refresh, so the rows that were just
                        // acted on are no longer selected in the reloaded list.
                        result += myWelririxGrid.ClearSelections();
                    }
                }
            }
            return result;
        }

        #endregion

        #region IToDoList Members
        /// <summary>
        /// This method loads and displays the list.
        /// </summary>
        /// <param name="p_PaymentArrangementReviewGrid">Grid object</param>
        /// <param name="p_objCurrentUser">Current IAccessUser object</param>
        /// <param name="p_PaymentArrangementReviewparameters">StringDictionary object</param>
        /// <returns>Welririx.Core.Result object </returns>
        public Result InitializeToDoListGrid(Grid p_PaymentArrangementReviewGrid, IAccessUser p_objCurrentUser, StringDictionary p_PaymentArrangementReviewparameters)
        {
            // The grid ID must be "grdPaymentArrangementReview", because
            // PopulatePaymentArrangementGrid finds the control by that name. Columns are cleared
            // first so that a repeat call does not add every column twice.
            Result result = Result.Success;

            p_PaymentArrangementReviewGrid.ID = "grdPaymentArrangementReview";
            p_PaymentArrangementReviewGrid.Columns.Clear();

            // Multi-select lets one command act on several arrangements. Every handler loops over
            // SelectedRows, except the status override, which passes only the first selected row
            // to its dialog.
            p_PaymentArrangementReviewGrid.MultiSelect = true;
            p_PaymentArrangementReviewGrid.Bind = m_ComponentID_PaymentArrangementCollection;

            // The grid build's result replaces the local result instead of adding to it, so that
            // outcome alone is returned.
            result = InitPaymentArrangementGrid(p_PaymentArrangementReviewGrid);

            return result;
        }
        /// <summary>
        /// This method will validate the Action Commands in the Review Task window.
        /// </summary>
        /// <returns>Welririx.Core.Result object </returns>
        public Result OnValidate()
        {
            // No checks are made; every action command is allowed through.
            Result result = Result.Success;
            return result;
        }

        /// <summary>
        /// This method ONLY populates the Review Task window Action Commands.
        /// </summary>
        /// <param name="p_objPaymentArrangementCommands">MenuCommandCollection object</param>
        /// <returns>Welririx.Core.Result object </returns>
        public Result PopulateToDoListActionCommands(MenuCommandCollection p_objPaymentArrangementCommands)
        {
            // Commands are enabled from the permission flags of the single registered arrangement
            // component, not from the selected rows. Each command's second argument is the name of
            // one of this class's public handlers.
            Result result = Result.Success;

            string sMsg = NullDefault.StringDefault;

            // This label is loaded before the null check. If the lookup fails, result carries the
            // error, and every later command is skipped because each condition tests
            // result.IsSuccess. For example, if "FlagSendNotice" fails, only UnArrange can still
            // appear.
            result += GetMessage("UnArrange", out sMsg);
            IPaymentArrangement paymentArrangement = base.CompList.GetByID(_componentIDPaymentArrangement) as IPaymentArrangement;
            if (paymentArrangement != null)
            {
                if (result.IsSuccess == true && paymentArrangement.CanUnArrange)
                    p_objPaymentArrangementCommands.Add(new MenuCommand(sMsg, "OnClickUnArrange"));

                result += GetMessage("FlagSendNotice", out sMsg);
                if (result.IsSuccess == true && paymentArrangement.CanSendNotice)
                    p_objPaymentArrangementCommands.Add(new MenuCommand(sMsg, "OnClickFlagSendNotice"));

                result += GetMessage("UnFlagSendNotice", out sMsg);
                // The same CanSendNotice flag gates both the flag and unflag commands, so they
                // always appear or disappear together.
                if (result.IsSuccess == true && paymentArrangement.CanSendNotice)
                    p_objPaymentArrangementCommands.Add(new MenuCommand(sMsg, "OnClickUnFlagSendNotice"));

                result += GetMessage("CreateServiceRequest", out sMsg);
                if (result.IsSuccess == true && paymentArrangement.CanCreateServiceRequest)
                    p_objPaymentArrangementCommands.Add(new MenuCommand(sMsg, "OnClickCreateSR"));

                result += GetMessage("StatusOverrides", out sMsg);
                if (result.IsSuccess == true && paymentArrangement.CanOverrideStatus)
                    p_objPaymentArrangementCommands.Add(new MenuCommand(sMsg, "OnClickStatusOverrides"));
            }
            else
            {
                // Without the registered arrangement, no commands are added and an error result is
                // returned.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                        "Null Payment Arrangement component in PopulateToDoListActionCommands().");
            }

            return result;
        }
        /// <summary>
        /// This method executes the Unarrange command in the Review Task window.
        /// </summary>
        /// <param name="p_sPaymentArrangementGrid">Instance grid ID</param>
        /// <returns>Welririx.Core.Result object </returns>
        public Result OnClickUnArrange(string p_sPaymentArrangementGrid)
        {
            // Finds the grid from the event source ID, with every "action" replaced by "grid",
            // rather than from the argument. For example, a source of "reviewaction" becomes
            // "reviewgrid". The cast throws if the stored value is not a GridState.
            Result result = Result.Success;
            object gridContainer = base.GetControlValueContaining(VContext.SourceID.Replace("action", "grid"));
            if (gridContainer != null)
            {
                GridState paymentArrangementExceptions = (GridState)gridContainer;
                // With at least one row selected, the confirmation applet opens, and
                // OnCloseUnarrange does the work once it closes. With no selection, the
                // InvalidSelection message box is shown instead.
                if (paymentArrangementExceptions.SelectedRows.Count >= 1)
                    result = result + base.CallChildApplet(m_PAYMENTARRANGEMENTUNARRANGECONFIRMATIONAPPLETMoniker, new EventDelegate(this.OnCloseUnarrange), null, true);
                else
                    result += this.DisplayMessage(m_INVALIDSELECTION);
            }
            else
            {
                result = result + new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                            "Null Payment Arrangement grid in OnClickUnArrange().");
            }
            return result;
        }

        /// <summary>
        /// This method executes the Flag Send Notice command in the Review Task window.
        /// </summary>
        /// <param name="p_sPaymentArrangementGrid">Instance grid ID</param>
        /// <returns>Welririx.Core.Result object </returns>
        public Result OnClickFlagSendNotice(string p_sPaymentArrangementGrid)
        {
            // The grid ID argument is passed straight to PerformAction, which flags each selected
            // arrangement, reloads the grid and reports any per-row failures.
            Result result = Result.Success;
            result += this.PerformAction(p_sPaymentArrangementGrid, "FLAGSENDNOTICE", null);
            return result;
        }

        /// <summary>
        /// This method executes the UnFlag Send Notice command in the Review Task window.
        /// </summary>
        /// <param name="p_sPaymentArrangementGrid">Instance grid ID</param>
        /// <returns>Welririx.Core.Result object </returns>
        public Result OnClickUnFlagSendNotice(string p_sPaymentArrangementGrid)
        {
            // Mirrors the flag command, but passes false to FlagForNotice for each selected
            // arrangement.
            Result result = Result.Success;
            result += this.PerformAction(p_sPaymentArrangementGrid, "UNFLAGSENDNOTICE", null);
            return result;
        }

        /// <summary>
        /// This method executes the Create Service Request command in the Review Task window.
        /// </summary>
        /// <param name="p_sPaymentArrangementGrid">Instance grid ID</param>
        /// <returns>Welririx.Core.Result object </returns>
        public Result OnClickCreateSR(string p_sPaymentArrangementGrid)
        {
            // Only opens the request-type lookup. The service requests are created in
            // OnSelectRequestType, which finds the grid again from the source ID. Assigning
            // CallChildApplet's result replaces the earlier Success.
            Result result = Result.Success;
            object gridContainer = base.GetControlValueContaining(p_sPaymentArrangementGrid);
            if (gridContainer != null)
            {
                GridState paymentArrangementExceptions = (GridState)gridContainer;
                if (paymentArrangementExceptions.SelectedRows.Count > 0)
                    result = base.CallChildApplet(m_REQUESTTYPELookApplet, new EventDelegate(this.OnSelectRequestType), NullDefault.StringDefault);
                else
                    result += this.DisplayMessage(m_INVALIDSELECTION);
            }
            else
            {
                result = result + new Welririx.Core.Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                            "Could not find the Review Batch Exceptions List in OnClickCreateSR().");
            }
            return result;
        }

        /// <summary>
        /// This method executes the Status Overrides command in the Review Task window.
        /// </summary>
        /// <param name="p_sPaymentArrangementGrid">Instance grid ID</param>
        /// <returns>Welririx.Core.Result object </returns>
        public Result OnClickStatusOverrides(string p_sPaymentArrangementGrid)
        {
            // Finds the grid from the argument. Without a selection, InvalidSelection is shown and
            // no dialog opens.
            Result result = Result.Success;
            object gridContainer = base.GetControlValueContaining(p_sPaymentArrangementGrid);
            if (gridContainer != null)
            { 
                GridState paymentArrangementExceptions = (GridState)gridContainer;
                if (paymentArrangementExceptions.SelectedRows.Count > 0)
                {
                    GridState.GridRow gRow = paymentArrangementExceptions.SelectedRows[0];
                    // Only the first selected row's arrangement key is passed to the override
                    // dialog. On completion, OnCloseStatusOverrides applies the chosen status to
                    // every selected row, not just this one.
                    result += base.CallChildApplet(m_STATUSOVERRIDEAPPLETMoniker, new EventDelegate(this.OnCloseStatusOverrides), Converter.CastToInt(gRow.Cells["PaymentArrangementKey"].Value));
                }
                else
                    result += this.DisplayMessage(m_INVALIDSELECTION);
            }
            else
            {
                result = result + new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "NULL Grid object in OnClickStatusOverrides().");
            }
            return result;

        }

        /// <summary>
        /// This method will execute the Status Override
        /// </summary>
        /// <param name="p_objParams">New status and the comments of the payment arrangement </param>
        /// <returns>Welririx.Core.Result object</returns>
        public Result OnCloseStatusOverrides(params Object[] p_objParams)
        {
            // Parameters from the override dialog: [0] is the new status as a boxed int, cast
            // through int, so any other boxed type throws; [1] is the reason text; [2] is an
            // optional bool for isClosed. With no parameters, nothing is done and Success is
            // returned.
            Result result = Result.Success;

            if (p_objParams.Length > 0)
            {
                IPaymentArrangement paymentArrangement = base.NewComponent(m_PAYMENTARRANGEMENTMoniker) as IPaymentArrangement;
                if (paymentArrangement != null)
                {
                    // Like the unarrange callback, it finds the grid from the source ID, so the
                    // rows acted on are those still selected in the grid that raised the command.
                    object gridContainer = base.GetControlValueContaining(VContext.SourceID.Replace("action", "grid"));

                    if (gridContainer != null)
                    {
                        GridState paymentArrangementExceptions = (GridState)gridContainer;
                        if (paymentArrangementExceptions.SelectedRows.Count > 0)
                        {
                            // One arrangement component is reused for every selected row. Each
                            // pass sets the key and reloads it, so no state from the previous row
                            // should be relied on. Each row keeps its own result, so a failed row
                            // does not make the later rows skip their update.
                            foreach (GridState.GridRow gRow in paymentArrangementExceptions.SelectedRows)
                            {
                                paymentArrangement.PaymentArrangementKey = Converter.CastToInt(gRow.Cells["PaymentArrangementKey"].Value);

                                Result rowResult = paymentArrangement.LoadByKey();
                                if (rowResult.IsSuccess == true)
                                {
                                    // A new history record is created for every row, so each
                                    // arrangement gets its own entry even though the arrangement
                                    // component is shared.
                                    IArrangementStatusHistory arrangementStatusHistory = ServerApplication.NewComponent(m_ARRANGEMENTSTATUSHISTORYMoniker, base.CurrentUser) as IArrangementStatusHistory;

                                    if (arrangementStatusHistory != null)
                                    {
                                        ArrangementStatus eArrangementStatus = ArrangementStatus.Unknown;
                                        // The previous status comes from the newest history entry,
                                        // not from the ArrangementStatus property, and is read
                                        // before that property is overwritten. When the
                                        // arrangement has no history, it stays Unknown.
                                        rowResult += GetLatestArrangementHistoryStatus(paymentArrangement.ArrangementStatusHistories, out eArrangementStatus);

                                        paymentArrangement.ArrangementStatus = (ArrangementStatus)(int)p_objParams[0];

                                        if (rowResult.IsSuccess == true)
                                        {
                                            arrangementStatusHistory.Status = (ArrangementStatus)(int)p_objParams[0];
                                            // isClosed is true only when a third parameter exists
                                            // and is a bool. For example, {2, "note", true} gives
                                            // true, while {2, "note"} or {2, "note", "yes"} gives
                                            // false.
                                            if (p_objParams.Length > 2 && p_objParams[2] is bool)
                                                arrangementStatusHistory.isClosed = (bool)p_objParams[2];
                                            else
                                                arrangementStatusHistory.isClosed = false;
                                            arrangementStatusHistory.PreviousStatus = eArrangementStatus;
                                            // DateTime.Today holds only the date, with the time at
                                            // midnight, so the history records the day of the
                                            // change, not the moment.
                                            arrangementStatusHistory.ChangedDateTime = System.DateTime.Today;
                                            arrangementStatusHistory.ChangedBy = base.CurrentUser.Employee;
                                            arrangementStatusHistory.Reason = Converter.CastToString(p_objParams[1]);

                                            rowResult += paymentArrangement.UpdateArrangementStatus(arrangementStatusHistory);
                                        }
                                    }
                                }
                                // Each row's result is folded into the total, so the caller sees
                                // every failure while all rows are still attempted.
                                result += rowResult;
                            }
                            // After all rows are processed, the grid is reloaded once through its
                            // GridState, so the status changes show and the selections are
                            // cleared.
                            result += UpdateToDoListGrid(paymentArrangementExceptions.ID, paymentArrangementExceptions,base.CurrentUser, null);
                        }
                    }
                    else
                    {
                        result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                                   "Null PaymentArrangementStatusHistory component in OnCloseStatusOverrides().");
                    }
                }
                else
                {
                    result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                        "Null PaymentArrangement component in OnCloseStatusOverrides().");
                }
            }
            return result;
        }

        /// <summary>
        /// This method refreshes the Review Task window.
        /// </summary>
        /// <param name="p_sPaymentArrangementReviewGridID">Grid instance ID</param>
        /// <param name="p_gsUserExceptions">Grid state</param>
        /// <param name="p_objCurrentUser">Current IAccessUser object</param>
        /// <param name="p_parameters">StringDictionary object</param>
        /// <returns>Welririx.Core.Result object </returns>
        public Result UpdateToDoListGrid(string p_sPaymentArrangementReviewGridID, GridState p_gsUserExceptions, IAccessUser p_objCurrentUser, StringDictionary p_parameters)
        {
            // Of its arguments, only the grid state is passed on. The list is re-queried for the
            // current employee, and the live control is used instead if one is found under the
            // fixed ID.
            Result result = Result.Success;
            result += PopulatePaymentArrangementGrid(p_gsUserExceptions);
            return result;
        }
        #endregion

        /// <summary>
        /// Processes any action on the payment arrangement the user may desire
        /// </summary>
        /// <param name="p_sPaymentArrangementGrid">The grid with the selected payment arrangement</param>
        /// <param name="p_sFunctionToBeCalled">The name of the function that needs to be called</param>
        /// <param name="_ServiceRequestType">The service request type used when creating a service request</param>
        /// <returns>Exceptions that occur, or Success if nothing occured</returns>
        private Result PerformAction(string p_sPaymentArrangementGrid, string p_sFunctionToBeCalled, IServiceRequestType _ServiceRequestType)
        {
            // Runs one named action on each selected row and then reloads the grid once. Each row
            // gets a fresh arrangement created with the current user and loaded by the row's key.
            // A load failure is recorded and the row is skipped. Without a selection,
            // InvalidSelection is shown.
            Result result = Result.Success;
            object oGridContainer = base.GetControlValueContaining(p_sPaymentArrangementGrid);
            if (oGridContainer != null)
            {
                GridState dgState = (GridState)oGridContainer;
                if (dgState.SelectedRows.Count > 0)
                {
                    foreach (GridState.GridRow gRow in dgState.SelectedRows)
                    {
                        IPaymentArrangement paymentArrangement = base.NewComponent(m_PAYMENTARRANGEMENTMoniker, base.CurrentUser) as IPaymentArrangement;
                        if (paymentArrangement != null)
                        {
                            // The key cell is cast to int through Converter. The row's other cells
                            // are not read; everything else comes from the loaded arrangement.
                            paymentArrangement.PaymentArrangementKey = Converter.CastToInt(gRow.Cells["PaymentArrangementKey"].Value);
                            Result loadResult = paymentArrangement.LoadByKey();
                            result += loadResult;

                            if (loadResult.IsSuccess == false)
                                continue;

                            // Callers must pass these exact uppercase names. A name that matches
                            // no case still loads the arrangement, but nothing is changed.
                            switch (p_sFunctionToBeCalled)
                            {
                                case "STATUSOVERRIDES":
                                    break;
                                case "FLAGSENDNOTICE":
                                    result += paymentArrangement.FlagForNotice(true);
                                    break;
                                case "UNFLAGSENDNOTICE":
                                    result += paymentArrangement.FlagForNotice(false);
                                    break;
                                case "CREATESR":
                                    // The request type was loaded in OnSelectRequestType, and the
                                    // same instance is used for every selected row. For the other
                                    // actions this argument is null and is not read.
                                    result += paymentArrangement.CreateServiceRequest(_ServiceRequestType);
                                    break;
                            }
                        }
                        else
                            result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                    "Payment Arrangement component is null in OnClickUnArrange().");
                    }
                    // The reload runs even when some rows failed, so the grid always shows the
                    // current list after an action.
                    result += UpdateToDoListGrid(dgState.ID, dgState,base.VContext.CurrentUser,null);
                }
                else
                    result += DisplayMessage(m_INVALIDSELECTION);
            }
            else
            {
                result = result + new Welririx.Core.Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                    "Could not find the Review Batch Exceptions List in PerformAction().");
            }
            return result;
        }

        #region GetMessage

		/// <summary>
		/// Gets the message from the resource table
		/// </summary>
		/// <param name="p_sMsgID">Message ID or string</param>
		/// <param name="sMsg">Message</param>
		/// <returns>Appropriate result object</returns>
		private Result GetMessage(string p_sMsgID, out string sMsg)
		{
			// Returns the localized text for a message ID. An empty ID skips the lookup and
			// returns Success with sMsg left at NullDefault.StringDefault. Reading Length means a
			// null ID throws.
			Result lobjResult = Result.Success;
            sMsg = NullDefault.StringDefault;
    
            if (p_sMsgID.Length > 0)
                lobjResult += ServerApplication.Strings.LoadLocalString(ref sMsg, this, p_sMsgID);
            
			return lobjResult;
		}

		#endregion

        #region DisplayMessage
        /// <summary>
        /// Display mesages.
        /// </summary>
        /// <param name="p_sMsgID">Message id.</param>
        /// <returns>Appropriate result object.</returns>
        Result DisplayMessage(string p_sMsgID)
        {
            // Used only for invalid-selection warnings. The box opens only after the text loads,
            // so a failed lookup returns the error and no box is shown.
            Result lobjResult = Result.Success;
            string sMsg = NullDefault.StringDefault;

            lobjResult += ServerApplication.Strings.LoadLocalString(ref sMsg, this, p_sMsgID);
            if (lobjResult.IsSuccess)
                lobjResult += OpenMessageBox(sMsg, CmdShowMessageBox.MessageBoxType.Critical);

            return lobjResult;
        }

        #endregion

        /// <summary>
        /// This method completes the Unarrange command after the confirmation in the Review Task window.
        /// </summary>
        /// <param name="p_objParams">Collection containing the parameters</param>
        /// <returns>Welririx.Core.Result object </returns>
        public Result OnCloseUnarrange(params Object[] p_objParams)
        {
            // Parameter [0] from the confirmation applet is the reason text. Each selected row is
            // set to Closed_Unarranged, with a closed history entry whose previous status comes
            // from the newest existing history. Empty parameters do nothing and return Success.
            Result result = Result.Success;
            if (p_objParams.Length > 0)
            {
                IPaymentArrangement paymentArrangement = base.NewComponent(m_PAYMENTARRANGEMENTMoniker) as IPaymentArrangement;

                if (paymentArrangement != null)
                {
                    object gridContainer = base.GetControlValueContaining(VContext.SourceID.Replace("action", "grid"));
                    if (gridContainer != null)
                    {
                        GridState paymentArrangementExceptions = (GridState)gridContainer;
                        if (paymentArrangementExceptions.SelectedRows.Count > 0)
                        {
                            // Each row keeps its own result, so a failed row does not stop the
                            // later rows. Unlike the status override, this path does not refresh
                            // the grid afterwards.
                            foreach (GridState.GridRow gRow in paymentArrangementExceptions.SelectedRows)
                            {
                                paymentArrangement.PaymentArrangementKey = Converter.CastToInt(gRow.Cells["PaymentArrangementKey"].Value);

                                Result rowResult = paymentArrangement.LoadByKey();

                                if (rowResult.IsSuccess == true)
                                {
                                    // The status is set on the loaded arrangement right after a
                                    // successful load, before the history component is created.
                                    paymentArrangement.ArrangementStatus = ArrangementStatus.Closed_Unarranged;
                                    IArrangementStatusHistory arrangementStatusHistory = ServerApplication.NewComponent(m_ARRANGEMENTSTATUSHISTORYMoniker, base.CurrentUser) as IArrangementStatusHistory;

                                    if (arrangementStatusHistory != null)
                                    {
                                        ArrangementStatus eArrangementStatus = ArrangementStatus.Unknown;

                                        // The previous status is read from the history collection,
                                        // re-sorted newest first. If that read fails, this row
                                        // gets no history update.
                                        rowResult += GetLatestArrangementHistoryStatus(paymentArrangement.ArrangementStatusHistories, out eArrangementStatus);
                                        if (rowResult.IsSuccess == true)
                                        {
                                            arrangementStatusHistory.Status = ArrangementStatus.Closed_Unarranged;
                                            arrangementStatusHistory.PreviousStatus = eArrangementStatus;
                                            arrangementStatusHistory.ChangedDateTime = System.DateTime.Today;
                                            arrangementStatusHistory.ChangedBy = base.CurrentUser.Employee;
                                            arrangementStatusHistory.isClosed = true;
                                            // Unlike the status-override path, this path links the
                                            // history to the arrangement key through both its
                                            // PaymentArrangement and HistoricArrangement
                                            // references before the update.
                                            arrangementStatusHistory.PaymentArrangement.PaymentArrangementKey = paymentArrangement.PaymentArrangementKey;
                                            arrangementStatusHistory.HistoricArrangement.PaymentArrangementKey = paymentArrangement.PaymentArrangementKey;
                                            arrangementStatusHistory.Reason = Converter.CastToString(p_objParams[0]);
                                            rowResult += paymentArrangement.UpdateArrangementStatus(arrangementStatusHistory);
                                        }
                                    }
                                }
                                result += rowResult;
                            }
                        }
                    }
                    else
                    {
                        result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
        "Null Payment Arrangement Status History in OnCloseUnarrange().");
                    }
                }
                else
                {
                    result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
        "Null Payment Arrangement in OnCloseUnarrange().");
                }
            }

            return result;
        }

        /// <summary>
        /// This method handles the request type selected from the lookup opened by OnClickCreateSR.
        /// </summary>
        /// <param name="p_objPaymentArrangementRequestCode">Service Request Type</param>
        /// <returns>Welririx.Core.Result object </returns>
        public Result OnSelectRequestType(params object[] p_objPaymentArrangementRequestCode)
        {
             // Parameter [0] is the selected request type code. It is loaded by ID, and only after
             // a successful load does CREATESR run over the selected rows of the grid named from
             // the source ID. If the load fails, no requests are created.
             Result result = Result.Success;
            if (p_objPaymentArrangementRequestCode.Length > 0)
            {
                // A new request type component is created with the current user. Its RequestType
                // is set from the lookup before LoadByID reads the rest.
                IServiceRequestType serviceRequestType = base.NewComponent("Welririx.CRM.ServiceRequestType", base.CurrentUser) as IServiceRequestType;

                if (serviceRequestType != null)
                {
                    serviceRequestType.RequestType = Converter.CastToString(p_objPaymentArrangementRequestCode[0]);

                    result += serviceRequestType.LoadByID();
                    if (result.IsSuccess == true)
                    {
                        string sGridContainerName = VContext.SourceID.Replace("action", "grid");
                        result += PerformAction(sGridContainerName, "CREATESR", serviceRequestType);
                    }
                }
                else
                {
                    result += new Welririx.Core.Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                                "Null Service Request Type object in OnSelectRequestType().");
                }
            }

            return result;
        }

        #region GetLatestArrangementHistoryStatus
        /// <summary>
        /// Returns the status of the newest status history entry for an arrangement, or Unknown
        /// when there are none. The out value is always assigned, even when
        /// sorting or loading fails.
        /// </summary>
        private Result GetLatestArrangementHistoryStatus(IArrangementStatusHistoryCollection p_objArrangementStatusHistory, out ArrangementStatus p_eArrangementStatus)
        {
            Result result = Result.Success;
            p_eArrangementStatus = ArrangementStatus.Unknown;

            // Histories with at least one entry are read; with none the previous status stays
            // Unknown. The collection is re-sorted newest first by
            // AddedDateTime and reloaded, and the loop keeps only the first row, so the previous
            // status is the most recently added history's status.
            if (p_objArrangementStatusHistory.Count >= 1)
            {
                // Sorting and reloading act on the collection that was passed in, so the
                // arrangement's own history collection is left in newest-first order after this
                // call.
                result += p_objArrangementStatusHistory.SetOrderBy(new object[] { "AddedDateTime", OrderByDirection.Descending });
                if (result.IsSuccess == true)
                    result += p_objArrangementStatusHistory.Load();

                // If sorting or loading fails, the error goes back in result while the out value
                // stays Unknown. Both callers then skip writing that row's history.
                if (result.IsSuccess == true)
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
        #endregion
    }
}
