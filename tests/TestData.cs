using System;
using System.IO;
using System.Linq;
using System.Text;
using Welririx.UI.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// Starts a host on a small data set whose dates are relative to today.
	/// </summary>
	public static class TestData
	{
		/// <summary>
		/// A date n days from today, as the data file writes it.
		/// </summary>
		public static string Day(int p_iDays)
		{
			return DateTime.Today.AddDays(p_iDays).ToString("yyyy-MM-dd");
		}

		public static string Row(string p_sTable, params string[] p_arrPairs)
		{
			StringBuilder objRow = new StringBuilder("<" + p_sTable + ">");
			foreach (string sPair in p_arrPairs)
			{
				string[] arrParts = sPair.Split(new[] { '=' }, 2);
				objRow.Append("<" + arrParts[0] + ">" + arrParts[1] + "</" + arrParts[0] + ">");
			}
			return objRow.Append("</" + p_sTable + ">").ToString();
		}

		/// <summary>
		/// The rows every test shares: two employees (one with all rights, one with none), aging setup
		/// 1000, bill types and request types; then the test's own rows.
		/// </summary>
		public static Host Start(string p_sEmployee, params string[] p_arrRows)
		{
			string[] arrCommon =
			{
				Row("Employee", "EmployeeID=JSMITH", "FirstName=John", "LastName=Smith", "Rights=35397,35418,35419,35420,35421,35422,35423,35427,35428,35429"),
				Row("Employee", "EmployeeID=MJONES", "FirstName=Mary", "LastName=Jones", "Rights="),
				Row("AgingBlocksSetup", "AgingBlocksKey=1000", "AgingBlock1=30", "AgingBlock2=60", "AgingBlock3=90", "AgingBlock4=120"),
				Row("BillType", "BillTypeKey=2", "BillType=Water"),
				Row("BillType", "BillTypeKey=3", "BillType=Sewer"),
				Row("ArrangementTemplate", "ArrangementTemplateKey=1", "ArrangementType=None", "Frequency=None"),
				Row("ServiceRequestType", "RequestType=DELQ.NOTICE.RP", "Description=Notice"),
				Row("ServiceRequestType", "RequestType=FIELD.VISIT", "Description=Visit")
			};
			string sFile = Path.Combine(Path.GetTempPath(), "billing-test-" + Guid.NewGuid().ToString("N") + ".xml");
			File.WriteAllText(sFile, "<BillingData>" + String.Concat(arrCommon.Concat(p_arrRows).ToArray()) + "</BillingData>");
			return new Host(sFile, p_sEmployee, AppDomain.CurrentDomain.BaseDirectory);
		}
	}
}
