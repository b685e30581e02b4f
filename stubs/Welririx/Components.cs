// Stand-in for the Welririx billing business components (Welririx.Billing, Welririx.CRM) that src
// asks for by moniker. They load, filter, sort and save the store's rows; every computed value
// (balances, aging, schedules, days behind) is computed from rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Billing.BillingCommon;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.CRM;

namespace Welririx.Billing
{
	#region Small parts
	/// <summary>
	/// A bill type by key; its name comes from the store.
	/// </summary>
	public class BillTypeInfo : IBillType
	{
		public int BillTypeKey { get; set; }

		public string BillType
		{
			get
			{
				DataRow drBillType = Welririx.UI.Web.Host.Current.Business.Row("BillType", BillTypeKey);
				return drBillType == null ? "" : (string)drBillType["BillType"];
			}
		}
	}

	public class Guarantor : IGuarantor
	{
		public int IdentityKey { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
	}

	public class PaymentReference : IPayment
	{
		public int PaymentKey { get; set; }
	}
	#endregion

	#region Collections
	/// <summary>
	/// A component collection: loads rows, keeps an order, and enumerates its components.
	/// </summary>
	public abstract class ComponentCollection : BusinessComponent, IEnumerable
	{
		protected readonly List<object> m_Items = new List<object>();
		private string m_OrderBy;
		private bool m_Descending;

		public int Count
		{
			get { return m_Items.Count; }
		}

		public object this[int p_iIndex]
		{
			get { return m_Items[p_iIndex]; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		public Result SetOrderBy(params object[] p_arrOrderBy)
		{
			object[] arrOrder = p_arrOrderBy.Length == 1 && p_arrOrderBy[0] is object[] ? (object[])p_arrOrderBy[0] : p_arrOrderBy;
			m_OrderBy = Converter.CastToString(arrOrder[0]);
			m_Descending = arrOrder.Length > 1 && (OrderByDirection)arrOrder[1] == OrderByDirection.Descending;
			return Result.Success;
		}

		/// <summary>
		/// Fills the collection with a component of the moniker for each row, in the set order.
		/// </summary>
		protected Result LoadRows(string p_sMoniker, IEnumerable<DataRow> p_lstRows)
		{
			m_Items.Clear();
			IEnumerable<DataRow> lstRows = p_lstRows.OrderBy(r => r[0]);
			if (!String.IsNullOrEmpty(m_OrderBy))
			{
				lstRows = m_Descending ? lstRows.OrderByDescending(r => r[m_OrderBy]).ThenByDescending(r => r[0]) : lstRows.OrderBy(r => r[m_OrderBy]).ThenBy(r => r[0]);
			}
			foreach (DataRow drRow in lstRows)
			{
				BusinessComponent objComponent = New<BusinessComponent>(p_sMoniker);
				objComponent.Fill(drRow);
				m_Items.Add(objComponent);
			}
			return m_Items.Count == 0 ? Result.NoDataFound(this, "No rows") : Result.Success;
		}

		public override void Fill(DataRow p_objRow)
		{
		}
	}
	#endregion

	#region Account and bills
	public class Account : BusinessComponent, IAccount
	{
		public Account()
		{
			AccountKey = 1;
			Number = "";
		}

		public int AccountKey { get; set; }
		public string Number { get; private set; }
		public string ServiceAddressAsString { get; private set; }
		public string MeterReadingCycle { get; private set; }
		public string MeterReadingRoute { get; private set; }

		public Result LoadByKey()
		{
			DataRow drRow = Store.Row("Account", AccountKey);
			if (drRow == null) return new Result(this, 1, ResultSeverity.Failure, "No account " + AccountKey);
			Fill(drRow);
			return Result.Success;
		}

		public override void Fill(DataRow p_objRow)
		{
			AccountKey = (int)p_objRow["AccountKey"];
			Number = (string)p_objRow["Number"];
			ServiceAddressAsString = (string)p_objRow["ServiceAddress"];
			MeterReadingCycle = (string)p_objRow["MeterReadingCycle"];
			MeterReadingRoute = (string)p_objRow["MeterReadingRoute"];
			ArrangementBalance = (decimal)p_objRow["ArrangementBalance"];
		}

