// Stand-in for the Welririx payment arrangement business component and its collection
// (Welririx.Billing): an arrangement's terms, bill types, schedule, status history and the
// rules computed from them (schedule, days behind, balance).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.CRM;

namespace Welririx.Billing
{
	public class PaymentArrangement : BusinessComponent, IPaymentArrangement
	{
		#region Access rights of the business stand-in
		public const int AccessUnarrange = 35419;
		public const int AccessSendNotice = 35421;
		public const int AccessCreateServiceRequest = 35422;
		public const int AccessOverrideStatus = 35423;
		#endregion

		#region Members
		private Account m_Account;
		private ArrangementTemplate m_Template;
		private ArrangementBillTypeCollection m_BillTypes;
		private ArrangementStatusHistoryCollection m_Histories;
		private int m_ParentKey = 1;
		private int m_GuarantorKey = 1;
		#endregion

		public PaymentArrangement()
		{
			PaymentArrangementKey = 1;
			ArrangedBy = new Employee { EmployeeID = "" };
		}

		public static bool IsClosedStatus(string p_sStatus)
		{
			return p_sStatus == ArrangementStatus.Closed.ToString() || p_sStatus == ArrangementStatus.Unarranged.ToString();
		}

		#region Properties
		public int PaymentArrangementKey { get; set; }
		public IEmployee ArrangedBy { get; private set; }
		public DateTime ArrangedDateTime { get; set; }
		public DateTime AddedDateTime { get; private set; }
		public ArrangementStatus ArrangementStatus { get; set; }
		public DateTime StatusDateTime { get; set; }
		public ArrangementType ArrangementType { get; set; }
		public ArrangementTimeUnit Frequency { get; set; }
		public decimal ArrangedTotalAmount { get; set; }
		public decimal ArrangedPaymentAmount { get; set; }
		public decimal DelinquentBalance { get; set; }
		public decimal DownPaymentAmount { get; set; }
		public DateTime DownPaymentDueDateTime { get; set; }
		public DateTime StartDateTime { get; set; }
		public DateTime EndDateTime { get; set; }
		public int NumberOfPayments { get; set; }
		public bool isPaymentsOnly { get; set; }
		public bool isIncludeCurrent { get; set; }
		public bool isPayOldestFirst { get; set; }
		public bool isPaymentsAveraged { get; set; }
		public bool isFlaggedForSendNotice { get; private set; }
		public bool IsWarnedAllowed { get; set; }
		public bool ProcessCollectionsRecursively { get; set; }

		public IAccount Account
		{
			get { return m_Account ?? (m_Account = New<Account>("Welririx.Billing.Account")); }
		}

		public IArrangementTemplate ArrangementTemplate
		{
			get { return m_Template ?? (m_Template = New<ArrangementTemplate>("Welririx.Billing.ArrangementTemplate")); }
			set { m_Template = (ArrangementTemplate)value; }
		}

		public IArrangementBillTypeCollection ArrangementBillTypes
		{
			get { return m_BillTypes ?? (m_BillTypes = New<ArrangementBillTypeCollection>("Welririx.Billing.ArrangementBillTypeCollection")); }
		}

		/// <summary>
		/// The arrangement's status history, oldest first; entries added to it are stored by the next save.
		/// </summary>
		public IArrangementStatusHistoryCollection ArrangementStatusHistories
		{
			get
			{
				if (m_Histories == null)
				{
					m_Histories = New<ArrangementStatusHistoryCollection>("Welririx.Billing.ArrangementStatusHistoryCollection");
					m_Histories.PaymentArrangement = PaymentArrangementKey;
					m_Histories.Load();
				}
				return m_Histories;
			}
		}

		public IArrangementTransactionCollection ArrangementTransactions
		{
			get
			{
				ArrangementTransactionCollection objTransactions = New<ArrangementTransactionCollection>("Welririx.Billing.ArrangementTransactionCollection");
				objTransactions.PaymentArrangement = PaymentArrangementKey;
				objTransactions.SetOrderBy("TransactionDateTime", Welririx.Core.Data.OrderByDirection.Ascending);
				objTransactions.Load();
				return objTransactions;
			}
		}

