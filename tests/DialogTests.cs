/*
 * Opens each small dialog applet on a bare Host and checks what it hands back to its opener
 * through Returned. Saving with a value closes the dialog and returns that value as the single
 * element. Cancel or close returns an empty array. Saving with no reason keeps the dialog open
 * with exactly one validation message and leaves Returned null.
 */
using System.Linq;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// The rearrange and unarrange confirmations and the transaction type dialog, as the host drives them.
	/// </summary>
	public class DialogTests
	{
		[Theory]
		[InlineData("PaymentArrangementRearrangeConfirmationApplet", "ebRearrangeReason", "btnRearrangeSave")]
		[InlineData("PaymentArrangementUnarrangeConfirmationApplet", "ebUnarrangeReason", "btnUnarrangeSave")]
		public void SavedReasonReachesTheOpener(string p_sApplet, string p_sReason, string p_sSave)
		{
			Host objHost = TestData.Start("JSMITH");
			objHost.Open("Welririx.Billing." + p_sApplet);
			objHost.SetValue(p_sReason, "Customer lost job");
			objHost.Click(p_sSave);

			Assert.Null(objHost.Top);
			Assert.Equal(new object[] { "Customer lost job" }, objHost.Returned);
		}

		/// <summary>
		/// Text typed before cancelling is dropped; only the save button hands the reason back.
		/// </summary>
		[Theory]
		[InlineData("PaymentArrangementRearrangeConfirmationApplet", "ebRearrangeReason", "btnRearrangeCancel")]
		[InlineData("PaymentArrangementUnarrangeConfirmationApplet", "ebUnarrangeReason", "btnUnarrangeCancel")]
		public void CancelReturnsNothing(string p_sApplet, string p_sReason, string p_sCancel)
		{
			Host objHost = TestData.Start("JSMITH");
			objHost.Open("Welririx.Billing." + p_sApplet);
			objHost.SetValue(p_sReason, "typed but cancelled");
			objHost.Click(p_sCancel);

			Assert.Null(objHost.Top);
			Assert.Empty(objHost.Returned);
		}

		/// <summary>
		/// Returned stays null here, unlike the empty array that cancel gives, since the dialog has
		/// not closed.
		/// </summary>
		[Theory]
		[InlineData("PaymentArrangementRearrangeConfirmationApplet", "btnRearrangeSave")]
		[InlineData("PaymentArrangementUnarrangeConfirmationApplet", "btnUnarrangeSave")]
		public void EmptyReasonKeepsTheDialogOpen(string p_sApplet, string p_sSave)
		{
			Host objHost = TestData.Start("JSMITH");
			objHost.Open("Welririx.Billing." + p_sApplet);
			objHost.Click(p_sSave);

			Assert.NotNull(objHost.Top);
			Assert.Null(objHost.Returned);
			Assert.Single(objHost.Top.ValidationMessages);
		}

		[Fact]
		public void ChosenTransactionTypeReachesTheOpener()
		{
			Host objHost = TestData.Start("JSMITH");
			objHost.Open("Welririx.Billing.PaymentArrangementTransactionTypeApplet");
			// The chosen dropdown value is returned as the single element once btnTypeSave closes
			// the dialog.
			objHost.SetValue("ddbTransactionType", "Installment");
			objHost.Click("btnTypeSave");

			Assert.Null(objHost.Top);
			Assert.Equal(new object[] { "Installment" }, objHost.Returned);
		}

		[Fact]
		public void TransactionTypeCloseReturnsNothing()
		{
			Host objHost = TestData.Start("JSMITH");
			objHost.Open("Welririx.Billing.PaymentArrangementTransactionTypeApplet");
			objHost.Click("btnTypeClose");

			Assert.Null(objHost.Top);
			Assert.Empty(objHost.Returned);
		}
	}
}
