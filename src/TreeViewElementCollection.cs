using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;

namespace SyleTo.WebControls
{
	/// <summary>
	/// A collection of element(s) in a TreeView.
	/// </summary>
	/// <remarks>
	/// Returns an element by using either the element numerical index, or the page Id.
	/// <code>
	///     TreeViewElementCollection items = Grid1.Elements;
	///     string ElementCaption = items[1].Caption;
	///     bool ElementChecked = items[1].Checked;
	/// </code>
	/// <code>
	///     TreeViewElementCollection items = Grid1.Elements;
	///     string ElementCaption = items["page_1"].Caption;
	///     bool ElementChecked = items["page_1"].Checked;
	/// </code>
	/// </remarks>
	/// <seealso cref="SyleTo.WebControls.SyleToElement"/>
	public class TreeViewElementCollection : SyleToElementCollection
	{
		private SyleToTreeView _treeview;

		/// <summary>
		/// Shares the tree's XML document through the base class, so changes made here show in
		/// every element wrapper.
		/// </summary>
		internal TreeViewElementCollection(SyleToTreeView _treeview)
			: base(ref _treeview._XMLData, _treeview._COMPONENT_SHORT_NAME)
		{
			this._treeview = _treeview;
		}

		/// <summary>
		/// Gets an element by its identifier.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This property accepts parameter as id value. 
		/// </para>
		/// <para>
		/// An ID uniquely identifies the element within the page.
		/// </para>
		/// </remarks>
		/// <param name="id">Specifies the id of the element to get.</param>
		/// <returns>
		/// If the element is not found, returns a null reference.
		/// </returns>
		/// <exception cref="System.Exception">
		/// Thrown when the page layout XML-structure have not been loaded.
		/// </exception>
		public virtual TreeViewElement this[string id]
		{
			get
			{
				if (_treeview._XMLData == null)
				{
					throw new System.Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
				// A loaded document with no root element is treated the same as no data at all.
				if (_treeview._XMLData.DocumentElement == null)
				{
                    throw new System.Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}

				// Returns null for an unknown id instead of throwing, unlike the element
				// properties.
				XmlNode xn = Util.XmlGetNode(ref _treeview._XMLData, id);
				if (xn == null)
				{
					return null;
				}
				return new TreeViewElement(_treeview, id);
			}
		}

		/// <summary>
		/// Gets an element by its index in the collection.
		/// </summary>
		/// <param name="index">Specifies the index value of the element to get.</param>
		/// <returns>
		/// If no elements have been added to the collection, returns a null reference.
		/// </returns>
		/// <exception cref="System.Exception">
		/// Thrown when the page structure have not been loaded.
		/// </exception>
		/// <example>
		/// <code>
		///     TreeViewElementCollection items = Grid1.Elements;
		///     string ElementCaption = items[1].Caption;
		///     bool ElementChecked = items[1].Checked;
		/// </code>
		/// </example>
		public virtual TreeViewElement this[int index]
		{
			get
			{
				TreeViewElement _ret = null;
				int _ind = 0;
				string _id = "";
				XmlNodeReader _xreader = null;

				if (_treeview._XMLData == null)
				{
					throw new System.Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
				if (_treeview._XMLData.DocumentElement == null)
				{
					throw new System.Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
                if (index < 0)
                {
                    return null;
                }
				// Index means position in document order across all nested elements, not only
				// top-level ones. Index 2 over a(b), c returns c.
				try
				{
					_xreader = new XmlNodeReader(_treeview._XMLData.DocumentElement);
					while (_xreader.Read())
					{
						if (_xreader.NodeType == System.Xml.XmlNodeType.Element)
						{
							if (_xreader.Name != "")
							{
								_id = _xreader.GetAttribute("id");
								// Elements without an id do not use up an index position.
								if (_id != "" && _id != null)
								{
									if (index == _ind)
									{
										_ret = new TreeViewElement(_treeview, _id);
										break;
									}
									_ind = _ind + 1;
								}
							}
						}
					}
				}
				finally
				{
					// The reader is closed even when a read throws.
					if (_xreader != null)
					{
						_xreader.Close();
						_xreader = null;
					}
				}
				// An index past the last element returns null.
				return _ret;
			}
		}

		/// <summary>
		/// Adds specified element to the collection of child elements.
		/// </summary>
		/// <remarks>
		/// Id of added element is generated automatically.
		/// </remarks>
		/// <param name="Type">
		/// Specifies the type of element that will be added.
		/// </param>
		/// <param name="ParentID">
		/// Specifies parent element id.
		/// </param>
		public TreeViewElement AddChild(TreeViewElement.Types Type, string ParentID)
		{
			return AddChild("", Type, ParentID);
		}

		/// <summary>
		/// Adds specified element to the collection of child elements.
		/// </summary>
		/// <param name="NewID">
		/// Specifies element ID or starts auto generation.
		/// <para>
		/// Element ID cannot contain special characters or spaces.
		/// Element ID has to be unique.
		/// The "_" ID generation symbol is allowed for autogeneration.
		/// </para>
		/// </param>
		/// <param name="Type">
		/// Specifies the type of element that will be added.
		/// </param>
		/// <param name="ParentID">
		/// Specifies parent element id.
		/// </param>
		public TreeViewElement AddChild(string NewID, TreeViewElement.Types Type, string ParentID)
		{
			// A temporary base element over the same XML does the insert; the wrapper is then
			// rebuilt from the returned id.
			SyleToElement _elem = new SyleToElement(ref _treeview._XMLData);
			string _id = _elem.Add(NewID, "", Type, ParentID); 
			return new TreeViewElement(_treeview, _id);
		}

		/// <summary>
		/// Adds new element with type SyleToTreeView.Types.Item to the collection of child elements.
		/// </summary>
		/// <remarks>
		/// Id of added element is generated automatically.
		/// </remarks>
		/// <param name="Title">
		/// Specifies the caption text which is displayed for the element.
		/// </param>
		public TreeViewElement AddRootItem(string Title)
		{
			return AddRootItem("", Title);
		}

		/// <summary>
		/// Adds new element with type SyleToTreeView.Types.Item to the collection of child elements.
		/// </summary>
		/// <remarks>
		/// For more information about the Item type, please see the SyleToTreeView.Types Class.
		/// </remarks>
		/// <param name="NewID">
		/// Specifies element ID or starts auto generation.
		/// <para>
		/// Element ID cannot contain special characters or spaces.
		/// Element ID has to be unique.
		/// The "_" ID generation symbol is allowed for autogeneration.
		/// </para>
		/// </param>
		/// <param name="Title">
		/// Specifies the caption text which is displayed for the element.
		/// </param>
		public TreeViewElement AddRootItem(string NewID, string Title)
		{
			SyleToElement _elem = new SyleToElement(ref _treeview._XMLData);
			// An empty parent id adds the element at root level.
			string _id = _elem.Add(NewID, Title, TreeViewElement.Types.Item, "");
			return new TreeViewElement(_treeview, _id);
		}

		/// <summary>
		/// Adds child element with type SyleToTreeView.Types.Item to the collection of child elements.
		/// </summary>
		/// <remarks>
		/// Id of added element is generated automatically.
		/// </remarks>
		/// <param name="Title">
		/// Specifies the caption text which is displayed for the element.
		/// </param>
		/// <param name="ParentID">
		/// Specifies parent element id.
		/// </param>
		public TreeViewElement AddChildItem(string Title, string ParentID)
		{
			return AddChildItem("", Title, ParentID);
		}

		/// <summary>
		/// Adds child element with type SyleToTreeView.Types.Item to the collection of child elements.
		/// </summary>
		/// <remarks>
		/// For more information about the Item type, please see the SyleToTreeView.Types Class.
		/// </remarks>
		/// <param name="NewID">
		/// Specifies element ID or starts auto generation.
		/// <para>
		/// Element ID cannot contain special characters or spaces.
		/// Element ID has to be unique.
		/// The "_" ID generation symbol is allowed for autogeneration.
		/// </para>
		/// </param>
		/// <param name="Title">
		/// Specifies the caption text which is displayed for the element.
		/// </param>
		/// <param name="ParentID">
		/// Specifies parent element id.
		/// </param>
		public TreeViewElement AddChildItem(string NewID, string Title, string ParentID)
		{
			SyleToElement _elem = new SyleToElement(ref _treeview._XMLData);
			string _id = _elem.Add(NewID, Title, TreeViewElement.Types.Item, ParentID);
			return new TreeViewElement(_treeview, _id);
		}

		/// <summary>
		/// Adds new element with type SyleToTreeView.Types.Separator to the collection of child elements.
		/// </summary>
		/// <remarks>
		/// Id of added element is generated automatically.
		/// For more information about the Separator type, please see the SyleToTreeView.Types Class.
		/// </remarks>
		public TreeViewElement AddRootSeparator()
		{
			return AddRootSeparator("");
		}

		/// <summary>
		/// Adds new element with type SyleToTreeView.Types.Separator to the collection of child elements.
		/// </summary>
		/// <remarks>
		/// For more information about the Separator type, please see the SyleToTreeView.Types Class.
		/// </remarks>
		/// <param name="NewID">
		/// Specifies element ID or starts auto generation.
		/// <para>
		/// Element ID cannot contain special characters or spaces.
		/// Element ID has to be unique.
		/// The "_" ID generation symbol is allowed for autogeneration.
		/// </para>
		/// </param>
		public TreeViewElement AddRootSeparator(string NewID)
		{
            SyleToElement _elem = new SyleToElement(ref _treeview._XMLData);
			string _id = _elem.Add(NewID, "", TreeViewElement.Types.Separator, "");
			return new TreeViewElement(_treeview, _id);
		}

		/// <summary>
		/// Adds new element with type SyleToTreeView.Types.Separator to the collection of child elements.
		/// </summary>
		/// <remarks>
		/// Id of added element is generated automatically.
		/// For more information about the Separator type, please see the SyleToTreeView.Types Class.
		/// </remarks>
		/// <param name="ParentID">
		/// Specifies parent element id.
		/// </param>
		public TreeViewElement AddChildSeparator(string ParentID)
		{
			return AddChildSeparator("", ParentID);
		}

		/// <summary>
		/// Adds new element with type SyleToTreeView.Types.Separator to the collection of child elements.
		/// </summary>
		/// <remarks>
		/// For more information about the Separator type, please see the SyleToTreeView.Types Class.
		/// </remarks>
		/// <param name="NewID">
		/// Specifies element ID or starts auto generation.
		/// <para>
		/// Element ID cannot contain special characters or spaces.
		/// Element ID has to be unique.
		/// The "_" ID generation symbol is allowed for autogeneration.
		/// </para>
		/// </param>
		/// <param name="ParentID">
		/// Specifies parent element id.
		/// </param>
		public TreeViewElement AddChildSeparator(string NewID, string ParentID)
		{
            SyleToElement _elem = new SyleToElement(ref _treeview._XMLData);
			string _id = _elem.Add(NewID, "", TreeViewElement.Types.Separator, ParentID);
			return new TreeViewElement(_treeview, _id);
		}

		/// <summary>
		/// Adds specified element to the collection of child elements root element.
		/// </summary>
		/// <remarks>
		/// Id of added element is generated automatically.
		/// </remarks>
		/// <param name="Type">
		/// Specifies the type of element that will be added.
		/// </param>
		public TreeViewElement AddToRoot(TreeViewElement.Types Type)
		{
			return AddToRoot("", Type);
		}

		/// <summary>
		/// Adds specified element to the collection of child elements of root element.
		/// </summary>
		/// <param name="NewID">
		/// Specifies element ID or starts auto generation.
		/// <para>
		/// Element ID cannot contain special characters or spaces.
		/// Element ID has to be unique.
		/// The "_" ID generation symbol is allowed for autogeneration.
		/// </para>
		/// </param>
		/// <param name="Type">
		/// Specifies the type of element that will be added.
		/// </param>
		public TreeViewElement AddToRoot(string NewID, TreeViewElement.Types Type)
		{
			SyleToElement _elem = new SyleToElement(ref _treeview._XMLData);
			string _id = _elem.Add(NewID, "", Type, "");
			return new TreeViewElement(_treeview, _id);
		}
	}
}