		/// <summary>
		/// The arrangement this one is a historic copy of; key 1 when it is not a copy.
		/// </summary>
		public IPaymentArrangement ParentArrangement
		{
			get
			{
				PaymentArrangement objParent = New<PaymentArrangement>("Welririx.Billing.PaymentArrangement");
				objParent.PaymentArrangementKey = m_ParentKey;
				if (m_ParentKey > 1) objParent.LoadByKey();
				return objParent;
			}
		}

		/// <summary>
		/// The historic copies of this arrangement.
		/// </summary>
		public IPaymentArrangementCollection HistoricArrangements
		{
			get
			{
				PaymentArrangementCollection objCopies = New<PaymentArrangementCollection>("Welririx.Billing.PaymentArrangementCollection");
				objCopies.ParentArrangement = PaymentArrangementKey;
				return objCopies;
			}
		}

		public IGuarantor Guarantor
		{
			get
			{
				DataRow drIdentity = m_GuarantorKey > 1 ? Store.Row("Identity", m_GuarantorKey) : null;
				return drIdentity == null ? new Guarantor { IdentityKey = 1, FirstName = "", LastName = "" }
					: new Guarantor { IdentityKey = m_GuarantorKey, FirstName = (string)drIdentity["FirstName"], LastName = (string)drIdentity["LastName"] };
			}
		}

		/// <summary>
		/// The guarantor's identity key; 1 for none.
		/// </summary>
		public int GuarantorKey
		{
			get { return m_GuarantorKey; }
			set { m_GuarantorKey = value; }
		}

		public bool IsClosed
		{
			get { return IsClosedStatus(ArrangementStatus.ToString()); }
		}

		/// <summary>
		/// What the arrangement still holds: its scheduled amounts less the payments against it.
		/// </summary>
		public decimal ArrangementBalance
		{
			get { return Store.Rows("ArrangementTransaction", t => (int)t["PaymentArrangementKey"] == PaymentArrangementKey).Sum(t => (decimal)t["TransactionAmount"]); }
		}

		/// <summary>
		/// What the schedule made due on or before today, less the payments made.
		/// </summary>
		public decimal Balance
		{
			get
			{
				return Store.Rows("ArrangementTransaction", t => (int)t["PaymentArrangementKey"] == PaymentArrangementKey
					&& ((string)t["TransactionType"] == ArrangementTransactionType.Payment.ToString() || ((DateTime)t["TransactionDateTime"]).Date <= DateTime.Today)).Sum(t => (decimal)t["TransactionAmount"]);
			}
		}

		public int DaysBehind
		{
			get { int iDays = 0; GetDaysBehind(ref iDays); return iDays; }
		}

		public bool CanUnArrange { get { return User.HasAccess(AccessUnarrange); } }
		public bool CanSendNotice { get { return User.HasAccess(AccessSendNotice); } }
		public bool CanCreateServiceRequest { get { return User.HasAccess(AccessCreateServiceRequest); } }
		public bool CanOverrideStatus { get { return User.HasAccess(AccessOverrideStatus); } }
		#endregion

		#region Load and copy
		public Result LoadByKey()
		{
			DataRow drRow = Store.Row("PaymentArrangement", PaymentArrangementKey);
			if (drRow == null) return new Result(this, 1, ResultSeverity.Failure, "No payment arrangement " + PaymentArrangementKey);
			Fill(drRow);
			return Result.Success;
		}

