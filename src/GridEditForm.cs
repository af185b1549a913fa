using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.Design;

namespace SyleTo.WebControls
{
	/// <summary>
	/// 
	/// Class of EditForm.
	/// 
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ToolboxItem(false)]
	public class GridEditForm
	{
		// Define variables ------------------------------------------------------------------------------------------------------------------
		// Path property
		private string 
				_Path = "";

		// PositionInsert property
		private PositionValues
				_PositionInsert = PositionValues.CenterOfGrid;

		// PositionUpdate property
		private PositionValues
				_PositionUpdate = PositionValues.CenterOfGrid;

		// Constructor -----------------------------------------------------------------------------------------------------------------------
		public GridEditForm()
		{
		}

		#region Define ENUMs

		/// <summary>
		/// Specifies the alignment of the Edit Form.
		/// 
		/// </summary>
		public enum PositionValues
		{
			/// <summary>
			/// Displays the Edit Form objects in the center of the screen.
			/// </summary>
			CenterOfScreen = 1,
	
			/// <summary>
			/// Displays the Edit Form objects below the row, which was triggered to edit.
			/// </summary>
			BelowTheRow = 2,

			/// <summary>
			/// Displays the Edit Form objects at the top left corner of the grid.
			/// </summary>
			TopLeftCornerOfGrid = 3,

			/// <summary>
			/// Displays the Edit Form objects at the top left corner of the screen.
			/// </summary>
			TopLeftCornerOfScreen = 4,

			/// <summary>
			/// Displays the Edit Form objects in the center of the grid.
			/// </summary>
			CenterOfGrid = 5
		}

		#endregion

		// Define properties -----------------------------------------------------------------------------------------------------------------

		/// <summary>
		/// Gets or sets the virtual path to a User Control file which is used as a form for Insert/Update a row.
		/// Example:
		/// ~/Forms/EditForm.ascx
		/// </summary>
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		[Editor(typeof(UrlEditor), typeof(UITypeEditor))]
		[Description("Specifies the virtual path to a User Control file which is used as a form for Insert/Update a row.\r\n" +
			"Example: ~/Forms/EditForm.ascx")]
		[Bindable(false)]
		public string Path
		{
			get { return _Path; }
			// Trim throws on null; an empty path is the default.
			set { _Path = value.Trim(); }
		}

		/// <summary>
		/// Gets or sets the position of the Edit Form, which is opened to insert new record.
		/// 
		/// </summary>
		[DefaultValue(PositionValues.CenterOfGrid)]
		[NotifyParentProperty(true)]
		[Bindable(false)]
		[Description("Specifies the position of the Edit Form, which is opened to insert new record.")]
		public PositionValues PositionInsert
		{
			get { return _PositionInsert; }
			set {
				_PositionInsert = value;
				// Below the row has no meaning when inserting a new record, so it falls back to
				// the center of the grid. Reading the property back can therefore differ from what
				// was assigned.
				if (_PositionInsert == PositionValues.BelowTheRow)
					_PositionInsert = PositionValues.CenterOfGrid; 
			}
		}

		/// <summary>
		/// Gets or sets the position of the Edit Form, which is opened to update an existed record.
		/// 
		/// </summary>
		[Bindable(false)]
		[NotifyParentProperty(true)]
		[DefaultValue(PositionValues.CenterOfGrid)]
		[Description("Specifies the position of the Edit Form, which is opened to update an existed record.")]
		public PositionValues PositionUpdate
		{
			get { return _PositionUpdate; }
			set { _PositionUpdate = value; }
		}
	}
}
