// Stand-in for the Welririx billing common components (Welririx.Billing.BillingCommon): account
// balances by bill type, line items and their pending states, computed from the store's rows.
using System;
using System.Collections;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;

namespace Welririx.Billing.BillingCommon
{
	/// <summary>
	/// An account's unpaid amounts of one bill type, as of a date; line items whose pending state
	/// is not resolved are left out.
	/// </summary>
	public class AccountBalance
	{
		private readonly DateTime m_AsOf;

		public AccountBalance(IAccessUser p_objUser, DateTime p_dtAsOf)
		{
			m_AsOf = p_dtAsOf.Date;
		}

		/// <summary>
		/// Unpaid amounts of bills not yet due.
		/// </summary>
		public decimal GetCurrentBalance(int p_iAccountKey, int p_iBillTypeKey)
		{
			return Unpaid(p_iAccountKey, p_iBillTypeKey, false);
		}

		/// <summary>
		/// Unpaid amounts of bills past their due date.
		/// </summary>
		public decimal GetPastDueBalance(int p_iAccountKey, int p_iBillTypeKey)
		{
			return Unpaid(p_iAccountKey, p_iBillTypeKey, true);
		}

		private decimal Unpaid(int p_iAccountKey, int p_iBillTypeKey, bool p_bPastDue)
		{
			return Host.Current.Business.UnpaidResolved(b => (int)b["AccountKey"] == p_iAccountKey && (int)b["BillTypeKey"] == p_iBillTypeKey
				&& (((DateTime)b["DueDate"]).Date < m_AsOf) == p_bPastDue);
		}
	}

	public class LineItem : BusinessComponent, ILineItem
	{
		private DataRow m_Row;

		public long LineItemKey { get; set; }

		public decimal Unpaid
		{
			get { return m_Row == null ? 0m : (decimal)m_Row["Amount"] - (decimal)m_Row["Paid"]; }
		}

		public Result Clear()
		{
			m_Row = null;
			LineItemKey = 1;
			return Result.Success;
		}

		public Result LoadByKey()
		{
			m_Row = Store.Row("LineItem", LineItemKey);
			return m_Row == null ? Result.NoDataFound(this, "No line item " + LineItemKey) : Result.Success;
		}

		public override void Fill(DataRow p_objRow)
		{
			m_Row = p_objRow;
			LineItemKey = (long)p_objRow["LineItemKey"];
		}
	}

	/// <summary>
	/// What a line item's pending state means for an arrangement.
	/// </summary>
	public class LineItemPendingStates : BusinessComponent, ILineItemPendingStates
	{
		public Result GetLineItemPendingStateAction(LineItemPendingStatus p_eStatus, long p_lLineItemKey, ref LineItemPendingStateAction p_eAction)
		{
			DataRow drLineItem = Store.Row("LineItem", p_lLineItemKey);
			if (drLineItem == null || (string)drLineItem["PendingAction"] == "")
			{
				return Result.NoDataFound(this, "No pending state for line item " + p_lLineItemKey);
			}
			p_eAction = (LineItemPendingStateAction)Enum.Parse(typeof(LineItemPendingStateAction), (string)drLineItem["PendingAction"]);
			return Result.Success;
		}

		public override void Fill(DataRow p_objRow)
		{
		}
	}
}