		public override void Fill(DataRow p_objRow)
		{
			PaymentArrangementKey = (int)p_objRow[0];
			Account.AccountKey = (int)p_objRow["AccountKey"];
			Account.LoadByKey();
			ArrangedBy = Store.Employee((string)p_objRow["ArrangedBy"]);
			ArrangedDateTime = (DateTime)p_objRow["ArrangedDateTime"];
			AddedDateTime = (DateTime)p_objRow["AddedDateTime"];
			ArrangementStatus = Store.Enum<ArrangementStatus>(p_objRow["ArrangementStatus"]);
			StatusDateTime = (DateTime)p_objRow["StatusDateTime"];
			ArrangementType = Store.Enum<ArrangementType>(p_objRow["ArrangementType"]);
			Frequency = Store.Enum<ArrangementTimeUnit>(p_objRow["Frequency"]);
			ArrangedTotalAmount = (decimal)p_objRow["ArrangedTotalAmount"];
			ArrangedPaymentAmount = (decimal)p_objRow["ArrangedPaymentAmount"];
			DelinquentBalance = (decimal)p_objRow["DelinquentBalance"];
			DownPaymentAmount = (decimal)p_objRow["DownPaymentAmount"];
			DownPaymentDueDateTime = (DateTime)p_objRow["DownPaymentDueDateTime"];
			StartDateTime = (DateTime)p_objRow["StartDateTime"];
			EndDateTime = (DateTime)p_objRow["EndDateTime"];
			NumberOfPayments = (int)p_objRow["NumberOfPayments"];
			isPaymentsOnly = (bool)p_objRow["isPaymentsOnly"];
			isIncludeCurrent = (bool)p_objRow["isIncludeCurrent"];
			isPayOldestFirst = (bool)p_objRow["isPayOldestFirst"];
			isPaymentsAveraged = (bool)p_objRow["isPaymentsAveraged"];
			isFlaggedForSendNotice = (bool)p_objRow["isFlaggedForSendNotice"];
			ArrangementTemplate.ArrangementTemplateKey = Math.Max(1, (int)p_objRow["ArrangementTemplateKey"]);
			ArrangementTemplate.LoadByKey();
			m_ParentKey = Math.Max(1, (int)p_objRow["ParentArrangementKey"]);
			m_GuarantorKey = Math.Max(1, (int)p_objRow["GuarantorKey"]);
			((ArrangementBillTypeCollection)ArrangementBillTypes).LoadFor(PaymentArrangementKey);
			m_Histories = null;
		}

		public Result CopyFrom(IPaymentArrangement p_objOther)
		{
			PaymentArrangement objOther = (PaymentArrangement)p_objOther;
			PaymentArrangementKey = objOther.PaymentArrangementKey;
			Account.AccountKey = objOther.Account.AccountKey;
			if (Account.AccountKey > 1) Account.LoadByKey();
			ArrangedBy = new Employee { EmployeeID = objOther.ArrangedBy.EmployeeID };
			ArrangedDateTime = objOther.ArrangedDateTime;
			AddedDateTime = objOther.AddedDateTime;
			ArrangementStatus = objOther.ArrangementStatus;
			StatusDateTime = objOther.StatusDateTime;
			ArrangementType = objOther.ArrangementType;
			Frequency = objOther.Frequency;
			ArrangedTotalAmount = objOther.ArrangedTotalAmount;
			ArrangedPaymentAmount = objOther.ArrangedPaymentAmount;
			DelinquentBalance = objOther.DelinquentBalance;
			DownPaymentAmount = objOther.DownPaymentAmount;
			DownPaymentDueDateTime = objOther.DownPaymentDueDateTime;
			StartDateTime = objOther.StartDateTime;
			EndDateTime = objOther.EndDateTime;
			NumberOfPayments = objOther.NumberOfPayments;
			isPaymentsOnly = objOther.isPaymentsOnly;
			isIncludeCurrent = objOther.isIncludeCurrent;
			isPayOldestFirst = objOther.isPayOldestFirst;
			isPaymentsAveraged = objOther.isPaymentsAveraged;
			isFlaggedForSendNotice = objOther.isFlaggedForSendNotice;
			IsWarnedAllowed = objOther.IsWarnedAllowed;
			ArrangementTemplate.ArrangementTemplateKey = objOther.ArrangementTemplate.ArrangementTemplateKey;
			ArrangementTemplate.LoadByKey();
			m_ParentKey = objOther.m_ParentKey;
			m_GuarantorKey = objOther.m_GuarantorKey;
			return ArrangementBillTypes.CopyFrom(objOther.ArrangementBillTypes);
		}
		#endregion

