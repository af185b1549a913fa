using System;

namespace SyleTo.WebControls
{
	/// <summary>
	/// 
	/// Class of Cell Objects, which will be used as an item for Row Collection.
	/// 
	/// </summary>
	public class GridCell
	{
		// Define variables ------------------------------------------------------------------------------------------------------------------
		private SyleToDataGrid 
				_datagrid;

		// Value property
		private Object
				_Value;
		
		// ColumnName property
		private string 
				_ColumnName = "";

		// Constructor -----------------------------------------------------------------------------------------------------------------------
		internal GridCell(SyleToDataGrid _datagrid, Object val, string name)
		{
			this._datagrid = _datagrid;
			// A cell with no column name keeps a null Value and an empty ColumnName, so the name
			// indexer of the collection never finds it.
			if (name == null || name == "")
				return;
			
			_Value = val;
			_ColumnName = name;
		}

		// Define properties -----------------------------------------------------------------------------------------------------------------
		
		/// <summary>
		/// Gets the name of the column which contains this cell object.
		/// 
		/// </summary>
		public string ColumnName
		{
			get { return _ColumnName; }
		}

		/// <summary>
		/// Gets or sets the cell value.
		/// 
		/// </summary>
		public Object Value
		{
			get { return _Value; }
			set { _Value = value; }
		}
	}
}
