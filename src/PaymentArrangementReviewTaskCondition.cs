using System;

namespace Welririx.Billing
{
	/// <summary>
	/// The condition of the payment arrangement review task, kept as the task's XML configuration.
	/// </summary>
	[Serializable]
	public class PaymentArrangementReviewTaskCondition
	{
		#region Properties
		/// <summary>
		/// Days behind at which an arrangement is put in notice.
		/// </summary>
		public int DaysBehind_Notice { get; set; }

		/// <summary>
		/// Days behind at which an arrangement is broken.
		/// </summary>
		public int DaysBehind_Broken { get; set; }

		public bool FlagForNotice_Notice { get; set; }
		public bool FlagForNotice_Broken { get; set; }

		/// <summary>
		/// Service request types to create for arrangements in notice and broken ones.
		/// </summary>
		public string SRRequestType_Notice { get; set; }
		public string SRRequestType_Broken { get; set; }

		public bool CanCloseBrokenArrangement { get; set; }

		/// <summary>
		/// The employee ID the task runs under.
		/// </summary>
		public string RunBy { get; set; }

		public int CommitInterval { get; set; }

		/// <summary>
		/// The task's state, "active" when it runs.
		/// </summary>
		public string Status { get; set; }
		#endregion
	}
}
