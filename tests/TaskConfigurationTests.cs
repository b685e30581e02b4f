using Welririx.Billing;
using Xunit;

namespace Welririx.Billing.Tests
{
	public class TaskConfigurationTests
	{
		[Fact]
		public void TaskConfigGivesBackTheConditionItTook()
		{
			TestData.Start("JSMITH");
			string sConfig = new PaymentArrangementReviewTaskManagerPageApplet { TaskConfig = Condition(15, "DELQ.NOTICE.RP") }.TaskConfig;

			PaymentArrangementReviewTaskManagerPageApplet objApplet = new PaymentArrangementReviewTaskManagerPageApplet();
			objApplet.TaskConfig = sConfig;

			Assert.Equal(sConfig, objApplet.TaskConfig);
			Assert.Contains("<DaysBehind_Notice>15</DaysBehind_Notice>", sConfig);
			Assert.Contains("<SRRequestType_Notice>DELQ.NOTICE.RP</SRRequestType_Notice>", sConfig);
		}

		/// <summary>
		/// A stored condition's XML.
		/// </summary>
		public static string Condition(int p_iNoticeDays, string p_sNoticeType)
		{
			return "<PaymentArrangementReviewTaskCondition><DaysBehind_Notice>" + p_iNoticeDays + "</DaysBehind_Notice><DaysBehind_Broken>60</DaysBehind_Broken>"
				+ "<FlagForNotice_Notice>true</FlagForNotice_Notice><FlagForNotice_Broken>false</FlagForNotice_Broken><SRRequestType_Notice>" + p_sNoticeType
				+ "</SRRequestType_Notice><SRRequestType_Broken>FIELD.VISIT</SRRequestType_Broken><CanCloseBrokenArrangement>true</CanCloseBrokenArrangement>"
				+ "<RunBy>OLD</RunBy><CommitInterval>0</CommitInterval><Status>active</Status></PaymentArrangementReviewTaskCondition>";
		}
	}
}
