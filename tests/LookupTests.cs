/*
 * Exercises the payment arrangement lookup and the template search applets against a host started
 * on one account with one arrangement, its schedule and two templates. Each test builds a fresh
 * host through StartWithArrangement and opens an applet by its moniker with a key or a search
 * text. It then reads the grid rows, or the values handed back when the dialog closes.
 */
using System.Data;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// The account lookup of arrangements and the arrangement template search.
	/// </summary>
	public class LookupTests
	{
		/// <summary>
		/// Account 2 holds arrangement 2 with instalments of 100 at 40 and 10 days ago and 20 days
		/// ahead, plus one payment of -100 a day after the first; template 3 is the only one whose
		/// ID contains 50.
		/// </summary>
		private static Host StartWithArrangement()
		{
			return TestData.Start("JSMITH",
				TestData.Row("Account", "AccountKey=2", "Number=100-200"),
				TestData.Row("PaymentArrangement", "PaymentArrangementKey=2", "AccountKey=2", "ArrangedBy=JSMITH", "ArrangementStatus=Active", "StatusDateTime=" + TestData.Day(-40),
					"ArrangementType=Payments", "Frequency=Monthly", "ArrangedTotalAmount=300", "NumberOfPayments=3", "StartDateTime=" + TestData.Day(-40), "isFlaggedForSendNotice=true"),
				TestData.Row("ArrangementTransaction", "ArrangementTransactionKey=2", "PaymentArrangementKey=2", "TransactionType=Installment", "TransactionDateTime=" + TestData.Day(-40), "TransactionAmount=100"),
				TestData.Row("ArrangementTransaction", "ArrangementTransactionKey=3", "PaymentArrangementKey=2", "TransactionType=Installment", "TransactionDateTime=" + TestData.Day(-10), "TransactionAmount=100"),
				TestData.Row("ArrangementTransaction", "ArrangementTransactionKey=4", "PaymentArrangementKey=2", "TransactionType=Installment", "TransactionDateTime=" + TestData.Day(20), "TransactionAmount=100"),
				TestData.Row("ArrangementTransaction", "ArrangementTransactionKey=5", "PaymentArrangementKey=2", "TransactionType=Payment", "TransactionDateTime=" + TestData.Day(-39), "TransactionAmount=-100", "PaymentKey=2"),
				TestData.Row("ArrangementTemplate", "ArrangementTemplateKey=2", "ID=STD-6M", "ArrangementType=Payments"),
				TestData.Row("ArrangementTemplate", "ArrangementTemplateKey=3", "ID=FIX-50", "ArrangementType=FixedAmount"));
		}

		[Fact]
		public void LookupListsTheAccountsArrangements()
		{
			Host objHost = StartWithArrangement();
			objHost.Open("Welririx.Billing.PaymentArrangementLookupApplet", 2);

			// Single fails the test unless the lookup lists exactly one arrangement for account 2;
			// 300 in the expected row matches ArrangedTotalAmount, and the final Y lines up with
			// the notice flag set true in the data.
			DataRow drRow = objHost.Top.FindFirst<Grid>().State.Data.Table.Rows.Cast<DataRow>().Single();
			Assert.Equal(new object[] { 2, "Active", System.DateTime.Today.AddDays(-40).ToShortDateString(), 10, "JSMITH", 300d, 200d, "", "Y" }, drRow.ItemArray);
		}

		[Fact]
		public void LookupOfAccountKeyOneOpensNothing()
		{
			Host objHost = StartWithArrangement();
			// The data has no account with key 1, so the open still reports success but no window
			// ends up on top.
			Assert.True(objHost.Open("Welririx.Billing.PaymentArrangementLookupApplet", 1).IsSuccess);
			Assert.Null(objHost.Top);
		}

		[Fact]
		public void TemplateSearchReturnsTheSelectedTemplate()
		{
			Host objHost = StartWithArrangement();
			objHost.Open("Welririx.Billing.PaymentArrangementTemplateSearchApplet", "50");
			Assert.Equal(new object[] { "3" }, objHost.Top.FindFirst<Grid>().State.Data.Table.Rows.Cast<DataRow>().Select(r => (object)r[0].ToString()).ToArray());
			// A search text of -50 still finds only FIX-50, so the search matches part of the ID
			// rather than all of it.
			objHost.SetValue("ebTemplateID", "-50");
			objHost.Click("btnTemplateSearch");
			Assert.Equal(1, objHost.Top.FindFirst<Grid>().State.Data.Count);
			// Clicking select with no grid row chosen leaves the dialog open; only after row 3 is
			// picked does the second click close it and hand back the grid state.
			objHost.Click("btnTemplateSelect");
			Assert.NotNull(objHost.Top);
			objHost.Select("gdTemplateID", true, "3");
			objHost.Click("btnTemplateSelect");

			GridState.GridRow objRow = ((GridState)objHost.Returned[0]).SelectedRows[0];
			Assert.Equal("FIX-50", objRow.Cells["ArrangementTemplate.ID"].Value);
			Assert.Equal(3, objRow.Cells["ArrangementTemplate.ArrangementTemplateKey"].Value);
		}
	}
}