		#region Aging
		/// <summary>
		/// Unpaid amounts whose bills are past due by at least p_iFrom and fewer than p_iTo days,
		/// leaving out line items whose pending state is not resolved.
		/// </summary>
		private decimal Aged(int p_iFrom, int p_iTo)
		{
			return Store.UnpaidResolved(b =>
			{
				int iDays = (DateTime.Today - ((DateTime)b["DueDate"]).Date).Days;
				return (int)b["AccountKey"] == AccountKey && iDays >= p_iFrom && iDays < p_iTo;
			});
		}

		private int Block(int p_iBlock)
		{
			DataRow drSetup = Store.Row("AgingBlocksSetup", 1000);
			return drSetup == null ? 0 : (int)drSetup["AgingBlock" + p_iBlock];
		}

		public decimal AgingBalanceCurrent { get { return Aged(Int32.MinValue, Block(1)); } }
		public decimal AgingBalanceBlock1 { get { return Aged(Block(1), Block(2)); } }
		public decimal AgingBalanceBlock2 { get { return Aged(Block(2), Block(3)); } }
		public decimal AgingBalanceBlock3 { get { return Aged(Block(3), Block(4)); } }
		public decimal AgingBalanceBlock4 { get { return Aged(Block(4), Int32.MaxValue); } }
		#endregion

		/// <summary>
		/// The balance the account holds in arrangements apart from its bills, as its row records it.
		/// </summary>
		public decimal ArrangementBalance { get; private set; }

		/// <summary>
		/// The line items of the account's bills of a bill type whose pending state is not resolved
		/// (LineItemPendingStatus.None): those with a pending action.
		/// </summary>
		public Result GetAllLineItemPendingStatesForBillType(int p_iBillTypeKey, ref Dictionary<LineItemPendingStatus, ArrayList> p_dicLineItems)
		{
			if (p_dicLineItems == null) p_dicLineItems = new Dictionary<LineItemPendingStatus, ArrayList>();
			foreach (DataRow drLine in Store.Rows("Bill", b => (int)b["AccountKey"] == AccountKey && (int)b["BillTypeKey"] == p_iBillTypeKey)
				.SelectMany(b => Store.Rows("LineItem", l => (int)l["BillKey"] == (int)b["BillKey"])))
			{
				if ((string)drLine["PendingAction"] == "") continue;
				if (!p_dicLineItems.ContainsKey(LineItemPendingStatus.None)) p_dicLineItems[LineItemPendingStatus.None] = new ArrayList();
				p_dicLineItems[LineItemPendingStatus.None].Add(drLine["LineItemKey"]);
			}
			return Result.Success;
		}
	}

	public class AgingBlocksSetup : BusinessComponent, IAgingBlocksSetup
	{
		public int AgingBlocksKey { get; set; }
		public int AgingBlock1 { get; private set; }
		public int AgingBlock2 { get; private set; }
		public int AgingBlock3 { get; private set; }
		public int AgingBlock4 { get; private set; }

		public Result LoadByKey()
		{
			DataRow drRow = Store.Row("AgingBlocksSetup", AgingBlocksKey);
			if (drRow == null) return new Result(this, 1, ResultSeverity.Failure, "No aging setup " + AgingBlocksKey);
			Fill(drRow);
			return Result.Success;
		}

		public override void Fill(DataRow p_objRow)
		{
			AgingBlock1 = (int)p_objRow["AgingBlock1"];
			AgingBlock2 = (int)p_objRow["AgingBlock2"];
			AgingBlock3 = (int)p_objRow["AgingBlock3"];
			AgingBlock4 = (int)p_objRow["AgingBlock4"];
		}
	}

	public class Bill : BusinessComponent, IBill
	{
		public Bill()
		{
			BillKey = 1;
		}

		public int BillKey { get; private set; }
		public IAccount Account { get; private set; }
		public IBillType BillType { get; private set; }
		public DateTime BillDate { get; private set; }
		public DateTime DueDate { get; private set; }

		public decimal PrincipalLineItemsAmount
		{
			get { return Store.Rows("LineItem", l => (int)l["BillKey"] == BillKey).Sum(l => (decimal)l["Amount"]); }
		}

		public decimal Unpaid
		{
			get { return Store.Rows("LineItem", l => (int)l["BillKey"] == BillKey).Sum(l => (decimal)l["Amount"] - (decimal)l["Paid"]); }
		}

		public override void Fill(DataRow p_objRow)
		{
			BillKey = (int)p_objRow["BillKey"];
			Account account = New<Account>("Welririx.Billing.Account");
			account.AccountKey = (int)p_objRow["AccountKey"];
			account.LoadByKey();
			Account = account;
			BillType = Store.BillType((int)p_objRow["BillTypeKey"]);
			BillDate = (DateTime)p_objRow["BillDate"];
			DueDate = (DateTime)p_objRow["DueDate"];
		}
	}