		#region Save
		/// <summary>
		/// Writes the arrangement's row and its bill types.
		/// </summary>
		public Result SaveRow()
		{
			DataTable dtTable = Store.Table("PaymentArrangement");
			DataRow drRow = dtTable.Rows.Find(PaymentArrangementKey);
			if (drRow == null)
			{
				drRow = dtTable.NewRow();
				drRow[0] = PaymentArrangementKey;
				dtTable.Rows.Add(drRow);
			}
			drRow["AccountKey"] = Account.AccountKey;
			drRow["ArrangedBy"] = ArrangedBy.EmployeeID ?? "";
			drRow["ArrangedDateTime"] = ArrangedDateTime;
			drRow["AddedDateTime"] = AddedDateTime;
			drRow["ArrangementStatus"] = ArrangementStatus.ToString();
			drRow["StatusDateTime"] = StatusDateTime;
			drRow["ArrangementType"] = ArrangementType.ToString();
			drRow["Frequency"] = Frequency.ToString();
			drRow["ArrangedTotalAmount"] = ArrangedTotalAmount;
			drRow["ArrangedPaymentAmount"] = ArrangedPaymentAmount;
			drRow["DelinquentBalance"] = DelinquentBalance;
			drRow["DownPaymentAmount"] = DownPaymentAmount;
			drRow["DownPaymentDueDateTime"] = DownPaymentDueDateTime;
			drRow["StartDateTime"] = StartDateTime;
			drRow["EndDateTime"] = EndDateTime;
			drRow["NumberOfPayments"] = NumberOfPayments;
			drRow["isPaymentsOnly"] = isPaymentsOnly;
			drRow["isIncludeCurrent"] = isIncludeCurrent;
			drRow["isPayOldestFirst"] = isPayOldestFirst;
			drRow["isPaymentsAveraged"] = isPaymentsAveraged;
			drRow["isFlaggedForSendNotice"] = isFlaggedForSendNotice;
			drRow["ArrangementTemplateKey"] = ArrangementTemplate.ArrangementTemplateKey;
			drRow["ParentArrangementKey"] = m_ParentKey;
			drRow["GuarantorKey"] = m_GuarantorKey;
			DataTable dtBillTypes = Store.Table("ArrangementBillType");
			foreach (DataRow drBillType in Store.Rows("ArrangementBillType", b => (int)b["PaymentArrangementKey"] == PaymentArrangementKey).ToList()) dtBillTypes.Rows.Remove(drBillType);
			foreach (IArrangementBillType objBillType in ArrangementBillTypes)
			{
				dtBillTypes.Rows.Add(Store.NextKey("ArrangementBillType"), PaymentArrangementKey, objBillType.BillType.BillTypeKey);
			}
			if (m_Histories != null) m_Histories.SaveNew(PaymentArrangementKey);
			return Result.Success;
		}

		/// <summary>
		/// Stores a new arrangement with its bill types, schedule and first status history entry; a
		/// payments-only arrangement has no total.
		/// </summary>
		public Result Add(string p_sReserved, string p_sMessage, bool p_bRollBack)
		{
			if (ArrangementBillTypes.Count == 0 || (ArrangedTotalAmount <= 0 && !isPaymentsOnly))
			{
				return new Result(this, 1, ResultSeverity.Error, "An arrangement needs bill types and a total");
			}
			PaymentArrangementKey = Store.NextKey("PaymentArrangement");
			AddedDateTime = DateTime.Now;
			if (ArrangedDateTime == DateTime.MinValue) ArrangedDateTime = DateTime.Today;
			if (String.IsNullOrEmpty(ArrangedBy.EmployeeID)) ArrangedBy = User.Employee;
			if (ArrangementStatus == ArrangementStatus.None) ArrangementStatus = ArrangementStatus.Active;
			StatusDateTime = DateTime.Today;
			Result result = WriteSchedule(p_bRollBack);
			if (!result.IsSuccess) return result;
			m_Histories = null;
			result += SaveRow();
			ArrangementStatusHistory objFirst = New<ArrangementStatusHistory>("Welririx.Billing.ArrangementStatusHistory");
			objFirst.Status = ArrangementStatus;
			objFirst.PreviousStatus = ArrangementStatus.None;
			objFirst.ChangedBy = User.Employee;
			objFirst.Reason = p_sMessage;
			objFirst.Save(PaymentArrangementKey);
			return result;
		}

