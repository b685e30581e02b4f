// Stand-in for the interfaces and enums of the Welririx billing business components that src
// asks the platform for (Welririx.Billing, Welririx.Billing.BillingCommon, Welririx.CRM),
// with the members src calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Billing.BillingCommon;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.CRM;

namespace Welririx.Billing
{
	#region Enums
	public enum ArrangementStatus
	{
		None = 0,
		Active,
		Current,
		Broken,
		Brokenbyothers,
		Closed,
		Unarranged,
		Closed_Unarranged = Unarranged,
		Rearranged,
		Intelligentbilling,
		PendingAPI,
		Unknown
	}

	/// <summary>
	/// The kinds of arrangement; the names on one line are the same kind.
	/// </summary>
	public enum ArrangementType
	{
		None = 0,
		FullAmount = 1, Promise = 1, PromiseDate = 1,
		Payments = 2, PercentOfBalance = 2, Definite = 2,
		PaymentAmount = 3, PercentOfBillType = 3, FirstPayment = 3,
		FixedAmount = 4, FixedPayments = 4, Indefinte = 4
	}

	public enum ArrangementTimeUnit
	{
		None = 0,
		Daily,
		Weekly,
		BiWeekly,
		BiMonthly,
		Monthly
	}

	public enum ArrangementTransactionType
	{
		DownPayment,
		Installment,
		Bill,
		Payment
	}
	#endregion

	#region Small parts
	public interface IBillType
	{
		int BillTypeKey { get; set; }
		string BillType { get; }
	}

	public interface IGuarantor
	{
		int IdentityKey { get; }
		string FirstName { get; }
		string LastName { get; }
	}

	public interface IPayment
	{
		int PaymentKey { get; }
	}
	#endregion

	public interface IAccount
	{
		int AccountKey { get; set; }
		Result LoadByKey();
		decimal AgingBalanceCurrent { get; }
		decimal AgingBalanceBlock1 { get; }
		decimal AgingBalanceBlock2 { get; }
		decimal AgingBalanceBlock3 { get; }
		decimal AgingBalanceBlock4 { get; }
		string Number { get; }
		decimal ArrangementBalance { get; }
		Result GetAllLineItemPendingStatesForBillType(int p_iBillTypeKey, ref Dictionary<LineItemPendingStatus, ArrayList> p_dicLineItems);
	}

	public interface IAgingBlocksSetup
	{
		int AgingBlocksKey { set; }
		Result LoadByKey();
		int AgingBlock1 { get; }
		int AgingBlock2 { get; }
		int AgingBlock3 { get; }
		int AgingBlock4 { get; }
	}

	public interface IBill
	{
		int BillKey { get; }
		IAccount Account { get; }
		IBillType BillType { get; }
		DateTime BillDate { get; }
		decimal PrincipalLineItemsAmount { get; }
	}

	public interface IBillCollection : IEnumerable
	{
		int Account { set; }
		int BillType { set; }
		Result Load();
		Result LoadAccountBills();
		Result GetOldestDueDate(ref DateTime p_dtOldestDueDate);
	}

	public interface IArrangementTemplate
	{
		int ArrangementTemplateKey { get; set; }
		string ID { get; set; }
		ArrangementTimeUnit Frequency { get; }
		decimal DownPaymentAmount { get; }
		int DownPaymentDueDays { get; }
		bool isPaymentsOnly { get; }
		bool isIncludeCurrent { get; }
		bool isPayOldestFirst { get; }
		int NumberOfPayments { get; }
		decimal ArrangedPaymentAmount { get; }
		ArrangementType ArrangementType { get; }
		Result LoadByKey();
		Result LoadByID();
	}

	public interface IArrangementTemplateCollection
	{
		Result LoadArrangementTemplateDefault(bool p_bDefault, int p_iExcludedKey);
		object this[int p_iIndex] { get; }
	}

	public interface IArrangementBillType
	{
		IBillType BillType { get; }
		Result GetBillTypeCount(int p_iBillTypeKey, int p_iPaymentArrangementKey, bool p_bOpenOnly, int p_iAccountKey, ref int p_iCount);
		Result GetCurrentPastDueBalance(bool p_bIncludeCurrent, int p_iAccountKey, ref decimal p_dCurrent, ref decimal p_dPastDue);
	}

	public interface IArrangementBillTypeCollection : IEnumerable
	{
		int Count { get; }
		Result Add(IArrangementBillType p_objBillType);
		Result Clear();
		Result CopyFrom(IArrangementBillTypeCollection p_objOther);
	}

