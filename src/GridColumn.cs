using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Collections;

namespace SyleTo.WebControls
{
	/// <summary>
	/// 
	/// Class of Column Objects, which will be used as an item for Column Collection.
	/// 
	/// </summary>
	public class GridColumn
	{
		// Define constants ------------------------------------------------------------------------------------------------------------------
		public const int COLUMN_WIDTH_MIN = 12;
		/// <summary>
		/// Width is clamped to the range 12 to 1024 in the Width setter; for example 5 becomes 12
		/// and 2000 becomes 1024.
		/// </summary>
		public const int COLUMN_WIDTH_MAX = 1024;

		// Define varibles -------------------------------------------------------------------------------------------------------------------
		private SyleToDataGrid
				_datagrid;

		// CustomVariables property
		internal Hashtable _CustomVariables;

		// FormatOrder property
		private FormatOrderValues
				_FormatOrder;

		// FormatProvider property
		private IFormatProvider
				_FormatProvider;

		// Fixed property
		private bool 
				_Fixed;

		// HeaderText property
		private string
				_HeaderText;

		// LineNumbers property
		private bool 
				_LineNumbers;

		// OrderIndex property
		private int
				_OrderIndex,
				_OrderIndexFinal;

		// Sorted property
		private SortedValues
				_Sorted;

		// CellEditingEnabled property
		private bool 
				_CellEditingEnabled = true;

		// CssClass property
		private string 
				_CssClass = "";

		// ColumnName property
		private string 
				_ColumnName = "";

		// DataType property
		private System.Type 
				_DataType = typeof(System.String);

		// Exportable property
		private bool 
				_Exportable = true;

		// FormatString property
		private string 
				_FormatString = "";

		// FormatType property
		private System.Type
				_FormatType = typeof(System.String);
		
		// FixedColumnMark property
		private string 
				_FixedColumnMark = "*";
		
		// Resizable property
		private bool 
				_Resizable = true;

		// Sortable property
		private bool 
				_Sortable = true;

		// Summary property
		private string 
				_Summary = "";

		// Template property
		private string 
				_Template = "";

		// TemplateCode property
		private string
				_TemplateCode = "";

		// Visible property
		private bool 
				_Visible = true;

		// Width property
		private Unit 
				_Width = Unit.Empty;

		// Constructor -----------------------------------------------------------------------------------------------------------------------
		internal GridColumn(SyleToDataGrid _datagrid, string name)
		{
			this._datagrid = _datagrid;
			_ColumnName = name;
		}

		#region Define ENUMs

		/// <summary>
		/// Specifies the sort state of a column.
		/// 
		/// </summary>
		public enum SortedValues
		{
			/// <summary>
			/// Indicates that the column is sorted in an ascending order.
			/// </summary>
			Ascending = 1,

			/// <summary>
			/// Indicates that the column is sorted in a descending order.
			/// </summary>
			Descending = 2,

			/// <summary>
			/// Indicates that the column is unsorted.
			/// </summary>
			Unsorted = 0
		}

		/// <summary>
		/// Specifies how to order the formatting process. "FormatString_Template" is the default value.
		/// 
		/// </summary>
		public enum FormatOrderValues
		{
			/// <summary>
			/// Indicates the usage order of the FormatString property first and then the Template property.
			/// 
			/// </summary>
			FormatString_Template = 0,

			/// <summary>
			/// Indicates the usage order of the Template property first and then the FormatString property.
			/// 
			/// </summary>
			Template_FormatString = 1
		}

		#endregion

		// Define properties -----------------------------------------------------------------------------------------------------------------

		/// <summary>
		/// Gets or sets a value indicating whether users are allowed to edit values of the cells in this column.
		/// </summary>
		public bool CellEditingEnabled
		{
			get { return _CellEditingEnabled; }
			set { _CellEditingEnabled = value; }
		}
	
		/// <summary>
		/// Gets or sets the Cascading Style Sheet (CSS) class rendered by the Web server control on the client.
		///
		/// </summary>
		public string CssClass
		{
			get { return _CssClass; }
			set
			{
				_CssClass = Util.RemoveEscapeSymbols(value);
			}
		}

		/// <summary>
		/// Gets a value which is needed for data binding the Column Cells.
		/// 
		/// </summary>
		public string ColumnName
		{
			get { return _ColumnName; }
		}

		/// <summary>
		/// Gets or sets the data type of the Col Cells.
		/// 
		/// </summary>
		public System.Type DataType
		{
			get { return _DataType; }
			set { _DataType = value; }
		}

		/// <summary>
		/// Sets a value indicating whether the column cells are exportable or not.
		/// <para>Default is 'True'.</para>
		/// </summary>
		public bool Exportable
		{
			get { return _Exportable; }
			set { _Exportable = value; }
		}

		/// <summary>
		/// Specifies how to order the formatting process. "FormatString_Template" is the default value.
		/// 
		/// </summary>
		public FormatOrderValues FormatOrder
		{
			get { return _FormatOrder; }
			set { _FormatOrder = value; }
		}