		/// <summary>
		/// Stores the arrangement's changes and schedules its unpaid amounts anew.
		/// </summary>
		public Result Update(bool p_bRollBack)
		{
			if (Store.Row("PaymentArrangement", PaymentArrangementKey) == null)
			{
				return new Result(this, 1, ResultSeverity.Error, "No payment arrangement " + PaymentArrangementKey);
			}
			StatusDateTime = StatusDateTime == DateTime.MinValue ? DateTime.Today : StatusDateTime;
			Result result = WriteSchedule(p_bRollBack);
			return result.IsSuccess ? result + SaveRow() : result;
		}

		/// <summary>
		/// Keeps a historic copy of the arrangement, its bill types and schedule, and notes it in the history.
		/// </summary>
		public Result Record(string p_sMessage)
		{
			int iOriginal = PaymentArrangementKey;
			PaymentArrangement objCopy = New<PaymentArrangement>("Welririx.Billing.PaymentArrangement");
			objCopy.CopyFrom(this);
			objCopy.PaymentArrangementKey = Store.NextKey("PaymentArrangement");
			objCopy.m_ParentKey = iOriginal;
			objCopy.AddedDateTime = DateTime.Now;
			Result result = objCopy.SaveRow();
			foreach (DataRow drTransaction in Store.Rows("ArrangementTransaction", t => (int)t["PaymentArrangementKey"] == iOriginal).ToList())
			{
				object[] arrCopy = drTransaction.ItemArray;
				arrCopy[0] = Store.NextKey("ArrangementTransaction");
				arrCopy[1] = objCopy.PaymentArrangementKey;
				Store.Table("ArrangementTransaction").Rows.Add(arrCopy);
			}
			ArrangementStatusHistory objHistory = New<ArrangementStatusHistory>("Welririx.Billing.ArrangementStatusHistory");
			objHistory.Status = ArrangementStatus;
			objHistory.PreviousStatus = ArrangementStatus;
			objHistory.ChangedBy = User.Employee;
			objHistory.Reason = p_sMessage;
			objHistory.HistoricArrangement.PaymentArrangementKey = objCopy.PaymentArrangementKey;
			objHistory.Save(iOriginal);
			m_Histories = null;
			return result;
		}

		/// <summary>
		/// Takes the status of a history entry and stores both; a closing entry closes the arrangement today.
		/// </summary>
		public Result UpdateArrangementStatus(IArrangementStatusHistory p_objHistory)
		{
			if (Store.Row("PaymentArrangement", PaymentArrangementKey) == null)
			{
				return new Result(this, 1, ResultSeverity.Error, "No payment arrangement " + PaymentArrangementKey);
			}
			ArrangementStatus = p_objHistory.Status;
			StatusDateTime = DateTime.Today;
			if (p_objHistory.isClosed) EndDateTime = DateTime.Today;
			Result result = SaveRow();
			((ArrangementStatusHistory)p_objHistory).Save(PaymentArrangementKey);
			m_Histories = null;
			return result;
		}

		public Result FlagForNotice(bool p_bFlag)
		{
			isFlaggedForSendNotice = p_bFlag;
			return SaveRow();
		}

		public Result CreateServiceRequest(IServiceRequestType p_objRequestType)
		{
			Store.Table("ServiceRequest").Rows.Add(Store.NextKey("ServiceRequest"), PaymentArrangementKey, p_objRequestType.RequestType, DateTime.Now, User.Employee.EmployeeID);
			return Result.Success;
		}
		#endregion

