using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.Design;

namespace SyleTo.WebControls
{
	/// <summary>
	/// 
	/// Class of ContextMenu which will be located by context menu for column headers.
	/// 
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ToolboxItem(false)]
	public class GridContextMenuHeader
	{
		// Define variables ------------------------------------------------------------------------------------------------------------------
		// AutoClose property
		private bool 
				_AutoClose = true;

		// Template property
		private string 
				_Template = "";

		// Constructor -----------------------------------------------------------------------------------------------------------------------
		public GridContextMenuHeader()
		{
		}

		// Define properties -----------------------------------------------------------------------------------------------------------------

		/// <summary>
		/// Gets or sets a value indicating whether the Context Menu is closed automatically.
		/// 
		/// </summary>
		[NotifyParentProperty(true)]
		[Bindable(false)]
		[Description("Specifies a value indicating whether the Context Menu is closed automatically.")]
		[DefaultValue(true)]
		public bool AutoClose
		{
			// Defaults to true, so the menu closes on its own unless this is turned off.
			get { return _AutoClose; }
			set { _AutoClose = value; }
		}

		/// <summary>
		/// Gets or sets a raw XML string or path to the template file for context menu.
		/// Examples:
		/// 
		/// ~/Templates/ContextMenuHeader.XML (absolute path)
		/// ./Templates/ContextMenuHeader.XML (relative path)
		/// http://localhost/SyleToDataGrid/Templates/ContextMenuHeader.XML (full path)
		/// 
		/// </summary>
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		[Editor(typeof(XmlUrlEditor), typeof(UITypeEditor))]
		[Bindable(false)]
		[Description("Specifies a raw XML string or path to the template file for context menu.\r\n" +
			"Examples:\r\n" +
			"~/Templates/ContextMenuHeader.XML (absolute path)\r\n" +
			"./Templates/ContextMenuHeader.XML (relative path)\r\n" +
			"http://localhost/SyleToDataGrid/Templates/ContextMenuHeader.XML (full path)\r\n")]
		public string Template
		{
			get { return _Template; }
			// Trim throws on null, so this property cannot be cleared by assigning null.
			set { _Template = value.Trim(); }
		}
	}
}
