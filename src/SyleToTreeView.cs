/*
 * Renders a tree from an XML structure by running it through an embedded XSL stylesheet. The
 * structure can come from inline XML, a URL, an XmlDocument, or a DataTable, DataView or DataSet.
 * DataBind loads the XML, restores the opened, selected and checked node lists, builds Elements
 * and calls ProcessStructure, which measures skin images, prepares separator markup and stores a
 * CRC32 hash of the structure. OnLoad binds only while Elements is null and reprocesses only when
 * that hash changes; OnPreRender then writes hidden state fields, CSS, the transformed HTML and a
 * startup script into _OutputCode. Callbacks return the HTML of one branch for load-on-demand
 * trees, and postbacks raise OnItemClick. Errors collect in myMessagesHeap, and most steps stop as
 * soon as it holds anything.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Collections;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.SessionState;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;

[assembly: WebResource("SyleTo.WebControls.SyleToTreeView.Style.CSS", "text/css")]
[assembly: WebResource("SyleTo.WebControls.SyleToTreeView.Resources.Parser.xsl", "text/xml")]

namespace SyleTo.WebControls
{
    /// <summary>
    ///     Displays hierarchical data in a tree structure.
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(SyleToTreeView), "SyleToTreeView.ico")]
    [ToolboxData("<{0}:SyleToTreeView runat=server></{0}:SyleToTreeView>")]
    [Browsable(true)]
    [Description("Displays hierarchical data in a tree structure.")]
    public class SyleToTreeView : SyleToControl, IPostBackEventHandler, ICallbackEventHandler
    {
                                                      // ------------ Poperties Default values.
        private const bool def_AutoPostBackOnItemClick = false;
        private const bool def_AutoExpand = true;
        private const bool def_AutoCollapse = false;
        private const bool def_CheckBoxes = false;
        /// <summary>
        /// Animation defaults in milliseconds; AddInstanceJavaScript turns 100 into 11 client
        /// animation steps.
        /// </summary>
        private const int def_DurationExpand = 100;
        private const int def_DurationCollapse = 100;
        private const bool def_ExpandSinglePath = false;
        private const bool def_LoadOnDemand = false;
        private const bool def_SEOEnabled = false;
        private const bool def_ShowStartingNode = true;
        private const string def_StructureFileURL = "";
        private const bool def_ShowLines = false;

        private bool _AutoPostBackOnItemClick;
        private bool _AutoCollapse;
        private bool _CheckBoxes;
        private TreeViewElementCollection _Elements;
        private bool _ExpandSinglePath;
        private bool _LoadOnDemand;
        private bool _SEOEnabled;
        private bool _ShowLines;
        private TreeViewEventHandler _OnItemClick;
        /// <summary>
        /// Ids delimited by commas, with a leading and trailing comma, so a lookup of ",7," cannot
        /// match id 17; "," alone is the empty list. Restored from the on_ hidden field and written
        /// back in OnPreRender.
        /// </summary>
        internal string vs_OpenedNodes = ",";
        /// <summary>
        /// Scroll pair carried in the sb_ hidden field; this class only reads it back and writes it
        /// out again.
        /// </summary>
        private string vs_Scroll = "0,0";   
        /// <summary>
        /// Same delimited format as vs_OpenedNodes, carried in the sn_ hidden field.
        /// </summary>
        internal string vs_SelectedNodes = ",";
        /// <summary>
        /// Same delimited format, but each entry has an "i" or "_i" prefix before the id, e.g.
        /// ",i3,_i9,"; GenerateHTML treats both forms as checked, while ChkGoUp and ChkGoDn add
        /// only the "i" form.
        /// </summary>
        internal string vs_CheckedNodes = ",";
        /// <summary>
        /// File names of the eight expand/collapse images; ProcessImages fills them, and both
        /// AddInstanceJavaScript and GenerateHTML resolve them through GetImagePath.
        /// </summary>
        private string _CollapseBottom = "";
        private string _CollapseMiddle = "";
        private string _CollapseSingle = "";
        private string _CollapseTop = "";
        private string _ExpandBottom = "";
        private string _ExpandMiddle = "";
        private string _ExpandSingle = "";
        private string _ExpandTop = "";
        /// <summary>
        /// Pixel sizes used for layout; these defaults hold until ProcessImages reads real sizes
        /// from the skin folder, and line sizes are copied from the expand/collapse size when lines
        /// are off.
        /// </summary>
        private int OpenCloseImgWidth = 18;
        private int OpenCloseImgHeight = 18;
        private int LineImgWidth = 18;
        private int LineImgHeight = 18;
        private int ChkBxWidth = 14;
        private int ChkBxHeight = 14;
        //Default value.
        private bool _AutoExpand = def_AutoExpand;
        //Default value.
        private string _ClientSideOnItemClick = "";
        //Default value.
        private string _ClientSideOnCheck = "";
        //Default value.
        private string _ClientSideOnUnCheck = "";
        //Default value.
        private string _ClientSideOnExpand = "";
        //Default value.
        private string _ClientSideOnCollapse = "";
        //Default value.
        private int _DurationExpand = def_DurationExpand;
        //Default value.
        private int _DurationCollapse = def_DurationCollapse;
        //Default value.
        private bool _ShowStartingNode = def_ShowStartingNode;
        //Default value.
        private string _StructureFileURL = def_StructureFileURL;
        /// <summary>
        /// Stays true until ShowLines is assigned; while true, SetAutoProperties decides ShowLines
        /// from the skin folder contents.
        /// </summary>
        private bool ShowLinesSetAuto = true;

/// <summary>
/// Costructor.
/// </summary>
public SyleToTreeView()
{
    // A failure here is recorded as ER:UN001 instead of thrown, so it surfaces through
    // myMessagesHeap and stops the later lifecycle steps.
    try 
    { 
        _COMPONENT_NAME = this.GetType().Name;
        // The short name is the type name with _COMPANY_NAME removed; it also names the root node
        // that RemoveRootNode and Util.XmlInit are given.
        _COMPONENT_SHORT_NAME = _COMPONENT_NAME.Replace(_COMPANY_NAME,"");
        _COMPONENT_FULL_NAME = "SyleTo " + _COMPONENT_SHORT_NAME;
        // The same two letters name the client object that the startup script in OnPreRender calls
        // as tv.i.
        _SMALL_PREFIX = "tv";
    }
    catch(Exception ex) 
    {
        myMessagesHeap.Add("ER:UN001",null,ex.Message,null);
    }                    
}

    

    /// <summary>                                                                                                             
    ///     Specifies whether the control causes a postback to the server when an Item is clicked.
    /// </summary>
    [Category("SyleTo Control (Behavior)")]
    [Description("Specifies whether the control causes a postback to the server when an Item is clicked.")]
    [DefaultValue(false)]
    public bool AutoPostBackOnItemClick
    {
        get
        {
            // GenerateHTML passes this value to the stylesheet as lowercase true or false in an
            // AutoPostBackOnItemClick element.
            return _AutoPostBackOnItemClick;
        }
        set
        {
            _AutoPostBackOnItemClick = value;
        }
    }

    /// <summary>                                                                                                             
    ///     Specifies a value indicating whether control automatically expands child nodes when the user selects an item.
    /// </summary>
    [DefaultValue(true)]
    [Description(
        "Specifies a value indicating whether control automatically expands child nodes when the user selects an item.")]
    [Category("SyleTo Control (Behavior)")]
    public bool AutoExpand
    {
        // Sent to the client as the string this.auExp by AddInstanceJavaScript.
        get { return _AutoExpand; }
        set { _AutoExpand = value; }
    }

    /// <summary>                                                                                                             
    ///     Specifies a value indicating whether control automatically collapses child nodes when the user selects an item.
    /// </summary>
    [DefaultValue(false)]
    [Description("Specifies a value indicating whether control automatically collapses child nodes when the user selects an item.")]
    [Category("SyleTo Control (Behavior)")]
    public bool AutoCollapse
    {
        get
        {
            // Sent to the client as the string this.auClp by AddInstanceJavaScript.
            return _AutoCollapse;
        }
        set
        {
            _AutoCollapse = value;
        }
    }

    /// <summary>                                                                                                             
    ///     Gets or sets a value indicating whether check boxes are displayed next to the tree nodes.
    /// </summary>
    [DefaultValue(false)]
    [Category("SyleTo Control (Appearance)")]
    [Description("Gets or sets a value indicating whether check boxes are displayed next to the tree nodes.")]
    public bool CheckBoxes
    {
        get
        {
            // When true, GenerateHTML adds checkbox image paths and sizes for the stylesheet,
            // AddInstanceJavaScript preloads three checkbox states and ProcessImages measures
            // CheckBox.gif.
            return _CheckBoxes;
        }
        set
        {
            _CheckBoxes = value;
        }
    }

    /// <summary>                                                                                                             
    ///     Specifies the client-side code to be launched when an item is clicked.
    /// </summary>
    [DefaultValue("")]
    [Category("SyleTo Control (Events)")]
    [Description("Specifies the client-side code to be launched when an item is clicked.")]
    public string ClientSideOnItemClick
    {
        get
        {
            return _ClientSideOnItemClick;
        }
        set
        {
            // Trimmed so that an all-blank value counts as empty and AddInstanceJavaScript emits
            // nothing for it; the value also reaches the stylesheet in GenerateHTML.
            _ClientSideOnItemClick = value.Trim();
        }
    }

    /// <summary>                                                                                                             
    ///     Specifies the client-side code to be launched when an item is checked.
    /// </summary>
    [DefaultValue("")]
    [Category("SyleTo Control (Events)")]
    [Description("Specifies the client-side code to be launched when an item is checked.")]
    public string ClientSideOnCheck
    {
        get
        {
            return _ClientSideOnCheck;
        }
        set
        {
            // Trimmed for the same emptiness test in AddInstanceJavaScript, which writes it as
            // this.ClSdOnChk.
            _ClientSideOnCheck = value.Trim();
        }
    }

    /// <summary>                                                                                                             
    ///     Specifies the client-side code to be launched when an item is unchecked.
    /// </summary>
    [DefaultValue("")]
    [Category("SyleTo Control (Events)")]
    [Description("Specifies the client-side code to be launched when an item is unchecked.")]
    public string ClientSideOnUnCheck
    {
        get
        {
            return _ClientSideOnUnCheck;
        }
        set
        {
            // Trimmed for the same emptiness test in AddInstanceJavaScript, which writes it as
            // this.ClSdOnUnck.
            _ClientSideOnUnCheck = value.Trim();
        }
    }

    /// <summary>                                                                                                             
    ///     Specifies the client-side code to be launched when an item is expanded.
    /// </summary>
    [DefaultValue("")]
    [Category("SyleTo Control (Events)")]
    [Description("Specifies the client-side code to be launched when an item is expanded.")]
    public string ClientSideOnExpand
    {
        get
        {
            return _ClientSideOnExpand;
        }
        set
        {
            // Trimmed for the same emptiness test in AddInstanceJavaScript, which writes it as
            // this.ClSdOnExp.
            _ClientSideOnExpand = value.Trim();
        }
    }

    /// <summary>                                                                                                             
    ///     Specifies the client-side code to be launched when an item is collapsed.
    /// </summary>
    [DefaultValue("")]
    [Category("SyleTo Control (Events)")]
    [Description("Specifies the client-side code to be launched when an item is collapsed.")]
    public string ClientSideOnCollapse
    {
        get
        {
            return _ClientSideOnCollapse;
        }
        set
        {
            // Trimmed for the same emptiness test in AddInstanceJavaScript, which writes it as
            // this.ClSdOnClps.
            _ClientSideOnCollapse = value.Trim();
        }
    }

    /// <summary>                                                                                                             
    ///     The duration (in milliseconds) of the expand animation.
    /// </summary>
    [DefaultValue(def_DurationExpand)]
    [Category("SyleTo Control (Behavior)")]
    [Description("The duration (in milliseconds) of the expand animation.")]
    public int DurationExpand
    {
        get
        {
            return _DurationExpand;
        }
        set
        {
            _DurationExpand = value;
            // Clamped to the range 0 to 1000: 1500 is stored as 1000 and -5 as 0, so the step
            // count computed later stays between 0 and 101.
            if (_DurationExpand < 0)
            {
                _DurationExpand = 0;
            }
            if (_DurationExpand > 1000)
            {
                _DurationExpand = 1000;
            }
        }
    }

    /// <summary>                                                                                                             
    ///     The duration (in milliseconds) of the collapse animation.
    /// </summary>
    [DefaultValue(def_DurationCollapse)]
    [Category("SyleTo Control (Behavior)")]
    [Description("The duration (in milliseconds) of the collapse animation.")]
    public int DurationCollapse
    {
        get
        {
            return _DurationCollapse;
        }
        set
        {
            _DurationCollapse = value;
            // Clamped to 0 to 1000 in the same way as DurationExpand before AddInstanceJavaScript
            // converts it to steps.
            if (_DurationCollapse < 0)
            {
                _DurationCollapse = 0;
            }
            if (_DurationCollapse > 1000)
            {
                _DurationCollapse = 1000;
            }
        }
    }

    /// <summary>
    ///     Represents the collection of TreeViewElement objects in the TreeView.
    /// </summary>
    [Browsable(false)]
    [Bindable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TreeViewElementCollection Elements
    {
        // Null until DataBind completes; OnLoad treats null as "not bound yet" and calls DataBind.
        get { return _Elements; }
    }

    /// <summary>                                                                                                             
    ///     Gets or sets a value indicating whether only the current branch is expanded.
    /// </summary>
    [DefaultValue(false)]
    [Category("SyleTo Control (Behavior)")]
    [Description("Gets or sets a value indicating whether only the current branch is expanded.")]
    public bool ExpandSinglePath
    {
        get
        {
            return _ExpandSinglePath;
        }
        set
        {
            // AddInstanceJavaScript emits this.esp=true only when this is set and writes nothing
            // otherwise.
            _ExpandSinglePath = value;
        }
    }

    /// <summary>                                                                                                             
    ///     Specifies whether child nodes will be populated on demand.
    /// </summary>
    [DefaultValue(false)]
    [Category("SyleTo Control (Behavior)")]
    [Description("Specifies whether child nodes will be populated on demand.")]
    public bool LoadOnDemand
    {
        get
        {
            return _LoadOnDemand;
        }
        set
        {
            // Decides whether OnPreRender asks GenerateHTML for a partial tree and registers the
            // callback script; branches are then served by RaiseCallbackEvent.
            _LoadOnDemand = value;
        }
    }

    /// <summary>
    ///     Indicates whether the control renders an additional NOSCRIPT section with links let all search engines index the website properly.
    /// </summary>
    [DefaultValue(false)]
    [Category("SyleTo Control (Other)")]
    [Description("Indicates whether the control renders an additional NOSCRIPT section with links let all search engines index the website properly.")]
    public bool SEOEnabled
    {
        get { return _SEOEnabled; }
        // When true, OnPreRender calls AddSEOLinks before generating the tree HTML.
        set { _SEOEnabled = value; }
    }

    /// <summary>                                                                                                             
    ///     Indicates whether the TreeView renders the starting node.
    /// </summary>
    [DefaultValue(def_ShowStartingNode)]
    [Category("SyleTo Control (Behavior)")]
    [Description("Indicates whether the TreeView renders the starting node.")]
    public bool ShowStartingNode
    {
        get
        {
            return _ShowStartingNode;
        }
        set
        {
            // When false, DataBind calls RemoveRootNode after the structure is corrected and ids
            // are added.
            _ShowStartingNode = value;
        }
    }

    /// <summary>                                                                                                             
    ///     Specifies the URL to the structure file.
    /// Examples:<br/>
    /// ~/Structures/TreeView.xml (absolute path)<br/>
    /// ./Structures/TreeView.xml (relative path)<br/>
    /// http://localhost/WebSite1/Structures/TreeView.xml (full path)
    /// </summary>
    [DefaultValue(def_StructureFileURL)]
    [Category("SyleTo Control (Data)")]
    [Description("Specifies the URL to the structure file.\r\nExamples:\r\n~/Structures/TreeView.xml (absolute path)\r\n./Structures/TreeView.xml (relative path)\r\nhttp://localhost/WebSite1/Structures/TreeView.xml (full path)\r\n")]
    [Editor("System.Web.UI.Design.XmlUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
    public string StructureFileURL
    {
        get
        {
            return _StructureFileURL;
        }
        set
        {
            // The trimmed value also becomes DataSource, so DataBind treats it as a URL or as
            // inline XML text.
            _StructureFileURL = value.Trim();
            DataSource = _StructureFileURL;
        }
    }

    /// <summary>                                                                                                             
    ///     Specifies whether the TreeView renders lines for the tree.
    /// If a skin is selected the default value for this property will be true or false depending on skin.
    /// </summary>
    [DefaultValue(def_ShowLines)]
    [Category("SyleTo Control (Appearance)")]
    [Description("Specifies whether the TreeView renders lines for the tree.")]
    public bool ShowLines
    {
        get { return _ShowLines; }
        set
        {
            _ShowLines = value;
            // Any explicit assignment disables the skin-based choice made in SetAutoProperties.
            ShowLinesSetAuto = false;
        }
    }

    // ------------ Events.
    /// <summary>                                                                                                             
    ///     Occurs on the server side when the item is clicked.
    /// </summary>
    [DefaultValue("")]
    [Category("SyleTo Control (Events)")]
    [Description("Occurs on the server side when the item is clicked.")]
    public event TreeViewEventHandler OnItemClick
    {
        // Handlers share one multicast delegate; RaisePostBackEvent invokes it only when it is not
        // null.
        add { _OnItemClick = (TreeViewEventHandler) Delegate.Combine(_OnItemClick, value); }
        remove { _OnItemClick = (TreeViewEventHandler) Delegate.Remove(_OnItemClick, value); }
    }

    /// <summary>
    /// Raises the Init event of System.Web.UI.Control.
    /// </summary>
    /// <param name="e">
    ///     The arguments of the event.
    /// </param>
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        // At design time no ids, data or output are prepared.
        if (InDesignMode())
        {
            return;
        }
        // Without BasePage, ER:CM014 is recorded and ids are not initialised; OnLoad and
        // OnPreRender then see the message and stop early.
        if (BasePage == null)
        {
            myMessagesHeap.Add("ER:CM014");
            return;
        }
        InitInstanceIDs();
    }

    /// <summary>
    /// Raises the Load event of System.Web.UI.Control.
    /// </summary>
    /// <param name="e">
    ///     The arguments of the event.
    /// </param>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (InDesignMode())
        {
            return;
        }
        // InitInstanceIDs runs in OnInit, here and again in DataBind, so it is called several
        // times in one request.
        InitInstanceIDs();
        if (myMessagesHeap.Count > 0)
        {
            return;
        }
        // With no DataSource assigned, SetDefaultDataSource supplies one before the first bind.
        if (DataSource == null)
        {
            SetDefaultDataSource();
        }
        // Binds only when no earlier DataBind built Elements. Exceptions are swallowed here
        // because DataBind records them in myMessagesHeap before rethrowing, and the check below
        // stops on that message.
        if (_Elements == null)
        {
            try
            {
                DataBind();
            }
            catch
            {
            }
        }
        if (myMessagesHeap.Count > 0)
        {
            return;
        }
        // Reprocesses only when the XML text differs from the text ProcessStructure last hashed,
        // for example after page code edited the structure. With no XML, the new hash is empty and
        // is compared as such.
        string new_XMLDataHash = "";
        if (_XMLData != null)
        {
            new_XMLDataHash = Util.GetCRC32(_XMLData.OuterXml);
        }
        if (new_XMLDataHash != _XMLDataHash)
        {
            ProcessStructure();
        }
    }

    /// <summary>
    /// Raises the PreRender event of System.Web.UI.Control
    /// </summary>
    /// <param name="e">
    ///     The arguments of the event.
    /// </param>
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        if (InDesignMode())
        {
            return;
        }
        if (myMessagesHeap.Count > 0)
        {
            // With pending messages, the tree is not built and the output is whatever
            // GetComponentExterior returns.
            _OutputCode = GetComponentExterior();
            return;
        }
        if (_ContinueResponse == false)
        {
            return;
        }
        try
        {
            // This reads _XMLData and _NodeIDs, so the structure must already be processed; it
            // only appends settings to _InstanceScript.
            AddInstanceJavaScript();
            // getting style
            string StyleName = "Style.CSS";
            // A non-empty CSSStyleName replaces the embedded Style.CSS; GetStyle may record
            // messages, which are checked next.
            if (CSSStyleName != "")
            {
                StyleName = CSSStyleName;
            }
            bool IsCSSUserDefined;
            _CSSStyleCode = GetStyle(StyleName, out IsCSSUserDefined,
                                     true);
            if (myMessagesHeap.Count == 0)
            {
                // An empty hidden input keyed by the instance CRC comes first, followed by the CSS
                // and the four state fields.
                _OutputCode +=
                    "<input type=\"hidden\" name=\"_dmm_" + _InstanceUniqueIDCRC + "\" id=\"_dmm_" + _InstanceUniqueIDCRC +
                    "\" value=\"\" />";
                _OutputCode += _CSSStyleCode;
                // Each state list goes out in a hidden field with its prefix; LoadViewState reads
                // them back with the same prefixes on the next request.
                _OutputCode += GetViewStateHiddenField("on_", vs_OpenedNodes);
                _OutputCode += GetViewStateHiddenField("sb_", vs_Scroll);
                _OutputCode += GetViewStateHiddenField("sn_", vs_SelectedNodes);
                string[] arr = null;
                // Drops checked entries whose token no longer appears in _NodeIDs as <token> or
                // <token/>, for example after items were removed from the structure. arr is split
                // once, so edits to vs_CheckedNodes inside the loop don't change what is iterated.
                arr = vs_CheckedNodes.Split(',');
                for (int i = 0; i < arr.Length; i++)
                {
                    // A lone comma is the empty list, so there is nothing to prune.
                    if (vs_CheckedNodes == ",")
                    {
                        break;
                    }
                    if (arr[i] != "" && arr[i] != null)
                    {
                        if (_NodeIDs.IndexOf("<" + arr[i] + ">") <= -1 && _NodeIDs.IndexOf("<" + arr[i] + "/>") <= -1)
                        {
                            vs_CheckedNodes = vs_CheckedNodes.Replace("," + arr[i] + ",", ",");
                        }
                    }
                }
                _OutputCode += GetViewStateHiddenField("cn_", vs_CheckedNodes);
                if (SEOEnabled)
                {
                    AddSEOLinks();
                }
                // LoadOnDemand is passed as the partial-tree flag; an empty NID means no specific
                // branch was requested.
                GenerateHTML(LoadOnDemand,"");
                if (myMessagesHeap.Count == 0)
                {
                    // AJAX starts.
                    _OutputCode += _HTMLData;
                    // $ID$ and $UniqueID$ are substituted below, and the script calls tv.i with
                    // the unique id after a 10 ms timeout.
                    string JSCode = @"
<script type=""text/javascript"">
<!--
var bHydfghtsdg565jdhw$ID$='$UniqueID$';
var $UniqueID$i=function(){tv.i('$UniqueID$',0);};
setTimeout('$UniqueID$i()',10);
-->
</script>";
                    // The key embeds the instance CRC, so each instance on a page registers under
                    // its own key.
                    string Key = "hopr" + _InstanceUniqueIDCRC;
                    JSCode = Regex.Replace(JSCode, @"\$ID\$", _InstanceID);
                    JSCode = Regex.Replace(JSCode, @"\$UniqueID\$", _InstanceUniqueIDCRC);
                    RegisterJavaScript(JSCode, Key);
                    // Only load-on-demand trees register the callback script that leads to
                    // RaiseCallbackEvent.
                    if (LoadOnDemand)
                    {
                        RegisterDoCallback();
                    }
                    // AJAX ends.
                }
                // GenerateHTML reports failures through the heap instead of throwing, so the heap
                // is checked again before keeping the output.
                if (myMessagesHeap.Count > 0)
                {
                    _OutputCode = GetComponentExterior();
                }
            }
            else
            {
                _OutputCode = GetComponentExterior();
            }
        }
        catch (Exception ex)
        {
            // Any exception while building the output is recorded, and the exterior replaces the
            // partial output.
            myMessagesHeap.Add(@"ER:UN001", null, ex.Message, null);
            _OutputCode = GetComponentExterior();
        }
    }

    /// <summary>
    /// Renders the control to the specified HTML writer.
    /// </summary>
    /// <param name="output">
    /// The HTML writer to write out to.
    /// </param>
    protected override void Render(HtmlTextWriter output)
    {
        // When the response is stopped, nothing is written, not even the exterior.
        if (_ContinueResponse == false)
        {
            return;
        }
        base.Render(output);
        InDesignMode();
    }

    // ------------ Events and Methods for Interface IPostBackEventHandler.
    /// <summary>
    /// Implementation of interface IPostBackEventHandler.
    /// Do not use!
    /// </summary>
    /// <param name="eventArgument">
    /// </param>
    public void RaisePostBackEvent(string eventArgument)
    {
        if (_OnItemClick != null)
        {
            // eventArgument is used as the item id, both in the event args and to look up the
            // element passed with them.
            TreeViewEventArgs myEventArgs = new TreeViewEventArgs();
            myEventArgs.ComponentID = ID;
            myEventArgs.ItemID = eventArgument;
            myEventArgs.TreeViewElement = _Elements[myEventArgs.ItemID];
            _OnItemClick(this, myEventArgs);
        }
    }

    /// <summary>
    /// Implementation of interface ICallbackEventHandler.
    /// Do not use!
    /// </summary>
    /// <returns>
    /// </returns>
    public string GetCallbackResult()
    {
        // Returns what RaiseCallbackEvent stored: either branch HTML followed by the item title,
        // or an error text.
        return _AJAXCode;
    }

    /// <summary>
    /// Implementation of interface ICallbackEventHandler.
    /// Do not use!
    /// </summary>
    /// <param name="eventArgument">
    /// </param>
    public void RaiseCallbackEvent(string eventArgument)
    {
        try
        {
            string result = "";
            // Marks the request as AJAX so that GenerateHTML adds the AjaxRequest and AjaxNID
            // elements.
            _AjaxRequest = true;
            _CallbackEventArguments = eventArgument;
            // The command comes from the AJX_CMD variable of the callback argument; GetItems is
            // the only command handled, and any other command throws.
            _AJAXCommand = GetCallbackEventArgumentsVariable("AJX_CMD", "");
            // The state lists are reloaded, so the branch renders with the client's current
            // opened, selected and checked nodes.
            LoadViewState();
            // AJAX starts.
            HttpResponse response = HttpContext.Current.Response;
            // The response is unbuffered and cleared before the branch is built.
            response.Buffer = false;
            response.Clear();
            response.ClearContent();
            // AJAX ends.
            if (_AJAXCommand == "GetItems")
            {
                // NID names the item whose children were requested; an unknown id throws the
                // ER:CM0311 text, which the catch turns into an error reply.
                string itemid = GetCallbackEventArgumentsVariable("NID", "");
                TreeViewElement tve = Elements[itemid];
                if (tve == null)
                {
                    throw new Exception(myMessagesHeap.GetMessageText("ER:CM0311"));
                }
                if (tve != null)
                {
                    // Opens the item and then each ancestor until ParentElement is null, so the
                    // transform emits the whole path; the Elements.Count bound caps the climb.
                    tve.opened = true;
                    for (int i = 0; i < Elements.Count; i++)
                    {
                        tve = tve.ParentElement;
                        if (tve == null) break;
                        tve.opened = true;
                    }
                }
                // The transform output is expected to contain these two fixed marker strings
                // around the requested branch, and only the text between them is returned.
                string StartTag = @"ADF##560EDS##QW1ZX";
                string EndTag = @"BYJR%%YW270NBD**#56";
                GenerateHTML(true, itemid);
                if (myMessagesHeap.Count > 0)
                {
                    throw new Exception((myMessagesHeap.GetAllNoFormat()));
                }
                // posstart is the first character after the start marker, so neither marker ends
                // up in the result.
                int posstart = _HTMLData.IndexOf(StartTag)+StartTag.Length;
                int posend = _HTMLData.IndexOf(EndTag);
                result = _HTMLData.Substring(posstart, posend - posstart);
                // Turns the bracket escaping back into markup: [ becomes <, ] becomes >, and then
                // doubled forms restore literal brackets. For example "[b]x[[1]][/b]" becomes
                // "<b>x<<1>></b>" and then "<b>x[1]</b>".
                string pattern = @"\[";
                result = Regex.Replace(result, pattern, "<");
                pattern = @"\]";
                result = Regex.Replace(result, pattern, ">");
                pattern = @"<<";
                result = Regex.Replace(result, pattern, "[");
                pattern = @">>";
                result = Regex.Replace(result, pattern, "]");
                // The title gets the same four replacements in the same order, so it can be shown
                // as markup on the client.
                string title = Elements[itemid].title;
                pattern = @"\[";
                title = Regex.Replace(title, pattern, "<");
                pattern = @"\]";
                title = Regex.Replace(title, pattern, ">");
                pattern = @"<<";
                title = Regex.Replace(title, pattern, "[");
                pattern = @">>";
                title = Regex.Replace(title, pattern, "]");

                // The reply is the branch HTML, then a fixed separator string, then the item id
                // and the title joined by a comma.
                result = result + @"%@%%7_**"+itemid+","+title;
                
                _AJAXCode = result;
                return;
            }
            throw new Exception("Unknown command '"+_AJAXCommand+"'.");
        }
        catch (Exception ex)
        {
            // Any failure becomes a plain text reply starting with "Error!" instead of an
            // exception escaping the callback.
            _AJAXCode = "Error! " + _COMPONENT_FULL_NAME +
                           " cannot process CallBack request. \r\nException Details: " + ex.Message;
        }
    }

// ------------ Methods.
private void AddInstanceJavaScript()
{
    // Each appended line is a JavaScript statement that sets a value on the client instance;
    // booleans are lowercased and quoted, so the client receives the strings "true" or "false".
    _InstanceScript.Append("this.auExp='" + AutoExpand.ToString().ToLower() + "';\r\n");
    _InstanceScript.Append("this.auClp='" + AutoCollapse.ToString().ToLower() + "';\r\n");
    if (ClientSideOnItemClick != "")
    {
        // Single quotes are escaped with a backslash because the handler code is wrapped in a
        // single-quoted JavaScript string; unset handlers emit nothing.
        _InstanceScript.Append("this.ClSdOnClk='" + ClientSideOnItemClick.Replace("'", "\\'") + "';\r\n");
    }
    if (ClientSideOnCheck != "")
    {
        _InstanceScript.Append("this.ClSdOnChk='" + ClientSideOnCheck.Replace("'", "\\'") + "';\r\n");
    }
    if (ClientSideOnUnCheck != "")
    {
        _InstanceScript.Append("this.ClSdOnUnck='" + ClientSideOnUnCheck.Replace("'", "\\'") + "';\r\n");
    }
    if (ClientSideOnExpand != "")
    {
        _InstanceScript.Append("this.ClSdOnExp='" + ClientSideOnExpand.Replace("'", "\\'") + "';\r\n");
    }
    if (ClientSideOnCollapse != "")
    {
        _InstanceScript.Append("this.ClSdOnClps='" + ClientSideOnCollapse.Replace("'", "\\'") + "';\r\n");
    }
    _InstanceScript.Append("this.zi=" + zIndex.ToString() + ";\r\n");
    if (ExpandSinglePath)
    {
        _InstanceScript.Append("this.esp=true;\r\n");
    }
    // A duration becomes one step per 10 ms plus one: 100 gives 11, 5 gives 1 and 1000 gives 101.
    // A duration of zero gives 0 steps.
    int steps = (DurationExpand/10)+1;
    if (DurationExpand == 0) { steps = 0; }
    _InstanceScript.Append("this.drexp=" + steps.ToString() + ";\r\n");
    steps = (DurationCollapse/10)+1;
    if (DurationCollapse == 0) { steps=0; }
    _InstanceScript.Append("this.drcll=" + steps.ToString() + ";\r\n");
    _InstanceScript.Append("this.lod='" + LoadOnDemand.ToString().ToLower() + "';\r\n");
    XmlNode xn = null;
    XmlAttribute xa = null;
    string id = "";
    // Preloads custom icons per item. Image objects are created only for items with a non-blank
    // iconOpen attribute, and the plain icon is preloaded only in that case. Both paths are
    // appended to the client's this.sfu.
    XmlNodeList nl = _XMLData.GetElementsByTagName("*");
    for (int i2 = 0; i2 < nl.Count; i2++)
    {
        xn = nl[i2];
        if (xn.NodeType == XmlNodeType.Element && xn.Name == "item")
        {
            // Every item element must carry an id attribute here; without one, GetNamedItem
            // returns null and this line throws.
            id = xn.Attributes.GetNamedItem("id").Value;
            xa = (XmlAttribute) xn.Attributes.GetNamedItem("iconOpen");
            if (xa != null && xa.Value.Trim() != "")
            {
                _InstanceScript.Append("this.icno" + id + "=new Image();this.icno" + id + ".src=this.sfu+'" + xa.Value +
                                       "';\r\n");
                xa = (XmlAttribute) xn.Attributes.GetNamedItem("icon");
                if (xa != null && xa.Value.Trim() != "")
                {
                    _InstanceScript.Append("this.icn" + id + "=new Image();this.icn" + id + ".src=this.sfu+'" +
                                           xa.Value + "';\r\n");
                }
            }
        }
    }
    // The node id list built in ProcessStructure is passed to the client as a quoted string.
    _InstanceScript.Append("this.nids='"+_NodeIDs+"';\r\n");
    if (CheckBoxes)
    {
        // The three checkbox states are preloaded only when checkboxes are shown.
        _InstanceScript.Append("this.ChkBx=new Image();this.ChkBx.src='" + GetImagePath("CheckBox.gif") + "';\r\n");
        _InstanceScript.Append("this.ChkBxChk=new Image();this.ChkBxChk.src='" + GetImagePath("CheckBoxChecked.gif") +
                               "';\r\n");
        _InstanceScript.Append("this.ChkBxChkSm=new Image();this.ChkBxChkSm.src='" +
                               GetImagePath("CheckBoxCheckedSemi.gif") + "';\r\n");
    }
    // The eight expand/collapse images use the names ProcessImages chose, so ProcessImages must
    // have run before this.
    _InstanceScript.Append("this.CllBtm=new Image();this.CllBtm.src='" + GetImagePath(_CollapseBottom, "CllBtm") +
                           "';\r\n");
    _InstanceScript.Append("this.CllMdl=new Image();this.CllMdl.src='" + GetImagePath(_CollapseMiddle, "CllMdl") +
                           "';\r\n");
    _InstanceScript.Append("this.CllSng=new Image();this.CllSng.src='" + GetImagePath(_CollapseSingle, "CllSng") +
                           "';\r\n");
    _InstanceScript.Append("this.CllTop=new Image();this.CllTop.src='" + GetImagePath(_CollapseTop, "CllTop") + "';\r\n");
    _InstanceScript.Append("this.ExpBtm=new Image();this.ExpBtm.src='" + GetImagePath(_ExpandBottom, "ExpBtm") + "';\r\n");
    _InstanceScript.Append("this.ExpMdl=new Image();this.ExpMdl.src='" + GetImagePath(_ExpandMiddle, "ExpMdl") + "';\r\n");
    _InstanceScript.Append("this.ExpSng=new Image();this.ExpSng.src='" + GetImagePath(_ExpandSingle, "ExpSng") + "';\r\n");
    _InstanceScript.Append("this.ExpTop=new Image();this.ExpTop.src='" + GetImagePath(_ExpandTop, "ExpTop") + "';\r\n");
}

/// <summary>
/// Recomputes the checked state of each ancestor of id from its children. A parent is checked when
/// at least one direct child appears in vs_CheckedNodes in either prefix form, and is unchecked
/// otherwise. The XML attribute and the list are both updated, then the walk repeats one level up.
/// For example, parent 5 with children 6 and 7 and the list ",i7," ends as ",i7,i5,".
/// </summary>
private void ChkGoUp(string id, int depth)
{
    string cid = "";
    string pid = "";
    int num = 0;
    XmlNode xn = Util.XmlGetNode(ref _XMLData,id);
    xn = xn.ParentNode;
    // The walk stops at the first parent not named item, such as the root element, and also after
    // 1000 levels.
    if (xn.Name == "item")
    {
        depth++;
        if (depth > 1000) { return; }
        pid = xn.Attributes.GetNamedItem("id").Value;
        if (xn.ChildNodes.Count > 0)
        {
            XmlNodeList lstn = xn.ChildNodes;
            for (int j = 0; j < lstn.Count; j++)
            {
                // Every child node is read as having an id attribute; the loop stops at the first
                // checked child, so num is only 0 or 1.
                cid = lstn[j].Attributes.GetNamedItem("id").Value;
                if (vs_CheckedNodes.IndexOf(",i" + cid + ",") > -1 || vs_CheckedNodes.IndexOf(",_i" + cid + ",") > -1)
                {
                    num++;
                    break;
                }
            }
            // Both prefix forms of the parent are removed before the outcome is applied, so the
            // list never holds the parent twice.
            vs_CheckedNodes = vs_CheckedNodes.Replace(",i" + pid + ",", ",");
            vs_CheckedNodes = vs_CheckedNodes.Replace(",_i" + pid + ",", ",");
            if (num == 0)
            {
                Util.XmlSetAttribute(ref _XMLData, pid, "checked", "false");
            }
            else
            {
                Util.XmlSetAttribute(ref _XMLData, pid, "checked", "true");
                vs_CheckedNodes += ("i" + pid + ",");
            }
        }
        
        ChkGoUp(pid, depth);
    }
}   

/// <summary>
/// Copies chk to every descendant of id, depth first. Each child's checked attribute is set to
/// "true" or "false", and its entries in both prefix forms are removed from the list; when chk is
/// true, the child is re-added as i plus its id. The depth counter stops recursion beyond 100000
/// levels.
/// </summary>
private void ChkGoDn(string id, int depth, bool chk)
{
    string cid = "";
    XmlNode xn = Util.XmlGetNode(ref _XMLData, id);
    if (xn.ChildNodes.Count > 0)
    {
        depth++;
        if (depth > 100000) { return; }
        XmlNodeList lstn = xn.ChildNodes;
        for (int j = 0; j < lstn.Count; j++)
        {
            cid = lstn[j].Attributes.GetNamedItem("id").Value;
            Util.XmlSetAttribute(ref _XMLData, cid, "checked", chk.ToString().ToLower());
            vs_CheckedNodes = vs_CheckedNodes.Replace(",i" + cid + ",", ",");
            vs_CheckedNodes = vs_CheckedNodes.Replace(",_i" + cid + ",", ",");
            if (chk)
            {
                vs_CheckedNodes += ("i" + cid + ",");
            }
            ChkGoDn(cid, depth, chk);
        }
    }
}

/// <summary>
/// Processes the input for the instance of the control and generates all HTML, CSS and JS data.
/// </summary>
public override void DataBind()
{
    // Binding stops when earlier steps in this request already recorded messages.
    if (myMessagesHeap.Count > 0)
    {
        return;
    }
    // Either StructureFileURL or DataSource is required; the ER:CM0162 message names both.
    if (DataSource == null)
    {
        myMessagesHeap.Add("ER:CM0162", null, @"StructureFileURL", @"DataSource");
        return;
    }
    InitInstanceIDs();
    if (myMessagesHeap.Count > 0)
    {
        return;
    }
    try
    {
        string xmlText = "";
        // A string counts as inline XML when it contains <TreeView, <site or <?xml anywhere;
        // otherwise it is a URL read with Util.GetTextFileFromURL. For example,
        // "~/Structures/TreeView.xml" contains none of these and is fetched.
        if (DataSource is String)
        {
            string source = "";
            source = (string) DataSource;
            source = source.Trim();
            if (source == "")
            {
                myMessagesHeap.Add("ER:CM015");
                return;
            }
            if (source.IndexOf("<TreeView")>-1 || source.IndexOf("<site")>-1 || source.IndexOf("<?xml")>-1)
            {
                xmlText = source;
            }
            else
            {
                try
                {
                    xmlText = Util.GetTextFileFromURL(source);
                }
                catch (Exception ex)
                {
                    // When StructureFileURL is set, a message naming that property is recorded
                    // before the fetch error.
                    if (StructureFileURL != "")
                    {
                        myMessagesHeap.Add("ER:CM0121", null, "StructureFileURL", null);
                    }
                    myMessagesHeap.Add("ER:CM0081", null, source, ex.Message);
                    return;
                }
            }
            try
            {
                // An existing document is reused and reloaded; with XmlResolver set to null,
                // LoadXml does not resolve external DTDs or entities.
                if (_XMLData == null) { _XMLData = new XmlDocument(); }
                _XMLData.XmlResolver = null;
                _XMLData.LoadXml(xmlText);
            }
            catch (Exception ex)
            {
                myMessagesHeap.Add("ER:CM027", null, ex.Message, null);
                return;
            }
        }
        else if (DataSource is XmlDocument)
        {
            // The caller's document object itself becomes _XMLData, so the later attribute changes
            // and appended settings elements are made in that same object.
            _XMLData = (XmlDocument)DataSource;
            xmlText = _XMLData.OuterXml;
            // An empty document is first given a base structure by Util.XmlInit; LoadXml then
            // reloads the document from its own serialized text.
            if (xmlText == "")
            {
                Util.XmlInit(ref _XMLData, _COMPONENT_SHORT_NAME);
                xmlText = _XMLData.OuterXml;
            }
            _XMLData.LoadXml(xmlText);
            if (!_XMLData.HasChildNodes)
            {
                myMessagesHeap.Add("ER:CM041");
                return;
            }
        }
        else if (DataSource is DataTable)
        {
            // Tables and views are loaded through _DataView and LoadStructureFromDB; a DataSet
            // uses only its first table, and a DataSet with no tables is rejected.
            _DataView = ((DataTable)DataSource).DefaultView;
            LoadStructureFromDB();
        }
        else if (DataSource is DataView)
        {
            _DataView = (DataView) DataSource;
            LoadStructureFromDB();
        }
        else if (DataSource is DataSet)
        {
            DataSet ds = (DataSet) DataSource;
            if (ds.Tables.Count == 0)
            {
                myMessagesHeap.Add("ER:CM041");
                return;
            }
            _DataView = ds.Tables[0].DefaultView;
            LoadStructureFromDB();
        }
        else { myMessagesHeap.Add("ER:CM041"); return; }

        // The structure is corrected and ids are added before LoadViewStateDefaults, which reads
        // the id attribute of every item.
        CorrectStructure(false);
        AddElementIDs("");
        if (!ShowStartingNode)
        {
            RemoveRootNode(_COMPONENT_SHORT_NAME);
        }
        // Defaults seed the lists from XML attributes on the first request; LoadViewState then
        // reads the posted hidden fields, passing the seeded values along.
        LoadViewStateDefaults();
        LoadViewState();
        if (myMessagesHeap.Count > 0)
        {
            return;
        }
        // Elements is created only after state is loaded; its non-null value tells OnLoad that
        // binding is done.
        _Elements = new TreeViewElementCollection(this);
        base.DataBind();
        // ProcessStructure also stores the hash that OnLoad compares against on later loads.
        ProcessStructure();
    }
    catch (Exception ex)
    {
        // The failure is recorded and also rethrown, with [[BR]] markers turned into spaces, so
        // direct callers get an exception while OnLoad, which swallows it, still finds the
        // message.
        myMessagesHeap.Add("ER:CM016", null, ex.Message, null);
        string message = myMessagesHeap.GetMessageText("ER:CM016", ex.Message);
        message = message.Replace("[[BR]]", " ");
        throw new Exception(message);
    }
}


    /// <summary>
    /// Transforms _XMLData into _HTMLData with the embedded parser stylesheet. First it sets the
    /// opened, selected and checked attributes of every element that has an id, from the state
    /// lists ("true" or empty). Then it appends one child element per setting under the root, each
    /// holding its value in a val attribute for the stylesheet. LODpart adds a LoadOnDemand
    /// element, and in callbacks NID is passed as AjaxNID. Failures are recorded as ER:UN026 or
    /// ER:UN028 and leave _HTMLData unchanged.
    /// </summary>
    private void GenerateHTML(bool LODpart, string NID)
    {
        try
        {
            // The stylesheet is a manifest resource; Util.Decrypt is applied to it with the CRC32
            // of the component name as key before it is parsed.
            string xsl = GetResource("SyleTo.WebControls." + _COMPONENT_NAME + ".Resources.Parser.xsl").Trim();
            xsl = Util.Decrypt(xsl, Util.GetCRC32(_COMPONENT_NAME));
            _DataParser = new XmlDocument();
            _DataParser.LoadXml(xsl);
        }
        catch (Exception ex)
        {
            myMessagesHeap.Add(@"ER:UN026", null, ex.Message, null);
            return;
        }
        try
        {
            string html = "";
            // Preset Opened and Seected nodes.
            XmlAttribute attr;
            // BodyContainer is the root element, and every settings element below becomes one of
            // its last children.
            XmlNode BodyContainer = _XMLData.DocumentElement;
            XmlElement xe;
            XmlNodeReader xnr = null;
            string elementId = "";
            string CurentAttributeValue = "";
            try
            {
                // An XmlNodeReader walks the elements in document order; the finally block closes
                // it even when setting an attribute throws.
                xnr = new XmlNodeReader(_XMLData);
                while (xnr.Read())
                {
                    if (xnr.NodeType == XmlNodeType.Element && xnr.Name != "")
                    {
                        elementId = xnr.GetAttribute("id");
                        if (elementId != null && elementId != "")
                        {
                            CurentAttributeValue = "";
                            if (vs_OpenedNodes.IndexOf("," + elementId + ",") > -1)
                            {
                                CurentAttributeValue = "true";
                            }
                            // All three attributes are written for every element with an id, using
                            // empty values when the id is not listed, so earlier values from the
                            // source XML or a previous pass are replaced.
                            Util.XmlSetAttribute(ref _XMLData, elementId, "opened", CurentAttributeValue);
                            CurentAttributeValue = "";
                            if (vs_SelectedNodes.IndexOf("," + elementId + ",") > -1)
                            {
                                CurentAttributeValue = "true";
                            }
                            Util.XmlSetAttribute(ref _XMLData, elementId, "selected", CurentAttributeValue);
                            CurentAttributeValue = "";
                            // A checked entry may carry either prefix, so both forms are looked
                            // up.
                            if (vs_CheckedNodes.IndexOf(",i" + elementId + ",") > -1 || vs_CheckedNodes.IndexOf(",_i" + elementId + ",") > -1)
                            {
                                CurentAttributeValue = "true";
                            }
                            Util.XmlSetAttribute(ref _XMLData, elementId, "checked", CurentAttributeValue);
                        }
                    }
                }
            }
            finally
            {
                if (xnr != null)
                {
                    xnr.Close(); xnr = null;
                }
            }
            // These elements are appended to the live document and remain in _XMLData after the
            // call.
            xe = _XMLData.CreateElement("InstanceID");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = _InstanceID;
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("ID");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = _InstanceUniqueID;
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("IDCRC");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = _InstanceUniqueIDCRC;
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("ApplicationPath");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = _ApplicationPath;
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("SkinFolderURL");
            attr = _XMLData.CreateAttribute("val");
            // An empty SkinFolder sends an empty URL; otherwise the full folder path in
            // _SkinFolderComplete is sent.
            if (SkinFolder == "")
            {
                attr.Value = "";
            }
            else
            {
                attr.Value = _SkinFolderComplete;
            }
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("AutoPostBackOnItemClick");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = AutoPostBackOnItemClick.ToString().ToLower();
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("ClientSideOnItemClick");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = ClientSideOnItemClick;
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            // Any position other than Static is rendered as absolute.
            string positionValue = "absolute";
            if (Position == PositionValues.Static)
            {
                positionValue = "static";
            }
            xe = _XMLData.CreateElement("Position");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = positionValue;
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("Left");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = PositionLeft.ToString();
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("Top");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = PositionTop.ToString();
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("zIndex");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = zIndex.ToString();
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("ShowLines");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = ShowLines.ToString().ToLower();
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("OpenCloseImgWidth");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = OpenCloseImgWidth.ToString().ToLower();
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("OpenCloseImgHeight");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = OpenCloseImgHeight.ToString().ToLower();
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("LineImgWidth");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = LineImgWidth.ToString().ToLower();
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("LineImgHeight");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = LineImgHeight.ToString().ToLower();
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("CSSClassesPrefix");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = CSSClassesPrefix;
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            // Checkbox, load-on-demand and AJAX elements are added only when their condition
            // holds, so otherwise the stylesheet finds them absent.
            if (CheckBoxes)
            {
                xe = _XMLData.CreateElement("ChkBx");
                attr = _XMLData.CreateAttribute("val");
                attr.Value = GetImagePath("CheckBox.gif", "ChkBx");
                xe.Attributes.Append(attr);
                BodyContainer.AppendChild(xe);
            }
            xe = _XMLData.CreateElement("CllBtm");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath(_CollapseBottom, "CllBtm");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("CllMdl");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath(_CollapseMiddle, "CllMdl");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("CllSng");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath(_CollapseSingle, "CllSng");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("CllTop");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath(_CollapseTop, "CllTop");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("ExpBtm");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath(_ExpandBottom, "ExpBtm");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("ExpMdl");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath(_ExpandMiddle, "ExpMdl");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("ExpSng");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath(_ExpandSingle, "ExpSng");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("ExpTop");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath(_ExpandTop, "ExpTop");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("LnBtm");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath("LineBottom.gif", "LnBtm");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("LnMdl");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath("LineMiddle.gif", "LnMdl");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("LnSng");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath("LineSingle.gif", "LnSng");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("LnTop");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath("LineTop.gif", "LnTop");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            xe = _XMLData.CreateElement("LnVrt");
            attr = _XMLData.CreateAttribute("val");
            attr.Value = GetImagePath("LineVertical.gif", "LnVrt");
            xe.Attributes.Append(attr);
            BodyContainer.AppendChild(xe);
            if (LODpart)
            {
                xe = _XMLData.CreateElement("LoadOnDemand");
                attr = _XMLData.CreateAttribute("val");
                attr.Value = LODpart.ToString().ToLower();
                xe.Attributes.Append(attr);
                BodyContainer.AppendChild(xe);
            }




            // Added only during RaiseCallbackEvent, which sets _AjaxRequest.
            if (this._AjaxRequest)    // AJAX starts
            {
                xe = _XMLData.CreateElement("AjaxRequest");
                attr = _XMLData.CreateAttribute("val");
                attr.Value = "true";
                xe.Attributes.Append(attr);
                BodyContainer.AppendChild(xe);
                xe = _XMLData.CreateElement("AjaxNID");
                attr = _XMLData.CreateAttribute("val");
                attr.Value = NID;
                xe.Attributes.Append(attr);
                BodyContainer.AppendChild(xe);
            }                         // AJAX ends

            if (CheckBoxes)
            {
                xe = _XMLData.CreateElement("CheckBoxes");
                attr = _XMLData.CreateAttribute("val");
                attr.Value = "true";
                xe.Attributes.Append(attr);
                BodyContainer.AppendChild(xe);
                xe = _XMLData.CreateElement("ChkBxWidth");
                attr = _XMLData.CreateAttribute("val");
                attr.Value = ChkBxWidth.ToString().ToLower();
                xe.Attributes.Append(attr);
                BodyContainer.AppendChild(xe);
                xe = _XMLData.CreateElement("ChkBxHeight");
                attr = _XMLData.CreateAttribute("val");
                attr.Value = ChkBxHeight.ToString().ToLower();
                xe.Attributes.Append(attr);
                BodyContainer.AppendChild(xe);
            }





            // The marker text that directly precedes a closing div is removed from the transform
            // output.
            html = Util.XMLplusXSLtoHTML(_XMLData, _DataParser);
            html = Regex.Replace(html, @"XX77AA99WW44UU77DD</div>", "</div>");
            _HTMLData = html;
        }
        catch (Exception ex)
        {
            myMessagesHeap.Add(@"ER:UN028", null, ex.Message, null);
            return;
        }
    }

    // ------------ Getting Checked items.
    /// <summary>
    /// Returns the checked items in an ArrayList.
    /// </summary>
    /// <returns>
    /// </returns>
    public ArrayList GetCheckedItems()
    {
        // Returns an empty list while messages are pending; otherwise every element whose Checked
        // is true, in collection order.
        ArrayList arr = new ArrayList();
        if (myMessagesHeap.Count > 0)
        {
            return arr;
        }
        TreeViewElement tve;
        for (int i = 0; i < Elements.Count; i++)
        {
            tve = Elements[i];
            if (tve.Checked)
            {
                arr.Add(tve);
            }
        }
        return arr;
    }

    // ------------ Getting Selected item.
    /// <summary>
    /// Returns the selected TreeViewElement object.
    /// </summary>
    /// <returns>
    /// </returns>
    public TreeViewElement GetSelectedItem()
    {
        // Returns the first element whose selected flag is set, or null when none is; unlike
        // GetCheckedItems, it does not check for pending messages.
        TreeViewElement tve = null;
        for (int i = 0; i < Elements.Count; i++)
        {
            if (Elements[i].selected == true)
            {
                tve = Elements[i];
                break;
            }
        }
        return tve;
    }


/// <summary>
/// Builds a one-row table for a separator at the given level. It adds one indent cell per level,
/// walking from the separator up through its ancestors and prepending each cell, so the outermost
/// level ends up leftmost. A final cell follows, sized by the separator's width attribute. An
/// indent cell gets the vertical line background when the node at that level continues below: under
/// an item, when it has a next sibling item; at top level, when it has items both before and after.
/// Level 2 gives two indent cells plus the final one.
/// </summary>
private string GetSeparatorHTML(XmlNode currentNode, int Level)
{
    string html = "";
    // Placeholder tokens inside these templates (width and background image) are left as they are
    // here. ProcessSeparators replaces them with the line width and the vertical line image.
    string bgOn = @"<td style=""width:N5DGF45UGNDB56FSJFVHpx;height:1px;background-image:url(WED738FGW347gSAeFS009873);background-repeat:repeat-y;""><table border=""0"" cellpadding=""0"" cellspacing=""0""><tr><td style=""width:1px;height:1px;"" /></tr></table></td>";
    string bgOff = @"<td style=""width:N5DGF45UGNDB56FSJFVHpx;height:1px;""><table border=""0"" cellpadding=""0"" cellspacing=""0""><tr><td style=""width:1px;height:1px;"" /></tr></table></td>";
    XmlNode xn = currentNode;
    for (int i = 0; i < Level; i++)
    {
        bool hasParentItem = Util.XmlHasParentItem(xn);
        bool hasPreviousItem = Util.XmlHasSiblingItem(xn, false);
        bool hasNextItem = Util.XmlHasSiblingItem(xn, true);
        if (hasParentItem)       // not S
        {
            if (hasNextItem)   // S,1
            {
                html = bgOn + html;
            }
            else // S,0
            {
                html = bgOff + html;
            }
        }
        else // S
        {
            if (hasPreviousItem && hasNextItem) // S,1
            {
                html = bgOn + html;
            }
            else // S,0
            {
                html = bgOff + html;
            }
        }
        xn = xn.ParentNode;
    }
    // last cell
    string widthStyle = "";
    // The width attribute is optional; when it is absent or empty, the final cell is styled only
    // by its CSS class.
    XmlAttribute attrW = (XmlAttribute) currentNode.Attributes.GetNamedItem("width");
    if (attrW != null)
    {
        widthStyle = attrW.Value;
    }
    if (widthStyle != "")
    {
        widthStyle = @" style=""width:" + widthStyle + @"px;""";
    }
    html += (@"<td class=""" + CSSClassesPrefix + @"SeparatorTD""" + widthStyle + @"><table border=""0"" cellpadding=""0"" cellspacing=""0""><tr><td style=""width:1px;height:1px;"" /></tr></table></td>");

    html = @"<table border=""0"" cellspacing=""0"" cellpadding=""0""><tr>"+html;
    html+= "</tr></table>";
    return html;
}

/// <summary>
/// Reads the four hidden fields written in OnPreRender back into the state lists, passing each
/// current value along as the default. Any exception is recorded as ER:UN027.
/// </summary>
private void LoadViewState()
{
    try
    {
        LoadViewStateVariable(out vs_OpenedNodes, "on_", vs_OpenedNodes);
        LoadViewStateVariable(out vs_Scroll, "sb_", vs_Scroll);
        LoadViewStateVariable(out vs_SelectedNodes, "sn_", vs_SelectedNodes);
        LoadViewStateVariable(out vs_CheckedNodes, "cn_", vs_CheckedNodes);
    }
    catch (Exception ex)
    {
        myMessagesHeap.Add("ER:UN027", null, ex.Message, null);
        return;
    }
}

/// <summary>
/// Runs only on the first request and seeds the lists from the item attributes opened, selected and
/// Checked when they equal "true", ignoring case and spaces. Each id is removed before it is
/// appended, so ",4," with id 4 stays ",4,". Checked ids are stored with the i prefix.
/// </summary>
private void LoadViewStateDefaults()
{
    if (_XMLData == null) { return; } 
    if (BasePage.IsPostBack == true) { return; }
    XmlNode xn = null;
    XmlAttribute xa = null;
    XmlNodeList nl = _XMLData.GetElementsByTagName("*");
    for (int i = 0; i < nl.Count; i++)
    {
        xn = nl[i];
        if (xn.NodeType == XmlNodeType.Element && xn.Name == "item")
        {
            string id = xn.Attributes.GetNamedItem("id").Value;
            xa = (XmlAttribute) xn.Attributes.GetNamedItem("opened");
            if (xa != null && xa.Value.ToLower().Trim() =="true" )
            {
                vs_OpenedNodes = vs_OpenedNodes.Replace("," + id + ",", ",");
                vs_OpenedNodes += (id + ",");
            }
            xa = (XmlAttribute) xn.Attributes.GetNamedItem("selected");
            if (xa != null && xa.Value.ToLower().Trim() == "true")
            {
                vs_SelectedNodes = vs_SelectedNodes.Replace("," + id + ",", ",");
                vs_SelectedNodes += (id + ",");
            }
            xa = (XmlAttribute)xn.Attributes.GetNamedItem("Checked");
            if (xa != null && xa.Value.ToLower().Trim() == "true")
            {
                vs_CheckedNodes = vs_CheckedNodes.Replace(",i" + id + ",", ",");
                vs_CheckedNodes += ("i" + id + ",");
            }
        }
    }
}

/// <summary>
/// Chooses the expand/collapse image names and measures them. By default there is one file per
/// position; if the skin folder contains Expand.gif, Collapse.gif and Expand.gif serve every
/// position. The chosen middle expand image sets OpenCloseImgWidth and OpenCloseImgHeight, and
/// LineMiddle.gif and CheckBox.gif are measured only when lines or checkboxes are on.
/// </summary>
private void ProcessImages()
{
    _CollapseBottom = "CollapseBottom.gif";
    _CollapseMiddle = "CollapseMiddle.gif";
    _CollapseSingle = "CollapseSingle.gif";
    _CollapseTop = "CollapseTop.gif";
    _ExpandBottom = "ExpandBottom.gif";
    _ExpandMiddle = "ExpandMiddle.gif";
    _ExpandSingle = "ExpandSingle.gif";
    _ExpandTop = "ExpandTop.gif";
    if (SkinFolder != "")
    {
        string imageFile = "";
        try
        {
            imageFile = "Expand.gif";
            bool expandImageExists = false;
            try
            {
                // A failed existence check counts as the file being missing.
                expandImageExists = Util.IsFileExists(_SkinFolderComplete + imageFile);
            }
            catch
            {
            }
            if (expandImageExists)
            {
                _CollapseBottom = "Collapse.gif";
                _CollapseMiddle = "Collapse.gif";
                _CollapseSingle = "Collapse.gif";
                _CollapseTop = "Collapse.gif";
                _ExpandBottom = "Expand.gif";
                _ExpandMiddle = "Expand.gif";
                _ExpandSingle = "Expand.gif";
                _ExpandTop = "Expand.gif";
            }
            imageFile = _ExpandMiddle;
            Util.GetImageSize(_SkinFolderComplete + imageFile, out OpenCloseImgWidth, out OpenCloseImgHeight);
            if (ShowLines)
            {
                imageFile = "LineMiddle.gif";
                Util.GetImageSize(_SkinFolderComplete + imageFile, out LineImgWidth, out LineImgHeight);
            }
            if (CheckBoxes)
            {
                imageFile = "CheckBox.gif";
                Util.GetImageSize(_SkinFolderComplete + imageFile, out ChkBxWidth, out ChkBxHeight);
            }
        }
        catch (Exception ex)
        {
            // A failed size read records two messages: one naming the SkinFolder property and one
            // with the file path and the error.
            myMessagesHeap.Add("ER:CM0121", null, "SkinFolder", null);
            myMessagesHeap.Add("ER:CM0082", null, SkinFolder + imageFile, ex.Message);
        }
    }
    // Without lines, line cells take the expand/collapse image size; for example, an 18 by 18
    // expand image gives 18 by 18 line cells.
    if (ShowLines == false) {
        LineImgWidth = OpenCloseImgWidth;
        LineImgHeight = OpenCloseImgHeight;
    }
}

/// <summary>
/// Walks the tree recursively and gives every separator element an HTMLcode attribute with its
/// indent markup; the level starts at 1 for the root's children and grows by one per nesting step.
/// </summary>
private void ProcessSeparators(XmlNodeList nodeList, int Level)
{
    XmlAttribute xa = null;
    foreach (XmlNode xn in nodeList)
    {
        if (xn.NodeType == XmlNodeType.Element)
        {
            if (xn.Name == "separator")
            {
                xa = _XMLData.CreateAttribute("HTMLcode");
                // The width placeholder becomes LineImgWidth, so 18 gives width:18px. The image
                // placeholder becomes the vertical line image when ShowLines is on, and empty
                // otherwise.
                xa.Value = GetSeparatorHTML(xn, Level).Replace("N5DGF45UGNDB56FSJFVH", LineImgWidth.ToString()).Replace("WED738FGW347gSAeFS009873", ShowLines ? GetImagePath("LineVertical.gif", "LnVrt") : "");
                xn.Attributes.Append(xa);
            }
            if (xn.HasChildNodes)
            {
                ProcessSeparators(xn.ChildNodes, Level + 1);
            }
        }
    }
}

/// <summary>
/// For every Item element with a non-blank template, the title is replaced by the template's
/// rendered output; a failing template records ER:CM046, and the loop continues with the next
/// element.
/// </summary>
private void ProcessTemplates()
{
    for (int i = 0; i < Elements.Count; i++)
    {
        TreeViewElement tve = Elements[i];
        if (tve.Type == SyleToElement.Types.Item)
        {
            string template = tve.Template.Trim();
            if (template != "")
            {
                try
                {
                    tve.title = GetTemplateFinalCode(template, ID, tve.id, tve.title, "TreeViewItem", tve);
                }
                catch (Exception ex)
                {
                    myMessagesHeap.Add("ER:CM046", null, template, ex.Message);
                }
            }

        }
    }
}

/// <summary>
/// Validates and prepares the loaded structure, stopping at the first step that records a message.
/// Ids are checked for duplicates and special characters first. SetAutoProperties runs before
/// ProcessImages because ProcessImages reads ShowLines, and ProcessSeparators then uses the line
/// width that ProcessImages set. The final CRC32 of the XML lets OnLoad skip this work when nothing
/// changed.
/// </summary>
private void ProcessStructure()
{
    try
    {
        Util.XmlCheckDuplicatedIDs(ref _XMLData);
    }
    catch (Exception ex)
    {
        myMessagesHeap.Add("ER:CM043", null, ex.Message, null);
        return;
    }
    CheckIDsSpecSymbols();
    if (myMessagesHeap.Count > 0)
    {
        return;
    }
    ProcessSkinFolder();
    SetImageSizes();
    if (myMessagesHeap.Count > 0)
    {
        return;
    }
    // _NodeIDs is sent to the client by AddInstanceJavaScript and used in OnPreRender to prune
    // stale checked entries.
    _NodeIDs = GetIDsXML();
    SetAutoProperties();
    ProcessImages();
    if (myMessagesHeap.Count > 0)
    {
        return;
    }
    ProcessSeparators(_XMLData.DocumentElement.ChildNodes, 1);
    ProcessTemplates();
    if (myMessagesHeap.Count > 0)
    {
        return;
    }
    _XMLDataHash = Util.GetCRC32(_XMLData.OuterXml);
}

/// <summary>
/// Takes an item's new checked state and updates its ancestors and descendants, both in the XML
/// attributes and in vs_CheckedNodes.
/// </summary>
internal void RecheckItems(string ItemID, bool Checked)
{
    // Runs upward first and then downward. The upward pass reads the children's entries in the
    // checked list, which already holds this item's new state.
    ChkGoUp(ItemID,0);
    // Every descendant receives the same state as the item.
    ChkGoDn(ItemID,0,Checked);
}

    /// <summary>
    /// Process all properties marked "Auto".
    /// </summary>
private void SetAutoProperties()
{
    // Runs only while ShowLines was never assigned. Without a skin, lines are shown; with a skin,
    // they are shown only if LineMiddle.gif exists there, and a failed check counts as missing. It
    // writes _ShowLines directly, so ShowLinesSetAuto stays true.
    if (ShowLinesSetAuto)
    {
        _ShowLines = false;
        if (SkinFolder == "") { _ShowLines = true; return; }
        bool lineImageExists = false;
        try
        {
            lineImageExists = Util.IsFileExists(_SkinFolderComplete + "LineMiddle.gif");
        }
        catch
        {
        }
        if (lineImageExists)
        {
            _ShowLines = true;
        }
    }
}


    }
}