	public class BillCollection : ComponentCollection, IBillCollection
	{
		public BillCollection()
		{
			Account = 1;
			BillType = 1;
		}

		public int Account { get; set; }
		public int BillType { get; set; }

		/// <summary>
		/// The account's bills of the bill type, oldest first.
		/// </summary>
		public Result Load()
		{
			SetOrderBy("BillDate", OrderByDirection.Ascending);
			return LoadRows("Welririx.Billing.Bill", Store.Rows("Bill", b => (int)b["AccountKey"] == Account && (int)b["BillTypeKey"] == BillType));
		}

		/// <summary>
		/// All the account's bills, oldest first.
		/// </summary>
		public Result LoadAccountBills()
		{
			SetOrderBy("BillDate", OrderByDirection.Ascending);
			return LoadRows("Welririx.Billing.Bill", Store.Rows("Bill", b => (int)b["AccountKey"] == Account));
		}

		/// <summary>
		/// The oldest due date of the loaded bills that are not paid in full; unchanged when none.
		/// </summary>
		public Result GetOldestDueDate(ref DateTime p_dtOldestDueDate)
		{
			Bill objOldest = m_Items.Cast<Bill>().Where(b => b.Unpaid > 0).OrderBy(b => b.DueDate).FirstOrDefault();
			if (objOldest == null) return Result.NoDataFound(this, "No unpaid bill");
			p_dtOldestDueDate = objOldest.DueDate;
			return Result.Success;
		}
	}
	#endregion

	#region Templates
	public class ArrangementTemplate : BusinessComponent, IArrangementTemplate
	{
		public ArrangementTemplate()
		{
			ArrangementTemplateKey = 1;
			ID = "";
		}

		public int ArrangementTemplateKey { get; set; }
		public string ID { get; set; }
		public ArrangementTimeUnit Frequency { get; private set; }
		public decimal DownPaymentAmount { get; private set; }
		public int DownPaymentDueDays { get; private set; }
		public bool isPaymentsOnly { get; private set; }
		public bool isIncludeCurrent { get; private set; }
		public bool isPayOldestFirst { get; private set; }
		public int NumberOfPayments { get; private set; }
		public decimal ArrangedPaymentAmount { get; private set; }
		public ArrangementType ArrangementType { get; private set; }

		public Result LoadByKey()
		{
			DataRow drRow = Store.Row("ArrangementTemplate", ArrangementTemplateKey);
			if (drRow == null) return Result.NoDataFound(this, "No template " + ArrangementTemplateKey);
			Fill(drRow);
			return Result.Success;
		}

		public Result LoadByID()
		{
			DataRow drRow = Store.Rows("ArrangementTemplate", r => ((string)r["ID"]).Equals(ID ?? "", StringComparison.OrdinalIgnoreCase) && (int)r[0] > 1).FirstOrDefault();
			if (drRow == null) return Result.NoDataFound(this, "No template " + ID);
			Fill(drRow);
			return Result.Success;
		}

		public override void Fill(DataRow p_objRow)
		{
			ArrangementTemplateKey = (int)p_objRow["ArrangementTemplateKey"];
			ID = (string)p_objRow["ID"];
			Frequency = Store.Enum<ArrangementTimeUnit>(p_objRow["Frequency"]);
			DownPaymentAmount = (decimal)p_objRow["DownPaymentAmount"];
			DownPaymentDueDays = (int)p_objRow["DownPaymentDueDays"];
			isPaymentsOnly = (bool)p_objRow["isPaymentsOnly"];
			isIncludeCurrent = (bool)p_objRow["isIncludeCurrent"];
			isPayOldestFirst = (bool)p_objRow["isPayOldestFirst"];
			NumberOfPayments = (int)p_objRow["NumberOfPayments"];
			ArrangedPaymentAmount = (decimal)p_objRow["ArrangedPaymentAmount"];
			ArrangementType = Store.Enum<ArrangementType>(p_objRow["ArrangementType"]);
		}
	}

	public class ArrangementTemplateCollection : ComponentCollection, IArrangementTemplateCollection
	{
		/// <summary>
		/// Loads the default templates (or the others), leaving out a key.
		/// </summary>
		public Result LoadArrangementTemplateDefault(bool p_bDefault, int p_iExcludedKey)
		{
			return LoadRows("Welririx.Billing.ArrangementTemplate", Store.Rows("ArrangementTemplate", r => (bool)r["IsDefault"] == p_bDefault && (int)r[0] != p_iExcludedKey));
		}
	}
	#endregion

