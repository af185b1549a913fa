/*
 * Server-side ASP.NET control that turns an XML menu structure into HTML, CSS and client script
 * for a drop-down menu. DataBind loads the structure from a string (inline XML or a URL), an
 * XmlDocument or ADO.NET table data, normalises it, builds the Elements collection and calls
 * ProcessStructure. ProcessStructure runs the ID checks, role filtering, image sizing and
 * templates, then stores a CRC32 hash of the XML, so OnLoad reprocesses only when the XML has
 * changed. OnPreRender assembles _OutputCode from the stylesheet, a hidden selected-item field,
 * the XSL-transformed markup and per-instance script; in builder mode it builds one script
 * function instead. Postbacks raise OnItemClick for the clicked item, and callbacks with the
 * GetSubM command return one submenu level for load-on-demand menus. Errors collect in
 * myMessagesHeap, and most steps stop as soon as it is non-empty.
 */
using System;
using System.Data;
using System.Web.UI;
using System.ComponentModel;
using System.Xml;
using System.Drawing;
using System.Drawing.Design;
using System.Web.UI.Design;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;

namespace SyleTo.WebControls
{
    /// <summary>
    /// Most public properties only store a value. It takes effect in OnPreRender, when
    /// AddInstanceJavaScript copies it into the per-instance client script or GenerateHTML writes
    /// it into the XML that the XSL parser turns into markup.
    /// </summary>
    [Browsable(true)]
    [ToolboxData("<{0}:SyleToMenu runat=server></{0}:SyleToMenu>")]
    [ToolboxBitmap(typeof(SyleToMenu), "SyleToMenu.ico")]
    [Description("Displays a menu in an ASP.NET Web page.")]
    public class SyleToMenu : SyleToControl, IPostBackEventHandler, ICallbackEventHandler
    {
        #region Enums

        /// <summary>
        /// AddInstanceJavaScript maps this to the client flag o (1 for Horizontal, 2 for Vertical).
        /// Orientation also decides whether the down or up arrow is emitted and whether
        /// StyleVertical.CSS is tried as the stylesheet.
        /// </summary>
        public enum OrientationValues
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// Mapped to the client flag ed: 1 for LeftToRight, 2 for RightToLeft.
        /// </summary>
        public enum ExpandDirectionHorizontalValues
        {
            LeftToRight,
            RightToLeft
        }

        /// <summary>
        /// Only used for horizontal menus. It picks the down or up arrow image, and Upwards also
        /// emits edv=1.
        /// </summary>
        public enum ExpandDirectionVerticalValues
        {
            Downwards,
            Upwards
        }

        /// <summary>
        /// Mapped to the client string smo: '1' for OnMouseOver, '2' for OnMouseClick.
        /// </summary>
        public enum SubMenusOpenValues
        {
            OnMouseOver,
            OnMouseClick
        }

        /// <summary>
        /// Mapped to the client string smc: '1' for Auto, '2' for OnMouseClick.
        /// </summary>
        public enum SubMenusCloseValues
        {
            Auto,
            OnMouseClick
        }

        #endregion

        #region Defaults

        // Behavior
        private const bool def_AutoPostBackOnItemClick = false;
        private const bool def_BuilderMode = false;
        private const ExpandDirectionHorizontalValues def_ExpandDirectionHorizontal = ExpandDirectionHorizontalValues.LeftToRight;
        private const ExpandDirectionVerticalValues def_ExpandDirectionVertical = ExpandDirectionVerticalValues.Downwards;
        private const bool def_FadeEffect = true;
        private const bool def_HighlightPath = false;
        private const bool def_LoadOnDemand = false;
        private const OrientationValues def_Orientation = OrientationValues.Horizontal;
        /// <summary>
        /// The overlap and height defaults are kept as text because the DefaultValue attributes
        /// build a Unit from a string. The field initialisers parse the same text to an int, which
        /// converts implicitly to a pixel Unit, so "-1" becomes -1px.
        /// </summary>
        private const string def_OverlapHorizontal = "-1";
        private const string def_OverlapVertical = "-1";
        private const bool def_SaveScrollPosition = true;
        private const bool def_SEOEnabled = false;
        private const bool def_ShowStartingNode = true;
        private const string def_StructureFileURL = "";
        /// <summary>
        /// Equal to the upper clamp of the SubMenusHeight setter, so the default is already the
        /// largest height the setter accepts.
        /// </summary>
        private const string def_SubMenusHeight = "10000";
        private const SubMenusOpenValues def_SubMenusOpen = SubMenusOpenValues.OnMouseOver;
        private const SubMenusCloseValues def_SubMenusClose = SubMenusCloseValues.Auto;
        private const bool def_SubmenusHideOnItemClick = false;

        // Security
        private const string def_Roles = "*";

        #endregion

        #region Private properties

        // Arrows
        private bool ArrowRight = true;
        /// <summary>
        /// Arrow availability flags. When SkinFolder is set, ProcessImages overwrites all six from
        /// the files that exist in the complete skin folder. Otherwise the plain arrows stay
        /// enabled and the Active variants stay disabled, and both GenerateHTML and
        /// AddInstanceJavaScript read these flags.
        /// </summary>
        private bool ArrowDown = true;
        private bool ArrowUp = true;
        private bool ArrowRightActive = false;
        private bool ArrowDownActive = false;
        private bool ArrowUpActive = false;
        /// <summary>
        /// Fallback arrow sizes in pixels, written as the img width and height in GenerateHTML.
        /// ProcessImages replaces them with measured sizes: the left/right pair comes from the
        /// right arrow and the up/down pair from the first existing down or up arrow.
        /// </summary>
        private int ArrowLeftRightWidth = 12;
        private int ArrowLeftRightHeight = 9;
        private int ArrowUpDownWidth = 13;
        private int ArrowUpDownHeight = 10;

        #endregion

        #region Properties

        // Behavior
        private bool _AutoPostBackOnItemClick = def_AutoPostBackOnItemClick;
        private bool _BuilderMode = def_BuilderMode;
        private string _ClientSideOnItemClick = "";
        private ExpandDirectionHorizontalValues _ExpandDirectionHorizontal = def_ExpandDirectionHorizontal;
        private ExpandDirectionVerticalValues _ExpandDirectionVertical = def_ExpandDirectionVertical;
        private int _ExpandDelay = 250;
        private int _ExpandDelayHorizontal = 20;
        private bool _FadeEffect = def_FadeEffect;
        private byte _FadeSpeed = 5;
        private bool _HighlightPath = def_HighlightPath;
        /// <summary>
        /// Stays null until DataBind completes. OnLoad uses this null to decide whether binding
        /// still has to run, and RaisePostBackEvent, ProcessTemplates and ProcessUserRoles all read
        /// the collection.
        /// </summary>
        private MenuElementCollection _Elements = null;
        private bool _LoadOnDemand = def_LoadOnDemand;
        private string _LoadingText = "Loading...";
        private OrientationValues _Orientation = def_Orientation;
        /// <summary>
        /// Only the numeric Value of these Units reaches the client (as ho and vo), so the unit
        /// type set by a user is not sent.
        /// </summary>
        private Unit _OverlapHorizontal = int.Parse(def_OverlapHorizontal);
        private Unit _OverlapVertical = int.Parse(def_OverlapVertical);
        private bool _SaveScrollPosition = def_SaveScrollPosition;
        private bool _SEOEnabled = def_SEOEnabled;
        private bool _ShowStartingNode = def_ShowStartingNode;
        private string _StructureFileURL = def_StructureFileURL;
        private Unit _SubMenusHeight = int.Parse(def_SubMenusHeight);
        private SubMenusOpenValues _SubMenusOpen = def_SubMenusOpen;
        private SubMenusCloseValues _SubMenusClose = def_SubMenusClose;
        private bool _SubmenusHideOnItemClick = def_SubmenusHideOnItemClick;

        // Security
        private string _Roles = def_Roles;

        #endregion


        #region Constructors

        /// <summary>
        /// Derives the component names that later build resource names. _COMPONENT_NAME is the
        /// runtime type name, the short name is that text with _COMPANY_NAME removed, and
        /// OnPreRender and GenerateHTML use both in resource paths such as
        /// "….&lt;name&gt;.Resources.&lt;short&gt;.js" and "….&lt;name&gt;.Resources.Parser.xsl".
        /// _SMALL_PREFIX is fixed to "mn". A failure here is recorded in myMessagesHeap rather than
        /// thrown, and it makes later lifecycle steps stop early.
        /// </summary>
        public SyleToMenu()
        {
            try
            {
                //.. ___COMPONENT_NAME
                _COMPONENT_NAME = this.GetType().Name;
                //.. ___COMPONENT_SHORT_NAME
                _COMPONENT_SHORT_NAME = _COMPONENT_NAME.Replace(_COMPANY_NAME, "");
                //.. ___COMPONENT_FULL_NAME
                _COMPONENT_FULL_NAME = "SyleTo " + _COMPONENT_SHORT_NAME;
                //.. ___SMALL_PREFIX
                _SMALL_PREFIX = "mn";

            }
            catch (Exception Ex)
            {
                myMessagesHeap.Add("ER:UN001", Ex.Message);
            }
        }

        #endregion


        #region Public properties


        #region Behavior

        /// <summary>
        /// GenerateHTML passes this to the XSL as lowercase "true" or "false". The generated markup
        /// then decides whether a click posts back; such a postback reaches RaisePostBackEvent and
        /// OnItemClick.
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue(def_AutoPostBackOnItemClick)]
        [Description("Specifies whether the control causes a postback to the server when an item is clicked.")]
        public bool AutoPostBackOnItemClick
        {
            get
            {
                return _AutoPostBackOnItemClick;
            }
            set
            {

                _AutoPostBackOnItemClick = value;
            }
        }