		/// <summary>
		/// Sets the format provider for the corresponding column cells.
		/// 
		/// </summary>
		public IFormatProvider FormatProvider
		{
			get { return _FormatProvider; }
			set { _FormatProvider = value; }
		}

		/// <summary>
		/// Sets the format string for the corresponding column cells.
		/// <para>Example: {0:c}, {0:000000.00}</para>
		/// </summary>
		public string FormatString
		{
			get { return _FormatString; }
			set { _FormatString = value; }
		}

		/// <summary>
		/// Sets the format type for the corresponding column cells.
		/// 
		/// </summary>
		public System.Type FormatType
		{
			get { return _FormatType; }
			set { _FormatType = value; }
		}

		/// <summary>
		/// Sets a value indicating whether the corresponding column will be fixed while horizontal scrolling.
		/// 
		/// </summary>
		public bool Fixed
		{
			get { return _Fixed; }
			// Changing Fixed reorders columns and rebuilds the stored widths at once, so the grid
			// must already have its columns when this is set.
			set
			{
				// Set Column as Fixed or not
				_Fixed = value;

				// Update Final Column Order Indexes
				_datagrid.SetFinalColumnOrderIndexes();
				
				// Update Column Widths
				_datagrid.vs_ColumnWidths = _datagrid.GetColumnWidths();
			}
		}

		/// <summary>
		/// Gets or sets the string character which is used to define fixed columns within template rows.
		/// <para>Default is "*".</para>
		/// </summary>
		public string FixedColumnMark
		{
			get { return _FixedColumnMark; }
			set { _FixedColumnMark = value; }
		}

		/// <summary>
		/// Gets or sets the text of the column header.
		/// 
		/// </summary>
		public string HeaderText
		{
			get { return _HeaderText; }
			set
			{
				_HeaderText = Util.RemoveEscapeSymbols(value);
			}
		}

		/// <summary>
		/// Sets a value indicating whether row numbers will be visible according to the corresponding column.
		/// <para>Default is 'False'.</para>
		/// </summary>
		public bool LineNumbers
		{
			get { return _LineNumbers; }
			set { _LineNumbers = value; }
		}

		/// <summary>
		/// Sets the order of the corresponding columns.
		/// 
		/// </summary>
		public int OrderIndex
		{
			get { return _OrderIndex; }
			set
			{
				int val = value;

				// Clamps to the range -1000 to 1000; for example 5000 is stored as 1000.
				if (val < -1000)
					val = -1000;
			
				if (val > 1000)
					val = 1000;
			
				_OrderIndex = val;
				// Each assignment overwrites the final index; the grid recomputes it later in
				// SetFinalColumnOrderIndexes.
				OrderIndexFinal = _OrderIndex;
			}
		}

