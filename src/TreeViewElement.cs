using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Collections;

using SyleTo.WebControls;

namespace SyleTo.WebControls
{
    /// <summary>
    /// Describes the data displayed in a TreeView element.
    /// </summary>
    /// <remarks>
    /// Page usage examples:
    /// <code>
    ///     Grid1.Elements[0].iconOpen = "1.gif";
    /// </code>
    /// <code>
    ///     Grid1.Elements["page_1"].Checked = true;
    /// </code>
    /// </remarks>
    /// <seealso cref="SyleTo.WebControls.TreeViewElementCollection"/>
    public class TreeViewElement : SyleToElement
    {
        private SyleToTreeView _treeview; 
        private ArrayList _ChildElements;

        /// <summary>
        /// Holds only the id and the owning tree; every property reads or writes the tree's shared
        /// XML by that id, so instances stay valid after moves but fail once the node is gone.
        /// </summary>
        internal TreeViewElement(SyleToTreeView _treeview, string id)
            : base(ref _treeview._XMLData)
        {
            this._treeview = _treeview;
            _id = id;
        }

        /// <summary>
        /// Gets or sets a value indicating whether element has been checked.
        /// </summary>
        /// <remarks>
        /// If this property is set to "true", check box (or radio button) will be checked inside element;
        /// otherwise check box (or radio button) will have empty status.
        /// </remarks>
        /// <value>
        /// The "false" value means the element has not been checked.
        /// By default, this property is set to "false".
        /// </value>
        public new bool Checked
        {
            get
            {
                bool ret = false; 
                // The checked list is comma-delimited with a leading comma, and an entry may carry
                // an extra "_" prefix; both forms count as checked. For id 5 and ",_i5,i7," both
                // id 5 and id 7 read as checked.
                if (_treeview.vs_CheckedNodes.IndexOf(",i" + _id + ",") > -1 ) {
                    ret = true; 
                } else if ( _treeview.vs_CheckedNodes.IndexOf(",_i" + _id + ",") > -1 ) {
                    ret = true; 
                }
                return (ret); 
            }

            set
            {
                bool _val = value; 
                if ( _val == true ) {
                    // checked
                    if ( _treeview.vs_CheckedNodes.IndexOf(",i" + _id + ",") < 0 && _treeview.vs_CheckedNodes.IndexOf(",_i" + _id + ",") < 0) {
                        // Appending assumes the list already ends with a comma, so "," plus "i5,"
                        // gives ",i5,".
                        _treeview.vs_CheckedNodes = _treeview.vs_CheckedNodes + "i" + _id + ",";
                    } 
                } else {
                    // unchecked
                    _treeview.vs_CheckedNodes = _treeview.vs_CheckedNodes.Replace(",i" + _id + ",",","); 
                    // Both prefixed forms are removed so that neither spelling leaves the element
                    // reading as checked.
                    _treeview.vs_CheckedNodes = _treeview.vs_CheckedNodes.Replace(",_i" + _id + ",",","); 
                }

                // The XML attribute is written as "true" or "false", even when the checked list
                // was left unchanged.
                Util.XmlSetAttribute(ref _treeview._XMLData, _id, "checked", _val.ToString().ToLower());
                // Runs after both the checked list and the XML are updated, so it sees the new
                // state.
                _treeview.RecheckItems(_id, _val);
            }
        }