	#region Bill types of an arrangement
	public class ArrangementBillType : BusinessComponent, IArrangementBillType
	{
		public ArrangementBillType()
		{
			BillType = new BillTypeInfo { BillTypeKey = 1 };
		}

		public IBillType BillType { get; set; }

		/// <summary>
		/// How many arrangements of the account hold the bill type: with p_bThisArrangement, the given
		/// arrangement; otherwise the account's other arrangements that are not closed, leaving out
		/// historic copies.
		/// </summary>
		public Result GetBillTypeCount(int p_iBillTypeKey, int p_iPaymentArrangementKey, bool p_bThisArrangement, int p_iAccountKey, ref int p_iCount)
		{
			IEnumerable<int> lstArrangements = p_bThisArrangement ? new[] { p_iPaymentArrangementKey }
				: Store.Rows("PaymentArrangement", r => (int)r["AccountKey"] == p_iAccountKey && (int)r[0] != p_iPaymentArrangementKey && (int)r["ParentArrangementKey"] <= 1 && !PaymentArrangement.IsClosedStatus((string)r["ArrangementStatus"]))
					.Select(r => (int)r[0]);
			p_iCount = lstArrangements.Count(k => Store.Rows("ArrangementBillType", b => (int)b["PaymentArrangementKey"] == k && (int)b["BillTypeKey"] == p_iBillTypeKey).Any());
			return Result.Success;
		}

		/// <summary>
		/// Adds the account's unpaid amounts of this bill type: not yet due (when current is included) and past due.
		/// </summary>
		public Result GetCurrentPastDueBalance(bool p_bIncludeCurrent, int p_iAccountKey, ref decimal p_dCurrent, ref decimal p_dPastDue)
		{
			AccountBalance objBalance = new AccountBalance(User, DateTime.Today);
			if (p_bIncludeCurrent) p_dCurrent += objBalance.GetCurrentBalance(p_iAccountKey, BillType.BillTypeKey);
			p_dPastDue += objBalance.GetPastDueBalance(p_iAccountKey, BillType.BillTypeKey);
			return Result.Success;
		}

		public override void Fill(DataRow p_objRow)
		{
			BillType = Store.BillType((int)p_objRow["BillTypeKey"]);
		}
	}

	public class ArrangementBillTypeCollection : ComponentCollection, IArrangementBillTypeCollection
	{
		public Result Add(IArrangementBillType p_objBillType)
		{
			m_Items.Add(p_objBillType);
			return Result.Success;
		}

		public Result Clear()
		{
			m_Items.Clear();
			return Result.Success;
		}

		public Result CopyFrom(IArrangementBillTypeCollection p_objOther)
		{
			m_Items.Clear();
			foreach (IArrangementBillType objBillType in p_objOther)
			{
				ArrangementBillType objCopy = New<ArrangementBillType>("Welririx.Billing.ArrangementBillType");
				objCopy.BillType = new BillTypeInfo { BillTypeKey = objBillType.BillType.BillTypeKey };
				m_Items.Add(objCopy);
			}
			return Result.Success;
		}

		public Result LoadFor(int p_iPaymentArrangementKey)
		{
			return LoadRows("Welririx.Billing.ArrangementBillType", Store.Rows("ArrangementBillType", b => (int)b["PaymentArrangementKey"] == p_iPaymentArrangementKey));
		}
	}
	#endregion

	#region Status history
	public class ArrangementStatusHistory : BusinessComponent, IArrangementStatusHistory
	{
		private PaymentArrangement m_PaymentArrangement;
		private PaymentArrangement m_HistoricArrangement;

		public ArrangementStatusHistory()
		{
			ArrangementStatusHistoryKey = 1;
			Reason = "";
			ChangedDateTime = DateTime.Today;
		}

		public int ArrangementStatusHistoryKey { get; private set; }
		public ArrangementStatus Status { get; set; }
		public ArrangementStatus PreviousStatus { get; set; }
		public DateTime ChangedDateTime { get; set; }
		public IEmployee ChangedBy { get; set; }
		public string Reason { get; set; }
		public bool isClosed { get; set; }
		public bool isOverride { get; set; }
		public DateTime AddedDateTime { get; private set; }

