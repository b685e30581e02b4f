// Stand-in for the Welririx grid control and its posted state (Welririx.UI.Web.Controls):
// rows in a DataTable, a key column, selected, added, updated and deleted rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
	public class GridColumn : WebControl
	{
		public GridColumn()
		{
		}

		public GridColumn(string p_sID, string p_sCaption)
		{
			ID = p_sID;
			Caption = p_sCaption;
		}

		public string Caption { get; set; }
		public DataType DataType { get; set; }
		public EditBox.TextFormats Format { get; set; }
		public bool HideAlways { get; set; }
		public GridColumnSortMethod SortMethod { get; set; }
		public string Bind { get; set; }
		public string Zoom { get; set; }
		public string ZoomColumn { get; set; }
		public int ZoomAccessID { get; set; }
		public int DecimalPlaces { get; set; }
	}

	public class GridColumnCollection : List<GridColumn>
	{
		public GridColumn this[string p_sID]
		{
			get { return Find(c => c.ID == p_sID || c.Bind == p_sID); }
		}
	}

	/// <summary>
	/// A grid; its value is its GridState.
	/// </summary>
	public class Grid : WebControl
	{
		private readonly GridColumnCollection m_Columns = new GridColumnCollection();
		private readonly GridState m_State;

		public Grid()
		{
			m_State = new GridState(this);
			CanEdit = CanAdd = CanDelete = true;
		}

		public GridColumnCollection Columns
		{
			get { return m_Columns; }
		}

		public bool MultiSelect { get; set; }
		public string Bind { get; set; }
		public string KeyColumn { get; set; }
		/// <summary>
		/// Whether the user may edit, add or delete rows; true unless the applet says otherwise.
		/// </summary>
		public bool CanEdit { get; set; }
		public bool CanAdd { get; set; }
		public bool CanDelete { get; set; }

		public GridState State
		{
			get { return m_State; }
		}

		public Result AddData(object p_objData)
		{
			return m_State.AddData(p_objData);
		}

		public void SetCellForeground(string p_sRowKey, string p_sColumnID, Color p_objColor)
		{
			m_State.Foregrounds[p_sRowKey + "|" + p_sColumnID] = p_objColor;
		}
	}

	/// <summary>
	/// The posted state of a grid: its rows, selection and the rows being added, updated or deleted.
	/// </summary>
	public class GridState
	{
		#region Members
		private readonly Grid m_Grid;
		private DataTable m_Table = new DataTable();
		private readonly List<string> m_Selected = new List<string>();
		private readonly List<GridRow> m_Added = new List<GridRow>();
		private readonly List<GridRow> m_Updated = new List<GridRow>();
		private readonly List<object> m_DeletedKeys = new List<object>();
		public readonly Dictionary<string, Color> Foregrounds = new Dictionary<string, Color>();
		#endregion

		public GridState(Grid p_objGrid)
		{
			m_Grid = p_objGrid;
		}

		#region Properties
		/// <summary>
		/// The grid's decorated name, set by the host.
		/// </summary>
		public string ID { get; set; }

		public DataView Data
		{
			get { return m_Table.DefaultView; }
		}

		public GridColumnCollection Columns
		{
			get { return m_Grid.Columns; }
		}

		public GridRowCollection SelectedRows
		{
			get
			{
				List<GridRow> lstRows = new List<GridRow>();
				foreach (DataRow dr in m_Table.Rows)
				{
					if (dr.RowState != DataRowState.Deleted && m_Selected.Contains(KeyOf(dr))) lstRows.Add(RowOf(dr));
				}
				return new GridRowCollection(lstRows, m_Selected.Clear);
			}
		}

		public GridRowCollection AddedRows
		{
			get { return new GridRowCollection(m_Added, m_Added.Clear); }
		}

		public GridRowCollection UpdatedRows
		{
			get { return new GridRowCollection(m_Updated, m_Updated.Clear); }
		}

		public List<object> DeletedKeys
		{
			get { return m_DeletedKeys; }
		}

		/// <summary>
		/// The row being added or edited, filled by the user before add or edit is raised.
		/// </summary>
		public GridRow EditorRow { get; set; }

		public string KeyColumn
		{
			get
			{
				if (!String.IsNullOrEmpty(m_Grid.KeyColumn)) return m_Grid.KeyColumn;
				if (m_Table.PrimaryKey.Length > 0) return m_Table.PrimaryKey[0].ColumnName;
				return m_Table.Columns.Count > 0 ? m_Table.Columns[0].ColumnName : "";
			}
		}
		#endregion

		#region Data
		/// <summary>
		/// Fills the rows from a DataTable, or from a component collection through the columns' bind paths.
		/// </summary>
		public Result AddData(object p_objData)
		{
			DataTable dtData = p_objData as DataTable;
			Foregrounds.Clear();
			if (dtData != null)
			{
				m_Table = dtData.Copy();
			}
			else
			{
				m_Table = new DataTable();
				foreach (GridColumn gc in m_Grid.Columns)
				{
					m_Table.Columns.Add(gc.ID, typeof(object));
				}
				foreach (object item in (IEnumerable)p_objData)
				{
					DataRow dr = m_Table.NewRow();
					foreach (GridColumn gc in m_Grid.Columns)
					{
						dr[gc.ID] = Binder.GetPath(item, gc.Bind, true) ?? DBNull.Value;
					}
					m_Table.Rows.Add(dr);
				}
			}
			m_Table.AcceptChanges();
			m_Selected.RemoveAll(k => FindRow(k) == null);
			return Result.Success;
		}

		public Result AddData(object p_objData, bool p_bAppend, bool p_bSelect)
		{
			return AddData(p_objData);
		}

		public Result ClearData()
		{
			m_Table.Rows.Clear();
			m_Selected.Clear();
			return Result.Success;
		}

		public Result Refresh(bool p_bRebind)
		{
			return Result.Success;
		}
		#endregion

		#region Selection
		public Result ClearSelections()
		{
			m_Selected.Clear();
			return Result.Success;
		}

		public bool RowIsSelected(string p_sKey)
		{
			return m_Selected.Contains(p_sKey);
		}

		public void SelectRow(DataRow p_objRow, bool p_bSelected)
		{
			SelectRowByKey(p_objRow[KeyColumn], p_bSelected);
		}

		public Result SelectRowByKey(object p_objKey, bool p_bSelected)
		{
			string sKey = Converter.CastToString(p_objKey);
			if (!p_bSelected)
			{
				m_Selected.Remove(sKey);
				return Result.Success;
			}
			if (FindRow(sKey) == null)
			{
				return new Result(this, 1, ResultSeverity.Failure, "No row " + sKey);
			}
			if (!m_Selected.Contains(sKey)) m_Selected.Add(sKey);
			return Result.Success;
		}
		#endregion

		#region Rows
		public Result SetCellValue(string p_sRowKey, GridColumn p_objColumn, object p_objValue)
		{
			if (p_sRowKey == "_EDITOR_RECORD_")
			{
				if (EditorRow == null) return new Result(this, 1, ResultSeverity.Failure, "No row is being edited");
				EditorRow.Set(p_objColumn.ID, p_objValue);
				return Result.Success;
			}
			DataRow dr = FindRow(p_sRowKey);
			if (dr == null) return new Result(this, 1, ResultSeverity.Failure, "No row " + p_sRowKey);
			dr[p_objColumn.ID] = p_objValue;
			return Result.Success;
		}

		public string KeyOf(DataRow p_objRow)
		{
			return Converter.CastToString(p_objRow[KeyColumn]);
		}

		public DataRow FindRow(string p_sKey)
		{
			foreach (DataRow dr in m_Table.Rows)
			{
				if (dr.RowState != DataRowState.Deleted && KeyOf(dr) == p_sKey) return dr;
			}
			return null;
		}

		/// <summary>
		/// A row of the grid, its cells named by column ID and bind path.
		/// </summary>
		public GridRow RowOf(DataRow p_objRow)
		{
			GridRow row = NewRow();
			foreach (DataColumn dc in m_Table.Columns)
			{
				row.Set(dc.ColumnName, p_objRow[dc] is DBNull ? null : p_objRow[dc]);
			}
			return row;
		}

		/// <summary>
		/// An empty row with a cell for each column.
		/// </summary>
		public GridRow NewRow()
		{
			GridRow row = new GridRow();
			foreach (GridColumn gc in m_Grid.Columns)
			{
				row.Set(gc.ID, null);
				if (!String.IsNullOrEmpty(gc.Bind)) row.Aliases[gc.Bind] = gc.ID;
			}
			return row;
		}

		/// <summary>
		/// The host records the user's add, edit and delete before raising the grid's event.
		/// </summary>
		public void BeginChange()
		{
			m_Added.Clear();
			m_Updated.Clear();
			m_DeletedKeys.Clear();
		}

		public void MarkAdded(GridRow p_objRow)
		{
			BeginChange();
			m_Added.Add(p_objRow);
		}

		public void MarkUpdated(GridRow p_objRow)
		{
			BeginChange();
			m_Updated.Add(p_objRow);
		}

		public void MarkDeleted(object p_objKey)
		{
			BeginChange();
			m_DeletedKeys.Add(p_objKey);
		}
		#endregion

		public class GridCell
		{
			public object Value { get; set; }
		}

		/// <summary>
		/// A row's cells, found by column ID, bind path or position.
		/// </summary>
		public class GridRow
		{
			private readonly List<string> m_Names = new List<string>();
			private readonly Dictionary<string, GridCell> m_Cells = new Dictionary<string, GridCell>();
			public readonly Dictionary<string, string> Aliases = new Dictionary<string, string>();

			public GridRow Cells
			{
				get { return this; }
			}

			public IList<string> Names
			{
				get { return m_Names; }
			}

			public GridCell this[string p_sName]
			{
				get
				{
					GridCell cell;
					if (m_Cells.TryGetValue(p_sName, out cell)) return cell;
					string sID;
					if (Aliases.TryGetValue(p_sName, out sID) && m_Cells.TryGetValue(sID, out cell)) return cell;
					return new GridCell();
				}
			}

			public GridCell this[int p_iIndex]
			{
				get { return m_Cells[m_Names[p_iIndex]]; }
			}

			public void Set(string p_sName, object p_objValue)
			{
				GridCell cell;
				if (!m_Cells.TryGetValue(p_sName, out cell))
				{
					string sID;
					if (Aliases.TryGetValue(p_sName, out sID)) p_sName = sID;
				}
				if (!m_Cells.TryGetValue(p_sName, out cell))
				{
					cell = new GridCell();
					m_Cells[p_sName] = cell;
					m_Names.Add(p_sName);
				}
				cell.Value = p_objValue;
			}
		}
	}

	/// <summary>
	/// Rows of a grid state; clearing it clears what it lists.
	/// </summary>
	public class GridRowCollection : IEnumerable
	{
		private readonly List<GridState.GridRow> m_Rows;
		private readonly Action m_Clear;

		public GridRowCollection(List<GridState.GridRow> p_lstRows, Action p_objClear)
		{
			m_Rows = new List<GridState.GridRow>(p_lstRows);
			m_Clear = p_objClear;
		}

		public int Count
		{
			get { return m_Rows.Count; }
		}

		public GridState.GridRow this[int p_iIndex]
		{
			get { return m_Rows[p_iIndex]; }
		}

		public void Clear()
		{
			m_Rows.Clear();
			m_Clear();
		}

		public IEnumerator GetEnumerator()
		{
			return m_Rows.GetEnumerator();
		}
	}
}
