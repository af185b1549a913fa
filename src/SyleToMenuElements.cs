/*
 * Presents a menu held as an XML document through element handles and a collection over it. Each
 * MenuElement keeps only its owning SyleToMenu and an id, and every property read or write goes
 * back to the menu's shared _XMLData through the Util helpers, so two handles with the same id see
 * the same data. MenuElementCollection finds elements by id or by position in document order. It
 * adds nodes through a temporary SyleToElement bound to the same document and wraps the id that
 * comes back. Selection is not kept in the XML but in the menu's vs_SelItemId.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Security.Cryptography;

namespace SyleTo.WebControls
{
	// Menu Control
	// Events Arguments
	public class MenuEventArgs : System.EventArgs
	{
		/// <summary>
		/// Public fields rather than properties; ItemID and ComponentID start as empty strings and
		/// MenuElement as null, so handlers should test for those defaults.
		/// </summary>
		public MenuElement MenuElement = null;
		public string ItemID = "";
		public string ComponentID = "";
	}
	
	public class MenuElement: SyleToElement
	{
		private SyleToMenu _menu = null;
		
		/// <summary>
		/// Rebuilt from scratch on every ChildElements get; the field only holds the most recently
		/// built list.
		/// </summary>
		private ArrayList _ChildElements;
		
		/// <summary>
		/// The id is not checked here, so an unknown id only surfaces later, when a member such as
		/// ChildElements looks the node up and throws ER:CM033.
		/// </summary>
		internal MenuElement(SyleToMenu menu, string id) : base(ref menu._XMLData)
		{
			this._menu = menu;
			this._id = id;
		}
		
		public ArrayList ChildElements
		{
			get
			{
				XmlNode oNode;
				XmlNodeList oNodeList;
				XmlNode oAttr;
				
				// A fresh list per call, so a list a caller obtained earlier is not changed by
				// later reads.
				this._ChildElements = new ArrayList();
				oNode = Util.XmlGetNode(ref this._menu._XMLData, this._id);
				if (oNode == null)
				{
					// Raised when the id is no longer in the document, for example after the node
					// was removed through another handle.
					throw new Exception(new MessageCollection().GetMessageText("ER:CM033", this._id));
				}
				if (oNode.HasChildNodes == true)
				{
					oNodeList = oNode.ChildNodes;
					oAttr = null;
					// Only direct children are listed, not deeper descendants, and only elements that
					// carry an "id" attribute. Other children (comments, text) are skipped.
					foreach (XmlNode oChildNode in oNodeList)
					{
						// XmlNode.Attributes is null for non-element nodes such as text and
						// comments, hence the null test before GetNamedItem.
						oAttr = oChildNode.Attributes == null ? null : oChildNode.Attributes.GetNamedItem("id");
						if (oAttr != null)
						{
							this._ChildElements.Add(new MenuElement(this._menu, oAttr.Value));
						}
					}
				}
				return this._ChildElements;
			}
		}
		
		
		public string CSS_ItemTD
		{
			get
			{
				return Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "CSS_ItemTD");
			}
			set
			{
				// The stored value is whatever Util.RemoveEscapeSymbols returns for the input, not
				// the raw input; the other string setters in this class follow the same pattern.
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "CSS_ItemTD", Util.RemoveEscapeSymbols(value));
			}
		}
		

		public string CSS_ItemHoveredTD
		{
			get
			{
				return Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "CSS_ItemHoveredTD");
			}
			set
			{
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "CSS_ItemHoveredTD", Util.RemoveEscapeSymbols(value));
			}
		}
		

		public string CSS_ItemSelectedTD
		{
			get
			{
				return Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "CSS_ItemSelectedTD");
			}
			set
			{
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "CSS_ItemSelectedTD", Util.RemoveEscapeSymbols(value));
			}
		}	


		public string CSS_SubMenuDIV
		{
			get
			{
				return Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "CSS_SubMenuDIV");
			}
			set
			{
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "CSS_SubMenuDIV", Util.RemoveEscapeSymbols(value));
			}
		}
		

		public string CSS_SeparatorTD
		{
			get
			{
				return Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "CSS_SeparatorTD");
			}
			set
			{
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "CSS_SeparatorTD", Util.RemoveEscapeSymbols(value));
			}
		}
		

		public bool HasChildElements
		{
			get
			{
				bool bRet = false;
				XmlNode oNode = Util.XmlGetNode(ref this._menu._XMLData, this._id);
				if (oNode == null)
				{
					throw new Exception(new MessageCollection().GetMessageText("ER:CM033", this._id));
				}
				// HasChildNodes counts any child node, so this can be true while ChildElements
				// returns an empty list, e.g. when the only child is a comment or an element
				// without an id.
				if (oNode.HasChildNodes == true)
				{
					bRet = true;
				}
				return bRet;
			}
		}
		

		public bool HasNextSibling
		{
			get
			{
				return this.HasSibling(true);
			}
		}
		

		public bool HasPreviousSibling
		{
			get
			{
				return this.HasSibling(false);
			}
		}
		

		public bool HasParentElement
		{
			get
			{
				bool bRet = false;
				XmlNode oNode = Util.XmlGetNode(ref this._menu._XMLData, this._id);
				if (oNode == null)
				{
					throw new Exception(new MessageCollection().GetMessageText("ER:CM033", this._id));
				}
				// Existence is checked first so that a missing node throws ER:CM033 instead of
				// quietly reporting no parent.
				MenuElement oParent = this.ParentElement;
				if (oParent != null)
				{
					bRet = true;
				}
				return bRet;
			}
		}
		

		public string iconOver
		{
			get
			{
				return Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "iconOver");
			}
			set
			{
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "iconOver", Util.RemoveEscapeSymbols(value));
			}
		}
		

		public string image
		{
			get
			{
				return Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "image");
			}
			set
			{
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "image", Util.RemoveEscapeSymbols(value));
			}
		}
		

		public string imageOver
		{
			get
			{
				return Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "imageOver");
			}
			set
			{
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "imageOver", Util.RemoveEscapeSymbols(value));
			}
		}
		

		public int imageWidth
		{
			get
			{
				// -1 means missing or unparsable: "24" gives 24, while "" or "24px" make int.Parse
				// throw, the empty catch swallows it and -1 is returned.
				int iRet = -1;
				string sValue;
				sValue = Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "imageWidth");
				try 
				{
					iRet = int.Parse(sValue);
				} 
				catch 
				{
				}
				return iRet;
			}
			set
			{
				int iValue = value;
				// Zero is accepted and any negative value is rejected, so the -1 that the getter
				// uses for 'unset' can never be written through this setter.
				if (iValue < 0)
				{
					throw new Exception(new MessageCollection().GetMessageText("ER:CM040", "width"));
				}
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "imageWidth", iValue.ToString());
			}
		}
		

		public int imageHeight
		{
			get
			{
				int iRet = -1;
				string sValue;
				sValue = Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "imageHeight");
				try 
				{
					iRet = int.Parse(sValue);
				} 
				catch 
				{
				}
				return iRet;
			}
			set
			{
				int iValue = value;
				if (iValue < 0)
				{
					throw new Exception(new MessageCollection().GetMessageText("ER:CM040", "height"));
				}
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "imageHeight", iValue.ToString());
			}
		}
		

		public MenuElement NextSibling
		{
			get
			{
				MenuElement oRet = null;
				// The GetNeighbourID flags used here are (true,false) for next, (false,false) for
				// previous and (false,true) for parent; an empty id means there is no such
				// neighbour and yields null.
				string sID = this.GetNeighbourID(true, false);
				if (sID != "")
				{
					oRet = new MenuElement(this._menu, sID);
				}
				return oRet;
			}
		}
		

		public MenuElement ParentElement
		{
			get
			{
				MenuElement oRet = null;
				string sID = this.GetNeighbourID(false, true);
				if (sID != "")
				{
					oRet = new MenuElement(this._menu, sID);
				}
				return oRet;
			}
		}
		

		public MenuElement PreviousSibling
		{
			get
			{
				MenuElement oRet = null;
				string sID = this.GetNeighbourID(false, false);
				if (sID != "")
				{
					oRet = new MenuElement(this._menu, sID);
				}
				return oRet;
			}
		}
		

		public string roles
		{
			get
			{
				return Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "roles");
			}
			set
			{
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "roles", Util.RemoveEscapeSymbols(value));
			}
		}
		

		public bool selected
		{
			get
			{
				bool bRet = false;
				string sValue = this._menu.vs_SelItemId;
				// The empty-string test keeps an element whose id is "" from counting as selected
				// while nothing is selected.
				if (sValue != "" && sValue == this._id)
				{
					bRet = true;
				}
				return bRet;
			}
			set
			{
				bool bValue = value;
				if (bValue == true)
				{
					// Only one id is held per menu, so selecting this element replaces any earlier
					// selection.
					this._menu.vs_SelItemId = this._id;
				}
				else
				{
					// Clearing only happens if this element is the selected one; setting false on
					// any other element leaves the current selection untouched.
					if (this._menu.vs_SelItemId == this._id)
					{
						this._menu.vs_SelItemId = "";
					}
				}
			}
		}
		

		public int SubMenuMarginLeft
		{
			get
			{
				// Defaults to 0 rather than -1, and the setter accepts negative margins, unlike
				// imageWidth and imageHeight.
				int iRet = 0;
				string sValueSubMenu;
				sValueSubMenu = Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "SubMenuMarginLeft");
				// Empty values skip parsing; non-numeric text still falls back to 0 through the
				// empty catch.
				if (sValueSubMenu != "")
				{
					try
					{
						iRet = int.Parse(sValueSubMenu);
					} 
					catch 
					{
					}
				}
				return iRet;
			}
			set
			{
				int iValue = value;
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "SubMenuMarginLeft", iValue.ToString());
			}
		}
		

		public int SubMenuMarginTop
		{
			get
			{
				int iRet = 0;
				string sValueSubMenu;
				sValueSubMenu = Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "SubMenuMarginTop");
				if (sValueSubMenu != "")
				{
					try
					{
						iRet = int.Parse(sValueSubMenu);
					} 
					catch 
					{
					}
				}
				return iRet;
			}
			set
			{
				int iValue = value;
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "SubMenuMarginTop", iValue.ToString());
			}
		}
		

		public string tooltip
		{
			get
			{
				return Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "tooltip");
			}
			set
			{
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "tooltip", Util.RemoveEscapeSymbols(value));
			}
		}
		

		public string Template
		{
			get
			{
				return Util.XmlGetAttributeValue(ref this._menu._XMLData, this._id, "Template");
			}
			set
			{
				Util.XmlSetAttribute(ref this._menu._XMLData, this._id, "Template", Util.RemoveEscapeSymbols(value));
			}
		}
		
		public MenuElement AddChild(Types Type)
		{
			return this.AddChild("", Type);
		}
		
		public MenuElement AddChild(string NewID, Types Type)
		{
			string s_NewID;
			// Add returns the id actually used, which is wrapped in a new handle; an empty NewID
			// leaves the choice of id to Add, and typed adds pass "" as the title.
			s_NewID = this.Add(NewID, "", Type, this._id);
			return new MenuElement(this._menu, s_NewID);
		}
		
		public MenuElement AddChildItem(string Title)
		{
			return this.AddChildItem("", Title);
		}
		
		public MenuElement AddChildItem(string NewID, string Title)
		{
			string s_NewID;
			s_NewID = this.Add(NewID, Title, Types.Item, this._id);
			return new MenuElement(this._menu, s_NewID);
		}
		
		public MenuElement AddChildSeparator()
		{
			return this.AddChildSeparator("");
		}
		
		public MenuElement AddChildSeparator(string NewID)
		{
			string s_NewID;
			s_NewID = this.Add(NewID, "", Types.Separator, this._id);
			return new MenuElement(this._menu, s_NewID);
		}

		public MenuElement AddSibling(Types Type)
		{
			return this.AddSibling("", Type);
		}
		
		public MenuElement AddSibling(string NewID, Types Type)
		{
			string s_NewID;
			// All sibling adders in this class pass false as the last argument of the inherited
			// AddSibling.
			s_NewID = this.AddSibling(NewID, "", Type, false);
			return new MenuElement(this._menu, s_NewID);
		}
		
		public MenuElement AddSiblingItem(string Title)
		{
			return this.AddSiblingItem("", Title);
		}
		
		public MenuElement AddSiblingItem(string NewID, string Title)
		{
			string s_NewID;
			s_NewID = this.AddSibling(NewID, Title, Types.Item, false);
			return new MenuElement(this._menu, s_NewID);
		}
		
		public MenuElement AddSiblingSeparator()
		{
			return this.AddSiblingSeparator("");
		}
		
		public MenuElement AddSiblingSeparator(string NewID)
		{
			string s_NewID;
			s_NewID = this.AddSibling(NewID, "", Types.Separator, false);
			return new MenuElement(this._menu, s_NewID);
		}
		
		public MenuElement Clone()
		{
			return this.Clone("");
		}

		public MenuElement Clone(string NewID)
		{
			string s_NewID;
			// Clone passes true while CloneToRoot passes false with otherwise identical arguments,
			// so that flag alone separates the two operations.
			s_NewID = this.Clone(NewID, "", true);
			return new MenuElement(this._menu, s_NewID);
		}		
		
		public MenuElement CloneToParent(string ParentID)
		{
			return this.CloneToParent("", ParentID);
		}
		
		public MenuElement CloneToParent(string NewID, string ParentID)
		{
			string s_NewID;
			s_NewID = this.Clone(NewID, ParentID, false);
			return new MenuElement(this._menu, s_NewID);
		}
		
		public MenuElement CloneToRoot()
		{
			return this.CloneToRoot("");
		}
		
		public MenuElement CloneToRoot(string NewID)
		{
			string s_NewID;
			s_NewID = this.Clone(NewID, "", false);
			return new MenuElement(this._menu, s_NewID);
		}
		
		/// <summary>
		/// new hides the inherited member and forwards to it unchanged; the same applies to
		/// MoveToRoot and RemoveChilds below.
		/// </summary>
		public new void MoveToParent(string ParentID)
		{
			base.MoveToParent(ParentID);
		}
		
		public new void MoveToRoot()
		{
			base.MoveToRoot();
		}
		
		public new void RemoveChilds()
		{
			base.RemoveChilds();
		}
	}
	
	public class MenuElementCollection : SyleToElementCollection
	{
		private SyleToMenu _menu = null;

		/// <summary>
		/// The base collection receives a reference to the menu's document field together with the
		/// component short name.
		/// </summary>
		internal MenuElementCollection(SyleToMenu menu) : base(ref menu._XMLData, menu._COMPONENT_SHORT_NAME)
		{
			this._menu = menu;
		}
		
		public virtual MenuElement this[string id]
		{
			get
			{
				XmlNode oNode;

				// A missing document or root element throws ER:CM031, but an unknown id returns
				// null, unlike MenuElement members, which throw ER:CM033.
				if (_menu._XMLData == null)
				{
					throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
				if (_menu._XMLData.DocumentElement == null)
				{
					throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
				oNode = Util.XmlGetNode(ref _menu._XMLData, id);
				if (oNode == null)
				{
					return null;
				}
				return new MenuElement(_menu, id);
			}
		}
		
		public virtual MenuElement this[int index]
		{
			get
			{
				MenuElement oRet = null;
				int iCount = 0;
				string s_ID = "";
				XmlNodeReader oNodeReader = null;

				if (_menu._XMLData == null)
				{
					throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
				if (_menu._XMLData.DocumentElement == null)
				{
					throw new Exception(new MessageCollection().GetMessageText("ER:CM031"));
				}
				if (index < 0)
				{
					return null;
				}
				try 
				{
					// The reader starts at the root element itself and walks in document order,
					// parent before children, so a root with no id is skipped: with children A
					// (containing A1) and B, index 0 is A, 1 is A1 and 2 is B.
					oNodeReader = new XmlNodeReader(_menu._XMLData.DocumentElement);
					while (oNodeReader.Read())
					{
						if (oNodeReader.NodeType == XmlNodeType.Element && oNodeReader.Name != "")
						{
							s_ID = oNodeReader.GetAttribute("id");
							// GetAttribute returns null when the attribute is absent, so both null
							// and empty are excluded, and such elements do not advance the count.
							if (s_ID != "" && s_ID != null)
							{
								if (index == iCount)
								{
									oRet = new MenuElement(_menu, s_ID);
									break;
								}
								iCount ++;
							}
						}
					}
				}
				finally
				{
					// The finally block closes the reader even if building the MenuElement throws.
					if (oNodeReader != null)
					{
						oNodeReader.Close();
						oNodeReader = null;
					}
				}
				// An index at or beyond the number of elements with an id leaves oRet null.
				return oRet;		
			}
		}
		
		public MenuElement AddChild(SyleToElement.Types Type, string ParentID)
		{
			return this.AddChild("", Type, ParentID);
		}
		
		public MenuElement AddChild(string NewID, SyleToElement.Types Type, string ParentID)
		{
			string s_NewID;
			// A throwaway SyleToElement is bound to the same document reference, so the new node
			// lands in the menu's own XML.
			SyleToElement oBase = new SyleToElement(ref this._menu._XMLData);
			s_NewID = oBase.Add(NewID, "", Type, ParentID);
			return new MenuElement(this._menu, s_NewID);
		}

		public MenuElement AddRootItem(string Title)
		{
			return this.AddRootItem("", Title);
		}
		
		public MenuElement AddRootItem(string NewID, string Title)
		{
			string s_NewID;
			SyleToElement oBase = new SyleToElement(ref this._menu._XMLData);
			// An empty ParentID is what every root-level adder in this collection passes to Add.
			s_NewID = oBase.Add(NewID, Title, SyleToElement.Types.Item, "");
			return new MenuElement(this._menu, s_NewID);
		}
		
		public MenuElement AddChildItem(string Title, string ParentID)
		{
			return this.AddChildItem("", Title, ParentID);
		}
		
		public MenuElement AddChildItem(string NewID, string Title, string ParentID)
		{
			string s_NewID;
			SyleToElement oBase = new SyleToElement(ref this._menu._XMLData);
			s_NewID = oBase.Add(NewID, Title, SyleToElement.Types.Item, ParentID);
			return new MenuElement(this._menu, s_NewID);
		}

		public MenuElement AddRootSeparator()
		{
			return this.AddRootSeparator("");
		}
		
		public MenuElement AddRootSeparator(string NewID)
		{
			string s_NewID;
			SyleToElement oBase = new SyleToElement(ref this._menu._XMLData);
			s_NewID = oBase.Add(NewID, "", SyleToElement.Types.Separator, "");
			return new MenuElement(this._menu, s_NewID);
		}
		
		public MenuElement AddChildSeparator(string ParentID)
		{
			return this.AddChildSeparator("", ParentID);
		}
		
		public MenuElement AddChildSeparator(string NewID, string ParentID)
		{
			string s_NewID;
			SyleToElement oBase = new SyleToElement(ref this._menu._XMLData);
			s_NewID = oBase.Add(NewID, "", SyleToElement.Types.Separator, ParentID);
			return new MenuElement(this._menu, s_NewID);
		}
		
		public MenuElement AddToRoot(SyleToElement.Types Type)
		{
			return this.AddToRoot("", Type);
		}
		
		public MenuElement AddToRoot(string NewID, SyleToElement.Types Type)
		{
			string s_NewID;
			SyleToElement oBase = new SyleToElement(ref this._menu._XMLData);
			s_NewID = oBase.Add(NewID, "", Type, "");
			return new MenuElement(this._menu, s_NewID);
		}
	}
}
