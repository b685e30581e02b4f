/*
 * Covers the status override dialog and the review to-do list for payment arrangements, using an
 * account with four arrangements. Each arrangement carries a creation entry and a later status
 * entry in its history. Tests open the override dialog directly or through a to-do action on
 * selected grid rows. They then check either the values the dialog returns or the arrangement and
 * history rows written to the business data. The latest history entry is found by ordering on its
 * key, so the key scheme in Arrangement decides which entry counts as newest.
 */
using System.Data;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// The status override dialog and the review to-do list with its actions.
	/// </summary>
	public class ReviewTests
	{
		/// <summary>
		/// Builds an arrangement row plus two history rows keyed p_iKey*10 and p_iKey*10+1, e.g. 20
		/// and 21 for arrangement 2; the second, dated five days ago, carries the given status,
		/// Active as its previous status and the reason Missed plus the key.
		/// </summary>
		private static string[] Arrangement(int p_iKey, string p_sBy, string p_sStatus, bool p_bNotice)
		{
			return new[]
			{
				TestData.Row("PaymentArrangement", "PaymentArrangementKey=" + p_iKey, "AccountKey=2", "ArrangedBy=" + p_sBy, "ArrangementStatus=" + p_sStatus,
					"ArrangementType=Payments", "ArrangedTotalAmount=200", "NumberOfPayments=2", "StartDateTime=" + TestData.Day(-20), "isFlaggedForSendNotice=" + (p_bNotice ? "true" : "false")),
				TestData.Row("ArrangementStatusHistory", "ArrangementStatusHistoryKey=" + (p_iKey * 10), "PaymentArrangementKey=" + p_iKey, "Status=Active", "Reason=Created", "AddedDateTime=" + TestData.Day(-30)),
				TestData.Row("ArrangementStatusHistory", "ArrangementStatusHistoryKey=" + (p_iKey * 10 + 1), "PaymentArrangementKey=" + p_iKey, "Status=" + p_sStatus, "PreviousStatus=Active", "Reason=Missed " + p_iKey, "AddedDateTime=" + TestData.Day(-5))
			};
		}

		/// <summary>
		/// Every transaction it builds belongs to arrangement 2, so the other arrangements have no
		/// schedule.
		/// </summary>
		private static string Transaction(int p_iKey, string p_sType, int p_iDays, decimal p_dAmount)
		{
			return TestData.Row("ArrangementTransaction", "ArrangementTransactionKey=" + p_iKey, "PaymentArrangementKey=2", "TransactionType=" + p_sType,
				"TransactionDateTime=" + TestData.Day(p_iDays), "TransactionAmount=" + p_dAmount);
		}

		/// <summary>
		/// Arrangement 2 (broken) has one instalment due, one to come and a payment.
		/// </summary>
		private static Host Start(string p_sEmployee)
		{
			// Arrangement 2 is Broken, 3 is Active and flagged for notice, 4 is Active and
			// unflagged, and 5 is Broken but arranged by MJONES; the transactions give arrangement
			// 2 a 100 instalment 20 days ago, another 10 days ahead and a -30 payment 10 days ago.
			return TestData.Start(p_sEmployee, new[] { TestData.Row("Account", "AccountKey=2", "Number=100-200"),
				Transaction(2, "Installment", -20, 100), Transaction(3, "Installment", 10, 100), Transaction(4, "Payment", -10, -30) }
				.Concat(Arrangement(2, "JSMITH", "Broken", false)).Concat(Arrangement(3, "JSMITH", "Active", true))
				.Concat(Arrangement(4, "JSMITH", "Active", false)).Concat(Arrangement(5, "MJONES", "Broken", false)).ToArray());
		}

		private static string[] ListedKeys(Host p_objHost)
		{
			// Reads the review grid's PaymentArrangementKey column as strings, in grid order.
			return p_objHost.Top.FindFirst<Grid>().State.Data.Table.Rows.Cast<DataRow>().Select(r => r["PaymentArrangementKey"].ToString()).ToArray();
		}

		private static DataRow Stored(Host p_objHost, int p_iKey)
		{
			return p_objHost.Business.Row("PaymentArrangement", p_iKey);
		}

		#region Status override
		[Fact]
		public void StatusOverrideShowsTheLatestStatusAndOffersTheOverridableOnes()
		{
			Host objHost = Start("JSMITH");
			objHost.Open("Welririx.Billing.PaymentArrangementStatusOverrideApplet", 2);

			DropDownBox objStatus = (DropDownBox)objHost.Top.FindControl("ddStatus");
			// Broken and Missed 2 come from history entry 21, the later of the two entries for
			// arrangement 2, not from entry 20.
			Assert.Equal("Broken", objStatus.SelectedValue);
			Assert.Equal("Missed 2", objHost.Top.GetValue("ebReason", false));
			Assert.DoesNotContain(objStatus.Items, i => i.Value == "Intelligentbilling" || i.Value == "PendingAPI");
			Assert.Contains(objStatus.Items, i => i.Value == "Brokenbyothers");
		}

		[Fact]
		public void SingleHistoryEntryIsTheLatestStatus()
		{
			Host objHost = Start("JSMITH");
			// Removing entry 21 leaves entry 20 (Active, Created) as the only history, which the
			// dialog must then treat as the latest.
			objHost.Business.Table("ArrangementStatusHistory").Rows.Remove(objHost.Business.Row("ArrangementStatusHistory", 21));
			objHost.OpenToDoList("Welririx.Billing.PaymentArrangementReviewToDoApplet");
			objHost.Select("grdPaymentArrangementReview", true, "2");
			objHost.ToDoAction("OnClickStatusOverrides");
			Assert.Equal("Active", ((DropDownBox)objHost.Top.FindControl("ddStatus")).SelectedValue);
			Assert.Equal("Created", objHost.Top.GetValue("ebReason", false));

			objHost.SetValue("ddStatus", "Closed");
			objHost.Click("btnSave");
			// The newly saved entry records Closed, with Active as its previous status taken from
			// the one remaining entry.
			DataRow drLatest = objHost.Business.Rows("ArrangementStatusHistory", r => (int)r["PaymentArrangementKey"] == 2).OrderBy(r => (int)r[0]).Last();
			Assert.Equal(new object[] { "Closed", "Active" }, new[] { drLatest["Status"], drLatest["PreviousStatus"] });
		}

		[Fact]
		public void CloseCheckBoxIsOfferedOnlyForBrokenByOthers()
		{
			Host objHost = Start("JSMITH");
			objHost.Open("Welririx.Billing.PaymentArrangementStatusOverrideApplet", 2);
			objHost.SetValue("ddStatus", "Brokenbyothers");
			Assert.True(objHost.Top.FindControl("ckClose").Visible);
			objHost.SetValue("ddStatus", "Active");
			Assert.False(objHost.Top.FindControl("ckClose").Visible);
		}

		[Fact]
		public void StatusOverrideSaveReturnsStatusReasonAndClose()
		{
			Host objHost = Start("JSMITH");
			objHost.Open("Welririx.Billing.PaymentArrangementStatusOverrideApplet", 2);
			objHost.SetValue("ddStatus", "Brokenbyothers");
			objHost.SetValue("ebReason", "Other arrangement broke");
			objHost.SetValue("ckClose", "true");
			objHost.Click("btnSave");

			// The dialog returns its status as the ArrangementStatus enum value, then the reason
			// text and then the close flag, in that order.
			Assert.Equal(new object[] { ArrangementStatus.Brokenbyothers, "Other arrangement broke", true }, objHost.Returned);
		}
		#endregion

		#region To-do list
		[Fact]
		public void ToDoListShowsTheUsersBrokenAndInNoticeArrangementsWithTheirCommands()
		{
			Host objHost = Start("JSMITH");
			objHost.OpenToDoList("Welririx.Billing.PaymentArrangementReviewToDoApplet");

			// Arrangement 4 is absent because it is Active and unflagged, and 5 because it belongs
			// to MJONES.
			Assert.Equal(new[] { "2", "3" }, ListedKeys(objHost));
			// 70 is the 100 instalment due 20 days ago less the 30 payment; the instalment 10 days
			// ahead is not counted.
			Assert.Equal(70m, objHost.Top.FindFirst<Grid>().State.Data.Table.Rows[0]["BalanceThroughToday"]);
			Assert.Equal(new[] { "OnClickUnArrange", "OnClickFlagSendNotice", "OnClickUnFlagSendNotice", "OnClickCreateSR", "OnClickStatusOverrides" },
				objHost.ToDoCommands.Select(c => c.Handler).ToArray());
		}

		[Fact]
		public void UserWithoutRightsGetsNoCommands()
		{
			Host objHost = Start("MJONES");
			objHost.OpenToDoList("Welririx.Billing.PaymentArrangementReviewToDoApplet");

			// MJONES has an empty Rights list, so the list still shows arrangement 5 but offers no
			// commands.
			Assert.Equal(new[] { "5" }, ListedKeys(objHost));
			Assert.Empty(objHost.ToDoCommands);
		}

		[Fact]
		public void ActionWithoutSelectionShowsInvalidSelection()
		{
			Host objHost = Start("JSMITH");
			objHost.OpenToDoList("Welririx.Billing.PaymentArrangementReviewToDoApplet");
			objHost.ToDoAction("OnClickFlagSendNotice");

			// Nothing was selected, so the flag action must stop at the message and write nothing.
			Assert.Equal(objHost.GetMessage("InvalidSelection"), objHost.Box.Text);
			Assert.False((bool)Stored(objHost, 2)["isFlaggedForSendNotice"]);
		}

		[Fact]
		public void FlagAndUnflagForNoticeChangeTheSelectedRows()
		{
			Host objHost = Start("JSMITH");
			objHost.OpenToDoList("Welririx.Billing.PaymentArrangementReviewToDoApplet");
			objHost.Select("grdPaymentArrangementReview", true, "2");
			objHost.ToDoAction("OnClickFlagSendNotice");
			Assert.True((bool)Stored(objHost, 2)["isFlaggedForSendNotice"]);

			objHost.Select("grdPaymentArrangementReview", true, "3");
			objHost.ToDoAction("OnClickUnFlagSendNotice");
			// Unflagging only row 3 leaves arrangement 2 flagged, and the list refreshes: 3 drops
			// out because it is now Active and unflagged, while Broken 2 stays.
			Assert.True((bool)Stored(objHost, 2)["isFlaggedForSendNotice"]);
			Assert.False((bool)Stored(objHost, 3)["isFlaggedForSendNotice"]);
			Assert.Equal(new[] { "2" }, ListedKeys(objHost));
		}

		[Fact]
		public void CreateServiceRequestStoresOneForEachSelectedRow()
		{
			Host objHost = Start("JSMITH");
			objHost.OpenToDoList("Welririx.Billing.PaymentArrangementReviewToDoApplet");
			objHost.Select("grdPaymentArrangementReview", true, "2", "3");
			objHost.ToDoAction("OnClickCreateSR");
			objHost.Select("gdRequestType", true, "FIELD.VISIT");
			objHost.Click("btnRequestTypeSelect");

			// The service requests are read in stored order, one per selected arrangement, each
			// carrying the request type picked in the popup.
			Assert.Equal(new[] { "2:FIELD.VISIT", "3:FIELD.VISIT" }, objHost.Business.Rows("ServiceRequest", null).Select(r => r["PaymentArrangementKey"] + ":" + r["RequestType"]).ToArray());
		}

		[Fact]
		public void StatusOverrideGivesEverySelectedRowTheStatusAndAHistoryEntry()
		{
			Host objHost = Start("JSMITH");
			objHost.OpenToDoList("Welririx.Billing.PaymentArrangementReviewToDoApplet");
			objHost.Select("grdPaymentArrangementReview", true, "2", "3");
			objHost.ToDoAction("OnClickStatusOverrides");
			objHost.SetValue("ddStatus", "Brokenbyothers");
			objHost.SetValue("ebReason", "Broken by the other");
			objHost.SetValue("ckClose", "true");
			objHost.Click("btnSave");

			foreach (int iKey in new[] { 2, 3 })
			{
				Assert.Equal("Brokenbyothers", Stored(objHost, iKey)["ArrangementStatus"]);
				DataRow drLatest = objHost.Business.Rows("ArrangementStatusHistory", r => (int)r["PaymentArrangementKey"] == iKey).OrderBy(r => (int)r[0]).Last();
				// Each entry's previous status is that row's own prior status, Broken for 2 and
				// Active for 3, so one override applies a single status to rows that started from
				// different ones.
				Assert.Equal(new object[] { "Brokenbyothers", iKey == 2 ? "Broken" : "Active", "Broken by the other", true },
					new[] { drLatest["Status"], drLatest["PreviousStatus"], drLatest["Reason"], drLatest["isClosed"] });
			}
		}

		[Fact]
		public void UnarrangeClosesTheSelectedRowsWithAReason()
		{
			Host objHost = Start("JSMITH");
			objHost.OpenToDoList("Welririx.Billing.PaymentArrangementReviewToDoApplet");
			objHost.Select("grdPaymentArrangementReview", true, "2");
			objHost.ToDoAction("OnClickUnArrange");
			objHost.SetValue("ebUnarrangeReason", "Bad debt");
			objHost.Click("btnUnarrangeSave");

			Assert.Equal(ArrangementStatus.Unarranged.ToString(), Stored(objHost, 2)["ArrangementStatus"]);
			DataRow drLatest = objHost.Business.Rows("ArrangementStatusHistory", r => (int)r["PaymentArrangementKey"] == 2).OrderBy(r => (int)r[0]).Last();
			Assert.Equal(new object[] { "Bad debt", true }, new[] { drLatest["Reason"], drLatest["isClosed"] });
			// Once unarranged, arrangement 2 leaves the list and only flagged arrangement 3
			// remains.
			Assert.Equal(new[] { "3" }, ListedKeys(objHost));
		}
		#endregion
	}
}
