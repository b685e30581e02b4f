// Stand-in for the Welririx business data layer: an in-memory DataSet, loaded from an XML data
// file, that the business component stand-ins load, filter, sort and save rows of.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.Billing
{
	/// <summary>
	/// An employee, who may be the logged-in user.
	/// </summary>
	public class Employee : IEmployee
	{
		public string EmployeeID { get; set; }

		/// <summary>
		/// The stored employee's first and last name.
		/// </summary>
		public string Name
		{
			get
			{
				DataRow drEmployee = Welririx.UI.Web.Host.Current.Business.Row("Employee", EmployeeID ?? "");
				return drEmployee == null ? "" : drEmployee["FirstName"] + " " + drEmployee["LastName"];
			}
		}
	}

	/// <summary>
	/// The logged-in user: rights from the data, and no licences.
	/// </summary>
	public class AccessUser : IAccessUser
	{
		private readonly List<int> m_Rights;

		public AccessUser(IEmployee p_objEmployee, IEnumerable<int> p_lstRights)
		{
			Employee = p_objEmployee;
			m_Rights = p_lstRights.ToList();
		}

		public IEmployee Employee { get; private set; }

		public bool HasAccess(int p_iAccessID)
		{
			return m_Rights.Contains(p_iAccessID);
		}

		public bool HasLicense(string p_sLicense)
		{
			return false;
		}
	}

	public class BusinessStore
	{
		#region Schema
		/// <summary>
		/// Each table's columns as name:type; the first column is the key.
		/// </summary>
		private static readonly string[][] m_Schema = new string[][]
		{
			new[] { "Employee", "EmployeeID:string", "FirstName:string", "MiddleName:string", "LastName:string", "Rights:string" },
			new[] { "Account", "AccountKey:int", "Number:string", "ServiceAddress:string", "MeterReadingCycle:string", "MeterReadingRoute:string", "ArrangementBalance:decimal" },
			new[] { "BillType", "BillTypeKey:int", "BillType:string" },
			new[] { "Bill", "BillKey:int", "AccountKey:int", "BillTypeKey:int", "BillDate:DateTime", "DueDate:DateTime" },
			new[] { "LineItem", "LineItemKey:long", "BillKey:int", "Amount:decimal", "Paid:decimal", "PendingAction:string" },
			new[] { "AgingBlocksSetup", "AgingBlocksKey:int", "AgingBlock1:int", "AgingBlock2:int", "AgingBlock3:int", "AgingBlock4:int" },
			new[] { "ArrangementTemplate", "ArrangementTemplateKey:int", "ID:string", "IsDefault:bool", "ArrangementType:string", "Frequency:string", "NumberOfPayments:int", "ArrangedPaymentAmount:decimal", "DownPaymentAmount:decimal", "DownPaymentDueDays:int", "isPaymentsOnly:bool", "isIncludeCurrent:bool", "isPayOldestFirst:bool" },
			new[] { "Identity", "IdentityKey:int", "FirstName:string", "LastName:string" },
			new[] { "PaymentArrangement", "PaymentArrangementKey:int", "AccountKey:int", "ArrangedBy:string", "ArrangedDateTime:DateTime", "AddedDateTime:DateTime", "ArrangementStatus:string", "StatusDateTime:DateTime", "ArrangementType:string", "Frequency:string", "ArrangedTotalAmount:decimal", "ArrangedPaymentAmount:decimal", "DelinquentBalance:decimal", "DownPaymentAmount:decimal", "DownPaymentDueDateTime:DateTime", "StartDateTime:DateTime", "EndDateTime:DateTime", "NumberOfPayments:int", "isPaymentsOnly:bool", "isIncludeCurrent:bool", "isPayOldestFirst:bool", "isPaymentsAveraged:bool", "isFlaggedForSendNotice:bool", "ArrangementTemplateKey:int", "ParentArrangementKey:int", "GuarantorKey:int" },
			new[] { "ArrangementBillType", "ArrangementBillTypeKey:int", "PaymentArrangementKey:int", "BillTypeKey:int" },
			new[] { "ArrangementTransaction", "ArrangementTransactionKey:int", "PaymentArrangementKey:int", "TransactionType:string", "TransactionDateTime:DateTime", "TransactionAmount:decimal", "PaymentKey:int", "BillKey:int", "LastModifiedDateTime:DateTime" },
			new[] { "ArrangementStatusHistory", "ArrangementStatusHistoryKey:int", "PaymentArrangementKey:int", "Status:string", "PreviousStatus:string", "ChangedDateTime:DateTime", "ChangedBy:string", "Reason:string", "isClosed:bool", "isOverride:bool", "HistoricArrangementKey:int", "AddedDateTime:DateTime" },
			new[] { "ServiceRequestType", "RequestType:string", "Description:string" },
			new[] { "ServiceRequest", "ServiceRequestKey:int", "PaymentArrangementKey:int", "RequestType:string", "AddedDateTime:DateTime", "AddedBy:string" }
		};
		#endregion

		private readonly DataSet m_Data = new DataSet("BillingData");

		/// <summary>
		/// Loads the data file into typed tables.
		/// </summary>
		public BusinessStore(string p_sDataFile)
		{
			foreach (string[] arrTable in m_Schema)
			{
				DataTable dtTable = m_Data.Tables.Add(arrTable[0]);
				foreach (string sColumn in arrTable.Skip(1))
				{
					string[] arrParts = sColumn.Split(':');
					Type objType = arrParts[1] == "string" ? typeof(string) : arrParts[1] == "int" ? typeof(int) : arrParts[1] == "long" ? typeof(long)
						: arrParts[1] == "bool" ? typeof(bool) : arrParts[1] == "decimal" ? typeof(decimal) : typeof(DateTime);
					DataColumn dcColumn = dtTable.Columns.Add(arrParts[0], objType);
					if (objType != typeof(string) && objType != typeof(DateTime)) dcColumn.DefaultValue = Convert.ChangeType(objType == typeof(bool) ? (object)false : 0, objType);
					if (objType == typeof(DateTime)) dcColumn.DefaultValue = DateTime.MinValue;
					if (objType == typeof(string)) dcColumn.DefaultValue = "";
				}
				dtTable.PrimaryKey = new[] { dtTable.Columns[0] };
			}
			m_Data.ReadXml(p_sDataFile, XmlReadMode.IgnoreSchema);
			foreach (DataTable dtTable in m_Data.Tables)
			{
				foreach (DataRow drRow in dtTable.Rows)
				{
					foreach (DataColumn dcColumn in dtTable.Columns.Cast<DataColumn>().Where(c => drRow[c] is DBNull)) drRow[dcColumn] = dcColumn.DefaultValue;
				}
			}
			m_Data.AcceptChanges();
		}

		public DataTable Table(string p_sName)
		{
			return m_Data.Tables[p_sName];
		}

		/// <summary>
		/// The next free key of a table; real records have keys above 1.
		/// </summary>
		public int NextKey(string p_sTable)
		{
			DataTable dtTable = Table(p_sTable);
			return Math.Max(1, dtTable.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).DefaultIfEmpty(1).Max()) + 1;
		}

		/// <summary>
		/// The rows of a table that meet a filter (all rows for a null filter).
		/// </summary>
		public IEnumerable<DataRow> Rows(string p_sTable, Func<DataRow, bool> p_objFilter)
		{
			return Table(p_sTable).Rows.Cast<DataRow>().Where(p_objFilter ?? (r => true));
		}

		/// <summary>
		/// The unpaid amounts of the line items of the bills that meet a filter, leaving out line items
		/// whose pending state is not resolved.
		/// </summary>
		public decimal UnpaidResolved(Func<DataRow, bool> p_objBillFilter)
		{
			return Rows("Bill", p_objBillFilter)
				.SelectMany(b => Rows("LineItem", l => (int)l["BillKey"] == (int)b["BillKey"] && (string)l["PendingAction"] == ""))
				.Sum(l => (decimal)l["Amount"] - (decimal)l["Paid"]);
		}

		public DataRow Row(string p_sTable, object p_objKey)
		{
			return Table(p_sTable).Rows.Find(p_objKey);
		}

		/// <summary>
		/// The key of the arrangement before or after one among its account's arrangements; 1 when none.
		/// </summary>
		public int Neighbour(object p_objComponent, int p_iKey, int p_iStep)
		{
			IPaymentArrangement objArrangement = p_objComponent as IPaymentArrangement;
			if (objArrangement == null) return 1;
			List<int> lstKeys = Rows("PaymentArrangement", r => (int)r["AccountKey"] == objArrangement.Account.AccountKey && (int)r["ParentArrangementKey"] <= 1)
				.Select(r => (int)r[0]).OrderBy(k => k).ToList();
			int iIndex = lstKeys.IndexOf(p_iKey) + p_iStep;
			return iIndex >= 0 && iIndex < lstKeys.Count && lstKeys.Contains(p_iKey) ? lstKeys[iIndex] : 1;
		}

		public IBillType BillType(int p_iBillTypeKey)
		{
			return new BillTypeInfo { BillTypeKey = p_iBillTypeKey };
		}

		/// <summary>
		/// An enum member stored by name; an empty cell gives the first member.
		/// </summary>
		public T Enum<T>(object p_objCell)
		{
			string sName = Converter.CastToString(p_objCell);
			return sName.Length == 0 ? default(T) : (T)System.Enum.Parse(typeof(T), sName);
		}

		public IEmployee Employee(string p_sEmployeeID)
		{
			return new Employee { EmployeeID = p_sEmployeeID ?? "" };
		}

		/// <summary>
		/// Logs an employee in; an unknown ID is refused.
		/// </summary>
		public IAccessUser LogIn(string p_sEmployeeID)
		{
			DataRow drEmployee = Row("Employee", p_sEmployeeID);
			if (drEmployee == null) throw new ArgumentException("Unknown employee " + p_sEmployeeID);
			IEnumerable<int> lstRights = ((string)drEmployee["Rights"]).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Int32.Parse);
			return new AccessUser(Employee(p_sEmployeeID), lstRights);
		}

		/// <summary>
		/// The components of one kind that meet search criteria; the criteria's fields name the kind
		/// ("ArrangementTemplate.ID").
		/// </summary>
		public IList Search(DBOperativeCollection p_objCriteria, IAccessUser p_objUser)
		{
			string sKind = p_objCriteria.Count == 0 ? "ArrangementTemplate" : p_objCriteria[0].Field.Split('.')[0];
			ArrayList lstFound = new ArrayList();
			foreach (DataRow drRow in Rows(sKind, null).OrderBy(r => r[0]))
			{
				BusinessComponent objComponent = (BusinessComponent)Welririx.UI.Web.Host.Current.NewComponent("Welririx.Billing." + sKind, p_objUser);
				objComponent.Fill(drRow);
				if (p_objCriteria.All(c => c.IsMetBy(Welririx.UI.Web.Binder.GetPath(objComponent, c.Field, true))))
				{
					lstFound.Add(objComponent);
				}
			}
			return lstFound;
		}
	}

	/// <summary>
	/// A business component: works on the rows of the store for a user.
	/// </summary>
	public abstract class BusinessComponent
	{
		protected BusinessStore Store { get; private set; }
		protected IAccessUser User { get; private set; }

		public void Attach(BusinessStore p_objStore, IAccessUser p_objUser)
		{
			Store = p_objStore;
			User = p_objUser;
		}

		/// <summary>
		/// Takes the values of a row.
		/// </summary>
		public abstract void Fill(DataRow p_objRow);

		protected T New<T>(string p_sMoniker) where T : class
		{
			return Welririx.UI.Web.Host.Current.NewComponent(p_sMoniker, User) as T;
		}
	}
}