		#region Schedule
		/// <summary>
		/// The instalment date after a date, one frequency later (BiMonthly: the 1st and the 16th).
		/// </summary>
		public DateTime NextDate(DateTime p_dtDate)
		{
			switch (Frequency)
			{
				case ArrangementTimeUnit.Daily: return p_dtDate.AddDays(1);
				case ArrangementTimeUnit.Weekly: return p_dtDate.AddDays(7);
				case ArrangementTimeUnit.BiWeekly: return p_dtDate.AddDays(14);
				case ArrangementTimeUnit.BiMonthly: return p_dtDate.Day < 16 ? new DateTime(p_dtDate.Year, p_dtDate.Month, 16) : new DateTime(p_dtDate.Year, p_dtDate.Month, 1).AddMonths(1);
				default: return p_dtDate.AddMonths(1);
			}
		}

		/// <summary>
		/// The instalments: a regular amount, the final amount, their count, the last regular
		/// instalment's date and the final payment's date. A payments-only arrangement pays the
		/// arranged amount until the selected bill types' balance is covered, the last payment
		/// taking the rest.
		/// </summary>
		public Result GetArrangePayments(ref decimal p_dPayment, ref decimal p_dFinalPayment, ref int p_iCount, ref DateTime p_dtLastInstallment, ref DateTime p_dtFinalPayment)
		{
			List<int> lstBillTypes = ArrangementBillTypes.Cast<IArrangementBillType>().Select(b => b.BillType.BillTypeKey).ToList();
			decimal dRemaining = (isPaymentsOnly ? Store.UnpaidResolved(b => (int)b["AccountKey"] == Account.AccountKey && lstBillTypes.Contains((int)b["BillTypeKey"])) : ArrangedTotalAmount) - DownPaymentAmount;
			if (dRemaining <= 0)
			{
				return new Result(this, 1, ResultSeverity.Failure, "Nothing remains to schedule");
			}
			int iCount;
			decimal dRegular;
			switch (ArrangementType)
			{
				case ArrangementType.Payments:
					if (NumberOfPayments < 1) return new Result(this, 1, ResultSeverity.Failure, "No number of payments");
					iCount = NumberOfPayments;
					dRegular = Math.Round(dRemaining / iCount, 2);
					break;
				case ArrangementType.PaymentAmount:
				case ArrangementType.FixedAmount:
					if (ArrangedPaymentAmount <= 0) return new Result(this, 1, ResultSeverity.Failure, "No payment amount");
					dRegular = ArrangedPaymentAmount;
					iCount = Math.Max(1, (int)(isPaymentsOnly ? Math.Ceiling(dRemaining / dRegular) : Math.Floor(dRemaining / dRegular)));
					break;
				default:
					iCount = 1;
					dRegular = dRemaining;
					break;
			}
			DateTime dtDate = StartDateTime.Date;
			DateTime dtLastRegular = dtDate;
			for (int i = 1; i < iCount; i++)
			{
				dtLastRegular = dtDate;
				dtDate = NextDate(dtDate);
			}
			p_dPayment = dRegular;
			p_dFinalPayment = dRemaining - (iCount - 1) * dRegular;
			p_iCount = iCount;
			p_dtLastInstallment = dtLastRegular;
			p_dtFinalPayment = dtDate;
			return Result.Success;
		}

