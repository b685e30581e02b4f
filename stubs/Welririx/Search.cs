// Stand-in for the Welririx search framework (Welririx.Search): a search window with a grid,
// filled from a table or by criteria, that returns the selected row to its opener.
using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
	public abstract class SearchApplet : VisualApplet
	{
		private DBOperativeCollection m_Criteria;

		/// <summary>
		/// Opens the search view and shows the rows of a table.
		/// </summary>
		protected Result InitView(bool p_bModal, bool p_bSingleSelect, string p_sUrl, DataTable p_dtRows)
		{
			Result result = Host.Current.OpenWindow(this, p_sUrl, GetType().Name, true);
			Grid objGrid = Window == null ? null : Window.FindFirst<Grid>();
			if (result.IsSuccess && objGrid != null)
			{
				result += objGrid.AddData(p_dtRows);
			}
			return result;
		}

		/// <summary>
		/// Opens the search view and shows the records that meet the criteria.
		/// </summary>
		protected Result InitView(bool p_bModal, bool p_bSingleSelect, string p_sUrl, DBOperativeCollection p_objCriteria)
		{
			Result result = Host.Current.OpenWindow(this, p_sUrl, GetType().Name, true);
			if (result.IsSuccess)
			{
				result += PerformSearch(p_objCriteria, false);
			}
			return result;
		}

		/// <summary>
		/// Runs the last search again; raised by the search button.
		/// </summary>
		public virtual Result PerformSearch()
		{
			return PerformSearch(m_Criteria ?? new DBOperativeCollection(), false);
		}

		/// <summary>
		/// Shows the records that meet the criteria and the filled search fields: a field's value
		/// ends the value at the field's Bind path.
		/// </summary>
		protected Result PerformSearch(DBOperativeCollection p_objCriteria, bool p_bAppend)
		{
			m_Criteria = p_objCriteria;
			Grid objGrid = Window == null ? null : Window.FindFirst<Grid>();
			if (objGrid == null)
			{
				return new Result(this, 1, ResultSeverity.Failure, "No search grid");
			}
			DBOperativeCollection objCriteria = new DBOperativeCollection();
			objCriteria.AddRange(p_objCriteria);
			foreach (BoundControl objField in Window.Controls.OfType<BoundControl>().Where(c => !String.IsNullOrEmpty(c.Bind) && Converter.CastToString(c.Value).Trim().Length > 0))
			{
				objCriteria.Add(new IDOperativeByCommonID("", objField.Bind, ComparisonOperator.EndsWith, Converter.CastToString(objField.Value).Trim()));
			}
			return objGrid.AddData(Host.Current.Business.Search(objCriteria, CurrentUser));
		}

		/// <summary>
		/// Returns the grid with its selected row to the opener; raised by the select button. With
		/// no row selected the window stays open.
		/// </summary>
		public Result OnSearchSelect()
		{
			Grid objGrid = Window.FindFirst<Grid>();
			if (objGrid.State.SelectedRows.Count == 0) return new Result(this, 1, ResultSeverity.Failure, "No row selected");
			return Host.Current.CloseWindow(this, new object[] { objGrid.State });
		}

		/// <summary>
		/// Closes the search without a selection.
		/// </summary>
		public Result OnSearchCancel()
		{
			return Host.Current.CloseWindow(this, new object[0]);
		}
	}
}