        /// <summary>
        /// When true, OnPreRender embeds the common and menu script resources inline and replaces
        /// the normal output with a single script block that defines
        /// PutMenu_&lt;InstanceID&gt;(Path, Dest). Arrow images and skin-folder paths in the CSS
        /// are then built from the client-side Path argument instead of server paths.
        /// </summary>
        [DefaultValue(def_BuilderMode)]
        [Description("Turns the Menu into non-standard control. For service purposes only.")]
        public bool BuilderMode
        {
            get
            {
                return _BuilderMode;
            }
            set
            {
                _BuilderMode = value;
            }
        }

        /// <summary>
        /// Stored trimmed. AddInstanceJavaScript emits a non-empty value as the ClClk string with
        /// single quotes escaped, and GenerateHTML passes the same text to the XSL.
        /// </summary>
        [Category("SyleTo Control (Events)")]
        [DefaultValue("")]
        [Description("Specifies the client-side code to be launched when an item is clicked.")]
        public string ClientSideOnItemClick
        {
            get
            {
                return _ClientSideOnItemClick;
            }
            set
            {
                _ClientSideOnItemClick = value.Trim();
            }
        }

        /// <summary>
        /// Clamped to 20–10000 ms, so 5 is stored as 20 and 25000 as 10000. It is emitted as ocDt
        /// for both orientations.
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue(250)]
        [Description("Specifies a delay in milliseconds before a submenu expands.")]
        public int ExpandDelay
        {
            get
            {
                return _ExpandDelay;
            }
            set
            {
                int Delay = value;
                if (Delay < 20)
                {
                    Delay = 20;
                }
                if (Delay > 10000)
                {
                    Delay = 10000;
                }
                _ExpandDelay = Delay;
            }
        }

        /// <summary>
        /// Same 20–10000 ms clamp as ExpandDelay, but AddInstanceJavaScript emits it as ocDth only
        /// when Orientation is Horizontal.
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue(20)]
        [Description("Specifies a delay in milliseconds for submenus of main menu in horizontal orientation.")]
        public int ExpandDelayHorizontal
        {
            get
            {
                return _ExpandDelayHorizontal;
            }
            set
            {
                int Delay = value;
                if (Delay < 20)
                {
                    Delay = 20;
                }
                if (Delay > 10000)
                {
                    Delay = 10000;
                }
                _ExpandDelayHorizontal = Delay;
            }
        }

        /// <summary>
        /// Emitted as ed=1 or ed=2 in the instance script.
        /// </summary>
        [Category("SyleTo Control (Layout)")]
        [DefaultValue(def_ExpandDirectionHorizontal)]
        [Description("The horizontal direction to which submenus expand.")]
        public ExpandDirectionHorizontalValues ExpandDirectionHorizontal
        {
            get
            {
                return _ExpandDirectionHorizontal;
            }
            set
            {
                _ExpandDirectionHorizontal = value;
            }
        }

        /// <summary>
        /// For a horizontal menu, Downwards selects the down arrow; Upwards selects the up arrow
        /// and adds edv=1. Vertical menus ignore this value.
        /// </summary>
        [Category("SyleTo Control (Layout)")]
        [DefaultValue(def_ExpandDirectionVertical)]
        [Description("The vertical direction to which submenus expand. It is applied to horizontal menu only.")]
        public ExpandDirectionVerticalValues ExpandDirectionVertical
        {
            get
            {
                return _ExpandDirectionVertical;
            }
            set
            {
                _ExpandDirectionVertical = value;
            }
        }

        /// <summary>
        /// Emitted as TrEff with the lowercase JavaScript literal true or false.
        /// </summary>
        [Category("SyleTo Control (Effects)")]
        [DefaultValue(def_FadeEffect)]
        [Description("Specifies whether the control displays the submenus with animated Fade effect.")]
        public bool FadeEffect
        {
            get
            {
                return _FadeEffect;
            }
            set
            {
                _FadeEffect = value;
            }
        }

        /// <summary>
        /// Being a byte, the value cannot go below 0, and anything from 51 to 255 is cut to 50, so
        /// the stored speed always lies in 0–50. It is emitted as TrSpd.
        /// </summary>
        [Category("SyleTo Control (Effects)")]
        [DefaultValue(5)]
        [Description("Specifies the speed of Fade Effect. Range: 0-50.")]
        public byte FadeSpeed
        {
            get
            {
                return _FadeSpeed;
            }
            set
            {
                _FadeSpeed = value;
                if (_FadeSpeed > 50)
                {
                    _FadeSpeed = 50;
                }
            }
        }

        /// <summary>
        /// Emitted as hpth in quotes, so the client receives the string 'true' or 'false' rather
        /// than a boolean.
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue(def_HighlightPath)]
        [Description("Specifies whether the control highlights the selected item as well as the whole navigation path.")]
        public bool HighlightPath
        {
            get
            {
                return _HighlightPath;
            }
            set
            {
                _HighlightPath = value;
            }
        }

        /// <summary>
        /// Read-only and null until DataBind builds it from the final structure. ProcessUserRoles
        /// removes entries from it, ProcessTemplates rewrites item titles in it, and
        /// RaisePostBackEvent indexes it by the posted item ID.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MenuElementCollection Elements
        {
            get
            {
                return _Elements;
            }
        }


        /// <summary>
        /// Stored trimmed and emitted as ldtx with single quotes escaped, so an apostrophe cannot
        /// end the client string.
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue("Loading...")]
        [Description("Specifies the text displayed in the tooltip while loading load-on-demand content.")]
        public string LoadingText
        {
            get
            {
                return _LoadingText;
            }
            set
            {
                _LoadingText = value.Trim();
            }
        }

        /// <summary>
        /// When true, AddInstanceJavaScript adds lod=true and ascmc=0, OnPreRender calls
        /// RegisterDoCallback, and the XSL receives "true". Submenu levels are then served through
        /// RaiseCallbackEvent with the GetSubM command.
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue(def_LoadOnDemand)]
        [Description("Specifies whether submenu will be loaded on demand.")]
        public bool LoadOnDemand
        {
            get
            {
                return _LoadOnDemand;
            }
            set
            {
                _LoadOnDemand = value;
            }
        }

        /// <summary>
        /// Drives the o flag, whether ocDth and the down or up arrow are emitted, the
        /// StyleVertical.CSS choice, and the Orientation text written into the XSL input.
        /// </summary>
        [Category("SyleTo Control (Layout)")]
        [DefaultValue(def_Orientation)]
        [Description("Menu Orientation.")]
        public OrientationValues Orientation
        {
            get
            {
                return _Orientation;
            }
            set
            {
                _Orientation = value;
            }
        }

        /// <summary>
        /// Only the number is sent (as ho); for example, "3px" and "3pt" both reach the client as
        /// 3.
        /// </summary>
        [Category("SyleTo Control (Layout)")]
        [DefaultValue(typeof(System.Web.UI.WebControls.Unit), def_OverlapHorizontal)]
        [Description("The amount of horizontal overlap in pixels a submenu will have over its parent item.\r\nExample:\r\n0px")]
        public System.Web.UI.WebControls.Unit OverlapHorizontal
        {
            get
            {
                return _OverlapHorizontal;
            }
            set
            {
                _OverlapHorizontal = value;
            }
        }

        /// <summary>
        /// Only the number is sent, as vo.
        /// </summary>
        [Category("SyleTo Control (Layout)")]
        [DefaultValue(typeof(System.Web.UI.WebControls.Unit), def_OverlapVertical)]
        [Description("The amount of vertical overlap in pixels a submenu will have over its parent first level horizontal menu.\r\nExample:\r\n5px")]
        public System.Web.UI.WebControls.Unit OverlapVertical
        {
            get
            {
                return _OverlapVertical;
            }
            set
            {
                _OverlapVertical = value;
            }
        }

        /// <summary>
        /// Only the false case is emitted, as svsp='f'; leaving it true adds nothing to the script.
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue(def_SaveScrollPosition)]
        [Description("Specifies whether the menu keeps the scroll position for submenus.")]
        public bool SaveScrollPosition
        {
            get
            {
                return _SaveScrollPosition;
            }
            set
            {
                _SaveScrollPosition = value;
            }
        }

        /// <summary>
        /// When true, OnPreRender calls AddSEOLinks before GenerateHTML, so that output precedes
        /// the menu markup.
        /// </summary>
        [Category("SyleTo Control (Other)")]
        [DefaultValue(def_SEOEnabled)]
        [Description("Indicates whether the control renders an additional NOSCRIPT section with links let all search engines index the website properly.")]
        public bool SEOEnabled
        {
            get
            {
                return _SEOEnabled;
            }
            set
            {
                _SEOEnabled = value;
            }
        }

        /// <summary>
        /// When false, DataBind calls RemoveRootNode after normalising the structure, before view
        /// state and Elements are built.
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue(def_ShowStartingNode)]
        [Description("Indicates whether the menu renders the starting node.")]
        public bool ShowStartingNode
        {
            get
            {
                return _ShowStartingNode;
            }
            set
            {
                _ShowStartingNode = value;
            }
        }

        /// <summary>
        /// Setting this also sets DataSource. A later DataBind then treats the trimmed text as
        /// inline XML if it contains "&lt;Menu", "&lt;site" or "&lt;?xml", and otherwise as a URL
        /// to fetch. A failed fetch records an extra error that names this property whenever it is
        /// non-empty.
        /// </summary>
        [Category("SyleTo Control (Data)")]
        [Editor(typeof(System.Web.UI.Design.XmlUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue(def_StructureFileURL)]
        [Description("Specifies the URL to the structure file.\r\nExamples:\r\n" +
            "~/Structures/Menu.xml (absolute path)" +
            "\r\n./Structures/Menu.xml (relative path)" +
            "\r\nhttp://localhost/WebSite1/Structures/Menu.xml (full path)\r\n")]
        public string StructureFileURL
        {
            get
            {
                return _StructureFileURL;
            }
            set
            {
                _StructureFileURL = value.Trim();
                DataSource = _StructureFileURL;
            }
        }


        /// <summary>
        /// Only the numeric part is kept. The value is parsed as an integer, clamped to 100–10000
        /// and stored as a pixel Unit, so 50 becomes 100px and 20000 becomes 10000px. The script
        /// gets SMH as the Unit text such as '100px', and the XSL gets only the number.
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue(typeof(System.Web.UI.WebControls.Unit), def_SubMenusHeight)]
        [Description("Specifies the maximum height for submenus (100-10000 pixels). " +
            "A submenu automatically becomes scrollable if its height less than the real " +
            "height of its contents. The default value (10000) disables the scrolling feature.")]
        public System.Web.UI.WebControls.Unit SubMenusHeight
        {
            get
            {
                return _SubMenusHeight;
            }
            set
            {
                int MaxHeight;
                MaxHeight = int.Parse(value.Value.ToString());
                if (MaxHeight > 10000)
                {
                    MaxHeight = 10000;
                }
                if (MaxHeight < 100)
                {
                    MaxHeight = 100;
                }
                _SubMenusHeight = MaxHeight;
            }
        }

        /// <summary>
        /// Emitted as smo '1' or '2'.
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue(def_SubMenusOpen)]
        [Description("Indicates whether the submenus are opened by mouse click or automatically.")]
        public SubMenusOpenValues SubMenusOpen
        {
            get
            {
                return _SubMenusOpen;
            }
            set
            {
                _SubMenusOpen = value;
            }
        }

        /// <summary>
        /// Emitted as smc '1' or '2'.
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue(def_SubMenusClose)]
        [Description("Indicates whether all of the submenus are closed by mouse click or automatically.")]
        public SubMenusCloseValues SubMenusClose
        {
            get
            {
                return _SubMenusClose;
            }
            set
            {
                _SubMenusClose = value;
            }
        }

        /// <summary>
        /// Only the true case is emitted, as SbmAtHd=true.
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue(def_SubmenusHideOnItemClick)]
        [Description("Indicates whether the submenus should automatically close when an Item is clicked.")]
        public bool SubmenusHideOnItemClick
        {
            get
            {
                return _SubmenusHideOnItemClick;
            }
            set
            {
                _SubmenusHideOnItemClick = value;
            }
        }

        #endregion

        #region Security

        /// <summary>
        /// ProcessStructure filters items only when this is not exactly "*". ProcessUserRoles also
        /// returns without filtering if any character of the list is "*".
        /// </summary>
        [Category("SyleTo Control (Behavior)")]
        [DefaultValue(def_Roles)]
        [Description("Specifies the roles the current user belongs to.")]
        public string Roles
        {
            get
            {
                return _Roles;
            }
            set
            {
                // The roles are normalised into a comma list with spaces and empty entries
                // removed; for example, " a, ,b " becomes "a,b". An empty value leaves Roles
                // empty, and only items without roles are shown.
                string NewRoles = "";
                string[] RoleEntries = value.Trim().Split(',');
                string Role = "";
                for (int i = 0; i < RoleEntries.Length; i++)
                {
                    Role = RoleEntries[i].Trim();
                    if (Role != "")
                    {
                        if (NewRoles == "")
                        {
                            NewRoles += Role;
                        }
                        else
                        {
                            NewRoles = NewRoles + "," + Role;
                        }
                    }
                }
                _Roles = NewRoles;
            }
        }

        #endregion

        #endregion


        #region Events

        /// <summary>
        /// Raised from RaisePostBackEvent, and only when a handler is attached. The arguments carry
        /// this control's ID, the posted item ID and the matching element from Elements.
        /// </summary>
        [Category("SyleTo Control (Events)")]
        [DefaultValue("")]
        [Description("Occurs on the server side when the item is clicked.")]
        public event MenuEventHandler OnItemClick;

        #endregion


        #region Private fields

        /// <summary>
        /// ID of the selected item. LoadViewStateDefaults seeds it on the first request,
        /// LoadViewState replaces it from the posted "sit_" value, and OnPreRender writes it back
        /// into a hidden field so it survives the next round trip.
        /// </summary>
        internal string vs_SelItemId = "";

        #endregion


        #region Protected members

        /// <summary>
        /// Design time skips all setup. A missing BasePage is recorded as an error and skips
        /// InitInstanceIDs; because OnLoad, DataBind and OnPreRender each check myMessagesHeap
        /// first, that error ends the control's work for the request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (InDesignMode())
            {
                return;
            }
            if (this.BasePage == null)
            {
                myMessagesHeap.Add("ER:CM014");
                return;
            }
            InitInstanceIDs();
        }

        /// <summary>
        /// Order matters here: instance IDs first, then a default data source, then binding if the
        /// page has not bound yet, then reprocessing only if the structure changed.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            string CRC32 = "";
            base.OnLoad(e);
            if (InDesignMode())
            {
                return;
            }
            // Called again here because OnInit may have returned before reaching it, and DataBind
            // needs the IDs as well.
            InitInstanceIDs();
            // Any error recorded so far ends loading; OnPreRender then renders
            // GetComponentExterior instead of the menu.
            if (myMessagesHeap.Count > 0)
            {
                return;
            }
            // SetDefaultDataSource fills DataSource when neither StructureFileURL nor an explicit
            // data source was given.
            if (this.DataSource == null)
            {
                SetDefaultDataSource();
            }
            // Binds only if the page has not already called DataBind. DataBind records its error
            // in myMessagesHeap before rethrowing, so the exception is swallowed here and the heap
            // check below ends the load.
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
            if (_XMLData != null)
            {
                CRC32 = Util.GetCRC32(_XMLData.OuterXml);
            }
            // ProcessStructure stores the hash of the XML it processed. Straight after a DataBind
            // the two hashes match and the work is not repeated; a structure changed since then
            // gives a different CRC32 and is processed again.
            if (CRC32 != _XMLDataHash)
            {
                ProcessStructure();
            }
        }

        /// <summary>
        /// Builds the full output string in _OutputCode for Render. Errors at any stage replace it
        /// with GetComponentExterior, and builder mode replaces it at the end with a single script
        /// block.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (InDesignMode())
            {
                return;
            }
            if (myMessagesHeap.Count > 0)
            {
                _OutputCode = GetComponentExterior();
                return;
            }
            // With _ContinueResponse false no output is built, and Render writes nothing either.
            if (_ContinueResponse == false)
            {
                return;
            }
            string ComponentCode = "";
            try
            {
                // Builder mode starts ComponentCode with the common script and the menu script
                // resource, so the generated block can run on a page without them.
                if (this.BuilderMode == true)
                {
                    ComponentCode = GetResource("SyleTo.WebControls.Resources.Common.js");
                    ComponentCode += "\r\n" + GetResource("SyleTo.WebControls." + _COMPONENT_NAME + ".Resources." + _COMPONENT_SHORT_NAME + ".js");
                }
                // Fills _InstanceScript with settings and per-item data; it reads _XMLData, which
                // DataBind has loaded by this point.
                AddInstanceJavaScript(this.BuilderMode);
                string StyleName = "";
                bool FileExists = false;
                // An explicit CSSStyleName wins. Otherwise both orientations use Style.CSS, and a
                // vertical menu switches to StyleVertical.CSS only when that file exists in the
                // complete skin folder.
                if (CSSStyleName != "")
                {
                    StyleName = this.CSSStyleName;
                }
                if (CSSStyleName == "")
                {
                    switch (this.Orientation)
                    {
                        case OrientationValues.Horizontal:
                            StyleName = "Style.CSS";
                            break;
                        case OrientationValues.Vertical:
                            StyleName = "Style.CSS";
                            FileExists = Util.IsFileExists(this._SkinFolderComplete + "StyleVertical.CSS");
                            if (FileExists)
                            {
                                StyleName = "StyleVertical.CSS";
                            }
                            break;
                    }
                }
                // LinksBased is passed to GetStyle as false only in builder mode, where the
                // returned CSS text is embedded in script below.
                bool LinksBased = true;
                if (this.BuilderMode == true)
                {
                    LinksBased = false;
                }
                _CSSStyleCode = GetStyle(StyleName, out FileExists, LinksBased);
                // A failed GetStyle records an error; output falls back to the exterior and the
                // menu markup is never generated.
                if (myMessagesHeap.Count > 0)
                {
                    _OutputCode = GetComponentExterior();
                    return;
                }
                _OutputCode += "<input type=\"hidden\" name=\"_dmm_" + _InstanceUniqueIDCRC + "\" id=\"_dmm_" + _InstanceUniqueIDCRC + "\" value=\"\" />";
                if (this.BuilderMode == true)
                {
                    // In builder mode the CSS is placed inside a single-quoted script string, so
                    // line breaks and tabs are removed and single quotes are escaped. The skin
                    // folder path, when there is one, is replaced with the Path argument, so images
                    // load from wherever the menu is placed.
                    _CSSStyleCode = Regex.Replace(_CSSStyleCode, "\r", "");
                    // Removing \r, \n and \t and escaping quotes keeps the CSS a valid one-line
                    // JavaScript string. For example, a rule split over two lines becomes one
                    // line, and url('a.gif') becomes url(\'a.gif\').
                    _CSSStyleCode = Regex.Replace(_CSSStyleCode, "\n", "");
                    _CSSStyleCode = Regex.Replace(_CSSStyleCode, "\t", "");
                    _CSSStyleCode = _CSSStyleCode.Replace("'", "\\'");
                    if (this._SkinFolderComplete != "")
                    {
                        // The skin folder path is swapped for '+Path+', which closes the quoted
                        // string, adds the client-supplied Path and reopens it. Images then load
                        // relative to wherever PutMenu_ is called.
                        _CSSStyleCode = _CSSStyleCode.Replace(this._SkinFolderComplete, "'+Path+'");
                    }
                    _CSSStyleCode = "var Css='" + _CSSStyleCode + "';";
                    // AddCss_<InstanceID> first removes every style element whose id contains
                    // Style_Menu_<InstanceID> (i-- keeps the index right after each removal). It
                    // then appends a fresh style, so calling it repeatedly does not stack copies.
                    // It sets innerHTML, or styleSheet.cssText where the created element exposes a
                    // styleSheet object.
                    string AddCssScript = @"
                    function AddCss_$InstanceID$(Path){
                        var stls=document.getElementsByTagName('style');
                        var Hd=document.getElementsByTagName('head')[0];
                        for (var i=0;i<stls.length;i++){   
                            var stid=stls[i].getAttribute('id');   
                            if(stid!=null&&stid!=undefined){
                                if(stid.indexOf('$StyleMenuID$')!=-1){
                                    Hd.removeChild(stls[i]);
                                    i--;
                                }
                            }
                        }
                        $CSSStyleCode$
                        var stl=document.createElement('style');
                        stl.setAttribute('type','text/css');
                        stl.setAttribute('id', '$StyleMenuID$');
                        if(stl.styleSheet==null||stl.styleSheet==undefined){
                            stl.innerHTML=Css;
                        }else{
                            stl.styleSheet.cssText=Css;
                        }
                        Hd.appendChild(stl);
                    };
                    ";
                    AddCssScript = AddCssScript.Replace("$InstanceID$", this._InstanceID);
                    AddCssScript = AddCssScript.Replace("$StyleMenuID$", "Style_Menu_" + this._InstanceID);
                    AddCssScript = AddCssScript.Replace("$CSSStyleCode$", _CSSStyleCode);
                    ComponentCode += AddCssScript;
                }
                // In builder mode this appends the Css script text, but _OutputCode is replaced
                // wholesale at the end once ComponentCode is non-empty.
                _OutputCode += _CSSStyleCode;
                // The hidden field carries vs_SelItemId back on the next postback, where
                // LoadViewState and GetSelectedItemID read it.
                string VSState = "<div>" + GetViewStateHiddenField("sit_", vs_SelItemId) + "</div>";
                _OutputCode += VSState;
                if (SEOEnabled)
                {
                    this.AddSEOLinks();
                }
                // Non-AJAX generation splits the transformed HTML into _HTMLData and _HTMLAddData;
                // both are appended, in that order, after the styles and the hidden field.
                GenerateHTML(ref _XMLData, false);
                if (myMessagesHeap.Count > 0)
                {
                    _OutputCode = GetComponentExterior();
                    return;
                }
                _OutputCode += _HTMLData;
                _OutputCode += _HTMLAddData;
                // Declares a per-instance global holding the instance CRC and an init function
                // that calls dm.i with that CRC. It runs the function 10 ms later instead of
                // immediately.
                string DocumentReady = @"
<script type=""text/javascript"">
<!--
var gbd4Hirq0nTyd$ID$='$UniqueID$';
var $UniqueID$i=function(){dm.i('$UniqueID$',0);};
setTimeout('$UniqueID$i()',10);
-->
</script>";
                // The key includes the instance CRC, so each menu instance on a page registers its
                // start-up script under its own key.
                string ScriptKey = "rs_IntScr" + _InstanceUniqueIDCRC;
                // The dollar signs are escaped because $ is an anchor in a regular expression;
                // unescaped, the placeholders would not match.
                DocumentReady = Regex.Replace(DocumentReady, @"\$ID\$", _InstanceID);
                DocumentReady = Regex.Replace(DocumentReady, @"\$UniqueID\$", _InstanceUniqueIDCRC);
                RegisterJavaScript(DocumentReady, ScriptKey);
                if (this.BuilderMode == true)
                {
                    // Builder output declares the same global and init function inside
                    // ComponentCode, plus the <CRC>L variable that PutMenu_ assigns later.
                    ComponentCode += "\r\nvar gbd4Hirq0nTyd" + _InstanceID + "='" + _InstanceUniqueIDCRC + "';";
                    ComponentCode += "\r\nvar " + _InstanceUniqueIDCRC + "i=function(){dm.i('" + _InstanceUniqueIDCRC + "',0);};";
                    ComponentCode += "\r\nvar " + _InstanceUniqueIDCRC + "L = null;";
                }
                if (this.BuilderMode == true)
                {
                    // The instance script is processed and added before PutMenu_ is defined, so
                    // the loader class used by "new <CRC>LCn(Path)" already exists when the
                    // function runs.
                    ProcessInstanceScript(this.BuilderMode);
                    ComponentCode += "\r\n" + _InstanceScript;
                    // PutMenu_ makes Path end with a slash, so "/menus" becomes "/menus/" before
                    // AddCss_ and the image paths append file names to it.
                    ComponentCode = ComponentCode + "function PutMenu_" + _InstanceID + @"(Path,Dest){
                    var lst=Path.substring(Path.length-1);
                    if(lst!='/')Path=Path+'/';";
                    ComponentCode += "\r\nAddCss_" + _InstanceID + "(Path);";
                    ComponentCode += "\r\n" + _InstanceUniqueIDCRC + "L=new " + _InstanceUniqueIDCRC + "LCn(Path);";
                    // Encoded apostrophes become \' so they do not end the single-quoted Mnu
                    // string that holds the markup.
                    _HTMLData = _HTMLData.Replace("&amp;#39;", "\\'");
                    _HTMLAddData = _HTMLAddData.Replace("&amp;#39;", "\\'");
                    ComponentCode += "var Mnu='" + VSState + _HTMLData + _HTMLAddData + "';";
                    // Dest is resolved through cmn.Mko. If it resolves to an element, the markup
                    // goes into its innerHTML after 10 ms; otherwise document.write inserts it at
                    // the point of the call.
                    ComponentCode += @"var Dst=cmn.Mko(Dest);
                    if(Dst!=null&&Dst!=undefined){
                        var xsd=function(){Dst.innerHTML=Mnu;};setTimeout(xsd,10);
                    }else{
                        document.write(Mnu);
                    }";
                    ComponentCode += "\r\nsetTimeout('" + _InstanceUniqueIDCRC + "i()',10);";
                    ComponentCode += "\r\n};";
                }
                // Load-on-demand menus need the callback script so the client can request submenu
                // levels from RaiseCallbackEvent.
                if (this.LoadOnDemand == true)
                {
                    RegisterDoCallback();
                }
                // Only builder mode puts code in ComponentCode. In that case all markup built
                // above is discarded from _OutputCode and only the marked script block remains;
                // the menu markup lives inside Mnu.
                if (ComponentCode != "")
                {
                    _OutputCode = "<!--Builder_JS_Begin-->" + ComponentCode + "<!--Builder_JS_End-->";
                }
            }
            catch (Exception Ex)
            {
                // Any exception during assembly is recorded, and the output becomes the error
                // exterior.
                myMessagesHeap.Add("ER:UN001", null, Ex.Message, null);
                if (myMessagesHeap.Count > 0)
                {
                    _OutputCode = GetComponentExterior();
                }
            }
        }

        /// <summary>
        /// Writes nothing when _ContinueResponse is false; otherwise the base class renders the
        /// prepared output.
        /// </summary>
        protected override void Render(HtmlTextWriter output)
        {
            if (_ContinueResponse == false)
            {
                return;
            }
            base.Render(output);
            InDesignMode();
        }

        /// <summary>
        /// ASP.NET calls this when the postback targets this control. The event argument is the
        /// clicked item's ID, used both as ItemID and as the key into Elements.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (OnItemClick != null)
            {
                MenuEventArgs e = new MenuEventArgs();
                e.ComponentID = this.ID;
                e.ItemID = eventArgument;
                e.MenuElement = this._Elements[e.ItemID];
                OnItemClick(this, e);
            }
        }

        /// <summary>
        /// ASP.NET calls this after RaiseCallbackEvent, so it returns what that method left in
        /// _AJAXCode: submenu HTML or an error message.
        /// </summary>
        public string GetCallbackResult()
        {
            return _AJAXCode;
        }

        /// <summary>
        /// Parses the callback arguments, restores the selected item and serves the single
        /// supported command. Every failure is turned into an "Error!" text in _AJAXCode instead of
        /// an exception.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                string CallbackResult = "";
                _AjaxRequest = true;
                _CallbackEventArguments = eventArgument;
                _AJAXCommand = GetCallbackEventArgumentsVariable("AJX_CMD", "");
                // Restores vs_SelItemId from the posted "sit_" value before any HTML is generated.
                LoadViewState();
                System.Web.HttpResponse Response = System.Web.HttpContext.Current.Response;
                // Buffering is turned off and the response is cleared before the callback result
                // is built.
                Response.Buffer = false;
                Response.Clear();
                Response.ClearContent();
                if (_AJAXCommand == "GetSubM")
                {
                    string ParentID = GetCallbackEventArgumentsVariable("IID", "");
                    CallbackResult = GetOneMenuLevelDataAsHTML(ParentID, true);
                    // The parent ID follows a fixed separator string; for parent "12" the result
                    // is the level HTML, then the separator, then "12".
                    CallbackResult = CallbackResult + "%@6%78**3" + ParentID;
                    _AJAXCode = CallbackResult;
                    return;
                }
                // Any other command lands in the catch, so the client receives the "Error! …" text
                // instead of HTML.
                throw new Exception("Unknown command '" + _AJAXCommand + "'.");
            }
            catch (Exception Ex)
            {
                _AJAXCode = "Error! " + _COMPONENT_FULL_NAME + " cannot process CallBack request. \r\nException Details: " + Ex.Message;
            }
        }

        #endregion


        #region Private members

        /// <summary>
        /// Appends JavaScript assignments of the form this.name=value; to _InstanceScript, carrying
        /// the current settings and per-item data to the client menu object. It walks _XMLData, so
        /// the structure must be loaded before this runs.
        /// </summary>
        private void AddInstanceJavaScript(bool BuilderMode)
        {
            // Event Handlers
            if (ClientSideOnItemClick != "")
            {
                _InstanceScript.Append("this.ClClk='" + ClientSideOnItemClick.Replace("'", "\\'") + "';\r\n");
            }
            // Arrows
            string SrcCode = "";
            // Normal rendering uses the server image path from GetImagePath. Builder mode uses
            // Path+'ArrowRight.gif', so the path is resolved on the client. Active variants are
            // always built from this.sfu.
            if (this.ArrowRight)
            {
                SrcCode = ".src='" + GetImagePath("ArrowRight.gif") + "'";
                if (BuilderMode == true)
                {
                    SrcCode = ".src=Path+'ArrowRight.gif'";
                }
                _InstanceScript.Append("this.arrR=new Image();this.arrR" + SrcCode + ";\r\n");
                if (this.ArrowRightActive)
                {
                    _InstanceScript.Append("this.arrRO=new Image();this.arrRO.src=this.sfu+'ArrowRightActive.gif';\r\n");
                }
            }
            // Vertical arrows are emitted only for horizontal menus: down when expanding
            // Downwards, up when expanding Upwards.
            if (this.Orientation == OrientationValues.Horizontal)
            {
                if (ExpandDirectionVertical == ExpandDirectionVerticalValues.Downwards)
                {
                    if (this.ArrowDown)
                    {
                        SrcCode = ".src='" + GetImagePath("ArrowDown.gif") + "'";
                        if (BuilderMode == true)
                        {
                            SrcCode = ".src=Path+'ArrowDown.gif'";
                        }
                        _InstanceScript.Append("this.arrD=new Image();this.arrD" + SrcCode + ";\r\n");
                        if (this.ArrowDownActive)
                        {
                            _InstanceScript.Append("this.arrDO=new Image();this.arrDO.src=this.sfu+'ArrowDownActive.gif';\r\n");
                        }
                    }
                }
                if (ExpandDirectionVertical == ExpandDirectionVerticalValues.Upwards)
                {
                    if (this.ArrowUp)
                    {
                        SrcCode = ".src='" + GetImagePath("ArrowUp.gif") + "'";
                        if (BuilderMode == true)
                        {
                            SrcCode = ".src=Path+'ArrowUp.gif'";
                        }
                        _InstanceScript.Append("this.arrU=new Image();this.arrU" + SrcCode + ";\r\n");
                        if (this.ArrowUpActive)
                        {
                            _InstanceScript.Append("this.arrUO=new Image();this.arrUO.src=this.sfu+'ArrowUpActive.gif';\r\n");
                        }
                    }
                }
            }
            switch (Orientation)
            {
                case OrientationValues.Horizontal:
                    _InstanceScript.Append("this.o=1;\r\n");
                    break;
                case OrientationValues.Vertical:
                    _InstanceScript.Append("this.o=2;\r\n");
                    break;
            }
            switch (ExpandDirectionHorizontal)
            {
                case ExpandDirectionHorizontalValues.LeftToRight:
                    _InstanceScript.Append("this.ed=1;\r\n");
                    break;
                case ExpandDirectionHorizontalValues.RightToLeft:
                    _InstanceScript.Append("this.ed=2;\r\n");
                    break;
            }
            if (this.Orientation == OrientationValues.Horizontal)
            {
                if (ExpandDirectionVertical == ExpandDirectionVerticalValues.Upwards)
                {
                    _InstanceScript.Append("this.edv=1;\r\n");
                }
            }

            _InstanceScript.Append("this.TrEff=" + FadeEffect.ToString().ToLower() + ";\r\n");
            _InstanceScript.Append("this.TrSpd=" + FadeSpeed.ToString() + ";\r\n");

            // Overlaps are sent as plain numbers, and zi sits one below the control's zIndex; for
            // example, zIndex 1000 gives zi=999.
            _InstanceScript.Append("this.ho=" + _OverlapHorizontal.Value.ToString() + ";\r\n");
            _InstanceScript.Append("this.vo=" + _OverlapVertical.Value.ToString() + ";\r\n");
            _InstanceScript.Append("this.zi=" + (zIndex - 1).ToString() + ";\r\n");

            // Each enum value has its own if, so exactly one smo line and one smc line are
            // written.
            if (SubMenusOpen == SubMenusOpenValues.OnMouseOver)
            {
                _InstanceScript.Append("this.smo='1';\r\n");
            }
            if (SubMenusOpen == SubMenusOpenValues.OnMouseClick)
            {
                _InstanceScript.Append("this.smo='2';\r\n");
            }
            if (SubMenusClose == SubMenusCloseValues.Auto)
            {
                _InstanceScript.Append("this.smc='1';\r\n");
            }
            if (SubMenusClose == SubMenusCloseValues.OnMouseClick)
            {
                _InstanceScript.Append("this.smc='2';\r\n");
            }

            _InstanceScript.Append("this.hpth='" + HighlightPath.ToString().ToLower() + "';\r\n");
            // ocDth exists only for horizontal menus, while ocDt is always written.
            if (this.Orientation == OrientationValues.Horizontal)
            {
                _InstanceScript.Append("this.ocDth=" + ExpandDelayHorizontal.ToString() + ";\r\n");
            }
            _InstanceScript.Append("this.ocDt=" + ExpandDelay.ToString() + ";\r\n");
            // ascmc is initialised only for load-on-demand menus, together with the lod flag.
            if (LoadOnDemand == true)
            {
                _InstanceScript.Append("this.lod=true;\r\n");
                _InstanceScript.Append("this.ascmc=0;\r\n");
            }
            _InstanceScript.Append("this.ldtx='" + LoadingText.Replace("'", "\\'") + "';\r\n");
            _InstanceScript.Append("this.HovIts=null;\r\n");
            _InstanceScript.Append("this.SelIts=null;\r\n");
            _InstanceScript.Append("this.SMH='" + SubMenusHeight.ToString() + "';\r\n");
            if (SaveScrollPosition == false)
            {
                _InstanceScript.Append("this.svsp='f';\r\n");
            }
            // _NodeIDs comes from GetIDsXML in ProcessStructure, so it reflects the structure
            // after role filtering.
            _InstanceScript.Append("this.nids='" + _NodeIDs + "';\r\n");
            if (SubmenusHideOnItemClick == true)
            {
                _InstanceScript.Append("this.SbmAtHd=true;\r\n");
            }
            XmlNode nd = null;
            // GetElementsByTagName("*") walks every element in document order; each "item" is
            // expected to carry an id attribute, because its Value is read without a null check.
            XmlNodeList nds = _XMLData.GetElementsByTagName("*");
            for (int i1 = 0; i1 < nds.Count; i1++)
            {
                nd = nds[i1];
                if (nd.NodeType == XmlNodeType.Element)
                {
                    if (nd.Name == "item")
                    {
                        string IID = nd.Attributes.GetNamedItem("id").Value;
                        XmlAttribute attrib = (XmlAttribute)nd.Attributes.GetNamedItem("tooltip");
                        if (attrib != null)
                        {
                            string Tooltip = attrib.Value.Trim();
                            if (Tooltip != "")
                            {
                                // Square brackets stand for angle brackets in tooltips, and
                                // doubled brackets give literal ones. "[b]Hi[/b] [[1]]" goes
                                // through "<b]Hi</b] <<1]]", "<b]Hi</b] [1]]", "<b>Hi</b> [1>>"
                                // and ends as "<b>Hi</b> [1]". Quotes are then escaped for the
                                // script string.
                                Tooltip = Regex.Replace(Tooltip, "\\[", "<");
                                Tooltip = Regex.Replace(Tooltip, "<<", "[");
                                Tooltip = Regex.Replace(Tooltip, "\\]", ">");
                                Tooltip = Regex.Replace(Tooltip, ">>", "]");
                                Tooltip = Regex.Replace(Tooltip, "'", "\\'");
                                _InstanceScript.Append("this.ttt_" + _InstanceUniqueIDCRC + "_" + IID + "='" + Tooltip + "';\r\n");
                            }
                        }
                        // Icons, images and per-item CSS classes are emitted only when a skin
                        // folder is set; all image sources are relative to this.sfu.
                        if (SkinFolder != "")
                        {
                            XmlAttribute attIc1 = (XmlAttribute)nd.Attributes.GetNamedItem("icon");
                            XmlAttribute attIc2 = (XmlAttribute)nd.Attributes.GetNamedItem("iconOver");
                            if (attIc1 != null)
                            {
                                // Blank attributes count as absent, so a whitespace-only value
                                // emits nothing.
                                if (attIc1.Value.Trim() == "")
                                {
                                    attIc1 = null;
                                }
                            }
                            if (attIc2 != null)
                            {
                                if (attIc2.Value.Trim() == "")
                                {
                                    attIc2 = null;
                                }
                            }
                            // Icon preloads are written only when both the normal and hover icons
                            // are given; a single icon emits nothing here. The same holds for
                            // image and imageOver below.
                            if (attIc2 != null && attIc1 != null)
                            {
                                _InstanceScript.Append("this.i" + IID + "Ic=new Image();this.i" + IID + "Ic.src=this.sfu+'" + attIc1.Value.Trim() + "';\r\n");
                                _InstanceScript.Append("this.i" + IID + "IcO=new Image();this.i" + IID + "IcO.src=this.sfu+'" + attIc2.Value.Trim() + "';\r\n");
                            }

                            XmlAttribute attIm1 = (XmlAttribute)nd.Attributes.GetNamedItem("image");
                            XmlAttribute attIm2 = (XmlAttribute)nd.Attributes.GetNamedItem("imageOver");
                            if (attIm1 != null)
                            {
                                if (attIm1.Value.Trim() == "")
                                {
                                    attIm1 = null;
                                }
                            }
                            if (attIm2 != null)
                            {
                                if (attIm2.Value.Trim() == "")
                                {
                                    attIm2 = null;
                                }
                            }
                            if (attIm2 != null && attIm1 != null)
                            {
                                _InstanceScript.Append("this.m" + IID + "Im=new Image();this.m" + IID + "Im.src=this.sfu+'" + attIm1.Value.Trim() + "';\r\n");
                                _InstanceScript.Append("this.m" + IID + "ImO=new Image();this.m" + IID + "ImO.src=this.sfu+'" + attIm2.Value.Trim() + "';\r\n");
                            }

                            // Each of the three CSS class attributes is emitted on its own when
                            // non-blank, as MITD_, MIHTD_ or MISTD_ followed by the item ID.
                            XmlAttribute attrTD = null;
                            attrTD = (XmlAttribute)nd.Attributes.GetNamedItem("CSS_ItemTD");
                            if (attrTD != null)
                            {
                                if (attrTD.Value.Trim() == "")
                                {
                                    attrTD = null;
                                }
                            }
                            if (attrTD != null)
                            {
                                _InstanceScript.Append("this.MITD_" + IID + "='" + attrTD.Value.Trim() + "';\r\n");
                            }
                            attrTD = (XmlAttribute)nd.Attributes.GetNamedItem("CSS_ItemHoveredTD");
                            if (attrTD != null)
                            {
                                if (attrTD.Value.Trim() == "")
                                {
                                    attrTD = null;
                                }
                            }
                            if (attrTD != null)
                            {
                                _InstanceScript.Append("this.MIHTD_" + IID + "='" + attrTD.Value.Trim() + "';\r\n");
                            }
                            attrTD = (XmlAttribute)nd.Attributes.GetNamedItem("CSS_ItemSelectedTD");
                            if (attrTD != null)
                            {
                                if (attrTD.Value.Trim() == "")
                                {
                                    attrTD = null;
                                }
                            }
                            if (attrTD != null)
                            {
                                _InstanceScript.Append("this.MISTD_" + IID + "='" + attrTD.Value.Trim() + "';\r\n");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the structure from DataSource, then normalises it, assigns element IDs, optionally
        /// drops the root node, seeds and restores the selected item, builds Elements and finishes
        /// with ProcessStructure. Recorded errors end it quietly; unexpected exceptions are
        /// recorded and then rethrown as a new Exception.
        /// </summary>
        public override void DataBind()
        {
            if (myMessagesHeap.Count > 0)
            {
                return;
            }
            // A null DataSource gets an error that names both StructureFileURL and DataSource,
            // since either one could supply it.
            if (DataSource == null)
            {
                // 016: __PROPERTY__ or __PROPERTY2__ must be defined.
                myMessagesHeap.Add("ER:CM0162", null, "StructureFileURL", "DataSource");
                return;
            }
            // Instance IDs must exist before binding, because view state names and generated IDs
            // depend on them.
            InitInstanceIDs();
            if (myMessagesHeap.Count > 0)
            {
                return;
            }
            try
            {
                string XMLString = "";
                if (DataSource is string)
                {
                    String SourceString;
                    SourceString = (string)DataSource;
                    SourceString = SourceString.Trim();
                    if (SourceString == "")
                    {
                        myMessagesHeap.Add("ER:CM015");
                        return;
                    }
                    // A string containing "<Menu", "<site" or "<?xml" is taken as the XML itself,
                    // and any other string as a URL. For example, "~/Structures/Menu.xml" is
                    // fetched, while "<Menu>…</Menu>" is parsed directly.
                    if ((SourceString.IndexOf("<Menu") > -1) || (SourceString.IndexOf("<site") > -1) || (SourceString.IndexOf("<?xml") > -1))
                    {
                        XMLString = SourceString;
                    }
                    else
                    {
                        try
                        {
                            XMLString = Util.GetTextFileFromURL(SourceString);
                        }
                        catch (Exception Ex)
                        {
                            // A failed fetch names StructureFileURL only when that property is the
                            // source, then always reports the URL and the exception text.
                            if (this.StructureFileURL != "")
                            {
                                myMessagesHeap.Add("ER:CM0121", null, "StructureFileURL", null);
                            }
                            myMessagesHeap.Add("ER:CM0081", null, SourceString, Ex.Message);
                            return;
                        }
                    }
                    try
                    {
                        // An existing document is reused and simply reloaded, so a rebind replaces
                        // its content instead of allocating a new one.
                        if (this._XMLData == null)
                        {
                            _XMLData = new XmlDocument();
                        }
                        _XMLData.LoadXml(XMLString);
                    }
                    catch (Exception Ex)
                    {
                        myMessagesHeap.Add("ER:CM027", null, Ex.Message, null);
                        return;
                    }
                }
                else if (DataSource is XmlDocument)
                {
                    // The caller's own XmlDocument becomes _XMLData, so the reload and every later
                    // structural change act on that same instance.
                    _XMLData = (XmlDocument)DataSource;
                    XMLString = _XMLData.OuterXml;
                    if (XMLString == "")
                    {
                        // An empty document is first filled with an initial structure for the
                        // short component name, so binding an empty XmlDocument still yields a
                        // menu root.
                        Util.XmlInit(ref _XMLData, _COMPONENT_SHORT_NAME);
                        XMLString = _XMLData.OuterXml;
                    }
                    _XMLData.LoadXml(XMLString);
                    if (!_XMLData.HasChildNodes)
                    {
                        myMessagesHeap.Add("ER:CM041");
                        return;
                    }
                }
                else if (DataSource is DataTable)
                {
                    _DataView = ((DataTable)DataSource).DefaultView;
                    LoadStructureFromDB();
                }
                else if (DataSource is DataView)
                {
                    _DataView = (DataView)DataSource;
                    LoadStructureFromDB();
                }
                else if (DataSource is DataSet)
                {
                    // Only the first table of a DataSet is used, and a DataSet with no tables is
                    // reported as an unknown structure source.
                    DataSet DST = ((DataSet)DataSource);
                    if (DST.Tables.Count == 0)
                    {
                        myMessagesHeap.Add("ER:CM041");
                        return;
                    }
                    _DataView = DST.Tables[0].DefaultView;
                    LoadStructureFromDB();
                }
                else
                {
                    // 041:Unknown structure data source type. 
                    myMessagesHeap.Add("ER:CM041");
                    return;
                }
                // Normalisation runs in a fixed order: CorrectStructure (told whether builder mode
                // is on), then AddElementIDs, then RemoveRootNode, so root removal sees the
                // corrected structure with IDs.
                CorrectStructure(this.BuilderMode);
                AddElementIDs("");
                if (this.ShowStartingNode == false)
                {
                    RemoveRootNode(_COMPONENT_SHORT_NAME);
                }
                // -------- WebState 
                LoadViewStateDefaults();
                // LoadViewStateDefaults sets the structure's default selection first;
                // LoadViewState then reads the posted "sit_" value and is passed the current
                // vs_SelItemId as its default.
                LoadViewState();
                if (myMessagesHeap.Count > 0)
                {
                    return;
                }
                // Elements is built only after the structure is final, and ProcessStructure runs
                // last because role filtering and templates work on Elements.
                _Elements = new MenuElementCollection(this);
                base.DataBind();
                ProcessStructure();
            }
            catch (Exception Ex)
            {
                // The message text becomes the new exception's message, with every "[[BR]]" marker
                // replaced by a space.
                myMessagesHeap.Add("ER:CM016", null, Ex.Message, null);
                String ExDetails = myMessagesHeap.GetMessageText("ER:CM016", Ex.Message);
                ExDetails = ExDetails.Replace("[[BR]]", " ");
                throw new Exception(ExDetails);
            }
        }

        /// <summary>
        /// Transforms an XML document into menu HTML with the parser XSL. It writes the rendering
        /// settings into the document as named nodes, runs the transform, and stores the result in
        /// the shared _HTMLData/_HTMLAddData fields rather than returning it.
        /// </summary>
        private void GenerateHTML(ref XmlDocument XmlDoc, bool AjaxReq)
        {
            try
            {
                // The parser resource is reloaded on every call: its text is passed through
                // Util.Decrypt with the CRC32 of the component name as key and then loaded as XML.
                // A failure records an error and leaves the HTML fields untouched.
                string DataParserString = GetResource("SyleTo.WebControls." + _COMPONENT_NAME + ".Resources.Parser.xsl").Trim();
                DataParserString = Util.Decrypt(DataParserString, Util.GetCRC32(_COMPONENT_NAME));
                _DataParser = new XmlDocument();
                _DataParser.LoadXml(DataParserString);
            }
            catch (Exception Ex)
            {
                myMessagesHeap.Add("ER:UN026", null, Ex.Message, null);
                return;
            }
            try
            {
                string HTMLString = "";
                // The settings are written into XmlDoc itself, so the caller's document carries
                // these values after the call.
                Util.XmlSetInnerText(ref XmlDoc, "InstanceID", _InstanceID);
                Util.XmlSetInnerText(ref XmlDoc, "ID", _InstanceUniqueID);
                Util.XmlSetInnerText(ref XmlDoc, "IDCRC", _InstanceUniqueIDCRC);
                Util.XmlSetInnerText(ref XmlDoc, "ApplicationPath", _ApplicationPath);
                Util.XmlSetInnerText(ref XmlDoc, "Orientation", this.Orientation.ToString());
                Util.XmlSetInnerText(ref XmlDoc, "SkinFolderComplete", _SkinFolderComplete);

                string ArrowHTML = "";
                string IMGPath = "";
                // The right arrow falls back to its Active image when the plain one is missing.
                // When neither exists, the ArrowRight node gets an empty string and no arrow is
                // drawn.
                if (ArrowRight)
                {
                    IMGPath = GetImagePath("ArrowRight.gif");
                }
                else if (ArrowRightActive)
                {
                    IMGPath = GetImagePath("ArrowRightActive.gif");
                }
                // In builder mode the src becomes '+Path+'…, which the markup later inherits
                // inside the single-quoted Mnu string so Path is added on the client.
                if (this.BuilderMode == true)
                {
                    if (ArrowRight)
                    {
                        IMGPath = "'+Path+'ArrowRight.gif";
                    }
                    else if (ArrowRightActive)
                    {
                        IMGPath = "'+Path+'ArrowRightActive.gif";
                    }
                }
                if (IMGPath != "")
                {
                    ArrowHTML = "<img id=\"imgID\" src=\"" + IMGPath + "\" width=\"" + ArrowLeftRightWidth.ToString() + "\" height=\"" + ArrowLeftRightHeight.ToString() + "\" alt=\"\" />";
                }
                else
                {
                    ArrowHTML = "";
                }
                Util.XmlSetInnerText(ref XmlDoc, "ArrowRight", ArrowHTML);

                // Only horizontal menus get a vertical arrow. Whichever direction applies, the img
                // goes into the ArrowDown node, sized by the up/down dimensions.
                if (Orientation == OrientationValues.Horizontal)
                {
                    IMGPath = "";
                    if (ExpandDirectionVertical == ExpandDirectionVerticalValues.Downwards)
                    {
                        if (this.ArrowDown)
                        {
                            IMGPath = GetImagePath("ArrowDown.gif");
                        }
                        else if (this.ArrowDownActive)
                        {
                            IMGPath = GetImagePath("ArrowDownActive.gif");
                        }
                        if (this.BuilderMode == true)
                        {
                            if (ArrowDown)
                            {
                                IMGPath = "'+Path+'ArrowDown.gif";
                            }
                            else if (ArrowDownActive)
                            {
                                IMGPath = "'+Path+'ArrowDownActive.gif";
                            }
                        }
                    }
                    if (ExpandDirectionVertical == ExpandDirectionVerticalValues.Upwards)
                    {
                        if (this.ArrowUp)
                        {
                            IMGPath = GetImagePath("ArrowUp.gif");
                        }
                        else if (this.ArrowUpActive)
                        {
                            IMGPath = GetImagePath("ArrowUpActive.gif");
                        }
                        if (this.BuilderMode == true)
                        {
                            if (ArrowUp)
                            {
                                IMGPath = "'+Path+'ArrowUp.gif";
                            }
                            else if (ArrowUpActive)
                            {
                                IMGPath = "'+Path+'ArrowUpActive.gif";
                            }
                        }
                    }
                    if (IMGPath != "")
                    {
                        ArrowHTML = "<img id=\"imgID\" src=\"" + IMGPath + "\" width=\"" + ArrowUpDownWidth.ToString() + "\" height=\"" + ArrowUpDownHeight.ToString() + "\" alt=\"\" />";
                    }
                    else
                    {
                        ArrowHTML = "";
                    }
                    Util.XmlSetInnerText(ref XmlDoc, "ArrowDown", ArrowHTML);
                }

                Util.XmlSetInnerText(ref XmlDoc, "AutoPostBackOnItemClick", AutoPostBackOnItemClick.ToString().ToLower());
                Util.XmlSetInnerText(ref XmlDoc, "ClientSideOnItemClick", ClientSideOnItemClick);
                Util.XmlSetInnerText(ref XmlDoc, "zIndex", this.zIndex.ToString());
                // Any Position other than Static is rendered as absolute, with PositionLeft and
                // PositionTop passed alongside.
                string Position = "absolute";
                if (this.Position == PositionValues.Static)
                {
                    Position = "static";
                }
                Util.XmlSetInnerText(ref XmlDoc, "Position", Position);
                Util.XmlSetInnerText(ref XmlDoc, "Left", PositionLeft.ToString());
                Util.XmlSetInnerText(ref XmlDoc, "Top", PositionTop.ToString());

                Util.XmlSetInnerText(ref XmlDoc, "CSSClassesPrefix", CSSClassesPrefix);
                Util.XmlSetInnerText(ref XmlDoc, "SubMenusHeight", SubMenusHeight.Value.ToString());
                Util.XmlSetInnerText(ref XmlDoc, "LoadOnDemand", LoadOnDemand.ToString().ToLower());
                Util.XmlSetInnerText(ref XmlDoc, "AjaxReq", AjaxReq.ToString().ToLower());
                Util.XmlSetInnerText(ref XmlDoc, "BuilderMode", this.BuilderMode.ToString().ToLower());

                HTMLString = Util.XMLplusXSLtoHTML(XmlDoc, _DataParser);
                if (AjaxReq == true)
                {
                    _HTMLData = HTMLString;
                }
                else
                {
                    // Markup before the splitter string becomes _HTMLData; the rest follows an
                    // empty "<CRC>ifc" div in _HTMLAddData. If the splitter is missing or starts
                    // the string, _HTMLData stays empty and _HTMLAddData holds only that div.
                    string splitter = "XRXXVXXSXXHXJXIXO";
                    int splitIndex = HTMLString.IndexOf(splitter);
                    _HTMLData = "";
                    _HTMLAddData = "<div id=\"" + _InstanceUniqueIDCRC + "ifc\"></div>";
                    if (splitIndex > 0)
                    {
                        _HTMLData = HTMLString.Substring(0, splitIndex);
                        _HTMLAddData = _HTMLAddData + HTMLString.Substring(splitIndex + splitter.Length);
                    }
                }
            }
            catch (Exception Ex)
            {
                myMessagesHeap.Add("ER:UN028", null, Ex.Message, null);
            }
        }

        /// <summary>
        /// Builds a small &lt;Menu&gt; document holding the direct item and separator children of
        /// one parent item, plus ParentID, Level and the parent's submenu CSS class. It renders
        /// that document through GenerateHTML and returns the shared _HTMLData it produces.
        /// </summary>
        private string GetOneMenuLevelDataAsHTML(string ParentID, bool AjaxReq)
        {
            XmlDocument LevelDoc = new XmlDocument();
            XmlNode xn, xn1;
            XmlElement ce;
            XmlNode nd;
            string CSSSubMenuDIV = "";
            xn1 = null;
            // The first item in document order whose id matches is used.
            foreach (XmlNode ItemNode in _XMLData.SelectNodes("//item"))
            {
                XmlNode IdNode = ItemNode.Attributes.GetNamedItem("id");
                if (IdNode != null && IdNode.Value == ParentID)
                {
                    xn1 = ItemNode;
                    break;
                }
            }
            // An unknown parent ID is thrown, not recorded, so RaiseCallbackEvent turns it into
            // its error text.
            if (xn1 == null)
            {
                // 031:The ID '__ID__' of item is non-existent.
                throw new Exception(myMessagesHeap.GetMessageText("ER:CM0311"));
            }
            nd = xn1.Attributes.GetNamedItem("CSS_SubMenuDIV");
            if (nd != null)
            {
                CSSSubMenuDIV = nd.Value;
            }
            LevelDoc.LoadXml("<Menu />");
            for (int i = 0; i < xn1.ChildNodes.Count; i++)
            {
                if ((xn1.ChildNodes[i].Name == "item") || (xn1.ChildNodes[i].Name == "separator"))
                {
                    if (xn1.ChildNodes[i].Name == "item")
                    {
                        string id = xn1.ChildNodes[i].Attributes.GetNamedItem("id").Value;
                        // A child that has item children of its own gets arrow="yes" on its node
                        // in _XMLData, before the copy is made. The copy therefore carries the
                        // attribute, and the shared structure keeps it too.
                        if (xn1.ChildNodes[i].HasChildNodes)
                        {
                            for (int j = 0; j < xn1.ChildNodes[i].ChildNodes.Count; j++)
                            {
                                if (xn1.ChildNodes[i].ChildNodes[j].Name == "item")
                                {
                                    XmlAttribute attr = _XMLData.CreateAttribute("arrow");
                                    attr.Value = "yes";
                                    xn1.ChildNodes[i].Attributes.Append(attr);
                                    break;
                                }
                            }
                        }
                    }
                    // Children are imported shallowly, so each element and its attributes are
                    // copied without their own children and the result holds exactly one level.
                    xn = LevelDoc.ImportNode(xn1.ChildNodes[i], false);
                    LevelDoc.DocumentElement.AppendChild(xn);
                }
            }
            xn1 = LevelDoc.DocumentElement;
            ce = LevelDoc.CreateElement("ParentID");
            ce.InnerText = ParentID;
            xn1.AppendChild(ce);
            // The level is one deeper than the parent's; for a parent at level 1 the submenu is
            // level 2. It is held in a byte.
            byte mL = Util.XmlGetNodeLevel(ref _XMLData, ParentID);
            mL++;
            ce = LevelDoc.CreateElement("Level");
            ce.InnerText = mL.ToString();
            xn1.AppendChild(ce);
            if (CSSSubMenuDIV != "")
            {
                xn1 = LevelDoc.DocumentElement;
                ce = LevelDoc.CreateElement("CSS_SubMenuDIV");
                ce.InnerText = CSSSubMenuDIV;
                xn1.AppendChild(ce);
            }
            // GenerateHTML also writes its settings nodes into LevelDoc and overwrites _HTMLData,
            // which is why the value is read right after the call.
            GenerateHTML(ref LevelDoc, AjaxReq);
            return _HTMLData;
        }

        /// <summary>
        /// Reads the selected item ID straight from the current request under "sit_&lt;CRC&gt;_vs".
        /// It returns an empty string when nothing was posted or when reading the request throws.
        /// </summary>
        public string GetSelectedItemID()
        {
            string SelectedItemID = "";
            object PostedValue = null;
            try
            {
                PostedValue = System.Web.HttpContext.Current.Request["sit_" + _InstanceUniqueIDCRC + "_vs"];
                if (PostedValue != null)
                {
                    SelectedItemID = PostedValue.ToString();
                }
            }
            catch { }
            return SelectedItemID;
        }

        /// <summary>
        /// Restores vs_SelItemId through LoadViewStateVariable with the "sit_" prefix; a failure is
        /// recorded as an error and the current value is passed in as the default.
        /// </summary>
        private void LoadViewState()
        {
            try
            {
                LoadViewStateVariable(out vs_SelItemId, "sit_", vs_SelItemId);

            }
            catch (Exception Ex)
            {
                myMessagesHeap.Add("ER:UN027", null, Ex.Message, null);
            }
        }

        /// <summary>
        /// Runs only on the first request for a loaded structure. The first item in document order
        /// whose selected attribute is "true" (case and surrounding spaces ignored) becomes the
        /// selected item; later ones are skipped by the break.
        /// </summary>
        private void LoadViewStateDefaults()
        {
            if (_XMLData == null)
            {
                return;
            }
            if (BasePage.IsPostBack == true)
            {
                return;
            }
            XmlNode nd = null;
            XmlAttribute attr = null;
            XmlNodeList nds = _XMLData.GetElementsByTagName("*");
            for (int i1 = 0; i1 < nds.Count; i1++)
            {
                nd = nds[i1];
                if (nd.NodeType == XmlNodeType.Element)
                {
                    if (nd.Name == "item")
                    {
                        attr = (XmlAttribute)nd.Attributes.GetNamedItem("selected");
                        if (attr != null)
                        {
                            if (attr.Value.ToLower().Trim() == "true")
                            {
                                vs_SelItemId = nd.Attributes.GetNamedItem("id").Value;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With a skin folder set, sets each arrow flag from the existence of its file, then
        /// measures the first existing down or up arrow for the up/down size and the right or
        /// right-active arrow for the left/right size. Missing files leave the default sizes.
        /// </summary>
        private void ProcessImages()
        {
            if (this.SkinFolder != "")
            {
                string ImageName = "";
                try
                {
                    // normal size images
                    ArrowRight = Util.IsFileExists(this._SkinFolderComplete + @"ArrowRight.gif");
                    ArrowRightActive = Util.IsFileExists(this._SkinFolderComplete + @"ArrowRightActive.gif");
                    ArrowDown = Util.IsFileExists(this._SkinFolderComplete + @"ArrowDown.gif");
                    ArrowDownActive = Util.IsFileExists(this._SkinFolderComplete + @"ArrowDownActive.gif");
                    ArrowUp = Util.IsFileExists(this._SkinFolderComplete + @"ArrowUp.gif");
                    ArrowUpActive = Util.IsFileExists(this._SkinFolderComplete + @"ArrowUpActive.gif");

                    if (ArrowDown)
                    {
                        ImageName = "ArrowDown.gif";
                        Util.GetImageSize(this._SkinFolderComplete + ImageName, out ArrowUpDownWidth, out ArrowUpDownHeight);
                    }
                    else if (ArrowDownActive)
                    {
                        ImageName = "ArrowDownActive.gif";
                        Util.GetImageSize(this._SkinFolderComplete + ImageName, out ArrowUpDownWidth, out ArrowUpDownHeight);
                    }
                    else if (ArrowUp)
                    {
                        ImageName = "ArrowUp.gif";
                        Util.GetImageSize(this._SkinFolderComplete + ImageName, out ArrowUpDownWidth, out ArrowUpDownHeight);
                    }
                    else if (ArrowUpActive)
                    {
                        ImageName = "ArrowUpActive.gif";
                        Util.GetImageSize(this._SkinFolderComplete + ImageName, out ArrowUpDownWidth, out ArrowUpDownHeight);
                    }

                    if (ArrowRight)
                    {
                        ImageName = "ArrowRight.gif";
                        Util.GetImageSize(this._SkinFolderComplete + ImageName, out ArrowLeftRightWidth, out ArrowLeftRightHeight);
                    }
                    else if (ArrowRightActive)
                    {
                        ImageName = "ArrowRightActive.gif";
                        Util.GetImageSize(this._SkinFolderComplete + ImageName, out ArrowLeftRightWidth, out ArrowLeftRightHeight);
                    }
                }
                catch (Exception Ex)
                {
                    // ImageName holds the file being measured when the failure came from
                    // GetImageSize; it is still empty if an existence check failed first.
                    myMessagesHeap.Add("ER:CM0121", null, "SkinFolder", null);
                    myMessagesHeap.Add("ER:CM0082", null, this.SkinFolder + ImageName, Ex.Message);
                }
            }
        }

        /// <summary>
        /// Validates and prepares the bound structure in a fixed order, and stops at the first step
        /// that records an error. On success it stores the CRC32 of the final XML so OnLoad can
        /// skip reprocessing an unchanged structure.
        /// </summary>
        private void ProcessStructure()
        {
            try
            {
                // Duplicate IDs are reported as an error here, before the special-symbol check and
                // any later step that looks items up by ID.
                Util.XmlCheckDuplicatedIDs(ref _XMLData);
            }
            catch (Exception Ex)
            {
                myMessagesHeap.Add("ER:CM043", null, Ex.Message, null);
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
            // Role filtering runs whenever Roles is not "*"; an empty Roles list (a user with no
            // roles) sees only the items that have no roles.
            if (Roles != "*")
            {
                ProcessUserRoles();
                if (myMessagesHeap.Count > 0)
                {
                    return;
                }
            }
            // Node IDs, images and templates are handled after role filtering, so they work on the
            // elements that are left.
            _NodeIDs = GetIDsXML();
            ProcessImages();
            if (myMessagesHeap.Count > 0)
            {
                return;
            }
            ProcessTemplates();
            if (myMessagesHeap.Count > 0)
            {
                return;
            }
            // The hash is stored only when every step succeeded, so a failed run is attempted
            // again on the next OnLoad.
            _XMLDataHash = Util.GetCRC32(_XMLData.OuterXml);
        }

        /// <summary>
        /// Each Item element with a non-blank Template gets its title replaced by the template's
        /// final code, built from the control ID, item ID and current title. A failing template
        /// records an error and the remaining elements are still processed.
        /// </summary>
        private void ProcessTemplates()
        {
            for (int i0 = 0; i0 < Elements.Count; i0++)
            {
                MenuElement MEl = Elements[i0];
                if (MEl.Type == SyleToElement.Types.Item)
                {
                    string TemplateSrcCode = MEl.Template.Trim();
                    if (TemplateSrcCode != "")
                    {
                        try
                        {
                            MEl.title = GetTemplateFinalCode(TemplateSrcCode, this.ID, MEl.id, MEl.title, "MenuItem", MEl);
                        }
                        catch (Exception Ex)
                        {
                            myMessagesHeap.Add("ER:CM046", null, TemplateSrcCode, Ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every element whose roles share none with the user's Roles. Elements with no
        /// roles, or with a "*" in their roles, are always kept.
        /// </summary>
        private void ProcessUserRoles()
        {
            try
            {
                if (Roles.IndexOf("*") > -1)
                {
                    return;
                }
                for (int i0 = 0; i0 < Elements.Count; i0++)
                {
                    string elRoles = Elements[i0].roles.Trim();
                    if (elRoles != "" && elRoles.IndexOf("*") < 0)
                    {
                        string[] elRoleNames = elRoles.Split(',');
                        bool Hide = true;
                        for (int j = 0; j < elRoleNames.Length; j++)
                        {
                            // Both sides are wrapped in commas so only whole names match. With
                            // Roles "admin,editor", the entry "edit" gives ",edit,", which is not
                            // in ",admin,editor,", while "admin" matches. An empty entry collapses
                            // to "," and is skipped.
                            string Role = "," + elRoleNames[j].Trim() + ",";
                            Role = Regex.Replace(Role, @",+", ",");
                            if (Role != ",")
                            {
                                string myRoles = "," + Roles + ",";
                                if (myRoles.IndexOf(Role) > -1)
                                {
                                    Hide = false;
                                    break;
                                }
                            }
                        }
                        if (Hide == true)
                        {
                            Elements[i0].Remove();
                            // After a removal the scan restarts from the first element (i0 becomes
                            // 0 after the loop increment), because the collection has changed
                            // underneath the index.
                            i0 = -1;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                myMessagesHeap.Add("ER:CM044", null, Ex.Message, null);
            }
        }


        #endregion
    }
}
