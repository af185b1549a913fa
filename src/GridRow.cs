using System;
using System.Data;
using System.ComponentModel;

namespace SyleTo.WebControls
{
	/// <summary>
	/// 
	/// Class of Row Objects, which will be used as an item for Row Collection.
	/// 
	/// </summary>
	public class GridRow
	{
		// Define varibles -------------------------------------------------------------------------------------------------------------------
		private SyleToDataGrid 
				_datagrid;
		private DataRowView 
				_DataRowView;

		/// <summary>
		/// Set by the grid's filtering code and separate from _VisibleByFilter; nothing in this
		/// file reads it.
		/// </summary>
		internal bool 
				HiddenByFilter = false;

		// Cells property
		private GridCellCollection 
				_Cells;

		// Selected property
		private bool
				_Selected;

		// CssClass property
		private string 
				_CssClass = "";

		// RowID property
		private string 
				_RowID = "";

		// RowIndex property
		private int 
				_RowIndex = -1;

		// Visible property
		private bool 
				_Visible = true;

		/// <summary>
		/// Internal so the filter can write it; the public VisibleByFilter is read-only.
		/// </summary>
		internal bool 
				_VisibleByFilter = true;
		
		// Constructor -----------------------------------------------------------------------------------------------------------------------
		internal GridRow(SyleToDataGrid _datagrid, DataRowView _DataRowView)
		{
			this._datagrid = _datagrid;
			this._DataRowView = _DataRowView;
		}

		// Define properties -----------------------------------------------------------------------------------------------------------------

		/// <summary>
		/// Gets the row cells of the related row.
		/// 
		/// </summary>
		[Browsable(false)] 
		[Bindable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GridCellCollection Cells
		{
			get
			{
				// Cells are built on first access, and the result is cached for the life of the
				// row.
				if (_Cells == null)
					_Cells = new GridCellCollection(_datagrid, _DataRowView);
					
				return _Cells;
			}
		}

		/// <summary>
		/// Gets or sets the Cascading Style Sheet (CSS) class rendered by the Web server control on the client.
		///
		/// </summary>
		public string CssClass
		{
			get	{ return _CssClass; }
			set
			{
				_CssClass = Util.RemoveEscapeSymbols(value);
				// The grid is told about the class change straight away so its per-row CSS record
				// stays current.
				_datagrid.AddRemoveRowCssClass(this);
			}
		}

		/// <summary>
		/// Gets or sets the RowID of the related row.
		/// 
		/// </summary>
		public string RowID
		{
			get { return _RowID; }
			set { _RowID = value.Trim(); }
		}

		/// <summary>
		/// Gets or sets the index of the row item within the GridRowCollection.
		/// 
		/// </summary>
		public int RowIndex
		{
			get { return _RowIndex; }
			set { _RowIndex = value; }
		}

		/// <summary>
		/// Gets or sets a value that determines whether the row item was selected or not.
		/// 
		/// </summary>
		public bool Selected
		{
			get { return _Selected; }
			set
			{
				_Selected = value;
			
				// Store the SelRowId in session 
				// for internal posting and maintaining selected row item
				string selRowId = RowID;

				if (_datagrid.KeyFieldName != "")
				{
					// With a key field the id is stored encoded. The check when rebuilding the
					// rows must use the same encoding or the selection is lost.
					selRowId = SyleToDataGrid.GetRowIDEncoded(RowID);
				}

				if (_Selected)
				{
					_datagrid.vs_SelRowId = selRowId;
				}
				else if (_datagrid.vs_SelRowId == selRowId)
				{
					// Unselecting another row leaves the selected one as it is.
					_datagrid.vs_SelRowId = "";
				}
			}
		}

		/// <summary>
		/// Gets or sets the visibility state of the row object.
		/// 
		/// </summary>
		public bool Visible
		{
			get { return _Visible; }
			set { _Visible = value; }
		}
		
		/// <summary>
		/// Gets a value that determines whether the row was matched by filter's 
		/// rules or not.
		/// 
		/// </summary>
		public bool VisibleByFilter
		{
			get { return _VisibleByFilter; }
		}
	}
}