		public IPaymentArrangement PaymentArrangement
		{
			get { return m_PaymentArrangement ?? (m_PaymentArrangement = New<PaymentArrangement>("Welririx.Billing.PaymentArrangement")); }
		}

		public IPaymentArrangement HistoricArrangement
		{
			get { return m_HistoricArrangement ?? (m_HistoricArrangement = New<PaymentArrangement>("Welririx.Billing.PaymentArrangement")); }
		}

		public override void Fill(DataRow p_objRow)
		{
			ArrangementStatusHistoryKey = (int)p_objRow[0];
			Status = Store.Enum<ArrangementStatus>(p_objRow["Status"]);
			PreviousStatus = Store.Enum<ArrangementStatus>(p_objRow["PreviousStatus"]);
			ChangedDateTime = (DateTime)p_objRow["ChangedDateTime"];
			ChangedBy = Store.Employee((string)p_objRow["ChangedBy"]);
			Reason = (string)p_objRow["Reason"];
			isClosed = (bool)p_objRow["isClosed"];
			isOverride = (bool)p_objRow["isOverride"];
			AddedDateTime = (DateTime)p_objRow["AddedDateTime"];
			PaymentArrangement.PaymentArrangementKey = (int)p_objRow["PaymentArrangementKey"];
			HistoricArrangement.PaymentArrangementKey = (int)p_objRow["HistoricArrangementKey"];
			if (HistoricArrangement.PaymentArrangementKey > 1) HistoricArrangement.LoadByKey();
		}

		/// <summary>
		/// Stores the entry for an arrangement.
		/// </summary>
		public void Save(int p_iPaymentArrangementKey)
		{
			DataRow drRow = Store.Table("ArrangementStatusHistory").NewRow();
			ArrangementStatusHistoryKey = Store.NextKey("ArrangementStatusHistory");
			AddedDateTime = DateTime.Now;
			drRow[0] = ArrangementStatusHistoryKey;
			drRow["PaymentArrangementKey"] = p_iPaymentArrangementKey;
			drRow["Status"] = Status.ToString();
			drRow["PreviousStatus"] = PreviousStatus.ToString();
			drRow["ChangedDateTime"] = ChangedDateTime;
			drRow["ChangedBy"] = ChangedBy == null ? User.Employee.EmployeeID : ChangedBy.EmployeeID;
			drRow["Reason"] = Reason ?? "";
			drRow["isClosed"] = isClosed;
			drRow["isOverride"] = isOverride;
			drRow["HistoricArrangementKey"] = Math.Max(1, HistoricArrangement.PaymentArrangementKey == p_iPaymentArrangementKey ? 1 : HistoricArrangement.PaymentArrangementKey);
			drRow["AddedDateTime"] = AddedDateTime;
			Store.Table("ArrangementStatusHistory").Rows.Add(drRow);
		}
	}

	public class ArrangementStatusHistoryCollection : ComponentCollection, IArrangementStatusHistoryCollection
	{
		private readonly List<ArrangementStatusHistory> m_New = new List<ArrangementStatusHistory>();

		public ArrangementStatusHistoryCollection()
		{
			PaymentArrangement = 1;
		}

		public int PaymentArrangement { get; set; }

		public Result Load()
		{
			return LoadRows("Welririx.Billing.ArrangementStatusHistory", Store.Rows("ArrangementStatusHistory", r => (int)r["PaymentArrangementKey"] == PaymentArrangement));
		}

		/// <summary>
		/// Adds an entry that the arrangement's next save stores.
		/// </summary>
		public Result Add(IArrangementStatusHistory p_objHistory)
		{
			m_New.Add((ArrangementStatusHistory)p_objHistory);
			m_Items.Add(p_objHistory);
			return Result.Success;
		}

		public void SaveNew(int p_iPaymentArrangementKey)
		{
			foreach (ArrangementStatusHistory objHistory in m_New) objHistory.Save(p_iPaymentArrangementKey);
			m_New.Clear();
		}
	}
	#endregion

	#region Transactions
	public class ArrangementTransaction : BusinessComponent, IArrangementTransaction
	{
		private PaymentArrangement m_PaymentArrangement;

		public ArrangementTransaction()
		{
			ArrangementTransactionKey = 1;
			Payment = new PaymentReference { PaymentKey = 1 };
		}

