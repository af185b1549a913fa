using System;
using System.Data;
using System.Collections;

namespace SyleTo.WebControls
{
	/// <summary>
	/// 
	/// Class of Column Collections.
	/// 
	/// </summary>
	public class GridColumnCollection
	{
		// Define varibles -------------------------------------------------------------------------------------------------------------------
		private SyleToDataGrid 
				_datagrid;
		private ArrayList 
				list;

		// Constructor -----------------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Constructor of class
		/// 
		/// </summary>
		internal GridColumnCollection(SyleToDataGrid _datagrid)
		{
			this._datagrid = _datagrid;
			
			// With no data view the list stays null, so every member throws ER:DG023.
			if (this._datagrid._DataView == null)
				return;

			list = new ArrayList();

			try
			{
				GridColumn _GridColumn;
				int sortFromSession = 0; // 0 - No, 1 - Asc, 2 - Desc
			    string sortingColIdFromSession = "";

				if (this._datagrid.vs_SortColumnId != "")
				{
					// Check whether previous Sorting State exists in viewstate
					if (this._datagrid.vs_SortColumnId.IndexOf(this._datagrid._InstanceUniqueIDCRC) == 0)
					{
						sortFromSession = 1;
						// Replace strips every occurrence of the prefix, not just the leading one;
						// what is left is compared with the column name hash.
						sortingColIdFromSession = this._datagrid.vs_SortColumnId.Replace(
								(this._datagrid._InstanceUniqueIDCRC + "_"), "");
					}
					else if (this._datagrid.vs_SortColumnId.IndexOf("-" + this._datagrid._InstanceUniqueIDCRC) == 0)
					{
						sortFromSession = 2;
						sortingColIdFromSession = this._datagrid.vs_SortColumnId.Replace(
								("-" + this._datagrid._InstanceUniqueIDCRC + "_"), "");
					}
				}

				foreach(DataColumn _DataColumn in this._datagrid._DataView.Table.Columns)
				{
					if (_DataColumn.ColumnName == SyleToDataGrid.COLUMN_NAME_ROW_ID)
						continue;
		
					// Create a GridColumn
					_GridColumn = new GridColumn(this._datagrid, _DataColumn.ColumnName);
					// Header text defaults to the data column name until it is set.
					_GridColumn.HeaderText = _DataColumn.ColumnName;
					_GridColumn.DataType = _DataColumn.DataType;

					if (sortFromSession > 0)
					{
						string hashedColName = Util.GetStringCRC(_DataColumn.ColumnName, "cl");
						if (sortingColIdFromSession == hashedColName)
						{
							if (sortFromSession == 1)
							{
								_GridColumn.Sorted = GridColumn.SortedValues.Ascending;
							}
							else if (sortFromSession == 2)
							{
								_GridColumn.Sorted = GridColumn.SortedValues.Descending;
							}
						}
						else
						{
							// Every non-matching column is set to Unsorted explicitly; the Sorted
							// setter only clears the stored id when it matches that column, so the
							// chosen sort stays.
							_GridColumn.Sorted = GridColumn.SortedValues.Unsorted;
						}
					}
					else
					{
						_GridColumn.Sorted = GridColumn.SortedValues.Unsorted;
					}

					list.Add(_GridColumn);
				}
			}
			catch(Exception ex)
			{
				throw new Exception(new MessageCollection().GetMessageText(
									"ER:DG029", "columns", ex.Message));
			}
		}

		#region Class Methods

		// Define methods --------------------------------------------------------------------------------------------------------------------

		/// <summary>
		/// Gets a GridColumn object from the collection specified by column name.
		/// 
		/// </summary>
		/// <param name="name">Name of the column that is wanted.</param>
		public virtual GridColumn this[string name]
		{
			get
			{
				if (list == null)
					throw new Exception(
						new MessageCollection().GetMessageText("ER:DG023"));
			
				System.Collections.IEnumerator myEnumerator = list.GetEnumerator();

				while (myEnumerator.MoveNext())
				{
					GridColumn _GridColumn = (GridColumn)myEnumerator.Current;
					if (_GridColumn.ColumnName == name)
						return (GridColumn)myEnumerator.Current;
				}
					
				return null;
			}
		}

		/// <summary>
		/// Gets a GridColumn object from the collection specified by column index.
		/// 
		/// </summary>
		/// <param name="index">Index of the column that is wanted.</param>
		public virtual GridColumn this[int index]
		{
			get
			{
				if (list == null)
					throw new Exception(
						new MessageCollection().GetMessageText("ER:DG023"));

				if (index < 0 || index >= list.Count)
					return null;

				return (GridColumn)list[index];
			}
		}

		/// <summary>
		/// Gets the count of the column objects within the collection.
		/// 
		/// </summary>
		public int Count
		{
			get
			{
                if (list == null)
                    throw new Exception(
						new MessageCollection().GetMessageText("ER:DG023"));
    
				return list.Count;
			}
		}

		/// <summary>
		/// Gets the count of visible column objects within the collection.
		/// 
		/// </summary>
		public int CountVisible
		{
			get
			{
				if (list == null)
					throw new Exception(
						new MessageCollection().GetMessageText("ER:DG023"));

				int cnt = 0;
				// Counts down from the total, so the result is the number of columns whose Visible
				// is true.
				cnt = list.Count;

                System.Collections.IEnumerator myEnumerator = list.GetEnumerator();

				while (myEnumerator.MoveNext())
				{
					GridColumn _GridColumn = (GridColumn)myEnumerator.Current;
					if (!_GridColumn.Visible)
						cnt--;
				}

				return cnt;
			}
		}
		#endregion
	}
}
