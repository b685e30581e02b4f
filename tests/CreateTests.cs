/*
 * Drives the payment arrangement creation applet through a Host built from seeded rows. Each test
 * then checks the window's controls, message boxes and the rows written to the business store.
 * Each test calls Start for a fresh Host and opens the applet for an account key. It then sets
 * values, clicks controls, selects grid rows and answers boxes in the order the applet asks for
 * them. Advance, Saved and Schedule wrap the common steps of switching to advance configuration
 * and reading back the arrangement and its instalments. Some paths leave Top null and show their
 * outcome only in Box.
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
	/// Creating a payment arrangement: opening, the window, bill types, template and advance
	/// configuration, guarantor, saving, and the validation and total rules they rest on.
	/// </summary>
	public class CreateTests
	{
		/// <summary>
		/// Full type name that Host.Open takes to start the creation applet; the lookup, viewer and
		/// dialog applets are opened by their own names.
		/// </summary>
		private const string Create = "Welririx.Billing.CreatePaymentArrangementApplet";

		/// <summary>
		/// Seeds one bill and one line item under the same key, so each bill carries exactly one
		/// amount. The due date is p_iDueDays from today and the bill date 20 days earlier. For
		/// example, Bill(4, 2, 3, -100, 80, "") is an 80 sewer item on account 2 that fell due 100
		/// days ago. The opening tests show the PendingAction values UnApproved, Pending and
		/// NoArrangement changing how an item is treated.
		/// </summary>
		private static string Bill(int p_iKey, int p_iAccount, int p_iBillType, int p_iDueDays, decimal p_dAmount, string p_sPending)
		{
			return TestData.Row("Bill", "BillKey=" + p_iKey, "AccountKey=" + p_iAccount, "BillTypeKey=" + p_iBillType, "BillDate=" + TestData.Day(p_iDueDays - 20), "DueDate=" + TestData.Day(p_iDueDays))
				+ TestData.Row("LineItem", "LineItemKey=" + p_iKey, "BillKey=" + p_iKey, "Amount=" + p_dAmount, "PendingAction=" + p_sPending);
		}

		/// <summary>
		/// Account 2: water 200 past due and 60 current, sewer 80 past due. Account 3: a pending sewer
		/// item and an unapproved water item. Account 4: a blocked item. Account 5: water held by a
		/// broken arrangement, sewer by an active one.
		/// </summary>
		public static Host Start()
		{
			// Account 2 has no arrangement in this data, which lets Saved pick out the single row
			// a test creates. STD-3M is the default template, so the window opens with it; FIX-50
			// is the weekly payments-only template.
			return TestData.Start("JSMITH",
				TestData.Row("Account", "AccountKey=2", "Number=100-200"), TestData.Row("Account", "AccountKey=3", "Number=100-300"),
				TestData.Row("Account", "AccountKey=4", "Number=100-400"), TestData.Row("Account", "AccountKey=5", "Number=100-500"),
				Bill(2, 2, 2, -45, 200, ""), Bill(3, 2, 2, 15, 60, ""), Bill(4, 2, 3, -100, 80, ""),
				Bill(5, 3, 2, -45, 100, ""), Bill(6, 3, 2, -45, 50, "UnApproved"), Bill(7, 3, 3, -45, 90, "Pending"),
				Bill(8, 4, 2, -45, 100, "NoArrangement"), Bill(9, 5, 2, -45, 400, ""), Bill(10, 5, 3, -45, 100, ""),
				TestData.Row("ArrangementTemplate", "ArrangementTemplateKey=2", "ID=STD-3M", "IsDefault=true", "ArrangementType=Payments", "Frequency=Monthly", "NumberOfPayments=3", "DownPaymentAmount=20", "DownPaymentDueDays=5"),
				TestData.Row("ArrangementTemplate", "ArrangementTemplateKey=3", "ID=FIX-50", "ArrangementType=FixedAmount", "Frequency=Weekly", "ArrangedPaymentAmount=50", "isPaymentsOnly=true"),
				TestData.Row("Identity", "IdentityKey=2", "FirstName=Robert", "LastName=Green"),
				TestData.Row("PaymentArrangement", "PaymentArrangementKey=2", "AccountKey=5", "ArrangedBy=JSMITH", "ArrangementStatus=Broken", "ArrangementType=Payments", "ArrangedTotalAmount=400", "NumberOfPayments=4", "StartDateTime=" + TestData.Day(-60)),
				TestData.Row("ArrangementBillType", "ArrangementBillTypeKey=2", "PaymentArrangementKey=2", "BillTypeKey=2"),
				TestData.Row("PaymentArrangement", "PaymentArrangementKey=3", "AccountKey=5", "ArrangedBy=JSMITH", "ArrangementStatus=Active", "ArrangementType=Payments", "ArrangedTotalAmount=100", "NumberOfPayments=2", "StartDateTime=" + TestData.Day(-30)),
				TestData.Row("ArrangementBillType", "ArrangementBillTypeKey=3", "PaymentArrangementKey=3", "BillTypeKey=3"));
		}

		/// <summary>
		/// Renders each TextTemplate on the top page as a user reads it: its Format string filled
		/// with the Text of the labels inside it, in walk order. Tests compare these sentences to
		/// whole preview bullets.
		/// </summary>
		public static string[] Bullets(Host p_objHost)
		{
			return Window.Walk(p_objHost.Top.Page).OfType<TextTemplate>()
				.Select(t => String.Format(t.Format, Window.Walk(t).OfType<Label>().Select(l => (object)l.Text).ToArray())).ToArray();
		}

		private static object Value(Host p_objHost, string p_sControl)
		{
			return p_objHost.Top.GetValue(p_sControl, true);
		}

		private static string Message(Host p_objHost, string p_sID)
		{
			return p_objHost.GetMessage(p_sID);
		}

		/// <summary>
		/// Opens the advance configuration for account 2 with a fixed period of payments.
		/// </summary>
		private static Host Advance(string p_sChoice)
		{
			Host objHost = Start();
			objHost.Open(Create, 2);
			objHost.Click("lblAdvanceConfiguration");
			// p_sChoice names one of the fixed-period options: rbPayments, rbPaymentAmount or
			// rbFullAmount.
			objHost.SetValue("ddType", "FixedPeriod");
			objHost.SetValue(p_sChoice, "true");
			return objHost;
		}

		/// <summary>
		/// Single fails unless exactly one arrangement exists for account 2, so it also checks that
		/// a save wrote one row and that saving again did not add a second.
		/// </summary>
		private static DataRow Saved(Host p_objHost)
		{
			return p_objHost.Business.Rows("PaymentArrangement", r => (int)r["AccountKey"] == 2).Single();
		}

		/// <summary>
		/// Instalment amounts in date order, so the down payment due in 5 days comes before
		/// payments starting in 30, as the template test's leading 20 shows.
		/// </summary>
		private static decimal[] Schedule(Host p_objHost, int p_iKey)
		{
			return p_objHost.Business.Rows("ArrangementTransaction", t => (int)t["PaymentArrangementKey"] == p_iKey)
				.OrderBy(t => (DateTime)t["TransactionDateTime"]).Select(t => (decimal)t["TransactionAmount"]).ToArray();
		}

		#region Opening
		/// <summary>
		/// Account 3 asks about its unapproved item before the window opens. Yes adds the
		/// unapproved 50 to water's 100 for 150; No leaves 100. The sewer item marked Pending
		/// counts as 90 either way.
		/// </summary>
		[Theory]
		[InlineData("Yes", 150)]
		[InlineData("No", 100)]
		public void PendingWarningDecidesWhetherUnapprovedAmountsAreDelinquent(string p_sAnswer, decimal p_dWaterDelinquent)
		{
			Host objHost = Start();
			objHost.Open(Create, 3);
			Assert.Null(objHost.Top);
			Assert.Equal(Message(objHost, "PendingStateWarning"), objHost.Box.Text);

			objHost.Answer(p_sAnswer);
			DataRow[] arrRows = objHost.Top.FindFirst<Grid>().State.Data.Table.Rows.Cast<DataRow>().ToArray();
			Assert.Equal(p_dWaterDelinquent, arrRows.Single(r => (int)r["gcBillTypeKey"] == 2)["gcDelinquentAmount"]);
			Assert.Equal(90m, arrRows.Single(r => (int)r["gcBillTypeKey"] == 3)["gcDelinquentAmount"]);
		}

		/// <summary>
		/// Account 4's only item is marked NoArrangement, so the applet shows DisallowArrangement
		/// instead of opening.
		/// </summary>
		[Fact]
		public void BlockedLineItemDisallowsTheArrangement()
		{
			Host objHost = Start();
			objHost.Open(Create, 4);

			Assert.Null(objHost.Top);
			Assert.Equal(Message(objHost, "DisallowArrangement"), objHost.Box.Text);
		}
		#endregion

		/// <summary>
		/// On account 2, water 200 due 45 days ago lands in ebAging1 and sewer 80 due 100 days ago
		/// in ebAging3. The 60 not yet due is current. Yearly is all three, 340, and monthly is
		/// 340/12. Delinquency is 200 + 80 = 280. Both grid rows start with gcSelect showing
		/// DESELECT and count toward the 340 total.
		/// </summary>
		[Fact]
		public void WindowShowsBalancesAveragesBillTypesAndTemplateDefaults()
		{
			Host objHost = Start();
			objHost.Open(Create, 2);

			Assert.Equal(60m, Value(objHost, "ebAgingCurrent"));
			Assert.Equal(new object[] { 200m, 0m, 80m, 0m }, new[] { "ebAging1", "ebAging2", "ebAging3", "ebAging4" }.Select(c => Value(objHost, c)).ToArray());
			Assert.Equal("60 Days", ((EditBox)objHost.Top.FindControl("ebAging2")).LabelText);
			Assert.Equal("120+ Days", ((EditBox)objHost.Top.FindControl("ebAging4")).LabelText);
			Assert.Equal(340m, Value(objHost, "ebYearly"));
			Assert.Equal(340m / 12, Value(objHost, "ebMonthly"));
			// Rows are listed sewer then water, and amounts are rounded so the string compare
			// ignores decimal scale.
			Assert.Equal(new[] { "DESELECT|3|Sewer|0|80", "DESELECT|2|Water|60|200" }, objHost.Top.FindFirst<Grid>().State.Data.Table.Rows.Cast<DataRow>()
				.Select(r => r["gcSelect"] + "|" + r["gcBillTypeKey"] + "|" + r["gcBillType"] + "|" + Decimal.Round((decimal)r["gcCurrentAmount"]) + "|" + Decimal.Round((decimal)r["gcDelinquentAmount"])).ToArray());
			Assert.Equal(280m, Value(objHost, "ebDelinquencyBalance"));
			Assert.Equal("STD-3M", Value(objHost, "ebArrangementTemplate"));
			Assert.Equal(DateTime.Today, ((DateTime)Value(objHost, "ebArrangedDate")).Date);
			Assert.Equal("John Smith", Value(objHost, "ebEmployeeName"));
		}

		#region Bill types
		/// <summary>
		/// Unchecking water (key 2) leaves sewer's 80; checking it again restores 340. gcSelect is
		/// clicked after each selection to apply it.
		/// </summary>
		[Fact]
		public void SelectingBillTypesUpdatesTheTotal()
		{
			Host objHost = Advance("rbPayments");
			Assert.Equal(340m, Value(objHost, "ebTotalArranged"));
			objHost.Select("gdBillType", false, "2");
			objHost.Click("gcSelect");
			Assert.Equal(80m, Value(objHost, "ebTotalArranged"));
			objHost.Select("gdBillType", true, "2");
			objHost.Click("gcSelect");
			Assert.Equal(340m, Value(objHost, "ebTotalArranged"));
		}

		/// <summary>
		/// Sewer on account 5 belongs to active arrangement 3, so selecting it is refused and the
		/// row stays unselected.
		/// </summary>
		[Fact]
		public void BillTypeOfAnotherOpenArrangementShowsUsedBillType()
		{
			Host objHost = Start();
			objHost.Open(Create, 5);
			objHost.Select("gdBillType", true, "3");
			objHost.Click("gcSelect");

			Assert.Equal(Message(objHost, "UsedBillType"), objHost.Box.Text);
			Assert.False(objHost.Top.FindFirst<Grid>().State.RowIsSelected("3"));
		}

		/// <summary>
		/// Water on account 5 belongs to broken arrangement 2. Answering Yes leads to the unarrange
		/// reason, and saving it marks arrangement 2 Unarranged. It also writes one closed history
		/// row with the previous status and leaves water showing DESELECT in this window.
		/// </summary>
		[Fact]
		public void BillTypeOfABrokenArrangementIsUnarrangedOnRequest()
		{
			Host objHost = Start();
			objHost.Open(Create, 5);
			objHost.Select("gdBillType", true, "2");
			objHost.Click("gcSelect");
			Assert.Equal(Message(objHost, "UnarrangeBillTypePrompt"), objHost.Box.Text);
			objHost.Answer("Yes");
			objHost.SetValue("ebUnarrangeReason", "Rearranged here");
			objHost.Click("btnUnarrangeSave");

			Assert.Equal(ArrangementStatus.Unarranged.ToString(), objHost.Business.Row("PaymentArrangement", 2)["ArrangementStatus"]);
			DataRow drHistory = objHost.Business.Rows("ArrangementStatusHistory", r => (int)r["PaymentArrangementKey"] == 2).Single();
			Assert.Equal(new object[] { "Broken", "Rearranged here", true }, new[] { drHistory["PreviousStatus"], drHistory["Reason"], drHistory["isClosed"] });
			Assert.Equal("DESELECT", objHost.Top.FindFirst<Grid>().State.FindRow("2")["gcSelect"]);
		}
		#endregion

		#region Template mode
		/// <summary>
		/// Typing 50 and then clicking the box brings up the template grid; choosing key 3 puts
		/// FIX-50 in the box.
		/// </summary>
		[Fact]
		public void TemplatePopupFillsTheChosenTemplate()
		{
			Host objHost = Start();
			objHost.Open(Create, 2);
			objHost.SetValue("ebArrangementTemplate", "50");
			objHost.Click("ebArrangementTemplate");
			objHost.Select("gdTemplateID", true, "3");
			objHost.Click("btnTemplateSelect");

			Assert.Equal("FIX-50", Value(objHost, "ebArrangementTemplate"));
		}

		/// <summary>
		/// STD-3M takes 20 down, then 320 over 3 monthly payments: 106.67 twice and 106.66 last, so
		/// the cents add back to 340. The preview speaks of 2 payments plus a last one, while the
		/// schedule holds all four rows.
		/// </summary>
		[Fact]
		public void TemplatePreviewShowsTheTermsAndSaveStoresThem()
		{
			Host objHost = Start();
			objHost.Open(Create, 2);
			objHost.SetValue("ebFirstPaymentDueDate", TestData.Day(30));
			objHost.Click("lblPreviewTerms");

			Assert.Equal(new[]
			{
				"Bill types arranged: Sewer, Water", "Total arranged: " + 340m.ToString("C") + ", plus new bills as they come due",
				"Down payment of " + 20m.ToString("C") + " due " + DateTime.Today.AddDays(5).ToShortDateString(),
				"2 Monthly payments of " + 106.67m.ToString("C") + " and a last payment of " + 106.66m.ToString("C"),
				"First payment due " + DateTime.Today.AddDays(30).ToShortDateString()
			}, Bullets(objHost));
			// Close dismisses the preview so btnSave is clicked on the creation window.
			objHost.Close();
			objHost.Click("btnSave");

			DataRow drSaved = Saved(objHost);
			Assert.Equal(new object[] { 340m, 2, ArrangementType.Payments.ToString() }, new[] { drSaved["ArrangedTotalAmount"], drSaved["ArrangementTemplateKey"], drSaved["ArrangementType"] });
			Assert.Equal(new[] { 20m, 106.67m, 106.67m, 106.66m }, Schedule(objHost, (int)drSaved[0]));
		}

		/// <summary>
		/// FIX-50 stores a zero arranged total and flags payments only, yet its weekly 50 schedule
		/// still runs to the 340 balance: six payments of 50 and a last of 40.
		/// </summary>
		[Fact]
		public void PaymentsOnlyTemplatePaysItsAmountUntilTheBalanceIsCovered()
		{
			Host objHost = Start();
			objHost.Open(Create, 2);
			objHost.SetValue("ebArrangementTemplate", "FIX-50");
			objHost.SetValue("ebFirstPaymentDueDate", TestData.Day(30));
			objHost.Click("lblPreviewTerms");
			objHost.Close();
			objHost.Click("btnSave");

			DataRow drSaved = Saved(objHost);
			Assert.Equal(new object[] { 0m, true }, new[] { drSaved["ArrangedTotalAmount"], drSaved["isPaymentsOnly"] });
			Assert.Equal(new[] { 50m, 50m, 50m, 50m, 50m, 50m, 40m }, Schedule(objHost, (int)drSaved[0]));
			// OK dismisses the success box before the info viewer opens on the saved key.
			objHost.Answer("OK");
			objHost.Open("Welririx.Billing.PaymentArrangementInfoViewerApplet", (int)drSaved[0]);
			Assert.Contains("Weekly payments of " + 50m.ToString("C") + " until the balance is paid", Bullets(objHost));
		}
		#endregion

		/// <summary>
		/// Clicking ebArrangedBy brings up the employee grid; selecting MJONES fills both the ID
		/// and the name box.
		/// </summary>
		[Fact]
		public void ArrangedByComesFromTheEmployeeSearch()
		{
			Host objHost = Start();
			objHost.Open(Create, 2);
			objHost.Click("ebArrangedBy");
			objHost.Select("gdEmployee", true, "MJONES");
			objHost.Click("btnEmployeeSelect");

			Assert.Equal("MJONES", Value(objHost, "ebArrangedBy"));
			Assert.Equal("Mary  Jones", Value(objHost, "ebEmployeeName"));
		}

		#region Saving
		/// <summary>
		/// Two payments split 340 into 170 and 170. Bill types are stored sewer first, as the grid
		/// lists them. One Active history row carries the ArrangementCreated message as its reason.
		/// The lookup for account 2 then lists the new key in its first row.
		/// </summary>
		[Fact]
		public void SaveStoresTheArrangementAndTheLookupListsIt()
		{
			Host objHost = Advance("rbPayments");
			objHost.SetValue("ebPayments", "2");
			objHost.SetValue("ebStartDateTime", TestData.Day(10));
			objHost.Click("btnSave");

			// After the save the window is gone and only the success box remains.
			Assert.Null(objHost.Top);
			Assert.Equal(Message(objHost, "Success"), objHost.Box.Text);
			DataRow drSaved = Saved(objHost);
			int iKey = (int)drSaved[0];
			Assert.Equal(new[] { 3, 2 }, objHost.Business.Rows("ArrangementBillType", b => (int)b["PaymentArrangementKey"] == iKey).Select(b => (int)b["BillTypeKey"]).ToArray());
			Assert.Equal(new[] { 170m, 170m }, Schedule(objHost, iKey));
			DataRow drHistory = objHost.Business.Rows("ArrangementStatusHistory", r => (int)r["PaymentArrangementKey"] == iKey).Single();
			Assert.Equal(new object[] { "Active", Message(objHost, "ArrangementCreated") }, new[] { drHistory["Status"], drHistory["Reason"] });

			objHost.Open("Welririx.Billing.PaymentArrangementLookupApplet", 2);
			Assert.Equal(iKey, objHost.Top.FindFirst<Grid>().State.Data.Table.Rows[0]["gcPaymtArrgmtKey"]);
		}

		/// <summary>
		/// Payments of 100 against 340 leave 40. Yes keeps it as a fourth payment; No folds it into
		/// the third, making 140.
		/// </summary>
		[Theory]
		[InlineData("Yes", new[] { 100, 100, 100, 40 })]
		[InlineData("No", new[] { 100, 100, 140 })]
		public void RollBackPromptDecidesTheLastInstalments(string p_sAnswer, int[] p_arrSchedule)
		{
			Host objHost = Advance("rbPaymentAmount");
			objHost.SetValue("ebPaymentAmount", "100");
			objHost.SetValue("ebStartDateTime", TestData.Day(10));
			objHost.Click("btnSave");
			Assert.Equal(new[] { "Yes", "No" }, objHost.Box.Buttons);
			objHost.Answer(p_sAnswer);

			Assert.Equal(p_arrSchedule.Select(a => (decimal)a).ToArray(), Schedule(objHost, (int)Saved(objHost)[0]));
		}

		/// <summary>
		/// The guarantor box is checked on save. An empty box stores key 1, an unknown name blocks
		/// the save with InValidGuarantor, and Green matches identity 2. p_iStoredKey is unused
		/// when p_bSaved is false.
		/// </summary>
		[Theory]
		[InlineData("", 1, true)]
		[InlineData("Nobody", 0, false)]
		[InlineData("Green", 2, true)]
		public void GuarantorIsCheckedBeforeSaving(string p_sGuarantor, int p_iStoredKey, bool p_bSaved)
		{
			Host objHost = Advance("rbPayments");
			objHost.SetValue("ebPayments", "2");
			objHost.SetValue("ebStartDateTime", TestData.Day(10));
			objHost.SetValue("ebContactIdentity", p_sGuarantor);
			objHost.Click("btnSave");

			if (!p_bSaved)
			{
				Assert.Equal(Message(objHost, "InValidGuarantor"), objHost.Box.Text);
				Assert.Empty(objHost.Business.Rows("PaymentArrangement", r => (int)r["AccountKey"] == 2));
				return;
			}
			Assert.Equal(p_iStoredKey, Saved(objHost)["GuarantorKey"]);
		}

		/// <summary>
		/// Reopening the applet on the saved key shows the stored guarantor in the preview. Saving
		/// again keeps key 2, and Saved still finds a single row.
		/// </summary>
		[Fact]
		public void StoredGuarantorAppearsInThePreview()
		{
			Host objHost = Advance("rbPayments");
			objHost.SetValue("ebPayments", "2");
			objHost.SetValue("ebStartDateTime", TestData.Day(10));
			objHost.SetValue("ebContactIdentity", "Green");
			objHost.Click("btnSave");
			objHost.Answer("OK");
			objHost.Open(Create, (int)Saved(objHost)[0], false);
			objHost.Click("lblPreviewTerms");

			Assert.Contains("Guarantor: Robert Green", Bullets(objHost));
			objHost.Close();
			objHost.Click("btnSave");
			objHost.Answer("OK");
			Assert.Equal(2, Saved(objHost)["GuarantorKey"]);
		}

		/// <summary>
		/// Full amount disables the start date; the due-by date becomes StartDateTime and the whole
		/// 340 is one transaction.
		/// </summary>
		[Fact]
		public void FullAmountIsDueByTheDateTypedAfterChoosingIt()
		{
			Host objHost = Advance("rbFullAmount");
			Assert.False(((EditBox)objHost.Top.FindControl("ebStartDateTime")).Enabled);
			objHost.SetValue("ebDueBy", TestData.Day(20));
			objHost.Click("btnSave");

			DataRow drSaved = Saved(objHost);
			Assert.Equal(new object[] { ArrangementType.FullAmount.ToString(), DateTime.Today.AddDays(20) }, new[] { drSaved["ArrangementType"], drSaved["StartDateTime"] });
			Assert.Equal(new[] { 340m }, Schedule(objHost, (int)drSaved[0]));
		}
		#endregion

		#region Validation rules
		/// <summary>
		/// p_sValue is empty or a control=value pair, and a value starting with + is a day offset,
		/// so +2 becomes TestData.Day(2). Each message is read under the control's decorated name.
		/// </summary>
		[Theory]
		[InlineData("rbPayments", "", "REQUIREDPayments", "ebPayments")]
		[InlineData("rbPaymentAmount", "", "REQUIREDPaymentAmount", "ebPaymentAmount")]
		[InlineData("rbFullAmount", "", "RequiredFullAmountDueBy", "ebDueBy")]
		[InlineData("rbPayments", "ebDownPayment=10", "RequiredDownPaymentDueDate", "ebDownPaymentDueDate")]
		[InlineData("rbPayments", "ebDownPaymentDueDate=+2", "RequiredDownPaymentAmount", "ebDownPayment")]
		public void MissingValueIsShownAtItsControl(string p_sChoice, string p_sValue, string p_sMessage, string p_sControl)
		{
			Host objHost = Advance(p_sChoice);
			// An empty case sets 0 payments, which counts as missing; otherwise 3 keeps the
			// payment count valid so the named control is the one flagged.
			if (p_sChoice == "rbPayments") objHost.SetValue("ebPayments", p_sValue.Length == 0 ? "0" : "3");
			// Full amount has no start date to set; its date comes from ebDueBy.
			if (p_sChoice != "rbFullAmount") objHost.SetValue("ebStartDateTime", TestData.Day(10));
			if (p_sValue.Length > 0)
			{
				string[] arrPair = p_sValue.Split('=');
				objHost.SetValue(arrPair[0], arrPair[1].StartsWith("+") ? TestData.Day(Int32.Parse(arrPair[1])) : arrPair[1]);
			}
			objHost.Click("lblPreviewTerms");

			Assert.Equal(Message(objHost, p_sMessage), objHost.Top.ValidationMessages[objHost.Top.GetDecoratedName(p_sControl)]);
		}

		/// <summary>
		/// Each case starts from valid terms: 3 payments or 100 each, a start in 10 days and 20
		/// down due in 5. One value then breaks them. A 400 payment or a 500 down payment exceeds
		/// the 340 total, and a down payment due in 20 days falls after the start. These messages
		/// appear in the box, not at a control.
		/// </summary>
		[Theory]
		[InlineData("rbPaymentAmount", "ebPaymentAmount=400", "ValidateTotalArrangedAmount")]
		[InlineData("rbPayments", "ebDownPayment=500", "INVALIDDownPayment")]
		[InlineData("rbPayments", "ebDownPaymentDueDate=+20", "StartAndDownPaymentDatesConflict")]
		public void InconsistentTermsShowTheirMessage(string p_sChoice, string p_sValue, string p_sMessage)
		{
			Host objHost = Advance(p_sChoice);
			objHost.SetValue(p_sChoice == "rbPayments" ? "ebPayments" : "ebPaymentAmount", p_sChoice == "rbPayments" ? "3" : "100");
			objHost.SetValue("ebStartDateTime", TestData.Day(10));
			objHost.SetValue("ebDownPayment", "20");
			objHost.SetValue("ebDownPaymentDueDate", TestData.Day(5));
			string[] arrPair = p_sValue.Split('=');
			objHost.SetValue(arrPair[0], arrPair[1].StartsWith("+") ? TestData.Day(Int32.Parse(arrPair[1])) : arrPair[1]);
			objHost.Click("lblPreviewTerms");

			Assert.Equal(Message(objHost, p_sMessage), objHost.Box.Text);
		}

		/// <summary>
		/// The first of next month plus two days is always the 3rd, which is neither the 1st nor
		/// the 16th.
		/// </summary>
		[Fact]
		public void BiMonthlyStartMustBeTheFirstOrSixteenth()
		{
			Host objHost = Advance("rbPayments");
			objHost.SetValue("ebPayments", "2");
			objHost.SetValue("ddFPFrequency", "BiMonthly");
			DateTime dtStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1).AddDays(2);
			objHost.SetValue("ebStartDateTime", dtStart.ToString("yyyy-MM-dd"));
			objHost.Click("lblPreviewTerms");

			Assert.Equal(Message(objHost, "InvalidStartDate"), objHost.Top.ValidationMessages[objHost.Top.GetDecoratedName("ebStartDateTime")]);
		}

		/// <summary>
		/// An unknown ID gives the message formatted with that ID; clearing the box gives the
		/// required message instead.
		/// </summary>
		[Fact]
		public void TemplateModeNeedsAKnownTemplate()
		{
			Host objHost = Start();
			objHost.Open(Create, 2);
			objHost.SetValue("ebArrangementTemplate", "NONE-SUCH");
			objHost.Click("lblPreviewTerms");
			Assert.Equal(String.Format(Message(objHost, "InValidArrangementTemplate"), "NONE-SUCH"), objHost.Top.ValidationMessages[objHost.Top.GetDecoratedName("ebArrangementTemplate")]);
			objHost.SetValue("ebArrangementTemplate", "");
			objHost.Click("lblPreviewTerms");
			Assert.Equal(Message(objHost, "RequiredArrangementTemplate"), objHost.Top.ValidationMessages[objHost.Top.GetDecoratedName("ebArrangementTemplate")]);
		}

		/// <summary>
		/// With both bill types unchecked, template mode refuses the preview with
		/// NoArrangementBillTypes. Advance configuration over the same empty selection fails
		/// instead on its total.
		/// </summary>
		[Fact]
		public void NoBillTypeSelectedIsRefused()
		{
			Host objHost = Start();
			objHost.Open(Create, 2);
			objHost.Select("gdBillType", false, "2", "3");
			objHost.Click("gcSelect");
			objHost.Click("lblPreviewTerms");
			Assert.Equal(Message(objHost, "NoArrangementBillTypes"), objHost.Box.Text);

			objHost.Answer("OK");
			objHost.Click("lblAdvanceConfiguration");
			objHost.SetValue("ddType", "FixedPeriod");
			objHost.SetValue("rbPayments", "true");
			objHost.SetValue("ebPayments", "2");
			objHost.SetValue("ebStartDateTime", TestData.Day(10));
			objHost.Click("lblPreviewTerms");
			Assert.Equal(Message(objHost, "InvalidArrangeTotalAmount"), objHost.Box.Text);
		}
		#endregion

		#region Total rules
		/// <summary>
		/// The default total is 340. Pay oldest first alone drops the 60 current for 280, and
		/// adding include current restores 340. Fixed amount with payments only sets the total to
		/// 0.
		/// </summary>
		[Theory]
		[InlineData(false, false, false, 340)]
		[InlineData(true, false, false, 280)]
		[InlineData(true, true, false, 340)]
		[InlineData(false, false, true, 0)]
		public void TotalFollowsPayOldestFirstIncludeCurrentAndPaymentsOnly(bool p_bOldestFirst, bool p_bIncludeCurrent, bool p_bPaymentsOnly, int p_iTotal)
		{
			Host objHost = Start();
			objHost.Open(Create, 2);
			objHost.Click("lblAdvanceConfiguration");
			if (p_bPaymentsOnly)
			{
				objHost.SetValue("ddType", "FixedAmount");
				objHost.SetValue("chkPaymentsOnly", "true");
			}
			if (p_bOldestFirst) objHost.SetValue("chkPayOldestFirst", "true");
			if (p_bIncludeCurrent) objHost.SetValue("chkIncludeCurrent", "true");

			Assert.Equal((decimal)p_iTotal, Value(objHost, "ebTotalArranged"));
		}
		#endregion
	}
}
