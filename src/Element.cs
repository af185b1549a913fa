using System;
using System.Xml;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SyleTo.WebControls {
	/// <summary>The element object.</summary>
    public class SyleToElement {
		private const string _TEMP_ID						= "asncdfw295hfgs64432hfsjf";
		internal const string _TYPE_ITEM					= "item";
		internal const string _TYPE_SEPARATOR				= "separator";
		private const string _TYPE_DISABLED					= "disabled";
		private const string _TYPE_UNKNOWN					= "unknown";

		/// <summary>Types of the element. It is related to the XML tags.</summary>
		/// <remarks>The kind of the element. It is related with the XML tags of the data.</remarks>
		public enum Types:int {
			/// <summary>The <b>&lt;item&gt;</b> type</summary>
			Item							= 1,
			/// <summary>The <b>&lt;separator&gt;</b> type</summary>
			Separator						= 2,
			/// <summary>The <b>&lt;disabled&gt;</b> type</summary>
			Disabled						= 3,
			/// <summary>The <b>&lt;unknown&gt;</b> type</summary>
			Unknown							= 4,
		}

		/// <summary>The XML document that is provided by the control instance.</summary>
		private XmlDocument		_XMLData							= null;

		/// <summary><b>@internal</b>Get or set the ID of the current element.</summary>
		internal string		_id						= "";

		/// <summary><b>@internal</b>Used by the SyleToElement constructor.</summary>
		internal SyleToElement(ref XmlDocument _XMLData) {
			this._XMLData = _XMLData;
		}

		/******************************************************
		 * Public Properites
		 ******************************************************/
		/// <summary>
		/// Gets or sets a value that indicates whether the control automatically posts back to the server when
		/// <see cref="SyleToElement"/> object is clicked.
		/// </summary>
		/// <value>
		/// <b>false</b> if the component does not automatically post back to the server when <see cref="SyleToElement"/> object
		/// is clicked; otherwise, <b>true</b>. The default is <b>false</b>.
		/// </value>
		public bool AutoPostBackOnItemClick {
			get {
				string	res			= Util.XmlGetAttributeValue(ref _XMLData, _id, "AutoPostBackOnItemClick");
				// Only the text "true" (ignoring case and surrounding whitespace) counts as true.
				// A missing or unreadable value reads as false.
				if (res.ToLower().Trim() == "true") return true;
				else return false;
			}
			set {
				// Stored as lowercase "true" or "false", the form the getter compares against.
				Util.XmlSetAttribute(ref _XMLData, _id, "AutoPostBackOnItemClick", value.ToString().ToLower());
			}
		}
		
		/// <summary>
		/// Gets or sets the JavaScript function that called at the client-side when <see cref="SyleToElement"/> 
		/// object is clicked and before postback, if <see cref="SyleToElement.AutoPostBackOnItemClick"/> property is <b>True</b>.
		/// </summary>
		/// <value>The default is empty string.</value> 
		public string ClientSideOnItemClick {
			get {
				return Util.XmlGetAttributeValue(ref _XMLData, _id, "ClientSideOnItemClick");
			}
			set {
				Util.XmlSetAttribute(ref _XMLData, _id, "ClientSideOnItemClick", Util.RemoveEscapeSymbols(value));
			}
		}

		/// <summary>
		/// Gets or sets the URL that contains the information for the corresponding item.
		/// </summary>
		public string href {
			get {
				return Util.XmlGetAttributeValue(ref _XMLData, _id, "href");
			}
			set {
				Util.XmlSetAttribute(ref _XMLData, _id, "href", Util.RemoveEscapeSymbols(value));
			}
		}

		/// <summary>
		/// Gets or sets the ID of the current element.
		/// </summary>
		public string id {
			get {
				return _id;
			}
			set {
				string newValue		= Util.RemoveEscapeSymbols(value);
				// The attribute is found through the old ID, so _id is updated only after the
				// write and the duplicate check. Reversing this order would make the lookup miss.
				Util.XmlSetAttribute(ref _XMLData, _id, "id", newValue);
				// This runs after every write that can introduce an ID: rename, Add, AddSibling
				// and Clone.
				Util.XmlCheckDuplicatedIDs(ref _XMLData);
				_id = newValue;
			}
		}

		/// <summary>
		/// Gets or sets the URL of the icon that is associated with the current element.
		/// </summary>
		public string icon {
			get {
				return Util.XmlGetAttributeValue(ref _XMLData, _id, "icon");
			}
			set {
				Util.XmlSetAttribute(ref _XMLData, _id, "icon", Util.RemoveEscapeSymbols(value));
			}
		}

		/// <summary>
		/// Gets or sets the width of the icon.
		/// </summary>
		public int iconWidth {
			get {
				// -1 means "not set or not a number". Any parse failure falls back to it without
				// raising an error.
				int	res			= -1;
				string strVal	= Util.XmlGetAttributeValue(ref _XMLData, _id, "iconWidth");
				try {
					res			= int.Parse(strVal);
				}
				catch { }
				return res;
			}
			set {
				int newValue		= value;
				// Negative widths are rejected. Zero is allowed.
				if (newValue < 0) throw new Exception(new MessageCollection().GetMessageText("ER:CM039", "width"));
				Util.XmlSetAttribute(ref _XMLData, _id, "iconWidth", newValue.ToString());
			}
		}

		/// <summary>
		/// Gets or sets the height of the icon.
		/// </summary>
		public int iconHeight {
			get {
				// -1 means "not set or not a number", the same as for iconWidth.
				int	res			= -1;
				string strVal	= Util.XmlGetAttributeValue(ref _XMLData, _id, "iconHeight");
				try {
					res			= int.Parse(strVal);
				}
				catch { }
				return res;
			}
			set {
				int newValue		= value;
				if (newValue < 0) throw new Exception(new MessageCollection().GetMessageText("ER:CM039", "height"));
				Util.XmlSetAttribute(ref _XMLData, _id, "iconHeight", newValue.ToString());
			}
		}

		/// <summary>
		/// Gets or sets the title of the current element. Title is displayed to users in the component.
		/// </summary>
		public string title {
			get {
				return Util.XmlGetAttributeValue(ref _XMLData, _id, "title");
			}
			set {
				Util.XmlSetAttribute(ref _XMLData, _id, "title", Util.RemoveEscapeSymbols(value));
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies the target window or frame to load the linked content when 
		/// the item is clicked.
		/// </summary>
		public string target {
			get {
				return Util.XmlGetAttributeValue(ref _XMLData, _id, "target");
			}
			set {
				Util.XmlSetAttribute(ref _XMLData, _id, "target", Util.RemoveEscapeSymbols(value));
			}
		}

		/// <summary>
		/// Gets or sets a value of type <see cref="SyleToElement.Types"/> that specifies the 
		/// type of the current element.
		/// </summary>
		public SyleToElement.Types Type {
			get {
				return GeType();
			}
			set {
				// Any value outside Item, Separator and Disabled is written as the "unknown" tag.
				string	_name		= GetName(value);
				XmlNode _node		= Util.XmlGetNode(ref _XMLData, _id);
				if (_node == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", _id));}
				XmlNode	_parent		= _node.ParentNode;
				// The node is rebuilt under the tag name for the new type and replaces the old
				// node in the same place among its siblings. Other code that holds the old XmlNode
				// keeps a detached node.
				XmlElement tmp		= Util.XmlCopyNode(_XMLData, _node, _name, null, true);
				_parent.ReplaceChild(tmp, _node);
			}
		}


		/******************************************************
		 * Public Methods
		 ******************************************************/
		internal string Add(string NewID, string Title, Types Type, string ParentID) {
			if (_XMLData == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}

			if (Title == null) Title = "";
			if (ParentID == null) ParentID = "";
			// Null arguments are treated as empty strings, so an empty ID or ParentID falls back
			// to the defaults below.
			if (NewID == null) NewID = "";

			XmlNode _node			= _XMLData.DocumentElement;
			if (_node == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM032"));
			}
			// An empty ParentID means the new node goes under the document root. A ParentID that
			// is given but not found raises an error.
			if (ParentID != "") {
				_node				= Util.XmlGetNode(ref _XMLData, ParentID);
				if (_node == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", ParentID));}
			}
			
			string _name			= GetName(Type);
			// A caller-supplied ID is kept as it is. Only an empty ID gets a generated one,
			// prefixed according to the type.
			if (NewID == "") NewID	= GenerateElementID(Type);

			Util.XmlAddNode(ref _XMLData, _name, NewID, Title, ParentID);
			Util.XmlCheckDuplicatedIDs(ref _XMLData);
			return NewID;
		}

		internal string AddSibling(string NewID, string Title, Types Type, bool Before) {
			if (_XMLData == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}

			if (Title == null) Title = "";

			string _name			= GetName(Type);
			// Unlike Add, a null NewID is not turned into an empty string here, so it reaches the
			// node-adding call unchanged.
			if (NewID == "") NewID	= GenerateElementID(Type);

			// The new node is placed next to the current element. Before selects which side, and
			// the public wrappers always pass false, which puts it after.
			Util.XmlAddSiblingNode(ref _XMLData, _name, NewID, Title, _id, Before);
			Util.XmlCheckDuplicatedIDs(ref _XMLData);
			return NewID;
		}

		internal string Clone(string NewID, string ParentID, bool AsSibling) {
			if (_XMLData == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}
			
			if (NewID == null) NewID = "";
			if (ParentID == null) ParentID = "";
			XmlNode _node			= Util.XmlGetNode(ref _XMLData, _id);
			if (_node == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", _id));}
	
			// A generated ID is built from the type of the element being cloned.
			if (NewID == "") NewID	= GenerateElementID(Type);
			
			XmlElement tmp			= Util.XmlCopyNode(_XMLData, _node, null, NewID, false);
			if (AsSibling) {
				// A sibling clone goes directly after the original.
				_node.ParentNode.InsertAfter(tmp, _node);
			}
			else {
				XmlNode	_parent			= _XMLData.DocumentElement;
				if (ParentID != "") {
					_parent				= Util.XmlGetNode(ref _XMLData, ParentID);
				}
				// A ParentID that is given but not found ends up here with a null parent and
				// raises an error.
				if (_parent == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", ParentID));}
				_parent.AppendChild(tmp);
			}
			Util.XmlCheckDuplicatedIDs(ref _XMLData);
			return NewID;
		}

		private string GenerateElementID(Types Type) {
            // Disabled is the default, and the checks below override it for the other three types.
            string _prefix			= SyleToControl._ELEMENT_ID_PREFIXES.dis.ToString();
			if (Type == Types.Item) _prefix = SyleToControl._ELEMENT_ID_PREFIXES.itm.ToString();
			if (Type == Types.Separator) _prefix = SyleToControl._ELEMENT_ID_PREFIXES.spr.ToString();
			if (Type == Types.Unknown) _prefix = SyleToControl._ELEMENT_ID_PREFIXES.unk.ToString();
            
			return Util.GenerateNodeID(ref _XMLData, _prefix);
		}

		private string GetName(Types Type) {
			if (Type == Types.Item)			return _TYPE_ITEM;
			if (Type == Types.Separator)	return _TYPE_SEPARATOR;
			if (Type == Types.Disabled)		return _TYPE_DISABLED;
			return _TYPE_UNKNOWN;
		}

		internal string GetNeighbourID(bool NextSibling, bool Parent) {
			string _ret				= "";
			if (_XMLData == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}
			
			XmlNode _node			= Util.XmlGetNode(ref _XMLData, _id);
			if (_node == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", _id));}
	
			XmlNode _neighbour		= null;
			// Asking for the parent of a top-level element returns the root's id, which is empty
			// if the root has no id attribute.
			if (Parent) _neighbour	= _node.ParentNode;
			else {
				if (NextSibling) _neighbour	= _node.NextSibling;
				else _neighbour				= _node.PreviousSibling;
			}
			if (_neighbour != null) {
				// get value of id attribute
				XmlAttribute idAttr	= _neighbour.Attributes["id"];
				if (idAttr!=null) _ret	= idAttr.Value;
				// A neighbour without an id attribute is reported as an empty string, the same as
				// having no neighbour at all.
				if (_ret == null) _ret = "";
            }
			return _ret;
		}

		private SyleToElement.Types GeType() {
			XmlNode _node			= Util.XmlGetNode(ref _XMLData, _id);
			if (_node == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", _id));}
			// The type comes from the tag name. Any tag other than the three known ones reads as
			// Unknown.
			if (_node.Name == _TYPE_ITEM) return Types.Item;
			if (_node.Name == _TYPE_SEPARATOR) return Types.Separator;
			if (_node.Name == _TYPE_DISABLED) return Types.Disabled;
			return Types.Unknown;
		}

		internal bool HasSibling(bool NextSibling) {
			bool	_ret			= false;
			string _siblingID		= GetNeighbourID(NextSibling, false);
			// A sibling that has no id attribute counts as no sibling.
			if (_siblingID != "") _ret = true;
			return _ret;
		}

		/// <summary>
		/// Moves the current element forward.
		/// </summary>
		public void MoveForward() {
			if (_XMLData == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}
			
			XmlNode _node			= Util.XmlGetNode(ref _XMLData, _id);
			if (_node == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", _id));}
            
			if (_node.NextSibling != null) {
				// No new ID is passed, so the copy carries the same ID as the original. It is
				// placed after the next sibling, so the original still comes first in the document
				// when Remove() looks it up.
				XmlElement tmp		= Util.XmlCopyNode(_XMLData, _node, null, null, true);
				_node.ParentNode.InsertAfter(tmp, _node.NextSibling);
				// Remove() looks the node up again by the current ID. Once it returns, only the
				// copy remains, one position further on. A last child has no next sibling and
				// stays where it is.
				Remove();
			}
		}

		/// <summary>
		/// Moves the current element backward.
		/// </summary>
		public void MoveBackward() {
			if (_XMLData == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}
			
			XmlNode _node			= Util.XmlGetNode(ref _XMLData, _id);
			if (_node == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", _id));}

			if (_node.PreviousSibling != null) {
				//make tmp node
				XmlElement tmp		= Util.XmlCopyNode(_XMLData, _node, null, _TEMP_ID, true);
				// Inserting before the previous sibling and then dropping the original swaps the
				// element with that sibling. A first child has no previous sibling and is left
				// where it is.
				_node.ParentNode.InsertBefore(tmp, _node.PreviousSibling);
				Remove();
				Util.XmlSetAttribute(ref _XMLData, _TEMP_ID, "id", _id);
			}
		}

		internal void MoveToParent(string ParentID) {
			if (ParentID == null) ParentID = "";
			if (_XMLData == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}
			
			XmlNode _node			= Util.XmlGetNode(ref _XMLData, _id);
			if (_node == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", _id));}
			if (ParentID == "") {throw new Exception(new MessageCollection().GetMessageText("ER:CM035"));}
			
			XmlNode newParent		= Util.XmlGetNode(ref _XMLData, ParentID);
			if (newParent == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", ParentID));}
			
			// Moving under the parent the element already has does nothing. An element whose
			// parent has no id attribute is always moved.
			XmlAttribute idAttr		= _node.ParentNode.Attributes["id"];
			if (idAttr!=null && ParentID == idAttr.Value) return;

			// An element cannot become its own parent.
			if (_id == ParentID) throw new Exception(new MessageCollection().GetMessageText("ER:CM037", _id));

			string _currNodeID		= "";
			XmlNodeReader _reader	= null;
			// This walks the subtree of the element being moved. Depth greater than zero skips the
			// element itself, so any match is a descendant. Moving an element under its own
			// descendant would detach that subtree from the document, so it throws instead.
			try {
				_reader				= new XmlNodeReader(_node);
				while (_reader.Read()) {
					if (_reader.NodeType == XmlNodeType.Element && _reader.Name != "")	{
						_currNodeID		= _reader.GetAttribute("id");
						if (_reader.Depth > 0 && _currNodeID != "" && _currNodeID != null && _currNodeID == ParentID) 
							throw new Exception(new MessageCollection().GetMessageText("ER:CM038", _id, ParentID));
					}
				}
			}
			finally { 
				// The reader is closed even when the descendant check throws.
				if (_reader != null) {
					_reader.Close();
					_reader			= null;
				}
			}

			// Same temporary-ID routine as MoveBackward. The copy is appended as the last child of
			// the new parent before the original is removed, and then the ID is restored.
			XmlElement tmp			= Util.XmlCopyNode(_XMLData, _node, null, _TEMP_ID, true);
			newParent.AppendChild(tmp);
			Remove();
			Util.XmlSetAttribute(ref _XMLData, _TEMP_ID, "id", _id);
		}

		internal void MoveToRoot() {
			if (_XMLData == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}
			
			XmlNode _node			= Util.XmlGetNode(ref _XMLData, _id);
			if (_node == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", _id));}
			
			XmlNode _parent			= _XMLData.DocumentElement;
			// An element already at the top level is left untouched and is not moved to the end.
			if (_parent == _node.ParentNode) return;

			// The copy goes to the end of the root's children, and then the original is removed by
			// its unchanged ID.
			XmlElement tmp			= Util.XmlCopyNode(_XMLData, _node, null, _TEMP_ID, true);
			_parent.AppendChild(tmp);
			Remove();
			Util.XmlSetAttribute(ref _XMLData, _TEMP_ID, "id", _id);
		}

		/// <summary>
		/// Deletes the current element.
		/// </summary>
		public void Remove() {
			if (_XMLData == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}
			// An empty document is reported with the same message as a missing one.
			if (_XMLData.DocumentElement == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}
			
			XmlNode _node			= Util.XmlGetNode(ref _XMLData, _id);
			if (_node == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", _id));}
			// Removing the node takes its whole subtree with it. The element object stays alive,
			// but later calls that use this ID throw because the node is gone.
			_node.ParentNode.RemoveChild(_node);
		}

		internal void RemoveChilds() {
			// The ID is saved up front and restored after each step, because Clone and Remove both
			// act on the current ID.
			string	_id_tmp			= _id;
			if (_XMLData == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}
			
			XmlNode _node			= Util.XmlGetNode(ref _XMLData, _id);
			if (_node == null) {throw new Exception(new MessageCollection().GetMessageText("ER:CM033", _id));}
			if (_node.HasChildNodes) {
				// The clone uses the temporary ID, goes right after this element, and passes false
				// as the last copy argument, where the moves pass true. The original, with its
				// children, is then removed, and the clone takes over the ID. An element without
				// children is not touched.
				Clone(_TEMP_ID, "", true);
				_id						= _id_tmp;
				Remove();
				Util.XmlSetAttribute(ref _XMLData, _TEMP_ID, "id", _id_tmp);
				_id						= _id_tmp;
			}
		}
    }
	
	/// <summary>The <b>ComboBoxElement</b> object.</summary>
    public class ComboBoxElement : SyleToElement {
		private SyleToComboBox	_combobox		= null;

		/// <summary>
		/// The base class receives the combo box's document. The ComboBox-specific properties below
		/// read and write through _combobox._XMLData directly.
		/// </summary>
		internal ComboBoxElement(SyleToComboBox _combobox, string id) : base(ref _combobox._XMLData) {
			this._combobox			= _combobox;
			_id						= id;
		}

		/******************************************************
		 * Public Properites
		 ******************************************************/
		/// <summary>
		/// Gets a value that indicates whether the current element has the next sibling.
		/// </summary>
		public bool HasNext {
			get {
				return HasSibling(true);
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the current element has the previous sibling.
		/// </summary>
		public bool HasPrevious {
			get {
				return HasSibling(false);
			}
		}

		/// <summary>
		/// Gets or sets the URL of the icon that is associated with the current element 
		/// when the mouse hover over it.
		/// </summary>
		public string iconOver {
			get {
				return Util.XmlGetAttributeValue(ref _combobox._XMLData, _id, "iconOver");
			}
			set {
				Util.XmlSetAttribute(ref _combobox._XMLData, _id, "iconOver", Util.RemoveEscapeSymbols(value));
			}
		}

		/// <summary>
		/// Gets or sets the distance value in pixel between the left side of the <see cref="SyleToComboBox"/>
		/// control box and the icon.
		/// </summary>
		/// <remarks>A component-specific attribute/&gt;</remarks>
		public int leftSpan {
			get {
				// The fallback here is 0, not the -1 used for the icon sizes, so a missing value
				// cannot be told apart from an explicit 0.
				int	res			= 0;
				string strVal	= Util.XmlGetAttributeValue(ref _combobox._XMLData, _id, "leftSpan");
				try {
					res			= int.Parse(strVal);
				}
				catch { }
				return res;
			}
			set {
				int newValue		= value;
				if (newValue < 0) throw new Exception(new MessageCollection().GetMessageText("ER:CM039", "leftSpan"));
				Util.XmlSetAttribute(ref _combobox._XMLData, _id, "leftSpan", newValue.ToString());
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the current element is selected.
		/// </summary>
		public bool selected {
			get {
				bool	res			= false;
				string selID		= _combobox.vs_SelItemId;
				// Selection lives on the combo box, not in the XML, so at most one element is
				// selected at a time. An empty stored ID means nothing is selected.
				if (selID != "" && selID == _id) res = true;
				return res;
			}
			set {
				if (value) {
					_combobox.vs_SelItemId	= _id;
				}
				else {
					// Deselecting clears the stored selection only when this element is the one
					// selected, so it never clears another element's selection.
					if (_combobox.vs_SelItemId == _id)
						_combobox.vs_SelItemId		= "";
				}
			}
		}

		/// <summary>
		/// Adds a new <see cref="ComboBoxElement"/> object as the next sibling of the current element.
		/// </summary>
		/// <param name="Type">A value of type <see cref="SyleToElement.Types"/> that defines the type of the element to be added.</param>
		/// <returns>A new <see cref="ComboBoxElement"/> object that is added after the current element.</returns>
		public ComboBoxElement Add(Types Type) {
			return Add("", Type);
		}

		/// <summary>
		/// Adds a new <see cref="ComboBoxElement"/> object with the specified ID as the next sibling of the current element.
		/// </summary>
		/// <param name="NewID">The ID of the element to be added.</param>
		/// <param name="Type">A value of type <see cref="SyleToElement.Types"/> that defines the type of the element to be added.</param>
		/// <returns>A new <see cref="ComboBoxElement"/> object that is added after the current element.</returns>
		public ComboBoxElement Add(string NewID, Types Type) {
			// The new element always goes after the current one.
			string res				= AddSibling(NewID, "", Type, false);
			return new ComboBoxElement(_combobox, res);
		}

		/// <summary>
		/// Appends an item with the specified parameters as the sibling of the current element.
		/// </summary>
		/// <param name="Title">The title of the item to be added.</param>
		/// <returns>A new <see cref="ComboBoxElement"/> object that is added after the current element.</returns>
		public ComboBoxElement AddItem(string Title) {
			return AddItem("", Title);
		}

		/// <summary>
		/// Appends an item with the specified parameters as the sibling of the current element.
		/// </summary>
		/// <param name="NewID">The ID of the item to be added.</param>
		/// <param name="Title">The title of the item to be added.</param>
		/// <returns>A new <see cref="ComboBoxElement"/> object that is added after the current element.</returns>
		public ComboBoxElement AddItem(string NewID, string Title) {
			string res				= AddSibling(NewID, Title, Types.Item, false);
			return new ComboBoxElement(_combobox, res);
		}

		/// <summary>
		/// Appends a separator as the sibling of the current element.
		/// </summary>
		/// <returns>A new <see cref="ComboBoxElement"/> object that is added after the current element.</returns>
		public ComboBoxElement AddSeparator() {
			return AddSeparator("");
		}

		/// <summary>
		/// Appends a separator as the sibling of the current element.
		/// </summary>
		/// <param name="NewID">The ID of the item to be added.</param>
		/// <returns>A new <see cref="ComboBoxElement"/> object that is added after the current element.</returns>
		public ComboBoxElement AddSeparator(string NewID) {
			string res				= AddSibling(NewID, "", Types.Separator, false);
			return new ComboBoxElement(_combobox, res);
		}

		/// <summary>
		/// Clones the current element.
		/// </summary>
		/// <returns>A new <see cref="ComboBoxElement"/> object that is cloned.</returns>
		public ComboBoxElement Clone() {
			return Clone("");
		}

		/// <summary>
		/// Clones the current element and adds a new <see cref="ComboBoxElement"/> object with the 
		/// specified ID as the next sibling of the current element.
		/// </summary>
		/// <param name="NewID">The ID of the element to be added.</param>
		/// <returns>A new <see cref="ComboBoxElement"/> object that is added after the current element.</returns>
		public ComboBoxElement Clone(string NewID) {
			// The clone is placed directly after this element and carries its children.
			string res				= Clone(NewID, "", true);
			return new ComboBoxElement(_combobox, res);
		}
	}

	/// <summary>The "elements" collection.</summary>
    public class SyleToElementCollection {
		/// <summary>The XML document that is provided by the control instance.</summary>
		private XmlDocument			_XMLData				= null;
		
		private string				_COMPONENT_SHORT_NAME	= "";

		/// <summary><b>@internal</b>Used by the SyleToElementCollection constructor.</summary>
		internal SyleToElementCollection(ref XmlDocument _XMLData, string _COMPONENT_SHORT_NAME) {
			this._XMLData			= _XMLData;
			this._COMPONENT_SHORT_NAME= _COMPONENT_SHORT_NAME;
		}

		/******************************************************
		 * Public Properites
		 ******************************************************/
		/// <summary>
		/// Gets the number of elements in the <see cref="SyleToElementCollection"/> collection.
		/// </summary>
		/// <value>The number of elements in the collection. The default is zero. </value>
		/// <remarks>This property returns zero if the <see cref="SyleToElementCollection"/> object is empty.</remarks>
		public int Count {
			get {
				if (_XMLData == null) {
					throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
				if (_XMLData.DocumentElement == null) {
					throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
				return Util.XmlGetNodeCount(ref _XMLData);
			}
		}


		/******************************************************
		 * Public Methods
		 ******************************************************/
		/// <summary>
		/// Returns a value that indicates whether the <see cref="SyleToElementCollection"/> collection 
		/// contains element with the specified value.
		/// </summary>
		/// <param name="ID">The ID of the element to find in the collection.</param>
		/// <returns><b>true</b> if the value is found in the <see cref="SyleToElementCollection"/> collection; otherwise, <b>false</b>.</returns>
		public bool Contains(string ID) {
			// The result starts as true and becomes false only when no node has this ID. A missing
			// document throws instead of returning false.
			bool _ret				= true;
			if (_XMLData == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}
			if (_XMLData.DocumentElement == null) {
				throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
			}

			XmlNode _node			= Util.XmlGetNode(ref _XMLData, ID);
			if (_node == null) _ret = false;
			return _ret;
		}

		/// <summary>
		/// Removes all items from the <see cref="SyleToElementCollection"/> object.
		/// </summary>
		public void Clear() {
			// The whole document is rebuilt for this component, which drops every element.
			Util.XmlInit(ref _XMLData, _COMPONENT_SHORT_NAME);
		}

		/// <summary>
		/// Removes all items from the <see cref="SyleToElementCollection"/> object.
		/// </summary>
		public void Init() {
			Clear();
		}

		/// <summary>
		/// Removes the element that has the specified ID from the collection.
		/// </summary>
		/// <param name="ID">The ID of the element to remove from the collection.</param>
		public void Remove(string ID) {
			SyleToElement obj		= new SyleToElement(ref _XMLData);
			// A throwaway element pointed at the ID, so removal follows the same path as
			// SyleToElement.Remove. An unknown ID throws rather than being ignored.
			obj._id					= ID;
			obj.Remove();
			obj						= null;
		}
	}

	/// <summary>The "elements" collection.</summary>
    public class ComboBoxElementCollection:SyleToElementCollection {
		private SyleToComboBox	_combobox		= null;

		internal ComboBoxElementCollection(SyleToComboBox _combobox):base(ref _combobox._XMLData, _combobox._COMPONENT_SHORT_NAME) {
			this._combobox			= _combobox;
		}

		/// <summary>
		/// Gets a specified element.
		/// </summary>
		/// <param name="id">The ID of the element to get.</param>
		public virtual ComboBoxElement this[string id] {
			get {
				if (_combobox._XMLData == null) {
					throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
				if (_combobox._XMLData.DocumentElement == null) {
					throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
				XmlNode	_node		= Util.XmlGetNode(ref _combobox._XMLData, id);
				// An unknown ID returns null instead of throwing.
				if (_node == null) {
					return null;
				}
				return new ComboBoxElement(_combobox, id);
			}
		}

		/// <summary>
		/// Gets a specified element.
		/// </summary>
		/// <param name="index">The zero-based index of the element to find.</param>
		public virtual ComboBoxElement this[int index] {
			get {
				ComboBoxElement	_ret		= null;
				int			counter			= 0;
				string		nid				= "";
				XmlNodeReader _reader		= null;

				if (_combobox._XMLData == null) {
					throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
				if (_combobox._XMLData.DocumentElement == null) {
					throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
				// A negative index returns null, and so does an index past the last element.
				if (index < 0) return null;
				
				try {
					// Elements are counted in document order, parents before their children and
					// through every level, starting at the root itself. Only elements with a
					// non-empty id take an index. For example, root → a(id=x) → b(id=y) gives
					// index 0 = x and index 1 = y.
					_reader					= new XmlNodeReader(_combobox._XMLData.DocumentElement);
					while (_reader.Read()) {
						if (_reader.NodeType == XmlNodeType.Element && _reader.Name != "")	{
							nid				= _reader.GetAttribute("id");
							if (nid != "" && nid != null) {
								if (index == counter) {
									_ret	= new ComboBoxElement(_combobox, nid);
									break;
								}
								counter++;
							}
						}
					}
				}
				finally {
					// The reader is closed on every exit, including the early break.
					if (_reader != null) {
						_reader.Close();
						_reader								= null;
					}
				}
				return _ret;
			}
		}

		/// <summary>
		/// Adds a new element at the end of the collection.
		/// </summary>
		/// <param name="Type">A value of type <see cref="SyleToElement.Types"/> that defines the type of the element to be added.</param>
		/// <returns>An instance of type <see cref="ComboBoxElement"/> that is added at the end of the collection.</returns>
		/// <example><code lang="cs">
		/// using System;
		/// using SyleTo.WebControls;
		/// public partial class _samples_webcontrols_SyleToComboBox_default_aspx : System.Web.UI.Page {
		///		public void BuildContextMenu() {
		///			ComboBoxElement itemA		= SyleToComboBox1.Elements.Add(SyleToElement.Types.Item);
		///			itemA.title					= "Item A";
		///		}
		///}</code></example>
		public ComboBoxElement Add(SyleToElement.Types Type) {
			return Add("", Type);
		}

		/// <summary>
		/// Adds a new element with specified ID at the end of the collection.
		/// </summary>
		/// <param name="NewID">The ID of the element to be added.</param>
		/// <param name="Type">A value of type <see cref="SyleToElement.Types"/> that defines the type of the element to be added.</param>
		/// <returns>An instance of type <see cref="ComboBoxElement"/> that is added at the end of the collection.</returns>
		/// <example><code lang="cs">
		/// using System;
		/// using SyleTo.WebControls;
		/// public partial class _samples_webcontrols_SyleToComboBox_default_aspx : System.Web.UI.Page {
		///		public void BuildContextMenu() {
		///			ComboBoxElement itemA		= SyleToComboBox1.Elements.Add("itemA", SyleToElement.Types.Item);
		///			itemA.title					= "Item A";
		///		}
		///}</code></example>
		public ComboBoxElement Add(string NewID, SyleToElement.Types Type) {
	        SyleToElement	element			= new SyleToElement(ref _combobox._XMLData);
			// An empty ParentID adds the element directly under the root, at the end.
			string res						= element.Add(NewID, "", Type, "");
			return new ComboBoxElement(_combobox, res);
		}

		/// <summary>
		/// Appends an item at the end of the collection.
		/// </summary>
		/// <param name="Title">The title of the item to be added.</param>
		/// <returns>An instance of type <see cref="ComboBoxElement"/> that is added at the end of the collection.</returns>
		/// <example><code lang="cs">
		/// using System;
		/// using SyleTo.WebControls;
		/// public partial class _samples_webcontrols_SyleToComboBox_default_aspx : System.Web.UI.Page {
		///		public void BuildContextMenu() {
		///			ComboBoxElement itemA		= SyleToComboBox1.Elements.AddItem("Item A");
		///		}
		///}</code></example>
		public ComboBoxElement AddItem(string Title) {
			return AddItem("", Title);
		}

		/// <summary>
		/// Appends an item with specified ID at the end of the collection.
		/// </summary>
		/// <param name="NewID">The ID of the item to be added.</param>
		/// <param name="Title">The title of the item to be added.</param>
		/// <returns>An instance of type <see cref="ComboBoxElement"/> that is added at the end of the collection.</returns>
		/// <example><code lang="cs">
		/// using System;
		/// using SyleTo.WebControls;
		/// public partial class _samples_webcontrols_SyleToComboBox_default_aspx : System.Web.UI.Page {
		///		public void BuildContextMenu() {
		///			ComboBoxElement itemA		= SyleToComboBox1.Elements.AddItem("itemA", "Item A");
		///		}
		///}</code></example>
		public ComboBoxElement AddItem(string NewID, string Title) {
			SyleToElement	element			= new SyleToElement(ref _combobox._XMLData);
			string			res				= element.Add(NewID, Title, SyleToElement.Types.Item, "");
			return new ComboBoxElement(_combobox, res);
		}

		/// <summary>
		/// Appends a separator at the end of the collection.
		/// </summary>
		/// <returns>An instance of type <see cref="ComboBoxElement"/> that is added at the end of the collection.</returns>
		/// <example><code lang="cs">
		/// using System;
		/// using SyleTo.WebControls;
		/// public partial class _samples_webcontrols_SyleToComboBox_default_aspx : System.Web.UI.Page {
		///		public void BuildContextMenu() {
		///			ComboBoxElement itemA		= SyleToComboBox1.Elements.AddSeparator();
		///		}
		///}</code></example>
		public ComboBoxElement AddSeparator() {
			return AddSeparator("");
		}

		/// <summary>
		/// Appends a separator with specified ID at the end of the collection.
		/// </summary>
		/// <param name="NewID">The ID of the item to be added.</param>
		/// <returns>An instance of type <see cref="ComboBoxElement"/> that is added at the end of the collection.</returns>
		/// <example><code lang="cs">
		/// using System;
		/// using SyleTo.WebControls;
		/// public partial class _samples_webcontrols_SyleToComboBox_default_aspx : System.Web.UI.Page {
		///		public void BuildContextMenu() {
		///			ComboBoxElement itemA		= SyleToComboBox1.Elements.AddSeparator("itemA");
		///		}
		///}</code></example>
		public ComboBoxElement AddSeparator(string NewID) {
			SyleToElement	element			= new SyleToElement(ref _combobox._XMLData);
			string			res				= element.Add(NewID, "", SyleToElement.Types.Separator, "");
			return new ComboBoxElement(_combobox, res);
		}
    }
}
