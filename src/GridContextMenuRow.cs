using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.Design;

namespace SyleTo.WebControls
{
	/// <summary>
	/// 
	/// Class of ContextMenu which will be located by context menu for rows.
	/// 
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ToolboxItem(false)]
	public class GridContextMenuRow
	{
		// Define variables ------------------------------------------------------------------------------------------------------------------
		// AutoClose property
		private bool 
				_AutoClose = true;

		// Template property
		private string 
				_Template = "";

		// Constructor -----------------------------------------------------------------------------------------------------------------------
		public GridContextMenuRow()
		{
		}

		// Define properties -----------------------------------------------------------------------------------------------------------------

		/// <summary>
		/// Gets or sets a value indicating whether the Context Menu is closed automatically.
		/// 
		/// </summary>
		[NotifyParentProperty(true)]
		[Description("Specifies a value indicating whether the Context Menu is closed automatically.")]
		[DefaultValue(true)]
		[Bindable(false)]
		public bool AutoClose
		{
			// Defaults to true, so the row menu closes on its own unless this is turned off.
			get { return _AutoClose; }
			set { _AutoClose = value; }
		}

		/// <summary>
		/// Gets or sets a raw XML string or path to the template file for context menu.
		/// Examples:
		/// 
		/// ~/Templates/ContextMenuRow.XML (absolute path)
		/// ./Templates/ContextMenuRow.XML (relative path)
		/// http://localhost/SyleToDataGrid/Templates/ContextMenuRow.XML (full path)
		/// 
		/// </summary>
		[Bindable(false)]
		[Description("Specifies a raw XML string or path to the template file for context menu.\r\n" +
			"Examples:\r\n" +
			"~/Templates/ContextMenuRow.XML (absolute path)\r\n" +
			"./Templates/ContextMenuRow.XML (relative path)\r\n" +
			"http://localhost/SyleToDataGrid/Templates/ContextMenuRow.XML (full path)\r\n")]
		[DefaultValue("")]
		[Editor(typeof(XmlUrlEditor), typeof(UITypeEditor))]
		[NotifyParentProperty(true)]
		public string Template
		{
			get { return _Template; }
			// Trim throws on null, so assign an empty string to remove the template.
			set { _Template = value.Trim(); }
		}
	}
}
