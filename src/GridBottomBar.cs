using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace SyleTo.WebControls
{
	/// <summary>
	/// 
	/// Class of Bottom Bars, which will be located below the Grid.
	/// 
	/// </summary>	
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ToolboxItem(false)]
	public class GridBottomBar
	{
		// Define variables ------------------------------------------------------------------------------------------------------------------
		// Template property
		private string 
				_Template = "";

		// Visible property
		private bool 
				_Visible = true;

		// Constructor -----------------------------------------------------------------------------------------------------------------------
		public GridBottomBar()
		{
		}

		// Define properties -----------------------------------------------------------------------------------------------------------------

		/// <summary>
		/// Gets or sets the path to the template for the Bottom Bar.
		/// Examples:
		/// 
		/// ~/Templates/BottomBar.XML (absolute path)
		/// ./Templates/BottomBar.XML (relative path)
		/// http://localhost/SyleToDataGrid/Templates/BottomBar.XML (full path)
		/// 
		/// </summary>
		[Editor(typeof(XmlUrlEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		[Bindable(false)]
		[Description("Specifies the path to the template for the Bottom Bar.\r\nExamples:\r\n" +
			"~/Templates/BottomBar.XML (absolute path)\r\n" +
			"./Templates/BottomBar.XML (relative path)\r\n" +
			"http://localhost/SyleToDataGrid/Templates/BottomBar.XML (full path)\r\n")]
		public string Template
		{
			get { return _Template; }
			// Trim throws on null, so assigning null raises a NullReferenceException instead of
			// clearing the template.
			set { _Template = value.Trim(); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the Bottom Bar will be visible or not.
		/// 
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		[Bindable(false)]
		[Description("Specifies a value indicating whether the Bottom Bar will be visible or not.")]
		public bool Visible
		{
			get { return _Visible; }
			set { _Visible = value; }
		}
	}
}