		/// <summary>
		/// Replaces the unpaid part of the stored schedule: the down payment and the instalments; with
		/// p_bRollBack a final payment above the regular one becomes a regular one and a last one of the excess.
		/// </summary>
		private Result WriteSchedule(bool p_bRollBack)
		{
			decimal dRegular = 0, dFinal = 0;
			int iCount = 0;
			DateTime dtLastRegular = DateTime.MinValue, dtFinal = DateTime.MinValue;
			Result result = GetArrangePayments(ref dRegular, ref dFinal, ref iCount, ref dtLastRegular, ref dtFinal);
			if (!result.IsSuccess) return result;
			DataTable dtTransactions = Store.Table("ArrangementTransaction");
			foreach (DataRow drOld in Store.Rows("ArrangementTransaction", t => (int)t["PaymentArrangementKey"] == PaymentArrangementKey && (int)t["PaymentKey"] <= 1).ToList())
			{
				dtTransactions.Rows.Remove(drOld);
			}
			List<decimal> lstAmounts = Enumerable.Repeat(dRegular, iCount - 1).ToList();
			if (p_bRollBack && dFinal > dRegular)
			{
				lstAmounts.Add(dRegular);
				lstAmounts.Add(dFinal - dRegular);
			}
			else
			{
				lstAmounts.Add(dFinal);
			}
			if (DownPaymentAmount > 0)
			{
				dtTransactions.Rows.Add(Store.NextKey("ArrangementTransaction"), PaymentArrangementKey, ArrangementTransactionType.DownPayment.ToString(), DownPaymentDueDateTime.Date, DownPaymentAmount, 1, 1, DateTime.MinValue);
			}
			DateTime dtDate = StartDateTime.Date;
			foreach (decimal dAmount in lstAmounts)
			{
				dtTransactions.Rows.Add(Store.NextKey("ArrangementTransaction"), PaymentArrangementKey, ArrangementTransactionType.Installment.ToString(), dtDate, dAmount, 1, 1, DateTime.MinValue);
				dtDate = NextDate(dtDate);
			}
			return Result.Success;
		}

		/// <summary>
		/// Days since the oldest instalment due before today that the payments do not cover; 0 when none.
		/// </summary>
		public Result GetDaysBehind(ref int p_iDays)
		{
			List<DataRow> lstRows = Store.Rows("ArrangementTransaction", t => (int)t["PaymentArrangementKey"] == PaymentArrangementKey).ToList();
			decimal dPaid = -lstRows.Where(t => (string)t["TransactionType"] == ArrangementTransactionType.Payment.ToString()).Sum(t => (decimal)t["TransactionAmount"]);
			p_iDays = 0;
			foreach (DataRow drDue in lstRows.Where(t => (decimal)t["TransactionAmount"] > 0).OrderBy(t => (DateTime)t["TransactionDateTime"]))
			{
				decimal dAmount = (decimal)drDue["TransactionAmount"];
				if (dPaid >= dAmount)
				{
					dPaid -= dAmount;
					continue;
				}
				DateTime dtDue = ((DateTime)drDue["TransactionDateTime"]).Date;
				if (dtDue < DateTime.Today) p_iDays = (DateTime.Today - dtDue).Days;
				break;
			}
			return Result.Success;
		}
		#endregion
	}

	public class PaymentArrangementCollection : ComponentCollection, IPaymentArrangementCollection
	{
		public PaymentArrangementCollection()
		{
			Account = 1;
			ParentArrangement = 1;
		}

		public int Account { get; set; }

		/// <summary>
		/// The arrangement whose historic copies this collection holds.
		/// </summary>
		public int ParentArrangement { get; set; }

		/// <summary>
		/// The account's arrangements, leaving out historic copies.
		/// </summary>
		public Result Load()
		{
			return LoadRows("Welririx.Billing.PaymentArrangement", Store.Rows("PaymentArrangement", r => (int)r["AccountKey"] == Account && (int)r["ParentArrangementKey"] <= 1));
		}

		public Result GetPaymentArrangements(int p_iAccountKey)
		{
			Account = p_iAccountKey;
			return Load();
		}

		/// <summary>
		/// The open arrangements an employee made that are broken or flagged for a notice.
		/// </summary>
		public Result LoadBrokenInNoticePaymentArrangementForReview(string p_sEmployeeID)
		{
			Result result = LoadRows("Welririx.Billing.PaymentArrangement", Store.Rows("PaymentArrangement", r => (string)r["ArrangedBy"] == p_sEmployeeID && (int)r["ParentArrangementKey"] <= 1
				&& !PaymentArrangement.IsClosedStatus((string)r["ArrangementStatus"])
				&& ((string)r["ArrangementStatus"] == ArrangementStatus.Broken.ToString() || (string)r["ArrangementStatus"] == ArrangementStatus.Brokenbyothers.ToString() || (bool)r["isFlaggedForSendNotice"])));
			return result.IsNoDataFound ? Result.Success : result;
		}
	}
}