		public int ArrangementTransactionKey { get; private set; }
		public ArrangementTransactionType TransactionType { get; private set; }
		public DateTime TransactionDateTime { get; private set; }
		public decimal TransactionAmount { get; private set; }
		public DateTime LastModifiedDateTime { get; private set; }
		public IPayment Payment { get; private set; }
		public IBill Bill { get; private set; }

		public IPaymentArrangement PaymentArrangement
		{
			get { return m_PaymentArrangement ?? (m_PaymentArrangement = New<PaymentArrangement>("Welririx.Billing.PaymentArrangement")); }
		}

		public override void Fill(DataRow p_objRow)
		{
			ArrangementTransactionKey = (int)p_objRow[0];
			TransactionType = Store.Enum<ArrangementTransactionType>(p_objRow["TransactionType"]);
			TransactionDateTime = (DateTime)p_objRow["TransactionDateTime"];
			TransactionAmount = (decimal)p_objRow["TransactionAmount"];
			LastModifiedDateTime = (DateTime)p_objRow["LastModifiedDateTime"];
			Payment = new PaymentReference { PaymentKey = Math.Max(1, (int)p_objRow["PaymentKey"]) };
			Bill objBill = New<Bill>("Welririx.Billing.Bill");
			DataRow drBill = Store.Row("Bill", p_objRow["BillKey"]);
			if (drBill != null) objBill.Fill(drBill);
			Bill = objBill;
		}

		/// <summary>
		/// Applies an edited schedule (rows marked ADD, UPDATE or DELETE in gcRowState) to the
		/// arrangement's transactions, and saves the arrangement's down payment and total.
		/// </summary>
		public Result ManageArrangementTransaction(DataTable p_dtTransactions)
		{
			int iKey = PaymentArrangement.PaymentArrangementKey;
			DataTable dtStored = Store.Table("ArrangementTransaction");
			foreach (DataRow drEdited in p_dtTransactions.Rows)
			{
				string sState = Converter.CastToString(drEdited["gcRowState"]);
				DataRow drStored = dtStored.Rows.Find(Converter.CastToInt(drEdited["gcArrangementTransactionKey"]));
				if (sState == "DELETE")
				{
					if (drStored != null && (int)drStored["PaymentArrangementKey"] == iKey) dtStored.Rows.Remove(drStored);
					continue;
				}
				if (sState != "ADD" && sState != "UPDATE") continue;
				if (sState == "ADD" || drStored == null)
				{
					drStored = dtStored.NewRow();
					drStored[0] = Store.NextKey("ArrangementTransaction");
					drStored["PaymentArrangementKey"] = iKey;
					drStored["PaymentKey"] = 1;
					drStored["BillKey"] = 1;
					dtStored.Rows.Add(drStored);
				}
				drStored["TransactionType"] = Converter.CastToString(drEdited["gcTransactionType"]);
				drStored["TransactionDateTime"] = Convert.ToDateTime(drEdited["gcTransactionDate"]);
				drStored["TransactionAmount"] = Converter.ConvertToDecimal(drEdited["gcAmount"]);
				drStored["LastModifiedDateTime"] = DateTime.Now;
			}
			dtStored.AcceptChanges();
			return ((PaymentArrangement)PaymentArrangement).SaveRow();
		}
	}

	/// <summary>
	/// An account's transactions; the create screen asks for it and uses nothing of it.
	/// </summary>
	public class AccountTransactionCollection : ComponentCollection
	{
	}

	public class ArrangementTransactionCollection : ComponentCollection, IArrangementTransactionCollection
	{
		public ArrangementTransactionCollection()
		{
			PaymentArrangement = 1;
		}

		public int PaymentArrangement { get; set; }

		public Result Load()
		{
			return LoadRows("Welririx.Billing.ArrangementTransaction", Store.Rows("ArrangementTransaction", r => (int)r["PaymentArrangementKey"] == PaymentArrangement));
		}
	}
	#endregion
}

namespace Welririx.CRM
{
	public class ServiceRequestType : Welririx.Billing.BusinessComponent, IServiceRequestType
	{
		public string RequestType { get; set; }
		public string Description { get; private set; }

		public Result LoadByID()
		{
			DataRow drRow = Store.Row("ServiceRequestType", RequestType ?? "");
			if (drRow == null) return new Result(this, 1, ResultSeverity.Failure, "No request type " + RequestType);
			Fill(drRow);
			return Result.Success;
		}

		public override void Fill(DataRow p_objRow)
		{
			RequestType = (string)p_objRow["RequestType"];
			Description = (string)p_objRow["Description"];
		}
	}
}
