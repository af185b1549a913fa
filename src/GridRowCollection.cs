using System;
using System.Data;
using System.Collections;

namespace SyleTo.WebControls
{
	/// <summary>
	/// 
	/// Class of Row Collections.
	/// 
	/// </summary>
	public class GridRowCollection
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
		internal GridRowCollection(SyleToDataGrid _datagrid)
		{
			this._datagrid = _datagrid;	
			
			if (this._datagrid._DataView == null)
				return;

			// The row id column is looked up once for all rows; if it is null the loop throws and
			// the error is wrapped as ER:DG029.
			DataColumn _DataColumn = _datagrid.GetColumnWithID();

			try
			{
				list = new ArrayList();
				
				bool
					select = true;		

				for (int i = 0; i < this._datagrid._DataView.Count; i++)
				{
					GridRow _GridRow = new GridRow(_datagrid, this._datagrid._DataView[i]);
					_GridRow.RowID = this._datagrid._DataView[i].Row[_DataColumn.ColumnName].ToString().Trim();
					_GridRow.RowIndex = i;

					// Only the first row whose id matches is selected again, so duplicate ids
					// still give a single selected row.
					if (select)
					{
						if (this._datagrid.KeyFieldName != "")
						{
							if (SyleToDataGrid.GetRowIDEncoded(_GridRow.RowID) == this._datagrid.vs_SelRowId)
							{
								_GridRow.Selected = true;
								select = false;
							}
						}
						else
						{
							if (_GridRow.RowID == this._datagrid.vs_SelRowId)
							{
								_GridRow.Selected = true;
								select = false;
							}
						}
					}
				
					list.Add(_GridRow);
				}
			}
			catch(Exception ex)
			{
				throw new Exception(new MessageCollection().GetMessageText(
									"ER:DG029", "rows", ex.Message));
			}
		}

        #region Class Methods

		// Define methods --------------------------------------------------------------------------------------------------------------------

		/// <summary>
		/// Gets a GridRow object from the collection specified by Row ID.
		/// 
		/// </summary>
		/// <param name="ID">Primary key value of the row that is wanted.</param>
		public virtual GridRow this[string ID]
		{
			get
			{
				if (list == null)
					throw new Exception(
						new MessageCollection().GetMessageText("ER:DG022"));

				GridRow objRow = null;
				foreach(GridRow _GridRow in list)
				{
					objRow = _GridRow;
					// Linear search that returns the first row whose id matches exactly.
					if (objRow.RowID == ID)
						return objRow;	
				}
					
				return null;
			}
		}

		/// <summary>
		/// Gets a GridRow object from the collection specified by row index.
		/// 
		/// </summary>
		/// <param name="index">Index of the row that is wanted.</param>
		public virtual GridRow this[int index]
		{
            get
            {
                if (list == null)
                    throw new Exception(
						new MessageCollection().GetMessageText("ER:DG022"));
				
				if (index < 0 || index >= list.Count)
					return null;
					
				return (GridRow)list[index];
            }
		}
        
		/// <summary>
		/// Gets the count of the row objects within the collection.
		/// 
		/// </summary>
		public int Count
		{
			get
			{
                if (list == null)
                    throw new Exception(
						new MessageCollection().GetMessageText("ER:DG022"));
		        
				return list.Count;
            }
        }

		/// <summary>
		/// Gets the count of visible row objects within the collection.
		/// 
		/// </summary>
		public int CountVisible
		{
			get
			{
				if (list == null)
					throw new Exception(
						new MessageCollection().GetMessageText("ER:DG022"));
                
				int cnt = 0;
				cnt = list.Count;
    
                System.Collections.IEnumerator myEnumerator = list.GetEnumerator();

				while (myEnumerator.MoveNext())
				{
					GridRow _GridRow = (GridRow)myEnumerator.Current;
					// A row counts as visible only when its Visible flag is set and it passed the
					// filter.
					if (!_GridRow.Visible || !_GridRow._VisibleByFilter)
						cnt--;
				}

				return cnt;
			}
		}
		#endregion

		// Define custom methods -------------------------------------------------------------------------------------------------------------
        internal void Sort(RowComparer _RowComparer)
        {
			if (list == null)
				throw new Exception(
					new MessageCollection().GetMessageText("ER:DG022"));

            // ArrayList.Sort does not keep the order of equal items, so the comparer must not
            // return 0 for distinct rows.
            list.Sort(_RowComparer);
        }
	}
}