        /// <summary>
        /// Gets an ArrayList of all child elements of the current node.
        /// </summary>
        /// <remarks>If the node has no child elements, an empty ArrayList is returned.</remarks>
        /// <value>
        /// An ArrayList of all child elements of the current node.
        /// </value>
        public ArrayList ChildElements
        {
            get
            {
                // A new list is built on every read, so changes made to the returned list never
                // reach the tree.
                _ChildElements = new ArrayList();
                XmlNode xnNode = Util.XmlGetNode(ref _treeview._XMLData, _id);
                if (xnNode == null)
                {
                    // An id that is no longer in the XML, for example after removal, throws
                    // instead of returning an empty list.
                    throw new System.Exception(new MessageCollection().GetMessageText("ER:CM033", _id));
                }
                if (xnNode.HasChildNodes == true)
                {
                    XmlNodeList xnlChildNodes = xnNode.ChildNodes;
                    XmlNode xnIdAttribute = null;

                    foreach (XmlNode xn in xnlChildNodes)
                    {
                        // getting child attribute ID
                        xnIdAttribute = xn.Attributes.GetNamedItem("id");
                        // push new element into ArrayList
                        if (xnIdAttribute != null)
                        {
                            _ChildElements.Add(new TreeViewElement(_treeview, xnIdAttribute.Value));
                        }
                    }
                }
                return _ChildElements;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the element have child elements.
        /// </summary>
        /// <remarks>
        /// The "true" value means the element have child elements.
        /// </remarks>
        /// <value>
        /// The "true" value means the element have child elements.
        /// </value>
        public bool HasChildElements
        {
            get
            {
                bool _ret = false;
                System.Xml.XmlNode xnode = Util.XmlGetNode(ref _treeview._XMLData, _id);
                if (xnode == null)
                {
                    throw new System.Exception(new MessageCollection().GetMessageText("ER:CM033", _id));
                }
                // Counts any XML child node, including ones without an id, so this can be true
                // while ChildElements is empty.
                if (xnode.HasChildNodes == true)
                {
                    _ret = true;
                }
                return _ret;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the element has next sibling element.
        /// </summary>
        /// <value>
        /// The "true" value means the element have next sibling element.
        /// </value>
        public bool HasNextSibling
        {
            get
            {
                return HasSibling(true);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the element has previous sibling element.
        /// </summary>
        /// <value>
        /// The "true" value means the element have previous sibling element.
        /// </value>
        public bool HasPreviousSibling
        {
            get
            {
                return HasSibling(false);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the element has parent element.
        /// </summary>
        /// <value>
        /// The "true" value means the element have parent element.
        /// </value>
        public bool HasParentElement
        {
            get
            {
                bool _ret = false;

                // Throws for a missing id before ParentElement is asked, so a stale element fails
                // instead of reporting no parent.
                System.Xml.XmlNode xnode = Util.XmlGetNode(ref _treeview._XMLData, _id);
                if (xnode == null)
                {
                    throw new System.Exception(new MessageCollection().GetMessageText("ER:CM033", _id));
                }
                TreeViewElement _elem = ParentElement;
                if (_elem != null)
                {
                    _ret = true;
                }
                return _ret;
            }
        }

        /// <summary>
        /// Gets or sets a path to folder icon in "open" state.
        /// </summary>
        /// <value>
        /// Use this property when the element has child elements. 
        /// </value>
        public string iconOpen
        {
            get
            {
                return Util.XmlGetAttributeValue(ref _treeview._XMLData, _id, "iconOpen");
            }
            set
            {
                // Only the escape-stripped value is stored, so reading it back may differ from
                // what was set.
                Util.XmlSetAttribute(ref _treeview._XMLData, _id, "iconOpen", Util.RemoveEscapeSymbols(value));
            }
        }

        /// <summary>
        /// Gets the next sibling element of the current element.
        /// </summary>
        /// <value>
        /// If there is no next sibling element, the NextSibling property returns a null reference.
        /// </value>
        public TreeViewElement NextSibling
        {
            get
            {
                TreeViewElement _ret = null;

                // A tree with no XML throws its own message, separate from the not-found message
                // for a single element.
                if (_treeview._XMLData == null)
                {
                    throw new System.Exception(new MessageCollection().GetMessageText("ER:CM031"));
                }
                System.Xml.XmlNode xnode = Util.XmlGetNode(ref _treeview._XMLData, _id);
                if (xnode == null)
                {
                    throw new System.Exception(new MessageCollection().GetMessageText("ER:CM033", _id));
                }
                XmlNode xn = xnode.NextSibling;
                if (xn != null)
                {
                    // The sibling must carry an id attribute, or this read throws a
                    // NullReferenceException.
                    _ret = new TreeViewElement(_treeview, xn.Attributes["id"].Value);
                    return _ret;
                }
                else
                {
                    return _ret;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies the element state - opened or not.
        /// </summary>
        /// <remarks>
        /// If Open property is set to "true", the element state is "opened";
        /// otherwise, the element state is "closed".
        /// This property may be used only if the element has at least one child element.
        /// By default, this property is set to "false".
        /// </remarks>
        /// <value>
        /// The "false" value means the element have "closed" state.
        /// </value>
        public bool opened
        {
            get
            {
                bool ret = false;
                // The opened list uses plain ids between commas, with no prefix, unlike the
                // checked list.
                if (_treeview.vs_OpenedNodes.IndexOf("," + _id + ",") > -1)
                {
                    ret = true;
                }
                return (ret); 
            }

            set
            {
                bool _val = value;
                if (_val == true)
                {
                    // opened
                    if (_treeview.vs_OpenedNodes.IndexOf("," + _id + ",") < 0)
                    {
                        // Appends after the closing comma of the list, so ",a," becomes ",a,b,".
                        _treeview.vs_OpenedNodes = _treeview.vs_OpenedNodes + _id + ",";
                    }
                }
                else
                {
                    // closed
                    _treeview.vs_OpenedNodes = _treeview.vs_OpenedNodes.Replace("," + _id + ",", ",");
                }

                Util.XmlSetAttribute(ref _treeview._XMLData, _id, "opened", _val.ToString().ToLower());
            }
        }

        /// <summary>
        /// Gets the parent element of the current element.
        /// </summary>
        /// <remarks> </remarks>
        /// <value>
        /// If there is no parent element, the ParentElement property returns a null reference.
        /// </value>
        public TreeViewElement ParentElement
        {
            get
            {
                TreeViewElement _ret = null;

                if (_treeview._XMLData == null)
                {
                    throw new System.Exception(new MessageCollection().GetMessageText("ER:CM031"));
                }
                System.Xml.XmlNode xnode = Util.XmlGetNode(ref _treeview._XMLData, _id);
                if (xnode == null)
                {
                    throw new System.Exception(new MessageCollection().GetMessageText("ER:CM033", _id));
                }
                XmlNode xn = xnode.ParentNode;
                if (xn != null)
                {
                    System.Xml.XmlAttribute xa;
                    xa = xn.Attributes["id"];
                    // A parent without an id is the document root, so top-level elements report no
                    // parent.
                    if (xa == null)
                    {
                        return _ret;
                    }

                    _ret = new TreeViewElement(_treeview, xa.Value);
                    return _ret;
                }
                else
                {
                    return _ret;
                }
            }
        }

        /// <summary>
        /// Gets the previous sibling element of the current element.
        /// If there is no previous sibling element, the PreviousSibling property returns a null reference.
        /// </summary>
        public TreeViewElement PreviousSibling
        {
            get
            {
                TreeViewElement _ret = null;

                if (_treeview._XMLData == null)
                {
                    throw new System.Exception(new MessageCollection().GetMessageText("ER:CM031"));
                }
                System.Xml.XmlNode xnode = Util.XmlGetNode(ref _treeview._XMLData, _id);
                if (xnode == null)
                {
                    throw new System.Exception(new MessageCollection().GetMessageText("ER:CM033", _id));
                }
                XmlNode xn = xnode.PreviousSibling;
                if (xn != null)
                {
                    // Fails like NextSibling if the previous node has no id attribute.
                    _ret = new TreeViewElement(_treeview, xn.Attributes["id"].Value);
                    return _ret;
                }
                else
                {
                    return _ret;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies the element state - selected or not.
        /// </summary>
        /// <remarks>
        /// If selected property is set to "true", the element state is "selected";
        /// otherwise, the element state is "not selected".
        /// By default, this property is set to "false".
        /// </remarks>
        /// <value>
        /// The "false" value means the element have "not selected" state.
        /// </value>
        public bool selected
        {
            get
            {
                bool ret = false;
                if (_treeview.vs_SelectedNodes.IndexOf("," + _id + ",") > -1)
                {
                    ret = true;
                }
                return (ret);
            }

            set
            {
                bool _val = value;
                if (_val == true)
                {
                    // selected
                    _treeview.vs_SelectedNodes = "," + _id + ",";
                }
                else
                {
                    // not selected
                    if (_treeview.vs_SelectedNodes == "," + _id + ",")
                    {
                        _treeview.vs_SelectedNodes = ",";
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets an ASP.NET UserControl that represents a collection of Web server controls.
        /// </summary>
        /// <remarks>
        /// If the UserControl Template is specified then element Caption and Icon will be ignored.
        /// </remarks>
        /// <value>
        /// Specify the relative path or spec path to the User Control file.
        /// </value>
        /// <example>
        /// <code>
        ///     Grid1.Elements[0].Template = "MyforlderName/MyUserControl.ascx";
        ///     Grid1.Elements[1].Template = "MyUserControl.ascx";
        /// </code>
        /// </example>
        public string Template
        {
            get
            {
                return Util.XmlGetAttributeValue(ref _treeview._XMLData, _id, "Template");
            }
            set
            {
                string _val = Util.RemoveEscapeSymbols(value);
                Util.XmlSetAttribute(ref _treeview._XMLData, _id, "Template", _val);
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
        /// <example>
        /// The following code is used on UI page.
        /// This example demonstrates how to use the AddChild method
        /// to add new element to the end of the collection of child elements.
        /// On UI page construct a web form and place a SyleToTreeView control on the form.
        /// Add two buttons with ID's btnAddNewItem and btnAddNewSeparator on the form and add event handlers 
        /// to add elements to the collection of child elements.
        /// </example>
        public TreeViewElement AddChild(Types Type)
        {
            return AddChild("", Type);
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
        /// <example>
        /// The following code is used on UI page.
        /// This example demonstrates how to use the AddChild method
        /// to add new element to the end of the collection of child elements.
        /// On UI page construct a web form and place a SyleToTreeView control on the form.
        /// Add three buttons with ID's btnAddNewItem, btnAddNewLink and btnAddNewSeparator on the form and add event handlers 
        /// to add elements to the collection of child elements.
        /// </example>
        public TreeViewElement AddChild(string NewID, Types Type)
        {
            // The base call returns the id it actually used, which may be generated, so the
            // wrapper is built from the returned id rather than from NewID.
            string _newId = base.Add(NewID, "", Type, this._id);
            return new TreeViewElement(_treeview, _newId);
        }

        /// <summary>
        /// Adds new element with type SyleToTreeView.Types.Item to the collection of child elements.
        /// </summary>
        /// <remarks>
        /// Id of added element is generated automatically.
        /// For more information about the Item type, please see the SyleToTreeView.Types Class.
        /// </remarks>
        /// <param name="Title">
        /// Specifies the caption text which is displayed for the element.
        /// </param>
        public TreeViewElement AddChildItem(string Title)
        {
            return AddChildItem("", Title);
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
        public TreeViewElement AddChildItem(string NewID, string Title)
        {
            string _newId = base.Add(NewID, Title, Types.Item, this._id);
            return new TreeViewElement(_treeview, _newId);
        }

        /// <summary>
        /// Adds new element with type SyleToTreeView.Types.Separator to the collection of child elements.
        /// </summary>
        /// <remarks>
        /// Id of added element is generated automatically.
        /// For more information about the Separator type, please see the SyleToTreeView.Types Class.
        /// </remarks>
        public TreeViewElement AddChildSeparator()
        {
            return AddChildSeparator("");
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
        public TreeViewElement AddChildSeparator(string NewID)
        {
            string _newId = base.Add(NewID, "", Types.Separator, this._id);
            return new TreeViewElement(_treeview, _newId);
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
        /// <example>
        /// The following code is used on UI page.
        /// This example demonstrates how to use the AddChild method
        /// to add new element to the end of the collection of child elements.
        /// On UI page construct a web form and place a SyleToTreeView control on the form.
        /// Add two buttons with ID's btnAddNewItem and btnAddNewSeparator on the form and add event handlers 
        /// to add elements to the collection of child elements.
        /// </example>
        public TreeViewElement AddSibling(Types Type)
        {
            return AddSibling("", Type);
        }

        /// <summary>
        /// Adds specified element to the collection of sibling elements.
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
        public TreeViewElement AddSibling(string NewID, Types Type)
        {
            // Passes false to the base call; the meaning of that flag is defined in the base
            // class.
            string _newId = base.AddSibling(NewID, "", Type, false);
            return new TreeViewElement(_treeview, _newId);
        }

        /// <summary>
        /// Adds new sibling element with type SyleToTreeView.Types.Item to the collection of child elements.
        /// </summary>
        /// <remarks>
        /// Id of added element is generated automatically.
        /// For more information about the Item type, please see the SyleToTreeView.Types Class.
        /// </remarks>
        /// <param name="Title">
        /// Specifies the caption text which is displayed for the element.
        /// </param>
        public TreeViewElement AddSiblingItem(string Title)
        {
            return AddSiblingItem("", Title);
        }

        /// <summary>
        /// Adds new sibling element with type SyleToTreeView.Types.Item to the collection of child elements.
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
        public TreeViewElement AddSiblingItem(string NewID, string Title)
        {
            string _newId = base.AddSibling(NewID, Title, Types.Item, false);
            return new TreeViewElement(_treeview, _newId);
        }

        /// <summary>
        /// Adds new sibling element with type SyleToTreeView.Types.Separator to the collection of child elements.
        /// </summary>
        /// <remarks>
        /// Id of added element is generated automatically.
        /// For more information about the Separator type, please see the SyleToTreeView.Types Class.
        /// </remarks>
        public TreeViewElement AddSiblingSeparator()
        {
            return AddSiblingSeparator("");
        }

        /// <summary>
        /// Adds new sibling element with type SyleToTreeView.Types.Separator to the collection of child elements.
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
        public TreeViewElement AddSiblingSeparator(string NewID)
        {
            string _newId = base.AddSibling(NewID, "", Types.Separator, false);
            return new TreeViewElement(_treeview, _newId);
        }

        /// <summary>
        /// Clone the element and its child elements.
        /// </summary>
        /// <remarks>
        /// Creates a copy of the element and its child elements and inserts the copy
        /// into the same parent element as this element.
        /// Copy element ID will be generated automatically. 
        /// To get the new element use the ParentElement.ChildElements["ElementID"] property.
        /// </remarks>
        public TreeViewElement Clone()
        {
            return Clone("");
        }

        /// <summary>
        /// Clone the element and its child elements.
        /// </summary>
        /// <remarks>
        /// Creates a copy of the element and its child elements and inserts the copy
        /// into the same parent element as this element.
        /// </remarks>
        /// <param name="NewID">
        /// Specifies copy element (root cloned element) ID or starts auto generation.
        /// <para>
        /// Element ID cannot contain special characters or spaces.
        /// Element ID has to be unique.
        /// The "_" ID generation symbol is allowed for autogeneration.
        /// </para>
        /// </param>
        public TreeViewElement Clone(string NewID)
        {
            // An empty parent with true places the copy under this element's own parent.
            string _newId = Clone(NewID, "", true); 
            return new TreeViewElement(_treeview, _newId);
        }

        /// <summary>
        /// Copies the element and its child elements and inserts the copy
        /// into the specified parent element as a child.
        /// </summary>
        /// <remarks>
        /// Copy element ID will be generated automatically. 
        /// </remarks>
        /// <param name="ParentID">
        /// Specifies the ID of the parent element.
        /// </param>
        public TreeViewElement CloneToParent(string ParentID)
        {
            return CloneToParent("", ParentID);
        }

        /// <summary>
        /// Copies the element and its child elements and inserts the copy
        /// into the specified parent element as a child.
        /// </summary>
        /// <remarks>
        /// Use Elements["ElementID"] property to get the new element.
        /// </remarks>
        public TreeViewElement CloneToParent(string NewID, string ParentID)
        {
            // The copy goes under ParentID; false means the parent is not taken from this element.
            string _newId = Clone(NewID, ParentID, false);
            return new TreeViewElement(_treeview, _newId);
        }

        /// <summary>
        /// Copies the element and its child elements and inserts the copy
        /// into root layout as a child.
        /// </summary>
        /// <remarks>
        /// Copy element ID will be generated automatically. 
        /// To get the new element use the Elements["ElementID"] property.
        /// </remarks>
        public TreeViewElement CloneToRoot()
        {
            return CloneToRoot("");
        }

        /// <summary>
        /// Copies the element and its child elements and inserts the copy
        /// into root layout as a child.
        /// </summary>
        /// <remarks>
        /// Copy element ID will be generated automatically. 
        /// To get the new element use the Elements["ElementID"] property.
        /// </remarks>
        /// <param name="NewID">
        /// Specifies copy element (root cloned element) ID or starts auto generation.
        /// <para>
        /// Element ID cannot contain special characters or spaces.
        /// Element ID has to be unique.
        /// The "_" ID generation symbol is allowed for autogeneration.
        /// </para>
        /// </param>
        public TreeViewElement CloneToRoot(string NewID)
        {
            // An empty parent with false places the copy at root level.
            string _newId = Clone(NewID, "", false);
            return new TreeViewElement(_treeview, _newId);
        }

        /// <summary>
        /// Moves the element to enother level (another parent element).
        /// </summary>
        /// <remarks> </remarks>
        /// <param name="ParentID">Specify the ID of the parent element.</param>
        /// <exception cref="System.Exception">
        /// Thrown when target element is incorrect.
        /// </exception>
        public new void MoveToParent(string ParentID)
        {
            base.MoveToParent(ParentID);
        }

        /// <summary>
        /// Moves the element to root level.
        /// </summary>
        /// <exception cref="System.Exception">
        /// Thrown when page element already exist on the root level
        /// or when the element is not found.
        /// </exception>
        public new void MoveToRoot()
        {
            base.MoveToRoot();
        }

        /// <summary>
        /// Remove any child elements from the current element.
        /// </summary>
        /// <remarks> </remarks>
        /// <exception cref="System.Exception">
        /// Thrown when element is not found.
        /// </exception>
        public new void RemoveChilds()
        {
            base.RemoveChilds();
        }
    }
}