		/// <summary>
		/// Specifies the final order index of the column.
		/// 
		/// </summary>
		internal int OrderIndexFinal
		{
			get { return _OrderIndexFinal; }
			set { _OrderIndexFinal = value; }
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the corresponding column is resizable at runtime.
		/// <para>Default is 'Enabled'.</para>
		/// </summary>
		public bool Resizable
		{
			get { return _Resizable; }
			set { _Resizable = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the corresponding column will be sortable at runtime.
		/// <para>Default is 'Enabled'.</para>
		/// </summary>
		public bool Sortable
		{
			get { return _Sortable; }
			set { _Sortable = value; }
		}

		/// <summary>
		/// Gets or sets a value that determines how the grid will sort the corresponding column.
		/// <para>Default is 'Unsorted'.</para>
		/// </summary>
		public SortedValues Sorted
		{
			get { return _Sorted; }
			// The sort state lives in view state as the grid instance hash, an underscore and the
			// column name hash, with "-" in front for descending, so a sort survives postbacks.
			set
			{
				_Sorted = value;

				// hashed from InstanceUniqueID + ColumnName
				string SortColumnId = _datagrid._InstanceUniqueIDCRC + "_" + Util.GetStringCRC(ColumnName, "cl");

				if (_Sorted == SortedValues.Ascending || _Sorted == SortedValues.Descending)
				{
					string sortDirection = "";

					if (_Sorted == SortedValues.Descending)
						sortDirection = "-";

					_datagrid.vs_SortColumnId = sortDirection + SortColumnId;
				}
				else
				{
					// is sort column
					if (_datagrid.vs_SortColumnId == SortColumnId
						|| _datagrid.vs_SortColumnId == "-" + SortColumnId)
					{
						_datagrid.vs_SortColumnId = "";
					}
				}
			}
		}

		/// <summary>
		///  Gets or sets the summary text which is rendered within footer for the corresponding column.
		/// 
		/// </summary>
		public string Summary
		{
			get { return _Summary; }
			set { _Summary = value.Trim(); }
		}

		/// <summary>
		/// Gets or sets the raw HTML string which is used as a template for the corresponding column.
		/// <para>It uses the instances of a column object as the data item and formats the output according to the formatting</para>
		/// <para>string which is given. You should also use asterisk (Default mark, but can be changed through the </para>
		/// <para>FixedColumnMark property) character to define fixed columns within this property.</para>
		/// </summary>
		public string Template
		{
			get { return _Template; }
			set { _Template = value.Trim(); }
		}

		// Define template code -------------------------------------------------------------------------------------------------------------------	
		internal string TemplateCode
		{
			get
			{
				return _TemplateCode;
			}

			set
			{
			    _TemplateCode = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the corresponding column is visible or not.
		/// 
		/// </summary>
		public bool Visible
		{
			get { return _Visible; }
			set { _Visible = value; }
		}

		/// <summary>
		/// Gets or sets the width of the corresponding column.
		/// 
		/// </summary>
		public Unit Width
		{
			get { return _Width; }

			set
			{
				_Width = value;

				// Only the numeric part is checked, whatever the unit; assigning an int also turns
				// the width into pixels.
				if (_Width.Value < COLUMN_WIDTH_MIN)
					_Width = COLUMN_WIDTH_MIN;

				if (_Width.Value > COLUMN_WIDTH_MAX)
					_Width = COLUMN_WIDTH_MAX;

				// Update Final Column Order Indexes
				_datagrid.SetFinalColumnOrderIndexes();
				
				// Update Column Widths
				_datagrid.vs_ColumnWidths = _datagrid.GetColumnWidths();
			}
		}

        // Define methods --------------------------------------------------------------------------------------------------------------------
	
		/// <summary>
		/// Do data binding with the specified template variable.
		/// 
		/// </summary>
		public void SetTemplateVariable(string Variable, string Value)
		{
			// Variables only apply to template columns; calling this with no Template throws
			// ER:DG025.
			if (Template == "")
				throw new Exception(
					new MessageCollection().GetMessageText("ER:DG025"));
				
			if (_CustomVariables == null)
				_CustomVariables  = new Hashtable();

			// Remove first, because Hashtable.Add throws on a duplicate key; the newest value
			// wins.
			if (_CustomVariables.ContainsKey(Variable))
				_CustomVariables.Remove(Variable);

			_CustomVariables.Add(Variable, Value);
		}
    
        /// <summary>
        /// Calculates the sum of the values of all cells within the column.
        /// 
        /// </summary>
        /// <returns>Returns a value which contains the sum of the cell values. </returns>
		public object Sum()
		{
			// Returns null when there are no rows, and DBNull when every value is null.
			return ComputeAggregate("Sum", "Sum()");
		}
    
        /// <summary>
        /// Returns the average of the values in the specified set of cells.
        /// 
        /// </summary>
        /// <returns>Returns the average of the values of the cells.</returns>
		public object Average()
		{
			return ComputeAggregate("Avg", "Average()");
		}
    
        /// <summary>
        /// Returns the minimum value of the cells in the specified column.
        /// 
        /// </summary>
		/// <returns>Minimum value of the cells or null if there are no rows.</returns>
		public object Minimum()
		{
			return ComputeAggregate("Min", "Minimum()");
		}
    
        /// <summary>
        /// Returns the maximum value of the set of cells in the specified column.
        /// 
        /// </summary>
        /// <returns>Maximum value of the cells or null if there are no rows.</returns>
		public object Maximum()
		{
			return ComputeAggregate("Max", "Maximum()");
		}

        /// <summary>
        /// Do the aggregation by command. This method is used by 
        /// Sum, Average, Minimum and Maximum user methods.
        /// 
        /// </summary>
		private object ComputeAggregate(string Command, string CallerMethod)
		{
			object result = null;

			try
			{
				GridRowCollection _GridRows = _datagrid.Rows;

	            if (_GridRows != null && _GridRows.Count > 0)
				{
					// Temporal DataTable
					DataTable comptable = new DataTable("Table");					
					
					// Temporal DataColumn
					DataColumn compcolumn = new DataColumn("Column",_DataType);

					// add DataColumns to DataTable
					comptable.Columns.Add(compcolumn);

					// Array of values to add to the Temporal DataTable
					object[] vals = new object[1];

					// Fill temporal DataTable
					for (int i = 0; i < _GridRows.Count; i++)
					{
						// Null cell values go in as DBNull, and Compute ignores them; for example
						// Average of 2, null and 4 is 3.
						vals[0] = _GridRows[i].Cells[ColumnName].Value;
						comptable.Rows.Add(vals);
					}

					// Do the aggregation
					result = comptable.Compute(Command + "(Column)", "");
					comptable = null;
				}
			}
			catch(Exception ex)
			{
				throw new Exception("Invalid usage of the " + CallerMethod + " method with the " + ColumnName +
							" column (" + _DataType.ToString() + "). Exception Details: " + ex.Message);
			}

			return result;
		}
	}
}
