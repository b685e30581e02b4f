/*
 * Drives the payment arrangement viewer for account 2 through viewing, editing terms, rearranging,
 * recording a historic copy, unarranging and editing the transaction schedule. Each test starts a
 * fresh host and opens the viewer on arrangement 2 or 3. It then checks the bullet lines, the
 * transaction and history grids, the visibility of action labels, message boxes, or the stored
 * arrangement and transaction rows. Schedule edits go through ChangeRow with add, edit or delete
 * and stay in the grid until lblUpdateTransaction saves them.
 */
using System;
using System.Data;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// Viewing, editing, rearranging, recording and unarranging a stored arrangement, and editing its schedule.
	/// </summary>
	public class ViewerTests
	{
		private const string Viewer = "Welririx.Billing.PaymentArrangementInfoViewerApplet";

		/// <summary>
		/// Every transaction row it writes carries a PaymentKey; the grouping test relies on two
		/// payment rows sharing one.
		/// </summary>
		private static string Transaction(int p_iKey, int p_iArrangement, string p_sType, int p_iDays, decimal p_dAmount, int p_iPayment)
		{
			return TestData.Row("ArrangementTransaction", "ArrangementTransactionKey=" + p_iKey, "PaymentArrangementKey=" + p_iArrangement, "TransactionType=" + p_sType,
				"TransactionDateTime=" + TestData.Day(p_iDays), "TransactionAmount=" + p_dAmount, "PaymentKey=" + p_iPayment);
		}

		/// <summary>
		/// Account 2 owes 300 of water. Arrangement 2 schedules it in 3 monthly payments with none made;
		/// arrangement 3 (fixed amount) has a payment split over two rows and is behind.
		/// </summary>
		private static Host Start(string p_sEmployee)
		{
			// Arrangement 2's instalments fall 5, 35 and 66 days ahead at 100 each; arrangement 3
			// has 50 instalments 50 and 20 days ago and 10 days ahead, and payments of -30 and -20
			// on the same day, both with PaymentKey 7.
			return TestData.Start(p_sEmployee,
				TestData.Row("Account", "AccountKey=2", "Number=100-200"),
				TestData.Row("Bill", "BillKey=2", "AccountKey=2", "BillTypeKey=2", "BillDate=" + TestData.Day(-60), "DueDate=" + TestData.Day(-40)),
				TestData.Row("LineItem", "LineItemKey=2", "BillKey=2", "Amount=300"),
				TestData.Row("Identity", "IdentityKey=2", "FirstName=Robert", "LastName=Green"),
				TestData.Row("PaymentArrangement", "PaymentArrangementKey=2", "AccountKey=2", "ArrangedBy=JSMITH", "ArrangedDateTime=" + TestData.Day(-12), "ArrangementStatus=Active",
					"ArrangementType=Payments", "Frequency=Monthly", "ArrangedTotalAmount=300", "NumberOfPayments=3", "StartDateTime=" + TestData.Day(5), "GuarantorKey=2"),
				TestData.Row("ArrangementBillType", "ArrangementBillTypeKey=2", "PaymentArrangementKey=2", "BillTypeKey=2"),
				Transaction(2, 2, "Installment", 5, 100, 1), Transaction(3, 2, "Installment", 35, 100, 1), Transaction(4, 2, "Installment", 66, 100, 1),
				TestData.Row("ArrangementStatusHistory", "ArrangementStatusHistoryKey=2", "PaymentArrangementKey=2", "Status=Active", "Reason=Created", "ChangedBy=JSMITH", "AddedDateTime=" + TestData.Day(-12)),
				TestData.Row("ArrangementStatusHistory", "ArrangementStatusHistoryKey=3", "PaymentArrangementKey=2", "Status=Brokenbyothers", "PreviousStatus=Active", "Reason=Other", "ChangedBy=JSMITH", "AddedDateTime=" + TestData.Day(-2)),
				TestData.Row("PaymentArrangement", "PaymentArrangementKey=3", "AccountKey=2", "ArrangedBy=JSMITH", "ArrangementStatus=Active", "ArrangementType=FixedAmount",
					"Frequency=Monthly", "ArrangedTotalAmount=150", "ArrangedPaymentAmount=50", "StartDateTime=" + TestData.Day(-50)),
				Transaction(5, 3, "Installment", -50, 50, 1), Transaction(6, 3, "Payment", -49, -30, 7), Transaction(7, 3, "Payment", -49, -20, 7),
				Transaction(8, 3, "Installment", -20, 50, 1), Transaction(9, 3, "Installment", 10, 50, 1));
		}

		private static DataRow[] Rows(Host p_objHost, string p_sGrid)
		{
			// Reads a grid's rows through its GridState value rather than through the control.
			return ((GridState)p_objHost.Top.GetValue(p_sGrid, true)).Data.Table.Rows.Cast<DataRow>().ToArray();
		}

		private static DataRow Stored(Host p_objHost, int p_iKey)
		{
			return p_objHost.Business.Row("PaymentArrangement", p_iKey);
		}

		#region Viewing
		[Fact]
		public void ViewerShowsTermsTransactionsAndHistory()
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 2);

			Assert.Equal(new[]
			{
				"Account 100-200", "The arrangement is current", "Status: Active", "Arranged on " + DateTime.Today.AddDays(-12).ToShortDateString() + " by John Smith",
				"Guarantor: Robert Green", "Bill types arranged: Water", "Total arranged: " + 300m.ToString("C") + ", plus new bills as they come due",
				"3 Monthly payments of " + 100m.ToString("C"), "First payment due " + DateTime.Today.AddDays(5).ToShortDateString()
			}, CreateTests.Bullets(objHost));
			// The balance column is a running sum of the schedule: 100, then 200, then 300.
			Assert.Equal(new object[] { 100m, 200m, 300m }, Rows(objHost, "gdPaymentTransactions").Select(r => r["gcBalance"]).ToArray());
			// The first history entry has no previous status, and the Brokenbyothers entry shows
			// Active.
			Assert.Equal(new object[] { "", "Active" }, Rows(objHost, "gdStatusHistory").Select(r => r["gcPreviousStatus"]).ToArray());
			Assert.True(objHost.Top.FindControl("lblEditTerms").Visible);
		}

		[Fact]
		public void PaymentsAreGroupedBehindArrangementsShowTheirDaysAndPastBalancesAreRed()
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 3);

			// Transactions 6 and 7 share PaymentKey 7 and are shown as one row keyed 6 with their
			// amounts summed, -30 plus -20 giving -50.
			Assert.Equal(new[] { "5:50", "6:-50", "8:50", "9:50" }, Rows(objHost, "gdPaymentTransactions").Select(r => r[0] + ":" + Decimal.Round((decimal)r["gcAmount"])).ToArray());
			// Running balance: 50, then 50 - 50 = 0, then 50, then 100.
			Assert.Equal(new object[] { 50m, 0m, 50m, 100m }, Rows(objHost, "gdPaymentTransactions").Select(r => r["gcBalance"]).ToArray());
			// Only the past rows with a non-zero balance, 5 and 8, get a foreground colour on
			// their balance cell; row 6 is also past but stands at zero.
			Assert.Equal(new[] { "5|gcBalance", "8|gcBalance" }, ((GridState)objHost.Top.GetValue("gdPaymentTransactions", true)).Foregrounds.Keys.ToArray());
			// 20 days behind matches the unpaid instalment due 20 days ago; the earlier one is
			// covered by the -50 payment.
			Assert.Contains("The arrangement is 20 days behind", CreateTests.Bullets(objHost));
			Assert.Contains("Monthly payments of " + 50m.ToString("C") + " until the balance is paid", CreateTests.Bullets(objHost));
			Assert.Contains(objHost.GetMessage("TermsNotEditable"), CreateTests.Bullets(objHost));
			Assert.False(objHost.Top.FindControl("lblEditTerms").Visible);
		}

		[Fact]
		public void LastPaymentLineShowsTheRegularAmountThenTheLastOne()
		{
			Host objHost = Start("JSMITH");
			objHost.Business.Row("PaymentArrangement", 2)["ArrangedTotalAmount"] = 310m;
			objHost.Open(Viewer, 2);

			// 310 over 3 payments gives 103.33 for the first two and 310 - 2 × 103.33 = 103.34 for
			// the last.
			Assert.Contains("2 Monthly payments of " + 103.33m.ToString("C") + " and a last payment of " + 103.34m.ToString("C"), CreateTests.Bullets(objHost));
		}

		[Fact]
		public void NextPreviousAndAccountLinkStepThroughTheAccount()
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 2);
			objHost.Click("btnNext");
			// Next moves to arrangement 3, whose grid has four rows after grouping, and Previous
			// returns to arrangement 2's three.
			Assert.Equal(4, Rows(objHost, "gdPaymentTransactions").Length);
			objHost.Click("btnPrevious");
			Assert.Equal(3, Rows(objHost, "gdPaymentTransactions").Length);

			objHost.Click("lblAccountNumberText");
			// The account link opens a screen whose account number box holds 100-200.
			Assert.Equal("100-200", objHost.Top.GetValue("ebAccountNumber", false));
		}
		#endregion

		#region Actions
		[Fact]
		public void EditOpensTheStoredTermsAndSaveUpdatesThemAndTheViewer()
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 2);
			objHost.Click("lblEditTerms");
			// The editor shows a Payments arrangement as type FixedPeriod with the payment count
			// option on, and bill type 2 is preselected in the grid.
			Assert.Equal("FixedPeriod", objHost.Top.GetValue("ddType", true));
			Assert.Equal(true, objHost.Top.GetValue("rbPayments", true));
			Assert.Equal("3", objHost.Top.GetValue("ebPayments", true).ToString());
			Assert.Equal(DateTime.Today.AddDays(5), objHost.Top.GetValue("ebStartDateTime", true));
			Assert.True(objHost.Top.FindFirst<Grid>().State.RowIsSelected("2"));

			objHost.SetValue("ebPayments", "2");
			objHost.Click("btnSave");
			// The save waits for an OK answer before the stored count and the viewer's schedule
			// both show two payments.
			objHost.Answer("OK");

			Assert.Equal(2, Stored(objHost, 2)["NumberOfPayments"]);
			Assert.Equal(2, Rows(objHost, "gdPaymentTransactions").Length);
		}

		[Fact]
		public void RearrangeRecordsAReasonAndTheLatestEarlierStatus()
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 2);
			objHost.Click("lblRearrange");
			objHost.Click("btnSave");
			objHost.SetValue("ebRearrangeReason", "Lost job");
			objHost.Click("btnRearrangeSave");

			DataRow drLatest = objHost.Business.Rows("ArrangementStatusHistory", r => (int)r["PaymentArrangementKey"] == 2).OrderBy(r => (int)r[0]).Last();
			// The previous status comes from the latest history entry, Brokenbyothers, even though
			// the stored ArrangementStatus column is Active and stays so.
			Assert.Equal(new object[] { "Rearranged", "Brokenbyothers", "Lost job" }, new[] { drLatest["Status"], drLatest["PreviousStatus"], drLatest["Reason"] });
			Assert.Equal("Active", Stored(objHost, 2)["ArrangementStatus"]);
		}

		[Fact]
		public void RecordKeepsAHistoricCopyThatTheViewerShowsAsSuch()
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 2);
			objHost.Click("lblRecord");
			Assert.Equal(objHost.GetMessage("Record"), objHost.Box.Text);
			objHost.Answer("Yes");
			Assert.Equal(objHost.GetMessage("RecordSuccess"), objHost.Box.Text);

			// Record adds a new arrangement row pointing back to 2 through ParentArrangementKey,
			// and the last history row of 2 names that copy's key.
			DataRow drCopy = objHost.Business.Rows("PaymentArrangement", r => (int)r["ParentArrangementKey"] == 2).Single();
			Assert.Equal(drCopy[0].ToString(), Rows(objHost, "gdStatusHistory").Last()["gcHistoricRecord"]);
			objHost.Answer("OK");
			objHost.Open(Viewer, (int)drCopy[0]);
			// The copy's second bullet is the HistoricRecord message filled with today's date and
			// the full name of employee JSMITH, and all of its action labels are hidden.
			Assert.Equal(String.Format(objHost.GetMessage("HistoricRecord"), DateTime.Today.ToShortDateString(), "John Smith"), CreateTests.Bullets(objHost)[1]);
			Assert.All(new[] { "lblRecord", "lblEditTerms", "lblUnArrange", "lblRearrange", "lblUpdateTransaction" }, c => Assert.False(objHost.Top.FindControl(c).Visible));
			objHost.Open(Viewer, 2);
			objHost.Click("lblEditTerms");
			// The original still has bill type 2 selected when its terms are edited, so making the
			// copy did not take the bill type away from it.
			Assert.True(objHost.Top.FindFirst<Grid>().State.RowIsSelected("2"));
		}

		[Fact]
		public void UnarrangeClosesTheArrangementAndLocksIt()
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 2);
			objHost.Click("lblUnArrange");
			objHost.SetValue("ebUnarrangeReason", "Disputed");
			objHost.Click("btnUnarrangeSave");

			Assert.Equal(ArrangementStatus.Unarranged.ToString(), Stored(objHost, 2)["ArrangementStatus"]);
			DataRow drLatest = Rows(objHost, "gdStatusHistory").Last();
			// The new history entry records the previous status Brokenbyothers, a closed flag and
			// the reason, and the edit, unarrange and schedule update labels are then hidden.
			Assert.Equal(new object[] { "Brokenbyothers", true, "Disputed" }, new[] { drLatest["gcPreviousStatus"], drLatest["gcClosed"], drLatest["gcReason"] });
			Assert.False(objHost.Top.FindControl("lblEditTerms").Visible);
			Assert.False(objHost.Top.FindControl("lblUnArrange").Visible);
			Assert.False(objHost.Top.FindControl("lblUpdateTransaction").Visible);
		}

		[Fact]
		public void ActionsNeedTheirAccessRights()
		{
			Host objHost = Start("MJONES");
			objHost.Open(Viewer, 2);
			// Without rights none of these actions opens a window or a message box, and the later
			// delete request leaves all three schedule rows.
			foreach (string sAction in new[] { "lblEditTerms", "lblRearrange", "lblRecord", "lblUnArrange" })
			{
				objHost.Click(sAction);
				Assert.Single(objHost.Windows);
				Assert.Null(objHost.Box);
			}
			objHost.ChangeRow("gdPaymentTransactions", "delete", "2", new System.Collections.Generic.Dictionary<string, string>());
			Assert.Equal(3, Rows(objHost, "gdPaymentTransactions").Length);
		}
		#endregion

		#region Schedule editing
		[Fact]
		public void TransactionTypeDialogFillsTheEditedRow()
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 2);
			// A null key means the popup serves the row about to be added, so the type chosen here
			// ends up on the next added row.
			objHost.CellPopup("gdPaymentTransactions", null, "gcTransactionType");
			objHost.SetValue("ddbTransactionType", "DownPayment");
			objHost.Click("btnTypeSave");
			objHost.ChangeRow("gdPaymentTransactions", "add", null, new System.Collections.Generic.Dictionary<string, string> { { "gcTransactionDate", TestData.Day(6) }, { "gcAmount", "30" } });

			// Index 1 because the grid is in date order, so the new row at day 6 sits after the
			// instalment at day 5; gcRowState ADD marks it as a pending addition.
			DataRow drAdded = Rows(objHost, "gdPaymentTransactions")[1];
			Assert.Equal(new object[] { "DownPayment", 30m, "ADD" }, new[] { drAdded["gcTransactionType"], drAdded["gcAmount"], drAdded["gcRowState"] });
		}

		[Theory]
		[InlineData("add", null, "Installment", -1, "INVALIDTransactionDate")]
		[InlineData("add", null, "Installment", 3, "INVALIDTransactionDate")]
		[InlineData("edit", "3", "Installment", -1, "INVALIDTransactionDate")]
		public void RowsDatedBeforeTodayOrTheStartAreRefused(string p_sChange, string p_sKey, string p_sType, int p_iDays, string p_sMessage)
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 2);
			objHost.ChangeRow("gdPaymentTransactions", p_sChange, p_sKey, new System.Collections.Generic.Dictionary<string, string>
				{ { "gcTransactionType", p_sType }, { "gcTransactionDate", TestData.Day(p_iDays) }, { "gcAmount", "10" } });

			Assert.Equal(objHost.GetMessage(p_sMessage), objHost.Box.Text);
			// The schedule keeps its original offsets of 5, 35 and 66 days, so a refused change
			// leaves no trace in the grid.
			Assert.Equal(new[] { 5, 35, 66 }, Rows(objHost, "gdPaymentTransactions").Select(r => (((DateTime)r["gcTransactionDate"]) - DateTime.Today).Days).ToArray());
		}

		[Fact]
		public void RowsAddedOneAfterAnotherTakeNewKeys()
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 2);
			objHost.ChangeRow("gdPaymentTransactions", "edit", "3", new System.Collections.Generic.Dictionary<string, string> { { "gcAmount", "90" } });
			foreach (int iDays in new[] { 40, 50 })
			{
				objHost.ChangeRow("gdPaymentTransactions", "add", null, new System.Collections.Generic.Dictionary<string, string>
					{ { "gcTransactionType", "Installment" }, { "gcTransactionDate", TestData.Day(iDays) }, { "gcAmount", "5" } });
			}

			// New rows take keys 5 and 6, after the schedule's highest key 4, and the grid sorts
			// by date: 5, 35, 40, 50, then 66 days.
			Assert.Equal(new[] { "2", "3", "5", "6", "4" }, Rows(objHost, "gdPaymentTransactions").Select(r => r[0].ToString()).ToArray());

			// An arrangement with no schedule takes its first row too.
			objHost = Start("JSMITH");
			// Deleting every stored transaction of arrangement 2 leaves its schedule empty before
			// the viewer opens.
			foreach (DataRow dr in objHost.Business.Rows("ArrangementTransaction", r => (int)r["PaymentArrangementKey"] == 2).ToArray()) dr.Table.Rows.Remove(dr);
			objHost.Open(Viewer, 2);
			objHost.ChangeRow("gdPaymentTransactions", "add", null, new System.Collections.Generic.Dictionary<string, string>
				{ { "gcTransactionType", "Installment" }, { "gcTransactionDate", TestData.Day(40) }, { "gcAmount", "5" } });
			// The first row in an empty schedule gets key 2, not a key following arrangement 3's
			// keys 5 to 9.
			Assert.Equal(new[] { "2" }, Rows(objHost, "gdPaymentTransactions").Select(r => r[0].ToString()).ToArray());
		}

		[Fact]
		public void SecondDownPaymentIsRefused()
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 2);
			System.Collections.Generic.Dictionary<string, string> dicDownPayment = new System.Collections.Generic.Dictionary<string, string>
				{ { "gcTransactionType", "DownPayment" }, { "gcTransactionDate", TestData.Day(6) }, { "gcAmount", "10" } };
			objHost.ChangeRow("gdPaymentTransactions", "add", null, dicDownPayment);
			Assert.Null(objHost.Box);
			// The second down payment is refused even though the first has only been added in the
			// grid and not saved.
			objHost.ChangeRow("gdPaymentTransactions", "add", null, dicDownPayment);

			Assert.Equal(objHost.GetMessage("DuplicateDownPayment"), objHost.Box.Text);
			Assert.Single(Rows(objHost, "gdPaymentTransactions"), r => (string)r["gcTransactionType"] == "DownPayment");
		}

		[Fact]
		public void DeletedRowsLeaveTheRunningBalanceAndAllocatedRowsStay()
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 2);
			objHost.ChangeRow("gdPaymentTransactions", "delete", "2", new System.Collections.Generic.Dictionary<string, string>());
			// Removing row 2 shifts the running balance to 100 and 200 over the two remaining
			// instalments.
			Assert.Equal(new object[] { 100m, 200m }, Rows(objHost, "gdPaymentTransactions").Select(r => r["gcBalance"]).ToArray());

			// Setting PaymentKey 7 on stored row 3 before reopening the viewer is what makes its
			// delete refused.
			objHost.Business.Row("ArrangementTransaction", 3)["PaymentKey"] = 7;
			objHost.Open(Viewer, 2);
			objHost.ChangeRow("gdPaymentTransactions", "delete", "3", new System.Collections.Generic.Dictionary<string, string>());
			Assert.Equal(objHost.GetMessage("INVALIDDELETE"), objHost.Box.Text);
		}

		[Fact]
		public void SaveReviewChecksTheTotalThenAppliesTheChanges()
		{
			Host objHost = Start("JSMITH");
			objHost.Open(Viewer, 2);
			objHost.ChangeRow("gdPaymentTransactions", "edit", "3", new System.Collections.Generic.Dictionary<string, string> { { "gcAmount", "150" } });
			objHost.Click("lblUpdateTransaction");
			// Raising row 3 to 150 makes the schedule total 100 + 150 + 100 = 350 against the
			// arranged 300, so the save stops at that message and stored row 3 keeps 100.
			Assert.Equal(String.Format(objHost.GetMessage("NewAmount"), 350m.ToString("C"), 300m.ToString("C")), objHost.Box.Text);
			Assert.Equal(100m, objHost.Business.Row("ArrangementTransaction", 3)["TransactionAmount"]);

			objHost.Answer("OK");
			objHost.ChangeRow("gdPaymentTransactions", "delete", "4", new System.Collections.Generic.Dictionary<string, string>());
			objHost.ChangeRow("gdPaymentTransactions", "add", null, new System.Collections.Generic.Dictionary<string, string>
				{ { "gcTransactionType", "Installment" }, { "gcTransactionDate", TestData.Day(70) }, { "gcAmount", "50" } });
			// After row 4 is deleted and 50 is added, the total is 100 + 150 + 50 = 300, so the
			// save goes through without a message.
			objHost.Click("lblUpdateTransaction");

			Assert.Null(objHost.Box);
			// Stored rows read in key order show the edit, the delete and the addition applied
			// together.
			Assert.Equal(new[] { 100m, 150m, 50m }, objHost.Business.Rows("ArrangementTransaction", t => (int)t["PaymentArrangementKey"] == 2).OrderBy(t => (int)t[0]).Select(t => (decimal)t["TransactionAmount"]).ToArray());
			Assert.Contains(objHost.GetMessage("ModifiedArrangementTransaction"), CreateTests.Bullets(objHost));
			objHost.Open(Viewer, 2);
			// Reopening shows three rows, so the viewer now loads the saved schedule.
			Assert.Equal(3, Rows(objHost, "gdPaymentTransactions").Length);
		}
		#endregion
	}
}
