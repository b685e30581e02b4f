/*
 * Checks the review task's configuration page, which loads a stored condition XML into its
 * controls and builds XML from the current control values when the condition is read back.
 * OpenTask starts the page with a condition string, and SetValue changes controls. TaskCondition
 * returns a result and hands the XML back through its out parameter.
 */
using System.Web.UI;
using Welririx.Billing;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.Billing.Tests
{
	public class TaskConfigurationTests
	{
		[Fact]
		public void StoredTaskShowsItsConditionAndGivesBackTheChangedOne()
		{
			Host objHost = TestData.Start("JSMITH");
			objHost.OpenTask(Moniker, Condition(15, "DELQ.NOTICE.RP"));
			Assert.Equal("15", objHost.Top.GetValue("ebNotice", true).ToString());
			Assert.Equal(true, objHost.Top.GetValue("chkCloseBroken", true));
			Assert.Equal("FIELD.VISIT", objHost.Top.GetValue("ebBrokenRequestType", true));

			objHost.SetValue("ebNotice", "25");
			objHost.SetValue("chkCloseBroken", "false");
			string sConfig;
			Assert.True(objHost.TaskCondition(out sConfig).IsSuccess);

			// 25 and false come from the edited controls, while FIELD.VISIT is carried over
			// unchanged from the stored condition.
			Assert.Contains("<DaysBehind_Notice>25</DaysBehind_Notice>", sConfig);
			Assert.Contains("<CanCloseBrokenArrangement>false</CanCloseBrokenArrangement>", sConfig);
			Assert.Contains("<SRRequestType_Broken>FIELD.VISIT</SRRequestType_Broken>", sConfig);
			// The stored RunBy of OLD is replaced by the employee the host was started with.
			Assert.Contains("<RunBy>JSMITH</RunBy>", sConfig);
		}

		[Fact]
		public void NewTaskStartsFromANewCondition()
		{
			Host objHost = TestData.Start("JSMITH");
			// An empty string opens the page with no stored condition, and reading it back still
			// succeeds.
			objHost.OpenTask(Moniker, "");
			objHost.SetValue("ebBroken", "60");
			objHost.SetValue("chkBrokenNotice", "true");
			string sConfig;

			Assert.True(objHost.TaskCondition(out sConfig).IsSuccess);
			Assert.Contains("<DaysBehind_Broken>60</DaysBehind_Broken>", sConfig);
			Assert.Contains("<FlagForNotice_Broken>true</FlagForNotice_Broken>", sConfig);
		}

		[Fact]
		public void RequestTypePopupFillsTheBoxItWasOpenedFrom()
		{
			Host objHost = TestData.Start("JSMITH");
			objHost.OpenTask(Moniker, "");
			// Clicking a request type box opens the request type popup; the chosen type goes back
			// only to the box that was clicked, leaving the notice request type box empty.
			objHost.Click("ebBrokenRequestType");
			objHost.Select("gdRequestType", true, "FIELD.VISIT");
			objHost.Click("btnRequestTypeSelect");

			Assert.Equal("FIELD.VISIT", objHost.Top.GetValue("ebBrokenRequestType", true));
			Assert.Equal("", objHost.Top.GetValue("ebNoticeRequestType", true));
		}

		[Fact]
		public void MissingControlFailsTheRead()
		{
			Host objHost = TestData.Start("JSMITH");
			objHost.OpenTask(Moniker, Condition(15, "DELQ.NOTICE.RP"));
			Control objBox = objHost.Top.FindControl("ebBrokenRequestType");
			objBox.Parent.Controls.Remove(objBox);
			string sConfig;

			// With the broken request type box gone from the control tree the read fails, and the
			// out string is left null rather than partly filled.
			Assert.False(objHost.TaskCondition(out sConfig).IsSuccess);
			Assert.Null(sConfig);
		}

		private const string Moniker = "Welririx.Billing.PaymentArrangementReviewTaskManagerPageApplet";

		/// <summary>
		/// A stored condition's XML.
		/// </summary>
		public static string Condition(int p_iNoticeDays, string p_sNoticeType)
		{
			// Only the notice days and the notice request type vary; the other elements are fixed,
			// e.g. 60 broken days and FIELD.VISIT as the broken request type.
			return "<PaymentArrangementReviewTaskCondition><DaysBehind_Notice>" + p_iNoticeDays + "</DaysBehind_Notice><DaysBehind_Broken>60</DaysBehind_Broken>"
				+ "<FlagForNotice_Notice>true</FlagForNotice_Notice><FlagForNotice_Broken>false</FlagForNotice_Broken><SRRequestType_Notice>" + p_sNoticeType
				+ "</SRRequestType_Notice><SRRequestType_Broken>FIELD.VISIT</SRRequestType_Broken><CanCloseBrokenArrangement>true</CanCloseBrokenArrangement>"
				+ "<RunBy>OLD</RunBy><CommitInterval>0</CommitInterval><Status>active</Status></PaymentArrangementReviewTaskCondition>";
		}
	}
}
