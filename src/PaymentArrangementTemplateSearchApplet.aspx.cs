/*
 * Search applet for arrangement templates, shown through the PaymentArrangementTemplateIDSearch
 * user control. InitView builds the starting filters and passes them to the base InitView, while
 * PerformSearch runs later searches through the base class. Both exclude the template whose
 * ArrangementTemplateKey is 1, so it does not appear in their results.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing 
{
	/// <summary>
	/// PaymentArrangementTemplateSearchApplet.
	/// </summary>
	public class PaymentArrangementTemplateSearchApplet : SearchApplet
	{
		#region attributes

		private const string m_ARRANGEMENTTEMPLATESEARCHPage = "PaymentArrangementTemplateIDSearch.ascx";
		private const string m_PRODUCTFAMILY = "Billing";

		#endregion attributes

		#region Browser Override Methods
		protected override string PageUrl
		{
			get
			{
				// The slash is added here because the control name has none, unlike the status
				// override page constant.
				return PagePath + "/" + m_ARRANGEMENTTEMPLATESEARCHPage;
			}
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
		}

		#endregion

		/// <summary>
		/// This method is needed when using the flash search to initialise the view.
		/// </summary>
		public Result InitView(string p_sTemplateID)
		{
			Result l_objResult = Result.Success;

			DBOperativeCollection l_objDBOperativeCollection = new DBOperativeCollection();
			l_objDBOperativeCollection.Add
				(new IDOperativeByCommonID (m_PRODUCTFAMILY, 
				"ArrangementTemplate.ArrangementTemplateKey", 
				ComparisonOperator.NotEquals,
				1));

			// When the trimmed ID differs from NullDefault.StringDefault, an EndsWith filter on
			// ArrangementTemplate.ID is added; for example, "42" matches IDs ending in 42.
			// Otherwise only the key filter applies.
			if (!p_sTemplateID.Trim().Equals(NullDefault.StringDefault))
			{
				l_objDBOperativeCollection.Add (new 
					IDOperativeByCommonID (m_PRODUCTFAMILY, 
					"ArrangementTemplate.ID", ComparisonOperator.EndsWith, p_sTemplateID));
			}

			// call page initialize
			l_objResult += InitView (true, true, PageUrl, l_objDBOperativeCollection);

			return l_objResult;
		}

        protected override Result InitialLoad()
        {
            Result l_objResult = Result.Success;

            l_objResult += base.InitialLoad();

            return l_objResult;
        }

		/// <summary>
		/// PerformSearch calculates the collection of arrangement templates which will be seen
		/// in the search box
		/// </summary>
		public override Result PerformSearch()
		{
			Result l_objResult = Result.Success;

			DBOperativeCollection l_objDBOperativeCollection = new DBOperativeCollection();
			// Only the key-1 exclusion is built here; the ID filter from InitView is not part of
			// this collection.
			l_objDBOperativeCollection.Add
				(new IDOperativeByCommonID(m_PRODUCTFAMILY,
				"ArrangementTemplate.ArrangementTemplateKey",
				ComparisonOperator.NotEquals,
				1));

			l_objResult += base.PerformSearch(l_objDBOperativeCollection, false);

			return l_objResult;
		}
	}
}
