// Stand-in for screens of other Welririx modules that src opens: the contact identity control
// (Welririx.Resources), the service request type lookup (Welririx.CRM), the account information
// viewer and the employee search (Welririx.Billing). Each shows the store's records in a small
// view of its own (the .ascx/.aspx files beside this one).
using System;
using System.Data;
using System.Linq;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Resources
{
	/// <summary>
	/// A contained control where the user names a contact by identity key or last name.
	/// </summary>
	public class ContactIdentityControlApplet : VisualApplet
	{
		protected override string PageUrl
		{
			get { return PagePath + "/ContactIdentityControl.ascx"; }
		}

		private string Named
		{
			get { return Converter.CastToString(GetControlValueContaining("ebContactIdentity")).Trim(); }
		}

		/// <summary>
		/// The identity the box names by key or last name; 1 when it names none or an unknown one.
		/// Setting another identity shows its last name in the box.
		/// </summary>
		public int PrimaryKey
		{
			get
			{
				string sName = Named;
				DataRow drIdentity = Host.Current.Business.Rows("Identity", r => Converter.CastToString(r["IdentityKey"]) == sName
					|| ((string)r["LastName"]).Equals(sName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
				return drIdentity == null ? 1 : (int)drIdentity["IdentityKey"];
			}
			set
			{
				if (value == PrimaryKey) return;
				DataRow drIdentity = Host.Current.Business.Row("Identity", value);
				SetControlValueContaining("ebContactIdentity", drIdentity == null ? "" : drIdentity["LastName"]);
			}
		}

		/// <summary>
		/// Checks the named identity; an empty box names none, an unknown one fails.
		/// </summary>
		public Result OnValidate()
		{
			return Named.Length == 0 || PrimaryKey > 1 ? Result.Success : new Result(this, 1, ResultSeverity.Failure, "No contact " + Named);
		}
	}
}

namespace Welririx.CRM
{
	/// <summary>
	/// Lists the stored service request types whose name contains a text; returns the chosen type.
	/// </summary>
	public class RequestTypeLookupApplet : SearchApplet
	{
		public Result InitView(string p_sSearch)
		{
			DataTable dtTypes = new DataTable();
			dtTypes.Columns.Add("gcRequestType", typeof(string));
			dtTypes.Columns.Add("gcDescription", typeof(string));
			foreach (DataRow drType in Host.Current.Business.Rows("ServiceRequestType", r => ((string)r["RequestType"]).IndexOf(p_sSearch ?? "", StringComparison.OrdinalIgnoreCase) >= 0))
			{
				dtTypes.Rows.Add(drType["RequestType"], drType["Description"]);
			}
			return InitView(true, true, PagePath + "/RequestTypeLookup.ascx", dtTypes);
		}

		public Result OnRequestTypeSelect()
		{
			GridState objState = Window.FindFirst<Grid>().State;
			if (objState.SelectedRows.Count == 0) return new Result(this, 1, ResultSeverity.Failure, "No request type selected");
			return Host.Current.CloseWindow(this, new object[] { objState.SelectedRows[0].Cells["gcRequestType"].Value });
		}
	}
}

namespace Welririx.Billing
{
	/// <summary>
	/// Shows an account's number, address and aging balances.
	/// </summary>
	public class AccountInformationViewerApplet : ChildVisualApplet
	{
		protected override string PageUrl
		{
			get { return PagePath + "/AccountInformationViewer.aspx"; }
		}

		public Result InitView(int p_iAccountKey)
		{
			Account objAccount = (Account)NewComponent("Welririx.Billing.Account");
			objAccount.AccountKey = p_iAccountKey;
			Result result = objAccount.LoadByKey();
			CompList.Add(objAccount, "Account");
			return result.IsSuccess ? result + OpenModalWindow(PageUrl, 400, 300, "Account " + objAccount.Number) : result;
		}

		public Result OnClose()
		{
			return CloseModalView();
		}
	}

	/// <summary>
	/// The employee search: ID, last, first and middle name; returns the grid with the chosen row.
	/// </summary>
	public class EmployeeSearchApplet : SearchApplet
	{
		public override Result InitView()
		{
			DataTable dtEmployees = new DataTable();
			foreach (string sColumn in new[] { "gcEmployeeID", "gcLastName", "gcFirstName", "gcMiddleName" }) dtEmployees.Columns.Add(sColumn, typeof(string));
			foreach (DataRow drEmployee in Host.Current.Business.Rows("Employee", null))
			{
				dtEmployees.Rows.Add(drEmployee["EmployeeID"], drEmployee["LastName"], drEmployee["FirstName"], drEmployee["MiddleName"]);
			}
			return InitView(true, true, PagePath + "/EmployeeSearch.ascx", dtEmployees);
		}
	}
}
