using System;
using System.Data;
using System.Collections;

namespace SyleTo.WebControls
{
	/// <summary>
	/// 
	/// Class of Cell Collections.
	/// 
	/// </summary>
	public class GridCellCollection
	{
		// Define varibles -------------------------------------------------------------------------------------------------------------------
		private SyleToDataGrid 
				_datagrid;
		ArrayList 
				list;

		// Constructor -----------------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Constructor of class
		/// 
		/// </summary>
		internal GridCellCollection(SyleToDataGrid _datagrid, DataRowView _DataRowView)
		{
			this._datagrid = _datagrid;
			
			// With no row view the list stays null, and every indexer and Count then throws
			// ER:DG024 instead of reporting zero cells.
			if (_DataRowView == null)
				return;

			string columnname = "";
			list = new ArrayList();
			
			try
			{
				for (int i = 0; i < _DataRowView.Row.ItemArray.Length ; i++)
				{
					columnname = _DataRowView.Row.Table.Columns[i].ColumnName;

					// The internal row id column is skipped, so cell indexes run one short of
					// table column indexes after that column.
					if (columnname == SyleToDataGrid.COLUMN_NAME_ROW_ID)
						continue;

					Object val = _DataRowView.Row.ItemArray[i];
					GridCell _GridCell = new GridCell(this._datagrid, val, columnname);
					list.Add(_GridCell);
				}
			}
			catch(Exception ex)
			{
				// Any failure while reading the row is rethrown as a plain Exception; only the
				// message survives and the original stack trace is lost.
				throw new Exception(new MessageCollection().GetMessageText(
									"ER:DG029", "cells", ex.Message));
			}
		}

		#region Class Methods

		// Define methods --------------------------------------------------------------------------------------------------------------------

		/// <summary>
		/// Gets a GridCell object from the collection specified by column name.
		/// 
		/// </summary>
		/// <param name="name">Name of the column whose cell is going to be returned.</param>
		public virtual GridCell this[string name]
		{
            get
            {
                if (list == null)
                    throw new Exception(
						new MessageCollection().GetMessageText("ER:DG024"));
				
				// Linear search that returns the first cell whose name matches exactly, with case
				// counted; null when none matches.
				System.Collections.IEnumerator myEnumerator = list.GetEnumerator();

				while (myEnumerator.MoveNext())
				{
					GridCell _GridCell = (GridCell)myEnumerator.Current;
					if (_GridCell.ColumnName == name)
						return (GridCell)myEnumerator.Current;
				}
					
				return null;
            }
        }
		
		/// <summary>
		/// Gets a GridCell object from the collection specified by column index.
		/// 
		/// </summary>
		/// <param name="index">Index of the column whose cell is going to be returned.</param>
		public virtual GridCell this[int index]
		{
            get
            {
                if (list == null)
                    throw new Exception(
						new MessageCollection().GetMessageText("ER:DG024"));
				
				// An out-of-range index gives null rather than an exception; callers must check
				// the result.
				if (index < 0 || index >= list.Count)
					return null;
					
				return (GridCell)list[index];
            }
        }
        
        /// <summary>
        /// Gets the count of the cell objects within the collection.
        /// 
        /// </summary>
		public int Count
		{
		    get
		    {
                if (list == null)
                    throw new Exception(
						new MessageCollection().GetMessageText("ER:DG024"));
		        
				return list.Count;
            }
        }
		#endregion
	
		// Define custom methods -------------------------------------------------------------------------------------------------------------
		
		/// <summary>
		/// Adds GridCell object to the collection.
		/// 
		/// </summary>
		internal void Add(GridCell _GridCell)
		{
			// Add assumes the list exists; on a collection built without a row view this throws
			// NullReferenceException.
			list.Add(_GridCell);
		}
	}
}
