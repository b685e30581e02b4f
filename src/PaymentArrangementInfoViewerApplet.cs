/*
 * Shows one payment arrangement in a pop-up window. It creates three components: the arrangement,
 * its transaction collection and its status-history collection. It binds them to an arrangement
 * key, loads them and renders terms text, a transaction grid and a status-history grid. Grid edits
 * work on a DataTable kept in page state: the add, edit and delete handlers validate a posted row,
 * change that table, save it back and rebuild the grid, and OnSaveArrangementReview sums the table
 * and hands it to an arrangement transaction component. Two state flags, set during each render,
 * decide which action labels stay visible. Calls must come in order: SetDefaultValues creates the
 * components, InitView assigns the key and opens the window, then InitialLoad loads and renders.
 */
using System;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Web.UI;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.AccessControl;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
	/// <summary>
	/// Extends InfoViewerApplet by overriding its default-value, load, state-cleanup and
	/// next/previous hooks. Each method builds a Result with the + operator, so errors pile up, and
	/// most later steps run only while IsSuccess is still true.
	/// </summary>
	public class PaymentArrangementInfoViewerApplet : InfoViewerApplet
	{
		#region Constant

		#region Applet Result codes
		
		/// <summary>
		/// Codes passed into Result objects. NULLComponent is used when a component or collection
		/// can't be created or fetched from CompList, FAILEDOperation when building a table schema
		/// or scanning control values throws, and NOTFOUNDControl when a grid is found neither as a
		/// control nor as a posted value.
		/// </summary>
		public struct AppletResultCodes
		{
			public static long NULLComponent = 0;
			public static long FAILEDOperation = 1;
			public static long NOTFOUNDControl = 2;
		}

		#endregion

		#region Components
		
		/// <summary>
		/// IDs under which SetDefaultValues registers components in CompList; every later GetByID
		/// call uses these same strings, so they must stay in step.
		/// </summary>
		private const string m_PAYMENTARRANGEMENT = "PaymentArrangement";
		
		private const string m_ARRANGEMENTTRANSACTIONS = "ArrangementTransactions";
		
		private const string m_ARRANGEMENTSTATUSHISTORYS = "ArrangementStatusHistorys";
		
		#endregion

		#region Monikers

		/// <summary>
		/// Type names passed to NewComponent to create business components, or to CallChildApplet
		/// to open child applets.
		/// </summary>
		private const string m_PAYMENTARRANGEMENTMoniker = "Welririx.Billing.PaymentArrangement";

		private const string m_ARRANGEMENTTRANSACTIONSMoniker = "Welririx.Billing.ArrangementTransactionCollection";

		private const string m_ARRANGEMENTTRANSACTIONMoniker = "Welririx.Billing.ArrangementTransaction";

		private const string m_ARRANGEMENTSTATUSHISTORYSMoniker = "Welririx.Billing.ArrangementStatusHistoryCollection";

		private const string m_ARRANGEMENTSTATUSHISTORYMoniker = "Welririx.Billing.ArrangementStatusHistory";

		private const string m_ACCOUNTTRANSACTIONSMoniker = "Welririx.Billing.AccountTransactionCollection";

		private const string m_CREATEPAYMENTARRANGEMENTAPPLETMoniker = "Welririx.Billing.CreatePaymentArrangementApplet";

		private const string m_PAYMENTARRANGEMENTUNARRANGECONFIRMATIONAPPLETMoniker = "Welririx.Billing.PaymentArrangementUnarrangeConfirmationApplet";

		private const string m_PAYMENTARRANGEMENTTRANSACTIONTYPEAPPLETMoniker = "Welririx.Billing.PaymentArrangementTransactionTypeApplet";

		#endregion

		#region Data Member References
		
		/// <summary>
		/// Page name appended to PagePath with a slash by PageUrl.
		/// </summary>
		private const string m_PAYMENTARRANGEMENTINFOVIEWERPage = "PaymentArrangementInfoViewer.aspx";
		
		/// <summary>
		/// Path appended directly to PagePath with no separator added, which is why it starts with
		/// a slash; DisplayTerms swaps it into the container below.
		/// </summary>
		private const string m_PAYMENTARRANGEMENTTERMS = "/PaymentArrangementTerms.ascx";

		private const string m_PAYMENTARRANGEMENTTERMSUserContainer = "uccPaymentArrangementTerms";

		#endregion

		#region State Values

		/// <summary>
		/// Page-state key for the transaction DataTable that the grid handlers edit and
		/// OnSaveArrangementReview saves; FillArrangementTransaction replaces it on every full
		/// render.
		/// </summary>
		private const string m_SVArrangementTransactionTable = "ArrangementTransaction";

		/// <summary>
		/// Page-state key for a Boolean saved by RenderPageControls: false when any loaded
		/// transaction is of type Bill or Payment. BindArrangementTransaction, GetGeneratedTerms
		/// and SetPageReadOnly read it.
		/// </summary>
		private const string m_SVEditTermEnabled = "EditTermEnabled";

		/// <summary>
		/// Page-state key for the Boolean saved by BindArrangementTransaction on initial binding;
		/// SetPageReadOnly uses it as the visibility of the update-transaction label.
		/// </summary>
		private const string m_SVApplyTransChgVisible = "ApplyTransChgVisible";

		#endregion

		#region Control IDs

		/// <summary>
		/// Control IDs found with FindControl during a full render, or matched against posted
		/// control values on postbacks.
		/// </summary>
		private const string m_PAYMENTARRANGEMENTTERMSGroupArea = "gaPaymentArrangementTerms";

		private const string m_PAYMENTARRANGEMENTTERMSGrid = "gdPaymentTransactions";
		
		private const string m_HISTORYSTATUSGrid = "gdStatusHistory";

		private const string m_EDITTERMSLabel = "lblEditTerms";

		private const string m_RECORDLabel = "lblRecord";

		private const string m_UNARRANGELabel = "lblUnArrange";

		private const string m_REARRANGELabel = "lblRearrange";

		private const string m_UPDATETRANSACTIONLabel = "lblUpdateTransaction";
		
		#endregion

		#region Messages

		/// <summary>
		/// Resource IDs loaded through GetMessage; several texts carry String.Format placeholders
		/// that GetGeneratedTerms and DisplayMessage fill.
		/// </summary>
		private const string m_ARRANGEDBILLTYPES = "Arrangedbilltypes";
		
		private const string m_TOTALARRANGEDAMOUNT = "TotalArrangedamount";

		private const string m_NEWBILLS = "NewBills";

		private const string m_CURRENTBILL = "CurrentBill";

		private const string m_DOWNPAYMENT = "DownPayment";

		private const string m_FIRSTPAYMENTDUE = "FirstPaymentDue";

		private const string m_MUSTEXCEEDTOTAL = "MustExceedTotal";
		
		private const string m_CURRENTARRANGEMENT = "CurrentArrangement";

		private const string m_ARRANGEMENTSTATUS = "ArrangementStatus";

		private const string m_ARRANGEDBY = "ArrangedBy";

		private const string m_USINGTEMPLATE = "UsingTemplate";

		private const string m_PROMISEDATETERMS = "PromiseDateTerms";

		private const string m_NUMBEROFPAYMENTSTERMS = "NumberOfPaymentsTerms";

		private const string m_FIXEDPAYMENTTERMS = "FixedPaymentTerms";

		private const string m_MODIFIEDARRANGEMENTTRANSACTION = "ModifiedArrangementTransaction";

		private const string m_INVALIDTRANSACTIONDATE = "INVALIDTransactionDate";

		private const string m_DUPLICATEDOWNPAYMENT = "DuplicateDownPayment";

		private const string m_PAYMENTARRANGEMENTREVIEWTITLE = "PAYMENTARRANGEMENTREVIEWTITLE";

		private const string m_INVALIDDELETE = "INVALIDDELETE";

		private const string m_HISTORICRECORD = "HistoricRecord";

		private const string m_RECORDSUCCESS = "RecordSuccess";

		private const string m_RECORD = "Record";

		private const string m_RECORDED = "Recorded";

		private const string m_NEWAMOUNT = "NewAmount";

		private const string m_TERMSNOTEDITABLE = "TermsNotEditable";

		private const string m_LASTPAYMENT = "LastPayment";

		private const string m_ARRANGEMENTISBEHIND = "ArrangementIsBehind";

		#endregion

		#region Access Ids

		/// <summary>
		/// Access IDs checked with CurrentUser.HasAccess at the start of each guarded handler; a
		/// user without the right gets a successful Result and no action.
		/// </summary>
		private const int accId_UpdatePA = 35397;

		private const int accId_RearrangePA = 35418;

		private const int accId_UnarrangePA = 35419;

		private const int accId_RecordPA = 35420;

		private const int accId_AddPATrans = 35427;

		private const int accId_EditPATrans = 35428;

		private const int accId_DeletePATrans = 35429;
		
		#endregion

		/// <summary>
		/// Row states stored as text in the gcRowState column. NONE marks rows loaded from the
		/// collection, ADD rows added in the grid, UPDATE loaded rows that were edited, and DELETE
		/// loaded rows marked for removal; filters compare against the names, such as 'DELETE'.
		/// </summary>
		private enum Mode
		{
			NONE,
			ADD,
			UPDATE,
			DELETE
		}

		/// <summary>
		/// Message ID for the guarantor bullet added in step 6 of GetGeneratedTerms.
		/// </summary>
		private const string m_GUARANTORINFO = "GuarantorInfo";

		/// <summary>
		/// Pop-up window size in pixels, passed to OpenWindow by InitView.
		/// </summary>
		private const int m_WIDTH = 840;
		private const int m_HEIGHT = 700;
		#endregion

		#region Constructors
		
		public PaymentArrangementInfoViewerApplet()
		{
		}

		#endregion
		
		#region Properties

		/// <summary>
		/// URL of the viewer page that InitView opens, built from the applet's PagePath.
		/// </summary>
		protected override string PageUrl				
		{
			get
			{		
				return PagePath + "/" + m_PAYMENTARRANGEMENTINFOVIEWERPage;
			}
		}
		
		#endregion

		#region Event Handlers

		/// <summary>
		/// Creates the three components only after the base defaults succeed. Each later component
		/// is created only if the earlier ones worked, so the first null from NewComponent, or a
		/// component without the expected interface, stops the chain with a critical Result.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;
			res = res + base.SetDefaultValues();
			if (res.IsSuccess == true)
			{
				IPaymentArrangement iPaymentArrangement = this.NewComponent(m_PAYMENTARRANGEMENTMoniker, this.CurrentUser) as IPaymentArrangement;
				if (iPaymentArrangement != null)
				{
					this.CompList.Add(iPaymentArrangement, m_PAYMENTARRANGEMENT);
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement object not found in SetDefaultValues().");
				}
				if (res.IsSuccess == true)
				{
					IArrangementTransactionCollection iArrangementTransactionCollection = this.NewComponent(m_ARRANGEMENTTRANSACTIONSMoniker, this.CurrentUser) as IArrangementTransactionCollection;
					if (iArrangementTransactionCollection != null)
					{
						this.CompList.Add(iArrangementTransactionCollection, m_ARRANGEMENTTRANSACTIONS);
					}
					else
					{
						res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement Transactions object not found in SetDefaultValues().");
					}
				}
				if (res.IsSuccess == true)
				{
					IArrangementStatusHistoryCollection iArrangementStatusHistoryCollection = this.NewComponent(m_ARRANGEMENTSTATUSHISTORYSMoniker, this.CurrentUser) as IArrangementStatusHistoryCollection;
					if (iArrangementStatusHistoryCollection != null)
					{
						this.CompList.Add(iArrangementStatusHistoryCollection, m_ARRANGEMENTSTATUSHISTORYS);
					}
					else
					{
						res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement Status History object not found in SetDefaultValues().");
					}
				}
			}
			return res;
		}
		
		/// <summary>
		/// Clears the table and both flags so an arrangement opened later doesn't reuse the
		/// transaction table or edit flags of the previous one.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue(m_SVArrangementTransactionTable);
			this.ClearStateValue(m_SVEditTermEnabled);
			this.ClearStateValue(m_SVApplyTransChgVisible);
		}

		/// <summary>
		/// Puts the key on all three components, then lets the base viewer record the key against
		/// the arrangement component. The window opens only if both steps succeeded; loading
		/// happens later, in InitialLoad.
		/// </summary>
		public Result InitView(int p_iArrangementKey)
		{
			Result res = Result.Success;
			res = res + AssignDefaultObjects(p_iArrangementKey);
			res = res + base.InitInfoViewer(p_iArrangementKey, m_PAYMENTARRANGEMENT);
			if(res.IsSuccess == true)
			{
				res = res + OpenWindow(this.PageUrl, m_WIDTH, m_HEIGHT);
			}
			return res;
		}

		/// <summary>
		/// First render after the window opens: loads the components keyed in InitView and renders
		/// with the initial-load flag set, so the grids are found as page controls.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			res = res + base.InitialLoad();
			if(res.IsSuccess == true)
			{
				res = res + LoadDefaultObjects();
			}
			if(res.IsSuccess == true)
			{
				res = res + RenderPageControls(true);

			}

			return res;
		}

		/// <summary>
		/// After the base moves to the next record, a non-empty key rebinds the components to that
		/// arrangement, reloads them and re-renders. A null or empty key leaves the current
		/// arrangement on screen.
		/// </summary>
		public override Result InfoNextButtonClicked(object p_objPaymentArrangementKey, bool p_bWindowClosed)
		{
			Result res = Result.Success;
			res = res + base.InfoNextButtonClicked(p_objPaymentArrangementKey, p_bWindowClosed);
			if(res.IsSuccess == true
				&& p_objPaymentArrangementKey != null
				&& p_objPaymentArrangementKey.ToString().Length > 0)
			{
				// GetInt turns the key object into the int that AssignDefaultObjects puts on the
				// arrangement and uses as the collection filter.
				res = res + AssignDefaultObjects(ServerApplication.GetInt(p_objPaymentArrangementKey));
				res = res + RefreshInfoViewer();
			}
			return res;
		}

		/// <summary>
		/// Mirror of InfoNextButtonClicked for the previous record: the same key check, rebinding
		/// and reload.
		/// </summary>
		public override Result InfoPreviousButtonClicked(object p_objPaymentArrangementKey, bool p_bWindowClosed)
		{
			Result res = Result.Success;
			res = res + base.InfoPreviousButtonClicked(p_objPaymentArrangementKey, p_bWindowClosed);
			if(res.IsSuccess == true
				&& p_objPaymentArrangementKey != null
				&& p_objPaymentArrangementKey.ToString().Length > 0)
			{
				res = res + AssignDefaultObjects(ServerApplication.GetInt(p_objPaymentArrangementKey));
				res = res + RefreshInfoViewer();
			}
			return res;
		}

		/// <summary>
		/// Opens the create applet on the current arrangement key with false as the last argument;
		/// OnClickRearrange passes true. Closing the child reloads the viewer through
		/// OnClosePaymentArrangement.
		/// </summary>
		public Result OnClickEdit()
		{
			Result res = Result.Success;
			if(this.CurrentUser.HasAccess(accId_UpdatePA) == true)
			{
				IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
				if(iPaymentArrangement != null)
				{
					res = res + CallChildApplet(m_CREATEPAYMENTARRANGEMENTAPPLETMoniker, new EventDelegate(OnClosePaymentArrangement), iPaymentArrangement.PaymentArrangementKey, false);
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement in OnClickEdit().");
				}
			}
			return res;
		}

		/// <summary>
		/// Handles a row added in the transaction grid, using only the first added row of the
		/// posted grid state. The steps are: date check, duplicate down-payment check, copy any
		/// down payment onto the arrangement, add the row to the state table, save the table,
		/// rebuild the grid. When a check fails, the table isn't changed, so the rebuilt grid drops
		/// the rejected row. A missing state table or grid value returns success without doing
		/// anything.
		/// </summary>
		public Result OnClickGridAdd()
		{
			Result res = Result.Success;
			if(this.CurrentUser.HasAccess(accId_AddPATrans) == true)
			{
				Object arrTransTable = this.GetStateValue(m_SVArrangementTransactionTable);
				if(arrTransTable != null)
				{
					DataTable dtArrangementTransaction = (DataTable)arrTransTable;
					Object gridPaymentTrans = this.GetControlValueContaining(m_PAYMENTARRANGEMENTTERMSGrid);
					if(gridPaymentTrans != null)
					{
						GridState gridState = (GridState)gridPaymentTrans;
						Boolean bProceed = NullDefault.BoolDefault;
						// ValidateTransactionDate shows its own message when it rejects the date,
						// so this handler only has to stop on bProceed.
						res = res + ValidateTransactionDate(Convert.ToDateTime(gridState.AddedRows[0].Cells["gcTransactionDate"].Value) , out bProceed);
						if(res.IsSuccess == true)
						{
							if(bProceed == true)
							{
								// An added row has no key yet, so the default int goes in place of
								// one. ValidateDownPayment compares by key only for keys above 1;
								// otherwise any other non-deleted down payment rejects the row.
								res = res + ValidateDownPayment(Converter.CastToString(gridState.AddedRows[0].Cells["gcTransactionType"].Value) , NullDefault.IntDefault , dtArrangementTransaction , out bProceed);
							}
						}
						if(res.IsSuccess == true)
						{
							if(bProceed == true)
							{
								// A down-payment row also sets the arrangement's down-payment
								// amount and due date in memory. OnSaveArrangementReview copies
								// them from there.
								res = res + UpdatePaymentArrangement(Converter.CastToString(gridState.AddedRows[0].Cells["gcTransactionType"].Value) 
									, (decimal)gridState.AddedRows[0].Cells["gcAmount"].Value , Convert.ToDateTime(gridState.AddedRows[0].Cells["gcTransactionDate"].Value));
								if(res.IsSuccess == true)
								{
									// The row goes into the table only after the arrangement
									// update succeeded, so the table and the down-payment fields
									// change together.
									res = res + AddArrangementTransactionDataTable(dtArrangementTransaction , gridState.AddedRows[0]);
								}
							}
						}
						if(res.IsSuccess == true)
						{
							if(bProceed == true)
							{
								// Saving back lets the next postback and the save step see the new
								// row; until OnSaveArrangementReview runs, this state table is the
								// only place the pending edits live.
								this.SaveStateValue(m_SVArrangementTransactionTable , dtArrangementTransaction);
							}
						}
						if(res.IsSuccess == true)
						{
							// Runs even when validation rejected the row, so the grid always
							// matches the stored table after the handler.
							res = res + RefreshTransactionGrid();
						}
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Same flow as OnClickGridAdd but for the first updated row. It passes that row's own key,
		/// so the row's existing down payment isn't counted as a duplicate of itself.
		/// </summary>
		public Result OnClickGridEdit()
		{
			Result res = Result.Success;
			if(this.CurrentUser.HasAccess(accId_EditPATrans) == true)
			{
				Object arrTransTable = this.GetStateValue(m_SVArrangementTransactionTable);
				if(arrTransTable != null)
				{
					DataTable dtArrangementTransaction = (DataTable)arrTransTable;
					Object gridPaymentTrans = this.GetControlValueContaining(m_PAYMENTARRANGEMENTTERMSGrid);
					if(gridPaymentTrans != null)
					{
						GridState gridState = (GridState)gridPaymentTrans;
						Boolean bProceed = NullDefault.BoolDefault;
						res = res + ValidateTransactionDate(Convert.ToDateTime(gridState.UpdatedRows[0].Cells["gcTransactionDate"].Value) , out bProceed);
						if(res.IsSuccess == true)
						{
							if(bProceed == true)
							{
								res = res + ValidateDownPayment(Converter.CastToString(gridState.UpdatedRows[0].Cells["gcTransactionType"].Value) 
									, Converter.CastToInt(gridState.UpdatedRows[0].Cells["gcArrangementTransactionKey"].Value) , dtArrangementTransaction , out bProceed);
							}
						}
						if(res.IsSuccess == true)
						{
							if(bProceed == true)
							{
								res = res + UpdatePaymentArrangement(Converter.CastToString(gridState.UpdatedRows[0].Cells["gcTransactionType"].Value)
									, (decimal)gridState.UpdatedRows[0].Cells["gcAmount"].Value , Convert.ToDateTime(gridState.UpdatedRows[0].Cells["gcTransactionDate"].Value));
								if(res.IsSuccess == true)
								{
									// Updates the matching table row by key; rows added in this
									// session stay ADD, others become UPDATE.
									res = res + UpdateArrangementTransactionDataTable(dtArrangementTransaction , gridState.UpdatedRows[0]);
								}
							}
						}
						if(res.IsSuccess == true)
						{
							if(bProceed == true)
							{
								this.SaveStateValue(m_SVArrangementTransactionTable , dtArrangementTransaction);
							}
						}
						if(res.IsSuccess == true)
						{
							res = res + RefreshTransactionGrid();
						}
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Deletes the first key in the posted deleted list. A row added in this session is removed
		/// outright, since it was never saved. A row whose gcPayKey is above 1 is kept and a
		/// message is shown. Any other row is marked DELETE, so the save step still receives it
		/// while the grid and the totals skip it.
		/// </summary>
		public Result OnClickGridDelete()
		{
			Result res = Result.Success;
			if(this.CurrentUser.HasAccess(accId_DeletePATrans) == true)
			{
				Object arrTransTable = this.GetStateValue(m_SVArrangementTransactionTable);
				if(arrTransTable != null)
				{
					DataTable dtArrangementTransaction = (DataTable)arrTransTable;
					Object gridPaymentTrans = this.GetControlValueContaining(m_PAYMENTARRANGEMENTTERMSGrid);
					if(gridPaymentTrans != null)
					{
						GridState gridState = (GridState)gridPaymentTrans;
						// Rows.Find needs the primary key set in CreateTransactionDataTableSchema;
						// the key is read from the deleted-keys list at the default-int index.
						DataRow drInDeleteRow = dtArrangementTransaction.Rows.Find(Converter.CastToInt(gridState.DeletedKeys[NullDefault.IntDefault]));
						drInDeleteRow.BeginEdit();
						//delete the row if it was just added
						if(Converter.CastToString(drInDeleteRow["gcRowState"]) == Converter.CastToString(Mode.ADD))
						{
							// Delete only marks the row; the AcceptChanges call below removes it
							// from the table for good.
							drInDeleteRow.Delete();
						}
						//cannot delete rows that have been allocated to a payment		
						else if(Converter.CastToInt(drInDeleteRow["gcPayKey"]) > 1)
						{
							res = res + DisplayMessage(m_INVALIDDELETE);
						}
						else
						{
							drInDeleteRow["gcRowState"] = Converter.CastToString(Mode.DELETE);
						}
						// Commits the edit begun above and physically removes a row passed to
						// Delete, so the saved table never holds rows in the DataRow Deleted
						// state.
						dtArrangementTransaction.AcceptChanges();
						this.SaveStateValue(m_SVArrangementTransactionTable , dtArrangementTransaction);
					}
				}
				if(res.IsSuccess == true)
				{
					// Runs whether or not a row was found or removed; if the table is missing from
					// state, RefreshTransactionGrid adds a critical Result.
					res = res + RefreshTransactionGrid();
				}
			}

			return res;
		}

		/// <summary>
		/// Opens the same create applet as OnClickEdit, with true as the last argument; closing it
		/// reloads the viewer.
		/// </summary>
		public Result OnClickRearrange()
		{
			Result res = Result.Success;
			if(this.CurrentUser.HasAccess(accId_RearrangePA) == true)
			{
				IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
				if(iPaymentArrangement != null)
				{
					res = res + CallChildApplet(m_CREATEPAYMENTARRANGEMENTAPPLETMoniker, new EventDelegate(OnClosePaymentArrangement), iPaymentArrangement.PaymentArrangementKey , true);
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement in OnClickRearrange().");
				}
			}
			return res;
		}

		/// <summary>
		/// Asks a yes/no question using the localized Record text, and only if that text isn't
		/// empty. The answer arrives in OnCloseRecord.
		/// </summary>
		public Result OnClickRecord()
		{
			Result res = Result.Success;
			if(this.CurrentUser.HasAccess(accId_RecordPA) == true)
			{
				String sRecordMsg = NullDefault.StringDefault;
				res = res + GetMessage(m_RECORD , out sRecordMsg);
				if(res.IsSuccess == true && sRecordMsg.Length > 0)
				{
					res = res + OpenMessageBox(sRecordMsg, new EventDelegate(OnCloseRecord), CmdShowMessageBox.MessageBoxButton.YesNo);
				}
			}
			return res;
		}

		/// <summary>
		/// Opens the transaction-type picker with no key and no access check; the chosen type comes
		/// back through OnCloseTransactionType.
		/// </summary>
		public Result OnClickType()
		{
			Result res = Result.Success;
			res = res + CallChildApplet(m_PAYMENTARRANGEMENTTRANSACTIONTYPEAPPLETMoniker, new EventDelegate(OnCloseTransactionType), null, true);
			return res;
		}

		/// <summary>
		/// Opens the unarrange confirmation only when the arrangement component exists; the reason
		/// and the status change are handled in OnCloseUnarrange.
		/// </summary>
		public Result OnClickUnarrange()
		{
			Result res = Result.Success;
			if(this.CurrentUser.HasAccess(accId_UnarrangePA) == true)
			{
				IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
				if(iPaymentArrangement != null)
				{
					res = res + CallChildApplet(m_PAYMENTARRANGEMENTUNARRANGECONFIRMATIONAPPLETMoniker, new EventDelegate(OnCloseUnarrange), null, true);
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement in OnClickUnarrange().");
				}
			}
			return res;
		}

		/// <summary>
		/// Callback for the create applet: ignores its arguments and reloads and re-renders the
		/// whole viewer.
		/// </summary>
		public Result OnClosePaymentArrangement(params object[] p_objParams)
		{
			Result res = Result.Success;
			res = res + RefreshInfoViewer();
			return res;
		}
	
		/// <summary>
		/// Records the arrangement only when the first answer, upper-cased, is "YES". The localized
		/// Recorded text goes to Record, a success message follows, and then the view is reloaded.
		/// Any other answer, or no answer, does nothing.
		/// </summary>
		public Result OnCloseRecord(params object[] keys)
		{
			Result res = Result.Success;

			if(keys.Length > 0 
				&& keys[0].ToString().ToUpper().Equals("YES"))
			{
				IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
				if(iPaymentArrangement != null)
				{
					String sRecordedMsg = NullDefault.StringDefault;
					res = res + GetMessage(m_RECORDED , out sRecordedMsg);
					
					res = res + iPaymentArrangement.Record(sRecordedMsg);
					
					if(res.IsSuccess == true)
					{
						res = res + DisplayMessage(m_RECORDSUCCESS);
					}

					if(res.IsSuccess == true)
					{
						res = res + RefreshInfoViewer();
					}
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement in OnCloseRecord().");
				}
			}

			return res;
		}

		/// <summary>
		/// Writes the type chosen in the picker into the grid row being edited. The first '!'
		/// segment of SourceID names the source. When that segment contains underscores, the
		/// underscore piece at the index equal to the number of '!' segments is compared with the
		/// grid ID: with two segments, piece 2 is compared. Otherwise the whole segment must equal
		/// the grid ID. An empty argument list does nothing.
		/// </summary>
		public Result OnCloseTransactionType(params object[] p_objParams)
		{
			Result res = Result.Success;
			if(p_objParams.Length > 0)
			{				
				String[] arrSourceIds = VContext.SourceID.Split(Convert.ToChar("!"));
				if(res.IsSuccess == true)
				{
					if(arrSourceIds[0].Split(Convert.ToChar("_")).Length > 1)
					{
						if(arrSourceIds[NullDefault.IntDefault].Split(Convert.ToChar("_"))[arrSourceIds.Length].Equals(m_PAYMENTARRANGEMENTTERMSGrid) == true)
						{
							// The whole first segment is passed as the grid ID, and
							// SetTransactionType looks for it as a key among the posted control
							// values.
							res = res + SetTransactionType(Converter.CastToString(p_objParams[0]) 
								, arrSourceIds[NullDefault.IntDefault] , "gcTransactionType");
						}
					}
					else
					{
						if(arrSourceIds[NullDefault.IntDefault].Equals(m_PAYMENTARRANGEMENTTERMSGrid) == true)
						{
							res = res + SetTransactionType(Converter.CastToString(p_objParams[0]) 
								, arrSourceIds[NullDefault.IntDefault] , "gcTransactionType");
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Treats any non-empty argument list as a confirmation, with the first argument as the
		/// reason text. It marks the arrangement Unarranged and builds a closed history entry:
		/// previous status is the latest recorded one, the date is today at midnight, the changer
		/// is the current employee, and it points to this arrangement both as its arrangement and
		/// as its historic arrangement. UpdateArrangementStatus then stores it, and the view
		/// reloads.
		/// </summary>
		public Result OnCloseUnarrange(params object[] p_objParams)
		{
			Result res = Result.Success;
			if(p_objParams.Length > 0)
			{
				IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
				if(iPaymentArrangement != null)
				{
					// The status changes on the in-memory component before the history entry is
					// built. If a later step fails, the component keeps Unarranged until the next
					// reload.
					iPaymentArrangement.ArrangementStatus = ArrangementStatus.Unarranged;
					IArrangementStatusHistory iArrangementStatusHistory = ServerApplication.NewComponent(m_ARRANGEMENTSTATUSHISTORYMoniker, this.CurrentUser) as IArrangementStatusHistory;
					if(iArrangementStatusHistory != null)
					{
						ArrangementStatus eArrangementStatus = ArrangementStatus.Current;
						// Reads the arrangement's own history collection, not the one held in
						// CompList. With no entries, Current is taken as the previous status.
						res = res + this.GetLatestArrangementHistoryStatus(iPaymentArrangement.ArrangementStatusHistories , out eArrangementStatus);
						if(res.IsSuccess == true)
						{
							iArrangementStatusHistory.Status = ArrangementStatus.Unarranged;
							iArrangementStatusHistory.PreviousStatus = eArrangementStatus;
							iArrangementStatusHistory.ChangedDateTime = DateTime.Today;
							iArrangementStatusHistory.ChangedBy = this.CurrentUser.Employee;
							iArrangementStatusHistory.isClosed = true;
							//Set Arrangement on Arrangement history
							iArrangementStatusHistory.PaymentArrangement.PaymentArrangementKey = iPaymentArrangement.PaymentArrangementKey;
							iArrangementStatusHistory.HistoricArrangement.PaymentArrangementKey = iPaymentArrangement.PaymentArrangementKey;
							//Set Notes
							iArrangementStatusHistory.Reason = Converter.CastToString(p_objParams[0]);
							//UpdateStatus histories on current arrangement
							res = res + iPaymentArrangement.UpdateArrangementStatus(iArrangementStatusHistory);
						}
						if(res.IsSuccess == true)
						{
							res = res + RefreshInfoViewer();
						}
					}
					else
					{
						res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement Status History in OnCloseUnarrange().");
					}
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement in OnCloseUnarrange().");
				}
			}
			return res;
		}

		/// <summary>
		/// Saves the grid edits. It sums gcAmount over rows not marked DELETE. An empty table, or
		/// one with only deleted rows, gives DBNull and nothing is saved. The sum must match the
		/// balances checked in ValidateTotalTransactionAmount. It then becomes the arranged total,
		/// and the whole table, deleted rows and row states included, goes to
		/// ManageArrangementTransaction before the view reloads.
		/// </summary>
		public Result OnSaveArrangementReview()
		{
			Result res = Result.Success;
			DataTable dtArrangementTransaction = (DataTable)this.GetStateValue(m_SVArrangementTransactionTable);
			decimal dTotalTransactionAmount = NullDefault.DecimalDefault;
			if(dtArrangementTransaction != null)
			{
				// DataTable.Compute with a filter expression; gcAmount is a Decimal column, so the
				// sum is a decimal. Example: rows of 100 (NONE), 50 (ADD) and 30 (DELETE) give
				// 150.
				object objTotal = dtArrangementTransaction.Compute("Sum(gcAmount)", "gcRowState <> 'DELETE'");
				if(objTotal != null && objTotal != DBNull.Value)
				{
					dTotalTransactionAmount = (decimal)objTotal;

					IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
					if(iPaymentArrangement != null)
					{
						Boolean bProceed = NullDefault.BoolDefault;
						res = res + ValidateTotalTransactionAmount(iPaymentArrangement, dTotalTransactionAmount, out bProceed);
						// A mismatch has already shown its message inside the validator, so a
						// false bProceed ends the save with a successful Result.
						if(bProceed == true)
						{
							iPaymentArrangement.ArrangedTotalAmount = dTotalTransactionAmount;

							//Create ArrangementTransaction
							IArrangementTransaction iArrangementTransaction = this.NewComponent(m_ARRANGEMENTTRANSACTIONMoniker) as IArrangementTransaction;
							if(iArrangementTransaction != null)
							{
								// After CopyFrom, the down payment and arranged total are assigned
								// again, taking the values the grid handlers and the line above
								// set in memory.
								iArrangementTransaction.PaymentArrangement.CopyFrom(iPaymentArrangement);
								iArrangementTransaction.PaymentArrangement.DownPaymentAmount = iPaymentArrangement.DownPaymentAmount;
								iArrangementTransaction.PaymentArrangement.DownPaymentDueDateTime = iPaymentArrangement.DownPaymentDueDateTime;
								iArrangementTransaction.PaymentArrangement.ArrangedTotalAmount = iPaymentArrangement.ArrangedTotalAmount;

								res = res + iArrangementTransaction.ManageArrangementTransaction(dtArrangementTransaction);
								if(res.IsSuccess == true)
								{
									res = res + RefreshInfoViewer();
								}
							}
							else
							{
								res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement Transaction in OnSaveArrangementReview().");
							}
						}
					}
					else
					{
						res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement in OnSaveArrangementReview().");
					}
				}
			}
			return res;
		}

		#region Private Methods

		/// <summary>
		/// Turns a posted grid row into a table row with state ADD. The date is written as
		/// short-date text, which the DateTime column converts back. The amount goes through
		/// CastToDouble into the Decimal column. AcceptChanges keeps DataRow states at Unchanged,
		/// because gcRowState, not ADO.NET state, tracks the edit.
		/// </summary>
		private Result AddArrangementTransactionDataTable(DataTable p_dtArrangementTransaction, GridState.GridRow p_gsArrangementTransaction)
		{
			Result res = Result.Success;
			DataRow dr = p_dtArrangementTransaction.NewRow();
			// The new key is one more than the largest existing key, for example 7 when the
			// highest is 6, or 2 when the table is empty.
			DataRow[] drMax = p_dtArrangementTransaction.Select("gcArrangementTransactionKey = Max(gcArrangementTransactionKey)");
			if(drMax.Length > 0)
			{
				dr["gcArrangementTransactionKey"] = Converter.CastToInt(drMax[0]["gcArrangementTransactionKey"]) + 1;
			}
			else
			{
				dr["gcArrangementTransactionKey"] = 2;
			}
			dr["gcTransactionType"] = p_gsArrangementTransaction.Cells["gcTransactionType"].Value;
			dr["gcTransactionDate"] = Convert.ToDateTime(p_gsArrangementTransaction.Cells["gcTransactionDate"].Value).ToShortDateString();
			dr["gcAmount"] = Converter.CastToDouble(p_gsArrangementTransaction.Cells["gcAmount"].Value);
			dr["gcRowState"] = Mode.ADD;
			p_dtArrangementTransaction.Rows.Add(dr);
			p_dtArrangementTransaction.AcceptChanges();
			return res;
		}

		/// <summary>
		/// Points the components at one arrangement key without loading them. The arrangement gets
		/// the key, and both collections get it as their PaymentArrangement filter.
		/// LoadDefaultObjects does the loading later.
		/// </summary>
		private Result AssignDefaultObjects(Int32 p_iPaymentArrangementKey)
		{
			Result res = Result.Success;

			IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
			if(iPaymentArrangement != null)
			{
				iPaymentArrangement.PaymentArrangementKey = p_iPaymentArrangementKey;
			}
			else
			{
				res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement in LoadDefaultObjects().");
			}
			
			if(res.IsSuccess == true)
			{
				IArrangementTransactionCollection iArrangementTransactionCollection = this.CompList.GetByID(m_ARRANGEMENTTRANSACTIONS) as IArrangementTransactionCollection;
				if(iArrangementTransactionCollection != null)
				{
					iArrangementTransactionCollection.PaymentArrangement = p_iPaymentArrangementKey;
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement Transactions in LoadDefaultObjects().");
				}
			}

			if(res.IsSuccess == true)
			{
				IArrangementStatusHistoryCollection iArrangementStatusHistoryCollection = this.CompList.GetByID(m_ARRANGEMENTSTATUSHISTORYS) as IArrangementStatusHistoryCollection;
				if(iArrangementStatusHistoryCollection != null)
				{
					iArrangementStatusHistoryCollection.PaymentArrangement = p_iPaymentArrangementKey;
					// Ascending key order makes the oldest entry come first, which
					// DisplayStatusHistory relies on when it leaves the first row's previous
					// status blank.
					iArrangementStatusHistoryCollection.SetOrderBy("ArrangementStatusHistoryKey", OrderByDirection.Ascending);
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement Status History in LoadDefaultObjects().");
				}
			}
			return res;
		}

		/// <summary>
		/// Adds one bullet: a 400-wide single-slot text template, then a label placed inside it,
		/// then the parent is reset to the group area so the next template becomes a sibling and
		/// not a child.
		/// </summary>
		private Result AddTermsTextTemplate(DynamicGUI p_objDynamicGui , String p_sTextTemplatetId , String p_sLabelId , String p_sLabelText , String p_sGroupAreaId)
		{
			Result res = Result.Success;
			res = res + p_objDynamicGui.AddTextTemplate(p_sTextTemplatetId, "{0}", 400, true);
			p_objDynamicGui.SetParent(p_sTextTemplatetId);
			res = res + p_objDynamicGui.AddLabel(p_sLabelId, p_sLabelText);
			p_objDynamicGui.SetParent(p_sGroupAreaId);
			
			return res;
		}

		/// <summary>
		/// Binds transaction rows to the grid in one of two ways. On a full render it finds the
		/// Grid control, fills it, colours some balances red, and decides whether the grid may be
		/// edited. On a postback it only adds the rows to the posted GridState found under the
		/// decorated grid ID.
		/// </summary>
		private Result BindArrangementTransaction(DataTable p_dtArrangementTransaction , Boolean p_bInitialLoad)
		{
			Result res = Result.Success;
			if(p_bInitialLoad == true)
			{
				Object gridPaymentTrans = this.FindControl(m_PAYMENTARRANGEMENTTERMSGrid);
				if(gridPaymentTrans != null)
				{
					Grid grid = gridPaymentTrans as Grid;
					res = res + grid.AddData(p_dtArrangementTransaction);
					foreach(DataRow arrangementTransaction in p_dtArrangementTransaction.Rows)
					{
						// gcBalance holds the running total up to that row, so red marks
						// past-dated rows where the running total is still positive. Example: a
						// row dated yesterday with a running total of 25.00 is shown in red.
						if(arrangementTransaction["gcTransactionDate"] != null 
							&& (DateTime)arrangementTransaction["gcTransactionDate"] < DateTime.Today 
							&& arrangementTransaction["gcBalance"] != null &&
							Converter.ConvertToDecimal(arrangementTransaction["gcBalance"]) > 0)
						{
							grid.SetCellForeground(Converter.CastToString(arrangementTransaction["gcArrangementTransactionKey"]), "gcBalance" , Color.Red);
						}
					}
					if(res.IsSuccess == true)
					{
						IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
						if(iPaymentArrangement != null)
						{
							Boolean bAllowAdd = true;
							// A missing flag counts as allowed. Editing is switched off when terms
							// aren't editable, the type is Indefinte, the record is historic
							// (parent key above 1), or the status is Unarranged.
							if(this.GetStateValue(m_SVEditTermEnabled) != null 
								&& (Boolean) this.GetStateValue(m_SVEditTermEnabled) == false)
							{
								bAllowAdd = false;
							}
							else if(iPaymentArrangement.ArrangementType == ArrangementType.Indefinte || iPaymentArrangement.ParentArrangement.PaymentArrangementKey > 1
								|| iPaymentArrangement.ArrangementStatus == ArrangementStatus.Unarranged)
							{
								bAllowAdd = false;
							}

							if(bAllowAdd == false)
							{
								grid.CanEdit = false;
								grid.CanAdd = false;
								grid.CanDelete = false;
								// Saved for SetPageReadOnly, which shows the update-transaction
								// label only when this is true.
								this.SaveStateValue(m_SVApplyTransChgVisible, false);
							}
							else
							{
								this.SaveStateValue(m_SVApplyTransChgVisible, true);
							}
						}
						else
						{
							res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Arrangement Arrangement in BindArrangementTransaction().");
						}
					}
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Critical, "Arrangement Transaction Grid control not found in BindArrangementTransaction().");
				}
			}
			else
			{
				Object gridPaymentTrans = this.GetControlValueContaining(GetDecoratedName(m_PAYMENTARRANGEMENTTERMSGrid));
				if(gridPaymentTrans != null)
				{
					GridState gridState = gridPaymentTrans as GridState;
					res = res + gridState.AddData(p_dtArrangementTransaction);
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Critical, "Arrangement Transaction Grid control not found in BindArrangementTransaction().");
				}
			}
			return res;
		}

		/// <summary>
		/// Columns for the status-history grid. Rows are added as positional object arrays in
		/// DisplayStatusHistory, so the column order here must match those arrays.
		/// </summary>
		private Result CreateHistoricStatusDataTableSchema(DataTable p_dTableHistoryStatus)
		{
			Result res = Result.Success;
			try
			{
				p_dTableHistoryStatus.Columns.Add(new DataColumn("gcStatusHistoryKey", typeof(Int32)));
				p_dTableHistoryStatus.Columns.Add(new DataColumn("gcPreviousStatus", typeof(String)));
				p_dTableHistoryStatus.Columns.Add(new DataColumn("gcStatus", typeof(String)));
				p_dTableHistoryStatus.Columns.Add(new DataColumn("gcDate", typeof(DateTime)));
				p_dTableHistoryStatus.Columns.Add(new DataColumn("gcChangedBy", typeof(String)));
				p_dTableHistoryStatus.Columns.Add(new DataColumn("gcOverride", typeof(Boolean)));
				p_dTableHistoryStatus.Columns.Add(new DataColumn("gcClosed", typeof(Boolean)));
				p_dTableHistoryStatus.Columns.Add(new DataColumn("gcHistoricRecord", typeof(String)));
				p_dTableHistoryStatus.Columns.Add(new DataColumn("gcReason", typeof(String)));
			}
			catch(Exception e)
			{
				res = res + new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Critical , "Could not create schema in CreateHistoricStatusDataTableSchema()" , e);
			}
			return res;
		}

		/// <summary>
		/// Columns for the transaction table and grid. The key column is the primary key, which
		/// Rows.Find in the edit and delete paths needs. The positional arrays in
		/// FillArrangementTransaction and RefreshTransactionGrid follow this order: key, type,
		/// date, amount, pay key, bill key, row state, balance. An exception, such as adding the
		/// columns twice to one table, becomes a critical Result.
		/// </summary>
		private Result CreateTransactionDataTableSchema(DataTable p_dTableTransaction)
		{
			Result res = Result.Success;
			try
			{
				DataColumn dcKey = new DataColumn("gcArrangementTransactionKey", typeof(Int32));
				p_dTableTransaction.Columns.Add(dcKey);
				DataColumn[] dcArrangementTransactionPrimaryKey = new DataColumn[1];
				dcArrangementTransactionPrimaryKey[0] = p_dTableTransaction.Columns["gcArrangementTransactionKey"];
				p_dTableTransaction.PrimaryKey = dcArrangementTransactionPrimaryKey;
				p_dTableTransaction.Columns.Add(new DataColumn("gcTransactionType", typeof(String)));
				p_dTableTransaction.Columns.Add(new DataColumn("gcTransactionDate", typeof(DateTime)));
				p_dTableTransaction.Columns.Add(new DataColumn("gcAmount", typeof(Decimal)));
				p_dTableTransaction.Columns.Add(new DataColumn("gcPayKey", typeof(String)));
				p_dTableTransaction.Columns.Add(new DataColumn("gcBillKey", typeof(String)));
				p_dTableTransaction.Columns.Add(new DataColumn("gcRowState", typeof(String)));
				p_dTableTransaction.Columns.Add(new DataColumn("gcBalance", typeof(Decimal)));
				p_dTableTransaction.AcceptChanges();
			}
			catch(Exception e)
			{
				res = res + new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Critical , "Could not create schema in CreateTransactionDataTableSchema()" , e);
			}
			return res;
		}

		/// <summary>
		/// Shows an information box with no callback. The text is loaded by ID and filled with the
		/// optional arguments through String.Format, under the localized review title. If the text
		/// fails to load or comes back empty, nothing is shown. Example: NewAmount is filled with
		/// the entered total and the expected total.
		/// </summary>
		private Result DisplayMessage(string p_sMsgID, params object[] p_objFiller)
		{
			Result res = Result.Success;
			String sMessage = NullDefault.StringDefault;
			res = res + GetMessage(p_sMsgID, out sMessage);
			if(res.IsSuccess == true && sMessage.Length > 0)
			{
				if(p_objFiller.Length > 0)
				{
					sMessage = String.Format(sMessage, p_objFiller);
				}
				String sTitle = NullDefault.StringDefault;
				res = res + GetMessage(m_PAYMENTARRANGEMENTREVIEWTITLE, out sTitle);
				if(res.IsSuccess == true)
				{
					res = res + OpenMessageBox(sMessage , CmdShowMessageBox.MessageBoxType.Information , sTitle 
						, NullDefault.StringDefault , null , null);
				}
			}

			return res;
		}

		/// <summary>
		/// Fills the status-history grid from the CompList collection in its loaded order. The
		/// historic-record column is blank when the historic arrangement's parent is 1 or is this
		/// arrangement, and shows that parent key otherwise. On a full render the grid control is
		/// filled; on a postback the posted GridState is cleared and refilled, so rows don't pile
		/// up.
		/// </summary>
		private Result DisplayStatusHistory()
		{
			Result res = Result.Success;
			IArrangementStatusHistoryCollection iArrangementStatusHistoryCollection = this.CompList.GetByID(m_ARRANGEMENTSTATUSHISTORYS) as IArrangementStatusHistoryCollection;
			IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
			if(iArrangementStatusHistoryCollection != null && iPaymentArrangement != null)
			{
				DataTable dTableHistoryStatus = new DataTable();
				Int32 iIndex = NullDefault.IntDefault;
				res = res + CreateHistoricStatusDataTableSchema(dTableHistoryStatus);
				foreach(IArrangementStatusHistory arrangementStatusHist in iArrangementStatusHistoryCollection)
				{
					//first row has no previous status
					if(iIndex == NullDefault.IntDefault)
					{
						// The date goes in as short-date text and the DateTime column converts it
						// back.
						dTableHistoryStatus.Rows.Add(new object[] {arrangementStatusHist.ArrangementStatusHistoryKey 
																	  , NullDefault.StringDefault 
																	  , arrangementStatusHist.Status
																	  , arrangementStatusHist.ChangedDateTime.ToShortDateString()
																	  , arrangementStatusHist.ChangedBy.Name
																	  , arrangementStatusHist.isOverride
																	  , arrangementStatusHist.isClosed
																	  , (arrangementStatusHist.HistoricArrangement.HistoricArrangements.ParentArrangement == 1 
																	  || arrangementStatusHist.HistoricArrangement.HistoricArrangements.ParentArrangement == iPaymentArrangement.PaymentArrangementKey)
																	  ? NullDefault.StringDefault
																	  :Converter.CastToString(arrangementStatusHist.HistoricArrangement.HistoricArrangements.ParentArrangement)
																	  , arrangementStatusHist.Reason });
					}
					else
					{
						dTableHistoryStatus.Rows.Add(new object[] {arrangementStatusHist.ArrangementStatusHistoryKey 
																	  , arrangementStatusHist.PreviousStatus 
																	  , arrangementStatusHist.Status
																	  , arrangementStatusHist.ChangedDateTime.ToShortDateString()
																	  , arrangementStatusHist.ChangedBy.Name
																	  , arrangementStatusHist.isOverride
																	  , arrangementStatusHist.isClosed
																	  , (arrangementStatusHist.HistoricArrangement.HistoricArrangements.ParentArrangement == 1 
																	  || arrangementStatusHist.HistoricArrangement.HistoricArrangements.ParentArrangement == iPaymentArrangement.PaymentArrangementKey)
																	  ? NullDefault.StringDefault
																	  :Converter.CastToString(arrangementStatusHist.HistoricArrangement.HistoricArrangements.ParentArrangement)
																	  , arrangementStatusHist.Reason });
					}
					iIndex++;
				}
				if(res.IsSuccess == true)
				{
					Object gridHistoryStatus = this.FindControl(m_HISTORYSTATUSGrid);
					if(gridHistoryStatus != null)
					{
						Grid grid = gridHistoryStatus as Grid;
						res = res + grid.AddData(dTableHistoryStatus);
					}
					else
					{
						Object gridValue = this.GetControlValueContaining(GetDecoratedName(m_HISTORYSTATUSGrid));
						if(gridValue != null)
						{
							GridState gridState = gridValue as GridState;
							res = res + gridState.ClearData();
							res = res + gridState.AddData(dTableHistoryStatus);
						}
						else
						{
							res = res + new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Critical, "GarbageItem Grid control not found in DisplayStatusHistory().");
						}
					}
				}
			}
			else
			{
				res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Arrangement Status History Collection in DisplayStatusHistory().");
			}
			return res;
		}

		/// <summary>
		/// Rebuilds the terms panel. It swaps in the terms control and builds the bullet texts,
		/// then empties the group area and adds an account-number line when the account key is
		/// above 1, followed by one template per non-empty bullet. Index suffixes keep the control
		/// IDs unique. A missing group area skips the rebuild without an error.
		/// </summary>
		private Result DisplayTerms()
		{
			Result res = Result.Success;
			res = res + this.SwapView(m_PAYMENTARRANGEMENTTERMSUserContainer, this.PagePath + m_PAYMENTARRANGEMENTTERMS);
			if(res.IsSuccess == true)
			{
				IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
				if(iPaymentArrangement != null)
				{
					ArrayList arrDetail = new ArrayList();
					res = res + GetGeneratedTerms(iPaymentArrangement , out arrDetail);
					if(res.IsSuccess == true)
					{
						Object objGroupArea = this.FindControl(m_PAYMENTARRANGEMENTTERMSGroupArea);
						if(objGroupArea != null)
						{
							GroupArea groupArea = (GroupArea)objGroupArea;
							// Clearing first stops a refresh from adding a second set of templates
							// with the same IDs.
							groupArea.Controls.Clear();
							DynamicGUI dynamicGui = new DynamicGUI(groupArea);
							if(iPaymentArrangement.Account.AccountKey > 1)
							{
								res = res + AddAccountNumberText(iPaymentArrangement , dynamicGui);
								// AddAccountNumberText leaves its template as the parent, so the
								// parent is reset before the bullets are added.
								dynamicGui.SetParent(m_PAYMENTARRANGEMENTTERMSGroupArea);
							}
							for(Int32 iDisplayIndex=0 ; iDisplayIndex < arrDetail.Count ; iDisplayIndex++)
							{
								if(Converter.CastToString(arrDetail[iDisplayIndex]).Length > 0)
								{
									res = res + AddTermsTextTemplate(dynamicGui , "sTermTemplate" + iDisplayIndex 
										, "sTermID" + iDisplayIndex , Converter.CastToString(arrDetail[iDisplayIndex]) , m_PAYMENTARRANGEMENTTERMSGroupArea);
								}
							}
						}
					}
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Payment Arrangement object not found in InitView().");
				}
			}
			return res;
		}

		/// <summary>
		/// Adds a 300-wide two-slot template holding the localized caption and the account number.
		/// The number label is wired to the OnClickAccountNumberPopup action. The parent is left on
		/// this template, and the caller resets it.
		/// </summary>
		private Result AddAccountNumberText(IPaymentArrangement p_objPaymentArrangement , DynamicGUI p_objDynamicGui)
		{
			Result res = Result.Success;
			String sAccountText = NullDefault.StringDefault;
			res = res + GetMessage("AccountNumber" , out sAccountText);
			if(res.IsSuccess == true)
			{
				res = res + p_objDynamicGui.AddTextTemplate("ttAccountNumberText", "{0} {1}", 300, true);
				if(res.IsSuccess == true)
				{
					p_objDynamicGui.SetParent("ttAccountNumberText");
					res = res + p_objDynamicGui.AddLabel("lblAccountText", sAccountText);
				}
				if(res.IsSuccess == true)
				{
					p_objDynamicGui.SetParent("ttAccountNumberText");
					res = res + p_objDynamicGui.AddLabel("lblAccountNumberText", p_objPaymentArrangement.Account.Number
						, "OnClickAccountNumberPopup" , false);
				}
			}
			return res;
		}

		/// <summary>
		/// Loads transactions by date and turns them into table rows. Consecutive transactions with
		/// the same payment key above 1 merge into one row: it takes the first one's key, type,
		/// date and bill key, with the amounts summed. Other transactions get one row each, with a
		/// key of 1 shown blank. gcBalance is the running total. Example: A 100 (no payment), B -40
		/// and C -10 (payment 7), D 50 gives rows of 100/100, -50/50 and 50/100. The output flag is
		/// set if any transaction is of type Bill or Payment.
		/// </summary>
		private Result FillArrangementTransaction(DataTable p_dtArrangementTransaction, out Boolean p_bBillOrPaymentTransactionType)
		{
			Result res = Result.Success;
			p_bBillOrPaymentTransactionType = NullDefault.BoolDefault;
			Decimal dTotalSum = NullDefault.DecimalDefault;
			IArrangementTransactionCollection iArrangementTransactionCollection = this.CompList.GetByID(m_ARRANGEMENTTRANSACTIONS) as IArrangementTransactionCollection;
			if(iArrangementTransactionCollection != null)
			{
				// Date order makes the running total build up in time and puts transactions for
				// one payment next to each other, which the merge needs.
				res = iArrangementTransactionCollection.SetOrderBy("TransactionDateTime" , OrderByDirection.Ascending);
				res = res + iArrangementTransactionCollection.Load();
				if(res.IsSuccess == true)
				{
					IArrangementTransaction arrangementTransactionPayment = null;
					decimal dAmount = NullDefault.DecimalDefault;
					foreach(IArrangementTransaction arrTrans in iArrangementTransactionCollection)
					{
						if(arrTrans.TransactionType == ArrangementTransactionType.Bill
							||arrTrans.TransactionType == ArrangementTransactionType.Payment)
						{
							p_bBillOrPaymentTransactionType = true;
						}

						Decimal dTransAmount = arrTrans.TransactionAmount;
						if(arrangementTransactionPayment != null)
						{
							if(arrangementTransactionPayment.Payment.PaymentKey == arrTrans.Payment.PaymentKey)
							{
								dAmount = dAmount + dTransAmount;
								dTotalSum = dTotalSum + dTransAmount;
								// The amount has already been added to the running total here, so
								// continue skips the later addition.
								continue;
							}
							else
							{
								// A different transaction arrived, so the pending payment group is
								// written out with the total as it stood before this transaction.
								p_dtArrangementTransaction.Rows.Add(new Object[] {arrangementTransactionPayment.ArrangementTransactionKey 
									, Converter.CastToString(arrangementTransactionPayment.TransactionType)
									, arrangementTransactionPayment.TransactionDateTime.ToShortDateString()
									, dAmount
									, arrangementTransactionPayment.Payment.PaymentKey
									, arrangementTransactionPayment.Bill.BillKey
									, Mode.NONE
									, dTotalSum});
								arrangementTransactionPayment = null;
								dAmount = NullDefault.DecimalDefault;
							}
						}
						
						dTotalSum = dTotalSum + dTransAmount;
						if(arrTrans.Payment.PaymentKey > 1)
						{
							arrangementTransactionPayment = arrTrans;
							dAmount = dAmount + dTransAmount;
						}
						else
						{
							p_dtArrangementTransaction.Rows.Add(new Object[] {arrTrans.ArrangementTransactionKey, Converter.CastToString(arrTrans.TransactionType)
									, arrTrans.TransactionDateTime.ToShortDateString()
									, arrTrans.TransactionAmount
									, arrTrans.Payment.PaymentKey == 1 ? NullDefault.StringDefault : Converter.CastToString(arrTrans.Payment.PaymentKey)
									, arrTrans.Bill.BillKey == 1 ? NullDefault.StringDefault : Converter.CastToString(arrTrans.Bill.BillKey)
									, Mode.NONE
									, dTotalSum});
						}
					}
					// Writes out a payment group still open after the last transaction.
					if(arrangementTransactionPayment != null)
					{
						p_dtArrangementTransaction.Rows.Add(new Object[] {arrangementTransactionPayment.ArrangementTransactionKey 
							, Converter.CastToString(arrangementTransactionPayment.TransactionType)
							, arrangementTransactionPayment.TransactionDateTime.ToShortDateString()
							, dAmount
							, arrangementTransactionPayment.Payment.PaymentKey
							, arrangementTransactionPayment.Bill.BillKey
							, Mode.NONE
							, dTotalSum});
					}
				}
			}
			else
			{
				res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Arrangement Transaction Collection in FillArrangementTransaction().");
			}
			
			if(res.IsSuccess == true)
			{
				// Replaces the state table, so a full render throws away grid edits that were
				// never saved.
				this.SaveStateValue(m_SVArrangementTransactionTable , p_dtArrangementTransaction);
			}

			return res;
		}

		/// <summary>
		/// Builds the ordered bullet texts for the terms panel from localized messages and
		/// arrangement fields. sDetail carries over between steps, so when a message text is empty,
		/// steps 3, 4, 5, 6 and 10 add the text built by an earlier step again. GetDaysBehind and
		/// GetArrangePayments fill values through ref parameters.
		/// </summary>
		private Result GetGeneratedTerms(IPaymentArrangement p_objPaymentArrangement, out ArrayList p_arrCurrentBullets)
		{
			Result res = Result.Success;
			p_arrCurrentBullets = new ArrayList();
			String sDetail = NullDefault.StringDefault;
			String sMsg = NullDefault.StringDefault;
			
			//1 if the record is for historic purpose then put the historic detail on the page
			if(p_objPaymentArrangement.ParentArrangement.PaymentArrangementKey > 1)
			{
				res = res + GetMessage(m_HISTORICRECORD , out sMsg);
				if(sMsg.Length > 0)
				{
					sDetail = String.Format(sMsg , p_objPaymentArrangement.AddedDateTime.ToShortDateString() , p_objPaymentArrangement.ArrangedBy.Name);
					p_arrCurrentBullets.Add(sDetail);
				}
			}
			
			//2
			Int32 iDaysBehind = NullDefault.IntDefault;
			res = res + p_objPaymentArrangement.GetDaysBehind(ref iDaysBehind);
			// Zero days behind uses the plain current text; otherwise the count fills the behind
			// text. For example, 12 days behind formats 12 into it.
			if(iDaysBehind == 0)
			{
				res = res + GetMessage(m_CURRENTARRANGEMENT , out sMsg);
				sDetail = sMsg;
			}
			else
			{
				res = res + GetMessage(m_ARRANGEMENTISBEHIND , out sMsg);
				sDetail = String.Format(sMsg , iDaysBehind);
			}
			if(sMsg.Length > 0)
			{
				p_arrCurrentBullets.Add(sDetail);
			}
			
			//3
			if(res.IsSuccess == true)
			{
				res = res + GetMessage(m_ARRANGEMENTSTATUS , out sMsg);
			}
			if(res.IsSuccess == true)
			{
				if(sMsg.Length > 0)
				{
					// The status enum is appended through string concatenation, so its member name
					// appears in the text.
					sDetail = sMsg + p_objPaymentArrangement.ArrangementStatus;
				}
				p_arrCurrentBullets.Add(sDetail);
			}
			
			//4
			res = res + GetMessage(m_ARRANGEDBY , out sMsg);
			if(res.IsSuccess == true)
			{
				if(sMsg.Length > 0)
				{
					sDetail = String.Format(sMsg , p_objPaymentArrangement.ArrangedDateTime.ToShortDateString() , p_objPaymentArrangement.ArrangedBy.Name);
				}
				p_arrCurrentBullets.Add(sDetail);
			}

			//5 if the template is not defaulted than put the template detail on the page
			if(p_objPaymentArrangement.ArrangementTemplate.ArrangementTemplateKey > 1)
			{
				res = res + GetMessage(m_USINGTEMPLATE , out sMsg);
				if(res.IsSuccess == true)
				{
					if(sMsg.Length > 0)
					{
						sDetail = sMsg + p_objPaymentArrangement.ArrangementTemplate.ID;
					}
					p_arrCurrentBullets.Add(sDetail);
				}
			}

			//6
			if(res.IsSuccess == true && p_objPaymentArrangement.Guarantor.IdentityKey > 1)
			{
				res = res + GetMessage(m_GUARANTORINFO , out sMsg);
				if(res.IsSuccess == true)
				{
					if(sMsg.Length > 0)
					{
						sDetail = sMsg + " " + p_objPaymentArrangement.Guarantor.FirstName + " " + p_objPaymentArrangement.Guarantor.LastName;
					}
					p_arrCurrentBullets.Add(sDetail);
				}
			}
			
			//7bill types
			if(p_objPaymentArrangement.ArrangementBillTypes.Count > 0)
			{
				String sBillType = NullDefault.StringDefault;
				foreach(IArrangementBillType arrBillType in p_objPaymentArrangement.ArrangementBillTypes)
				{
					if(sBillType.Equals(NullDefault.StringDefault))
					{
						sBillType = arrBillType.BillType.BillType;
					}
					else
					{
						sBillType = sBillType + ", " + arrBillType.BillType.BillType;
					}
				}
				res = res + GetMessage(m_ARRANGEDBILLTYPES , out sMsg);
				if(res.IsSuccess == true && sMsg.Length > 0)
				{
					if(sBillType.Length > NullDefault.IntDefault)
					{
						sDetail = sMsg + sBillType;
					}
					else
					{
						sDetail = sMsg;
					}
					p_arrCurrentBullets.Add(sDetail);
				}
			}
			
			//8
			res = res + GetMessage(m_TOTALARRANGEDAMOUNT , out sMsg);
			if(res.IsSuccess == true && sMsg.Length > 0)
			{
				// "C" formats the total with the current culture's currency format. New-bills text
				// is added when payment isn't oldest-first and not payments-only. Otherwise,
				// current-bill text is added when payment is oldest-first and current bills are
				// included.
				sDetail = sMsg + p_objPaymentArrangement.ArrangedTotalAmount.ToString("C");
				if(p_objPaymentArrangement.isPayOldestFirst == false)
				{
					if (p_objPaymentArrangement.isPaymentsOnly == false)
					{
						res = res + GetMessage (m_NEWBILLS, out sMsg);
						sDetail = sDetail + sMsg;
					}
				}
				else if (p_objPaymentArrangement.isIncludeCurrent == true)
				{
					res = res + GetMessage(m_CURRENTBILL , out sMsg);
					sDetail = sDetail + " " + sMsg;
				}	
				p_arrCurrentBullets.Add(sDetail);
			}
			
			//9
			if(res.IsSuccess == true && p_objPaymentArrangement.DownPaymentAmount > NullDefault.DecimalDefault)
			{
				res = res + GetMessage(m_DOWNPAYMENT , out sMsg);
				if(res.IsSuccess == true)
				{
					if(p_objPaymentArrangement.DownPaymentDueDateTime != NullDefault.DateTimeDefault)
					{
						sDetail = String.Format(sMsg , p_objPaymentArrangement.DownPaymentAmount.ToString("C")
							, p_objPaymentArrangement.DownPaymentDueDateTime.ToShortDateString());
					}
					else
					{
						sDetail = String.Format(sMsg , p_objPaymentArrangement.DownPaymentAmount.ToString("C")
							, NullDefault.StringDefault);
					}
					p_arrCurrentBullets.Add(sDetail);
				}
			}
			
			//10 
			if(res.IsSuccess == true)
			{
				if(p_objPaymentArrangement.ArrangementType == ArrangementType.PromiseDate)
				{
					res = res + GetMessage(m_PROMISEDATETERMS , out sMsg);
					if(res.IsSuccess == true)
					{
						// A promise-date arrangement shows the total less the down payment: a
						// total of 500 with a 100 down payment shows 400, with the start date.
						sDetail = String.Format(sMsg , (p_objPaymentArrangement.ArrangedTotalAmount - p_objPaymentArrangement.DownPaymentAmount).ToString("C") , p_objPaymentArrangement.StartDateTime.ToShortDateString());
					}
				}
				else if(p_objPaymentArrangement.ArrangementType == ArrangementType.FirstPayment 
					|| p_objPaymentArrangement.ArrangementType == ArrangementType.Definite)
				{
					Decimal dEachPayment = NullDefault.DecimalDefault;
					Decimal dLastPayment = NullDefault.DecimalDefault;
					DateTime dttmPaymentDate = NullDefault.DateTimeDefault;
					DateTime dttmLastPaymentDate = NullDefault.DateTimeDefault;
					Int32 iPaymentsCount = NullDefault.IntDefault;
					res = res + p_objPaymentArrangement.GetArrangePayments(ref dEachPayment , ref dLastPayment , ref iPaymentsCount 
						, ref dttmPaymentDate , ref dttmLastPaymentDate);
					if(res.IsSuccess == true)
					{
						res = res + GetMessage(m_NUMBEROFPAYMENTSTERMS , out sMsg);
						if(res.IsSuccess == true)
						{
							// When the last payment differs from the others, the count excludes it
							// and a last-payment text is added. Example: 5 payments of 100 with a
							// last of 80 shows 4 payments of 100, then the 80.
							if(dLastPayment != dEachPayment)
							{
								String sLastPayment = NullDefault.StringDefault;
								res = res + GetMessage(m_LASTPAYMENT , out sLastPayment);
								sLastPayment = String.Format(sLastPayment , dLastPayment.ToString("C"));
								if(res.IsSuccess == true)
								{
									sDetail = String.Format(sMsg , iPaymentsCount - 1 , p_objPaymentArrangement.Frequency
													 , dEachPayment.ToString("C") + " " + sLastPayment);
								}
							}
							else
							{
								sDetail = String.Format(sMsg , iPaymentsCount , p_objPaymentArrangement.Frequency
												 , dLastPayment.ToString("C"));
							}
						}
					}
				}
				else if(p_objPaymentArrangement.ArrangementType == ArrangementType.Indefinte)
				{
					res = res + GetMessage(m_FIXEDPAYMENTTERMS , out sMsg);
					if(res.IsSuccess == true)
					{
						sDetail = String.Format(sMsg , p_objPaymentArrangement.Frequency
							, p_objPaymentArrangement.ArrangedPaymentAmount.ToString("C"));
					}
				}
			}
			// Added whatever the type, so a type matching no branch adds the detail from an
			// earlier step.
			p_arrCurrentBullets.Add(sDetail);
			
			//11
			if(res.IsSuccess == true)
			{
				res = res + GetMessage(m_FIRSTPAYMENTDUE , out sMsg);
			}
			if(res.IsSuccess == true)
			{
				if(p_objPaymentArrangement.StartDateTime != NullDefault.DateTimeDefault)
				{
					sDetail = String.Format(sMsg , p_objPaymentArrangement.StartDateTime.ToShortDateString());
				}
				else
				{
					sDetail = String.Format(sMsg , NullDefault.StringDefault);
				}
				p_arrCurrentBullets.Add(sDetail);
			}

			//12
			if(res.IsSuccess == true)
			{
				// At most one modified notice is added: the loop stops at the first transaction
				// whose LastModifiedDateTime is later than the default date.
				foreach(IArrangementTransaction arrTrans in p_objPaymentArrangement.ArrangementTransactions)
				{
					if(arrTrans.LastModifiedDateTime > NullDefault.DateTimeDefault)
					{
						res = res + GetMessage(m_MODIFIEDARRANGEMENTTRANSACTION , out sMsg);
						if(res.IsSuccess == true)
						{
							p_arrCurrentBullets.Add(sMsg);
							break;
						}
					}
				}
			}

			//13
			if(res.IsSuccess == true && (Boolean) this.GetStateValue(m_SVEditTermEnabled) == false)
			{
				// Reached when RenderPageControls saved the edit flag as false before calling
				// DisplayTerms.
				res = res + GetMessage(m_TERMSNOTEDITABLE , out sMsg);
				sDetail = sMsg;
				p_arrCurrentBullets.Add(sDetail);
			}
			return res;
		}

		/// <summary>
		/// Returns the status of the most recently added history entry. With none, it stays Current.
		/// </summary>
		private Result GetLatestArrangementHistoryStatus(IArrangementStatusHistoryCollection p_objArrangementStatusHistory , out ArrangementStatus p_eArrangementStatus)
		{
			Result res = Result.Success;
			p_eArrangementStatus = ArrangementStatus.Current;
			if(p_objArrangementStatusHistory.Count >= 1)
			{
				// Re-sorts the passed collection newest first and reloads it, so the first entry
				// is the latest status; an empty collection skips the reload.
				res = res + p_objArrangementStatusHistory.SetOrderBy("AddedDateTime" , OrderByDirection.Descending);
				if (res.IsSuccess == true)
				{
					res = res + p_objArrangementStatusHistory.Load();
				}
				if(res.IsSuccess == true)
				{
					foreach(IArrangementStatusHistory arrangementStatusHist in p_objArrangementStatusHistory)
					{
						p_eArrangementStatus = arrangementStatusHist.Status;
						break;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Loads a localized string for this applet. sMsg starts at the default string, and an
		/// empty ID skips the load, so callers can test Length after any outcome.
		/// </summary>
		private Result GetMessage(String p_sMsgID, out String sMsg)
		{
			Result res = Result.Success;
			sMsg = NullDefault.StringDefault;
			if(p_sMsgID.Length > 0)
			{
				res = res + ServerApplication.Strings.LoadLocalString(ref sMsg, this, p_sMsgID);
			}
			return res;
		}

		/// <summary>
		/// Loads the arrangement by the key set in AssignDefaultObjects, then the two collections
		/// with the filters set there. The first failure stops the remaining loads.
		/// </summary>
		private Result LoadDefaultObjects()
		{
			Result res = Result.Success;
			IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
			if(iPaymentArrangement != null)
			{
				res = res + iPaymentArrangement.LoadByKey();
			}
			else
			{
				res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement in LoadDefaultObjects().");
			}

			if(res.IsSuccess == true)
			{
				IArrangementTransactionCollection iArrangementTransactionCollection = this.CompList.GetByID(m_ARRANGEMENTTRANSACTIONS) as IArrangementTransactionCollection;
				if(iArrangementTransactionCollection != null)
				{
					res = res + iArrangementTransactionCollection.Load();
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement Transactions in LoadDefaultObjects().");
				}
			}

			if(res.IsSuccess == true)
			{
				IArrangementStatusHistoryCollection iArrangementStatusHistoryCollection = this.CompList.GetByID(m_ARRANGEMENTSTATUSHISTORYS) as IArrangementStatusHistoryCollection;
				if(iArrangementStatusHistoryCollection != null)
				{
					res = res + iArrangementStatusHistoryCollection.Load();
				}
				else
				{
					res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement Status History in LoadDefaultObjects().");
				}
			}
			return res;
		}

		/// <summary>
		/// Reloads all three components and re-renders with the initial-load flag set, so the grid
		/// is bound as a control and the edit flags are worked out again.
		/// </summary>
		private Result RefreshInfoViewer()
		{
			Result res = Result.Success;
			res = res + LoadDefaultObjects();
			if(res.IsSuccess == true)
			{
				res = res + RenderPageControls(true);
			}
			return res;
		}

		/// <summary>
		/// Rebuilds the grid from the state table. Rows are copied in date order into a fresh
		/// table, rows marked DELETE are left out, and the running balance is recalculated from
		/// Decimal amounts only. The grid is then bound through the postback path. Example: rows of
		/// 100 NONE, 30 DELETE and 50 ADD show as 100 with balance 100 and 50 with balance 150.
		/// </summary>
		private Result RefreshTransactionGrid()
		{
			Result res = Result.Success;
			Object arrTransTable = this.GetStateValue(m_SVArrangementTransactionTable);
			if(arrTransTable != null)
			{
				DataTable dtArrangementTransaction = (DataTable)arrTransTable;
				DataTable gridTable = new DataTable();
				res = res + CreateTransactionDataTableSchema(gridTable);
				Decimal dTotalSum = NullDefault.DecimalDefault;
				EnumerableRowCollection<DataRow> rc = from c in dtArrangementTransaction.AsEnumerable()
										orderby c.Field<DateTime?>("gcTransactionDate")
										select c;
				foreach(DataRow dr in rc)
				{
					// Only rows whose state is not DELETE are copied to the grid table and counted
					// in the running balance.
					if(Converter.CastToString(dr["gcRowState"]) != Mode.DELETE.ToString())
					{
						if(dr["gcAmount"] != null && dr["gcAmount"] is Decimal)
						{
							dTotalSum = dTotalSum + Converter.ConvertToDecimal(dr["gcAmount"]);
						}
						gridTable.Rows.Add(new Object[] {Converter.CastToInt(dr["gcArrangementTransactionKey"])
							, dr["gcTransactionType"]
							, dr["gcTransactionDate"]
							, dr["gcAmount"]
							, dr["gcPayKey"]
							, dr["gcBillKey"]
							, dr["gcRowState"]
							, dTotalSum});
					}
				}
				if(res.IsSuccess == true)
				{
					res = res + BindArrangementTransaction( gridTable , false );
				}
			}
			else
			{
				res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Arrangement Transaction Datatable not found in RefreshTransactionGrid().");
			}

			return res;
		}

		/// <summary>
		/// Full render, where order matters. It fills the transaction table from the database,
		/// which also saves it to state. It saves the edit-terms flag, which DisplayTerms and the
		/// grid binding read. The grid binding saves the update-transaction flag, and
		/// SetPageReadOnly reads both flags. The status history comes last. Every caller here
		/// passes true.
		/// </summary>
		private Result RenderPageControls(Boolean bInitialLoad)
		{
			Result res = Result.Success;
			if(res.IsSuccess == true)
			{
				DataTable dtArrangementTransaction = new DataTable();

				if(res.IsSuccess == true)
				{
					res = res + CreateTransactionDataTableSchema(dtArrangementTransaction);
				}

				if(res.IsSuccess == true)
				{
					res = res + this.SwapView("uccPaymentArrangementTransactions", this.PagePath + "/PaymentArrangementTransactions.ascx");
				}
				if(res.IsSuccess == true)
				{
					Boolean bBillOrPaymentTransactionType = NullDefault.BoolDefault;
					res = res + FillArrangementTransaction( dtArrangementTransaction , out bBillOrPaymentTransactionType);
					if(res.IsSuccess == true)
					{
						if(bBillOrPaymentTransactionType == true)
						{
							// Any Bill or Payment transaction hides the edit-terms action and
							// turns term editing off for the rest of the render.
							res = res + SetControlAttribute(m_EDITTERMSLabel , "Visible" , false);
							this.SaveStateValue(m_SVEditTermEnabled , false);
						}
						else
						{
							this.SaveStateValue(m_SVEditTermEnabled , true);
						}
					}
				}
				if(res.IsSuccess == true)
				{
					res = res + DisplayTerms();
				}
				if(res.IsSuccess == true)
				{
					res = res + BindArrangementTransaction( dtArrangementTransaction , bInitialLoad );
				}
				if(res.IsSuccess == true)
				{
					res = res + SetPageReadOnly();
				}
			}
			if(res.IsSuccess == true)
			{
				res = res + DisplayStatusHistory();
			}

			return res;
		}

		/// <summary>
		/// Hides actions by arrangement state. A historic copy (parent key above 1) hides
		/// everything. Otherwise Unarranged hides edit, unarrange and update transaction, and any
		/// other status shows unarrange and, as the state allows, edit terms and update transaction.
		/// </summary>
		private Result SetPageReadOnly()
		{
			Result res = Result.Success;
			IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
			if(iPaymentArrangement != null)
			{
				//if earlier version do not allow operation
				if(iPaymentArrangement.ParentArrangement.PaymentArrangementKey > 1)
				{
					res = res + SetControlAttribute(m_REARRANGELabel , "Visible" , false);
					res = res + SetControlAttribute(m_UNARRANGELabel , "Visible" , false);
					res = res + SetControlAttribute(m_RECORDLabel , "Visible" , false);
					res = res + SetControlAttribute(m_EDITTERMSLabel , "Visible" , false);
					res = res + SetControlAttribute(m_UPDATETRANSACTIONLabel , "Visible" , false);
				}
				//if arrangement status is Unarranged then do not allow any operation
				else if(iPaymentArrangement.ArrangementStatus == ArrangementStatus.Unarranged)
				{
					res = res + SetControlAttribute(m_EDITTERMSLabel , "Visible" , false);
					res = res + SetControlAttribute(m_UNARRANGELabel , "Visible" , false);
					res = res + SetControlAttribute(m_UPDATETRANSACTIONLabel , "Visible" , false);
				}
				else
				{
					// Both casts need the flags saved earlier in the same render by
					// RenderPageControls and the initial grid binding.
					Boolean bEditTermsOption = (Boolean)this.GetStateValue(m_SVEditTermEnabled);
					res = res + SetControlAttribute(m_EDITTERMSLabel , "Visible" , bEditTermsOption);
					res = res + SetControlAttribute(m_UNARRANGELabel , "Visible" , true);
					res = res + SetControlAttribute(m_UPDATETRANSACTIONLabel , "Visible" , (Boolean)this.GetStateValue(m_SVApplyTransChgVisible));
				}
			}
			else
			{
				res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement in SetPageReadOnly().");
			}

			return res;
		}

		/// <summary>
		/// Writes a value into the grid's editor record. It scans the posted control values for an
		/// entry whose key equals the grid ID and whose value is a GridState; if several match, the
		/// last one wins. It then sets the named column of the editor record. An exception during
		/// the scan becomes a critical Result, and no match leaves the grid unchanged.
		/// </summary>
		private Result SetTransactionType(String p_sTransactionType , String p_sGridID , String p_sGridColumn)
		{
			Result res = Result.Success;
			GridState gridState = null;

			try
			{
				IDictionaryEnumerator myEnumerator = this.VContext.ControlValues.GetEnumerator();
				while ( myEnumerator.MoveNext() )
				{
					if(Converter.CastToString(myEnumerator.Key).Equals(p_sGridID) 
						&& myEnumerator.Value is Welririx.UI.Web.Controls.GridState)
					{
						gridState = (GridState)myEnumerator.Value;
					}			
				}
			}
			catch
			{
				res = res + new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Critical, "Error setting the Transaction Type Key in SetTransactionType().");
			}
			if(res.IsSuccess == true && gridState != null)
			{
				res = res + gridState.SetCellValue("_EDITOR_RECORD_" , gridState.Columns[p_sGridColumn] , p_sTransactionType);
			}

			return res;
		}

		/// <summary>
		/// Overwrites the type, date and amount of the table row with the posted key. A row added
		/// in this session keeps ADD, so the save step still treats it as new; any other row
		/// becomes UPDATE. AcceptChanges commits the edit.
		/// </summary>
		private Result UpdateArrangementTransactionDataTable(DataTable p_dtArrangementTransaction
																, GridState.GridRow p_gsArrangementTransaction)
		{
			Result res = Result.Success;
			DataRow dr = p_dtArrangementTransaction.Rows.Find(p_gsArrangementTransaction.Cells["gcArrangementTransactionKey"].Value);
			dr.BeginEdit();
			dr["gcTransactionType"] = p_gsArrangementTransaction.Cells["gcTransactionType"].Value;
			dr["gcTransactionDate"] = Convert.ToDateTime(p_gsArrangementTransaction.Cells["gcTransactionDate"].Value).ToShortDateString(); 
			dr["gcAmount"] = Converter.CastToDouble(p_gsArrangementTransaction.Cells["gcAmount"].Value);
			
			if(Converter.CastToString(dr["gcRowState"]) != Converter.CastToString(Mode.ADD))
			{
				dr["gcRowState"] = Mode.UPDATE;
			}
			
			p_dtArrangementTransaction.AcceptChanges();

			return res;
		}

		/// <summary>
		/// Only a DOWNPAYMENT type (case ignored) changes the arrangement: its down-payment amount
		/// and due date are set in memory. Other types leave it unchanged.
		/// </summary>
		private Result UpdatePaymentArrangement(String p_sTransactiontype , Decimal p_dTransactionAmount , DateTime p_dtTransactionDate)
		{
			Result res = Result.Success;

			IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
			if(iPaymentArrangement != null)
			{
				if(p_sTransactiontype.ToUpper().Equals("DOWNPAYMENT"))
				{	
					iPaymentArrangement.DownPaymentAmount = p_dTransactionAmount;
					iPaymentArrangement.DownPaymentDueDateTime = p_dtTransactionDate;
				}
			}
			else
			{
				res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement in UpdatePaymentArrangement().");
			}

			return res;
		}

		/// <summary>
		/// Allows only one non-deleted down payment. For a row key above 1, only another
		/// down-payment row with a different key rejects. For any other key, any existing
		/// down-payment row rejects. Example: with a down payment at key 5, editing key 5 passes,
		/// while changing key 8 to a down payment or adding a new one fails. The message is shown
		/// once and the loop stops.
		/// </summary>
		private Result ValidateDownPayment(String p_sTransactionType , Int32 p_iTransactionKey , DataTable p_dtArrangementTransaction , out Boolean p_bProceed)
		{
			Result res = Result.Success;

			p_bProceed = true;
			foreach(DataRow dr in p_dtArrangementTransaction.Rows)
			{
				if(p_sTransactionType.ToUpper().Equals("DOWNPAYMENT") 
					&& !Converter.CastToString(dr["gcRowState"]).Equals(Mode.DELETE.ToString()))
				{
					//the check is done for both the update (when we modify existing downpayment) and for AddGridAdd
					if(p_iTransactionKey > 1)
					{
						if(!Converter.CastToString(dr["gcTransactionType"]).ToUpper().Equals("DOWNPAYMENT") 
							|| Converter.CastToInt(dr["gcArrangementTransactionKey"]) == p_iTransactionKey)
						{
							continue;
						}
						p_bProceed = false;
						res = res + DisplayMessage(m_DUPLICATEDOWNPAYMENT);
						break;
					}
					else
					{
						if(Converter.CastToString(dr["gcTransactionType"]).ToUpper().Equals("DOWNPAYMENT"))
						{
							p_bProceed = false;
							res = res + DisplayMessage(m_DUPLICATEDOWNPAYMENT);
							break;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Rejects a date before today, then a date before the arrangement's start date. The second
		/// check runs only if the first passed, so the shared message appears once. Example: a date
		/// two days ahead is rejected when the start date is a week ahead.
		/// </summary>
		private Result ValidateTransactionDate(DateTime p_dtTransactionDate , out Boolean p_bProceed)
		{
			Result res = Result.Success;

			p_bProceed = true;
			IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
			if(iPaymentArrangement != null)
			{
				//Transaction date cannot be earlier than todays date
				if(p_dtTransactionDate < DateTime.Today)
				{
					p_bProceed = false;
					res = res + DisplayMessage(m_INVALIDTRANSACTIONDATE);
				}
				//TransactionDate cannot be earlier than Arrangement start date
				if(p_bProceed == true && p_dtTransactionDate < iPaymentArrangement.StartDateTime)
				{
					p_bProceed = false;
					res = res + DisplayMessage(m_INVALIDTRANSACTIONDATE);
				}
			}
			else
			{
				res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Null Payment Arrangement in ValidateTransactionDate().");
			}
			return res;
		}

		/// <summary>
		/// Works out the expected total: current and past-due balances are summed over the bill
		/// types through ref arguments, and the account's arrangement balance is added to the
		/// current part. The grid total must match exactly. Example: current 120, past due 300 and
		/// arrangement balance 80 expect 500, so a total of 450 shows the NewAmount message with
		/// 450 and 500.
		/// </summary>
		private Result ValidateTotalTransactionAmount(IPaymentArrangement p_objPaymentArrangement , Decimal p_dTotalTransactionAmount , out Boolean p_bProceed)
		{
			Result res = Result.Success;
			Decimal dCurrentBillsBalance = NullDefault.DecimalDefault;
			Decimal dPreviousBillsBalance = NullDefault.DecimalDefault;

			p_bProceed = true;
			foreach(IArrangementBillType arrangementBillType in p_objPaymentArrangement.ArrangementBillTypes)
			{
				arrangementBillType.GetCurrentPastDueBalance(p_objPaymentArrangement.isIncludeCurrent , p_objPaymentArrangement.Account.AccountKey , ref dCurrentBillsBalance , ref dPreviousBillsBalance);
			}
			if(res.IsSuccess == true)
			{
				dCurrentBillsBalance = dCurrentBillsBalance + p_objPaymentArrangement.Account.ArrangementBalance;
				if(dCurrentBillsBalance + dPreviousBillsBalance != p_dTotalTransactionAmount)
				{
					res = res + DisplayMessage(m_NEWAMOUNT, p_dTotalTransactionAmount.ToString("C") , (dCurrentBillsBalance + dPreviousBillsBalance).ToString("C"));
					p_bProceed = false;
				}
			}
			return res;
		}

		#endregion

		#endregion

		#region Hard Coded Form Actions

		/// <summary>
		/// Action named by the account-number label in AddAccountNumberText. It opens the account
		/// viewer for the arrangement's account with no close callback.
		/// </summary>
		public Result OnClickAccountNumberPopup()
		{
			Result res = Result.Success;
			IPaymentArrangement iPaymentArrangement = this.CompList.GetByID(m_PAYMENTARRANGEMENT) as IPaymentArrangement;
			if(iPaymentArrangement != null)
			{
				res = res + CallChildApplet("Welririx.Billing.AccountInformationViewerApplet" , null , iPaymentArrangement.Account.AccountKey);
			}
			else
			{
				res = res + new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Critical, "Could not retrieve PaymentArrangementPayment component from complist in OnClickAccountNumberPopup().");
			}
			return res;
		}

		#endregion
	}
}
