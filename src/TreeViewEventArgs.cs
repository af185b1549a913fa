using System;

namespace SyleTo.WebControls
{
	/// <summary>
	/// The data for tree view element events.
	/// </summary>
	public class TreeViewEventArgs : EventArgs
	{
		/// <summary>
		/// Set by the control that raises the event, so handlers should not assume it is non-null.
		/// </summary>
		public TreeViewElement TreeViewElement;
		public string ItemID = "";
		public string ComponentID = "";

		public TreeViewEventArgs()
		{
		}
	}
}