	public interface IPaymentArrangement
	{
		int PaymentArrangementKey { get; set; }
		IAccount Account { get; }
		IEmployee ArrangedBy { get; }
		DateTime ArrangedDateTime { get; set; }
		DateTime AddedDateTime { get; }
		ArrangementStatus ArrangementStatus { get; set; }
		DateTime StatusDateTime { get; set; }
		ArrangementType ArrangementType { get; set; }
		ArrangementTimeUnit Frequency { get; set; }
		decimal ArrangedTotalAmount { get; set; }
		decimal ArrangedPaymentAmount { get; set; }
		decimal ArrangementBalance { get; }
		decimal DelinquentBalance { get; set; }
		decimal DownPaymentAmount { get; set; }
		DateTime DownPaymentDueDateTime { get; set; }
		DateTime StartDateTime { get; set; }
		DateTime EndDateTime { get; set; }
		int NumberOfPayments { get; set; }
		bool isPaymentsOnly { get; set; }
		bool isIncludeCurrent { get; set; }
		bool isPayOldestFirst { get; set; }
		bool isPaymentsAveraged { get; set; }
		bool isFlaggedForSendNotice { get; }
		bool IsClosed { get; }
		bool IsWarnedAllowed { get; set; }
		bool ProcessCollectionsRecursively { get; set; }
		bool CanUnArrange { get; }
		bool CanSendNotice { get; }
		bool CanCreateServiceRequest { get; }
		bool CanOverrideStatus { get; }
		IArrangementTemplate ArrangementTemplate { get; set; }
		IArrangementBillTypeCollection ArrangementBillTypes { get; }
		IArrangementStatusHistoryCollection ArrangementStatusHistories { get; }
		IArrangementTransactionCollection ArrangementTransactions { get; }
		IPaymentArrangement ParentArrangement { get; }
		IPaymentArrangementCollection HistoricArrangements { get; }
		IGuarantor Guarantor { get; }
		Result LoadByKey();
		Result CopyFrom(IPaymentArrangement p_objOther);
		Result Add(string p_sReserved, string p_sMessage, bool p_bRollBack);
		Result Update(bool p_bRollBack);
		Result Record(string p_sMessage);
		Result UpdateArrangementStatus(IArrangementStatusHistory p_objHistory);
		Result FlagForNotice(bool p_bFlag);
		Result CreateServiceRequest(IServiceRequestType p_objRequestType);
		Result GetDaysBehind(ref int p_iDays);
		Result GetArrangePayments(ref decimal p_dPayment, ref decimal p_dFinalPayment, ref int p_iCount, ref DateTime p_dtLastInstallment, ref DateTime p_dtFinalPayment);
	}

	public interface IPaymentArrangementCollection : IEnumerable
	{
		int Account { set; }
		int ParentArrangement { get; }
		int Count { get; }
		Result Load();
		Result GetPaymentArrangements(int p_iAccountKey);
		Result LoadBrokenInNoticePaymentArrangementForReview(string p_sEmployeeID);
	}

	public interface IArrangementStatusHistory
	{
		int ArrangementStatusHistoryKey { get; }
		ArrangementStatus Status { get; set; }
		ArrangementStatus PreviousStatus { get; set; }
		DateTime ChangedDateTime { get; set; }
		IEmployee ChangedBy { get; set; }
		string Reason { get; set; }
		bool isClosed { get; set; }
		bool isOverride { get; }
		IPaymentArrangement PaymentArrangement { get; }
		IPaymentArrangement HistoricArrangement { get; }
	}

	public interface IArrangementStatusHistoryCollection : IEnumerable
	{
		int PaymentArrangement { set; }
		int Count { get; }
		Result Load();
		Result Add(IArrangementStatusHistory p_objHistory);
		Result SetOrderBy(params object[] p_arrOrderBy);
	}

	public interface IArrangementTransaction
	{
		int ArrangementTransactionKey { get; }
		ArrangementTransactionType TransactionType { get; }
		DateTime TransactionDateTime { get; }
		decimal TransactionAmount { get; }
		DateTime LastModifiedDateTime { get; }
		IPayment Payment { get; }
		IBill Bill { get; }
		IPaymentArrangement PaymentArrangement { get; }
		Result ManageArrangementTransaction(DataTable p_dtTransactions);
	}

	public interface IArrangementTransactionCollection : IEnumerable
	{
		int PaymentArrangement { set; }
		Result SetOrderBy(params object[] p_arrOrderBy);
		Result Load();
	}
}

namespace Welririx.Billing.BillingCommon
{
	public enum LineItemPendingStatus
	{
		None,
		Pending
	}

	public enum LineItemPendingStateAction
	{
		Pending,
		UnApproved,
		NoArrangement
	}

	public interface ILineItem
	{
		Result Clear();
		long LineItemKey { get; set; }
		Result LoadByKey();
		decimal Unpaid { get; }
	}

	public interface ILineItemPendingStates
	{
		Result GetLineItemPendingStateAction(LineItemPendingStatus p_eStatus, long p_lLineItemKey, ref LineItemPendingStateAction p_eAction);
	}

	public static class Common
	{
		public const string MonikerLineItem = "Welririx.Billing.BillingCommon.LineItem";
		public const string MonikerLineItemPendingStates = "Welririx.Billing.BillingCommon.LineItemPendingStates";
		public const string MonikerArrangementTemplateCollection = "Welririx.Billing.ArrangementTemplateCollection";
	}
}

namespace Welririx.CRM
{
	public interface IServiceRequestType
	{
		string RequestType { get; set; }
		Result LoadByID();
	}
}
