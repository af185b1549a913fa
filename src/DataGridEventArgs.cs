/*
 * Carries the data for one grid event: the row and column it concerns, the edit form's fields, a
 * row key, a page number, a cell value, a free parameter, and the export payload and settings.
 * Every property is a plain get/set with no checks. The one exception is ExportData, whose setter
 * also raises the internal _ExportDataChangedByUser flag. That flag lets code in the same assembly
 * tell whether a handler supplied its own export data.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Collections;

namespace SyleTo.WebControls
{
	/// <summary>
	/// 
	/// Event arguments of FastClientSideDataGrid.
	/// 
	/// </summary>
	public class DataGridEventArgs : EventArgs
	{
		// Define variables ------------------------------------------------------------------------------------------------------------------
		private GridRow _GridRow;
		private Hashtable _EditFormFields;
		private string _GridRowKeyValue;
		private int _PageNumber;
		private GridColumn _GridColumn;
		private byte[] _ExportBytes;

		/// <summary>
		/// The string export fields and CellValue start as empty strings, so readers get "" rather
		/// than null when no handler set them. GridRow, EditFormFields, GridRowKeyValue and
		/// ExportBytes stay null until assigned.
		/// </summary>
		private string _ExportContentType = "";
		private string _ExportData = "";
		private string _ExportFileName = "";
		private bool _ExportShowHeader = true;
		private string _CellValue = "";
		/// <summary>
		/// Only the ExportData setter sets this, and nothing here resets it. Assigning any value,
		/// even an empty string, counts as a change.
		/// </summary>
		internal bool _ExportDataChangedByUser = false;
		private string _Parameter = "";

		// Constructor -----------------------------------------------------------------------------------------------------------------------
		public DataGridEventArgs()
		{
		}

		#region Propery Definitions

		public GridRow GridRow
		{
			get
			{
				return _GridRow;
			}
			set
			{
				_GridRow = value;
			}
		}

		public Hashtable EditFormFields
		{
			get
			{
				return _EditFormFields;
			}
			set
			{
				_EditFormFields = value;
			}
		}

		public string GridRowKeyValue
		{
			get { return _GridRowKeyValue; }
			set { _GridRowKeyValue = value; }
		}

		public int PageNumber
		{
			get { return _PageNumber; }
			set { _PageNumber = value; }
		}

		public GridColumn GridColumn
		{
			get { return _GridColumn; }
			set { _GridColumn = value; }
		}

		public byte[] ExportBytes
		{
			get
			{
				return _ExportBytes;
			}
			set
			{
				_ExportBytes = value;
			}
		}

		public string ExportContentType
		{
			get
			{
				return _ExportContentType;
			}
			set
			{
				_ExportContentType = value;
			}
		}

		public string ExportData
		{
			get
			{
				return _ExportData;
			}
			set
			{
				_ExportData = value;
				_ExportDataChangedByUser = true;
			}
		}

		public string ExportFileName
		{
			get
			{
				return _ExportFileName;
			}
			set
			{
				_ExportFileName = value;
			}
		}

		public bool ExportShowHeader
		{
			get
			{
				return _ExportShowHeader;
			}
			set
			{
				_ExportShowHeader = value;
			}
		}

		public string CellValue
		{
			get
			{
				return _CellValue;
			}
			set
			{
				_CellValue = value;
			}
		}
		
		public string Parameter
		{
			get { return _Parameter; }
			set { _Parameter = value;  }
		}

		#endregion
	}
}
