/*
 * Provides an abstract ASP.NET WebControl base for derived components. OnInit collects request
 * paths, instance IDs and the skin folder. OnLoad works out a status code from an embedded
 * resource and a file under the bin path, then registers shared client scripts. OnPreRender
 * measures optional PNG shadow images. Render writes either the derived output in _OutputCode or
 * an error box built from the message heap. In between, derived code uses the internal helpers to
 * normalise the XmlDocument in _XMLData, load CSS, render .ascx templates off-page and build a
 * per-instance JavaScript constructor. Errors are collected in myMessagesHeap rather than thrown,
 * and any message switches Render's main output to the error box.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;

namespace SyleTo.WebControls
{
    /// <summary>
    /// Abstract and hidden from the designer's property browser, so only derived controls are
    /// placed on pages.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public abstract class SyleToControl : WebControl
    {
        /// <summary>
        /// Plain identifying constants; the resource names used below are written out in full
        /// rather than built from these.
        /// </summary>
        internal const string _COMPANY_NAME = "SyleTo";
        internal const string _DEFAULT_NAMESPACE = "SyleTo.WebControls";

        /// <summary>
        /// AddElementIDs uses these member names as text through ToString, so renaming a member
        /// changes the generated ids such as itm1, spr1 or unk1.
        /// </summary>
        internal enum _ELEMENT_ID_PREFIXES
        {
            dis,
            itm,
            spr,
            unk
        };

        /// <summary>
        /// Category names for the property grid; they are const so that the Category attributes on
        /// the properties can take them as arguments.
        /// </summary>
        internal const string SettingsData       = "SyleTo Control (Data)";
        internal const string SettingsLayout     = "SyleTo Control (Layout)";
        internal const string SettingsEffects    = "SyleTo Control (Effects)";
        internal const string SettingsAppearance = "SyleTo Control (Appearance)";
        internal const string SettingsBehavior   = "SyleTo Control (Behavior)";
        internal const string SettingsEvents     = "SyleTo Control (Events)";
        internal const string SettingsOther      = "SyleTo Control (Other)";
        internal const string SettingsMisc       = "SyleTo Control (Misc)";
        
        /// <summary>
        /// GetOutputHeaderFooter compares the trimmed OutputHeader or OutputFooter with this
        /// keyword to decide whether to emit the generated source comment.
        /// </summary>
        private const string def_OutputHeader   = "Default";
        private const string def_OutputFooter   = "";
        /// <summary>
        /// These defaults are also passed to DefaultValue attributes, so the designer serialises a
        /// property only when its value differs from them.
        /// </summary>
        private const PositionValues def_Position       = PositionValues.Static;
        /// <summary>
        /// The coordinate defaults are strings because DefaultValue(typeof(Unit), ...) needs text;
        /// the field initialisers below parse them with Int32.Parse, so they must stay plain
        /// integers.
        /// </summary>
        private const string def_PositionLeft   = "0";
        private const string def_PositionTop    = "0";   
        private const int def_zIndex = 200;

        /// <summary>
        /// These naming fields start empty in this class. OnLoad, GetStyle, GetImagePath,
        /// CorrectStructure and AddElementIDs build resource names, script keys and element names
        /// from them.
        /// </summary>
        internal string _COMPONENT_FULL_NAME = "";
        internal string _COMPONENT_NAME = "";
        internal string _COMPONENT_SHORT_NAME = "";
        internal string _SMALL_PREFIX = "";
        /// <summary>
        /// Keeps the control ID as it was during OnInit; InitInstanceIDs refreshes the other
        /// instance fields later.
        /// </summary>
        internal string _InitID = "";
        /// <summary>
        /// _InstanceUniqueIDCRC is the prefix for per-instance JavaScript names, hidden field
        /// names, script keys and session keys, so it must be set before any of those are built.
        /// </summary>
        internal string _InstanceID = "";
        internal string _InstanceUniqueID = "";
        internal string _InstanceUniqueIDCRC = "";
        /// <summary>
        /// The request fields are filled in OnInit. Each one stays empty if its lookup throws.
        /// </summary>
        internal string _BinPath = "";
        internal string _ApplicationPath = "";
        internal string _QueryString = "";
        internal string _RequestPath = "";
        /// <summary>
        /// SkinFolder with "~" replaced by the application path; ProcessSkinFolder sets it, and
        /// every skin file URL is this value plus a file name.
        /// </summary>
        internal string _SkinFolderComplete = "";
        /// <summary>
        /// Holds the CSSText value; GetStyle returns it as the style body when CSSSource is Text.
        /// </summary>
        internal string _CSSStyleCode = "";
        /// <summary>
        /// Shadow CSS built in OnPreRender. GetStyle puts it in front of every style it returns.
        /// </summary>
        private String _CSSStyleCodePngShadow = "";
        /// <summary>
        /// Set by ProcessShadowImages to 0, 2 or 3: 2 means ShadowRight.png was found, 3 means
        /// ShadowLeft.png was found as well or alone.
        /// </summary>
        private int _PngShadowsCount = 0;
        /// <summary>
        /// Pixel sizes used in the shadow CSS; they hold these defaults until ProcessShadowImages
        /// overwrites them with the measured image sizes.
        /// </summary>
        private int _ShadowLeftWidth = 10;
        private int _ShadowBottomHeight = 17;
        private int _ShadowCornerWidth = 22;
        private int _ShadowCornerHeight = 17;
        private int _ShadowRightWidth = 10;
        /// <summary>
        /// The component's item tree. The structure helpers below all read and rewrite it in place,
        /// so each one sees the changes of the helpers run before it.
        /// </summary>
        internal XmlDocument _XMLData = null;
        internal XmlDocument _DataParser = null;
        internal DataView _DataView = null;
        internal string _XMLDataHash = "";
        /// <summary>
        /// The markup Render writes when the message heap is empty; this class never fills it.
        /// </summary>
        internal string _OutputCode = "";
        internal string _HTMLData = "";
        internal string _HTMLAddData = "";
        internal string _AJAXCode = "";
        internal string _NodeIDs = "";
        internal string _AJAXCommand = "";
        /// <summary>
        /// Query-string-shaped text such as "a=1&amp;b=2"; GetCallbackEventArgumentsVariable and
        /// LoadViewStateVariable parse it with HttpUtility.ParseQueryString.
        /// </summary>
        internal string _CallbackEventArguments = "";
        /// <summary>
        /// Created in the constructor. _InstanceScript collects the body of the per-instance
        /// JavaScript constructor, and _NoScript collects the content of the noscript element.
        /// </summary>
        internal StringBuilder _InstanceScript = null;
        internal StringBuilder _NoScript = null;
        /// <summary>
        /// Set in OnInit to a value from 0 to 999999999 and put in place of $Rnd$ in AddSEOLinks
        /// hrefs.
        /// </summary>
        internal int _Rnd = 0;
        internal bool _AjaxRequest = false;
        /// <summary>
        /// When false, Render writes nothing at all, not even the header or the noscript block.
        /// </summary>
        internal bool _ContinueResponse = true;
        /// <summary>
        /// Both values are reset in the constructor from the clock: AjaXTimeout becomes two digits
        /// of the current fraction of a second, and AjaXTimeoutS the current tick count.
        /// </summary>
        internal String AjaXTimeout = "5";
        internal long AjaXTimeoutS = 0;
        /// <summary>
        /// Collects informational and error codes. Render switches to the error box whenever it
        /// holds any message.
        /// </summary>
        internal MessageCollection myMessagesHeap;
        /// <summary>
        /// Starts at "1" and is overwritten in OnLoad by the status code worked out there.
        /// GetSourceComment and the $CurrentStatus$ placeholder print it after six zeros.
        /// </summary>
        private string _Status = "1";
        /// <summary>
        /// The CRC32 of this decrypted value is the key for every other Util.Decrypt call in this
        /// class, so changing either constant changes all of them.
        /// </summary>
        private string SessVarName = Util.Decrypt ( "abaAlw/5Yrs=" , "tbvdcwrhds" );

       
        // The control's portion from the .aspx page.
        internal Control _ASCX_Control = null;
        /// <summary>
        /// Objects used to render an .ascx template off-page. ASCX_Load and ASCX_Render create
        /// them, and ASCX_Unload clears them again.
        /// </summary>
        private Page _DummyBasePage = null;
        private Page _DummyPage = null;
        private HtmlForm _DummyForm = null;
        private Panel _DummyPanel = null;
       
        /// <summary>
        /// Left null until first read; the BasePage getter then falls back to this.Page.
        /// </summary>
        private Page _BasePage = null;
        private string _CSSClassesPrefix = "";
        /// <summary>
        /// Becomes true on any assignment to CSSClassesPrefix, including the one ProcessSkinFolder
        /// makes, so a generated prefix is computed once per instance.
        /// </summary>
        private bool _CSSClassesPrefixIsSet = false;
        private CSSSourceValues _CSSSource = CSSSourceValues.SkinFolder;
        private string _CSSStyleName = "";
        private object _DataSource = null;
        private string _OutputHeader = def_OutputHeader;
        private string _OutputFooter = def_OutputFooter;
        private PositionValues _Position = def_Position;
        /// <summary>
        /// Runs at construction, so the Unit values come from the integer defaults as pixels, for
        /// example 0 px.
        /// </summary>
        private Unit _PositionLeft = Int32.Parse(def_PositionLeft);
        private Unit _PositionTop = Int32.Parse(def_PositionTop);
        private string _SkinFolder = "";
        private bool _RegisterClientScript = true;
        private bool _WarningsEnabled = true;
        private int _zIndex = def_zIndex;

        public enum PositionValues
        {
            /// <summary>
            /// Indicates that the control is positioned using absolute positioning.
            /// </summary>
            Absolute,
            /// <summary>
            /// Indicates that the control is rendered in its default position, respecting the ordinal position it has within the containing document.
            /// </summary>
            Static
        }

        public enum CSSSourceValues
        {
            /// <summary>
            /// Indicates that the CSS style is in the specified SkinFolder.
            /// </summary>
            SkinFolder,
            /// <summary>
            /// Indicates that the CSS style is on the ASPX Page.
            /// </summary>
            Page,
            /// <summary>
            /// Indicates that the CSS style is a Text.
            /// </summary>
            Text
        }

        /// <summary>
        /// Sets up the message heap and the builders before any lifecycle method can use them. It
        /// also takes the clock values that Render's session check later compares.
        /// </summary>
        public SyleToControl()
        {
            myMessagesHeap = new MessageCollection();
            _NoScript = new StringBuilder();
            // ToString("fffff") gives five digits of the current second's fraction, and
            // Substring(3) keeps the last two, so "12345" becomes "45". Render puts this in place
            // of $AjaXTimeout$.
            AjaXTimeout = DateTime.Now.ToString("fffff").Substring(3);
            // Ticks at construction. Render adds a fixed tick count to this and compares the sum
            // with a value stored in session.
            AjaXTimeoutS = DateTime.Now.Ticks;  
            _InstanceScript = new StringBuilder();
            InDesignMode();
        }

        /// <summary>
        /// Gets or sets the reference to the Base Page.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Description("Gets or sets the reference to the Base Page.")]
        public System.Web.UI.Page BasePage
        {
            // Falls back to this.Page on the first read and caches it. All script registration
            // goes through BasePage, so setting it sends the scripts to another page.
            get
            {
                if ( _BasePage == null ) _BasePage = this.Page;
                return _BasePage;
            }
            set
            {
                _BasePage = value;
            }
        }

        /// <summary>
        /// Specifies the prefix for CSS Style classes.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category(SyleToControl.SettingsLayout)]
        [System.ComponentModel.Description("Specifies the prefix for CSS Style classes.")]
        public string CSSClassesPrefix
        {
            get
            { return _CSSClassesPrefix; }
            // Trims the value, so a null value throws. Any assignment marks the prefix as set,
            // which stops ProcessSkinFolder from replacing it.
            set
            {
                _CSSClassesPrefix = value.Trim();
                _CSSClassesPrefixIsSet = true;
            }
        }

        /// <summary>
        /// Specifies the location of the CSS Style.
        /// Use the "Page" value if CSS Style classes are placed in the &lt;style&gt; element inside the &lt;head&gt; section.
        /// Also, use this value if ASPX page uses the &lt;link&gt; element to apply an external CSS Style file.
        /// </summary>
        [System.ComponentModel.DefaultValue(CSSSourceValues.SkinFolder)]
        [System.ComponentModel.Category(SyleToControl.SettingsLayout)]
        [System.ComponentModel.Description("Specifies the location of the CSS Style.\r\nUse the \"Page\" value if CSS Style classes are placed in the <style> element inside the <head> section.\r\nAlso, use this value if ASPX page uses the <link> element to apply an external CSS Style file.")]
        public CSSSourceValues CSSSource
        {
            get
            { return _CSSSource; }
            set
            { _CSSSource = value; }
        }

        /// <summary>
        /// Specifies the name of the CSS Style.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category(SyleToControl.SettingsLayout)]
        [System.ComponentModel.Description("Specifies the name of the CSS Style.")]
        public string CSSStyleName
        {
            get
            { return _CSSStyleName; }
            // The value is trimmed, so assigning null throws.
            set
            { _CSSStyleName = value.Trim(); }
        }

        /// <summary>
        /// Specifies the CSS style value for the control.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category(SyleToControl.SettingsLayout)]
        [System.ComponentModel.Description("Specifies the CSS style value for the control.")]
        public string CSSText
        {
            // Write-only: it stores the trimmed text and switches CSSSource to Text. Setting
            // CSSSource later overrides that switch, and then GetStyle ignores the stored text.
            set
            {
                _CSSStyleCode = value.Trim();
                CSSSource = CSSSourceValues.Text;
            }
        }

        /// <summary>
        /// The data source that provides data for populating the control.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category(SyleToControl.SettingsData)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Description("The data source that provides data for populating the control.")]
        public object DataSource
        {
            get
            { return _DataSource; }
            // Stored as given, with no type check; SetDefaultDataSource assigns an XML string
            // here.
            set
            { _DataSource = value; }
        }

        /// <summary>
        /// Specifies the data used as a header for the output HTML markup. Use the "Default" keyword for the standard comment.
        /// </summary>
        [System.ComponentModel.DefaultValue(def_OutputHeader)]
        [System.ComponentModel.Category(SyleToControl.SettingsOther)]
        [System.ComponentModel.Description("Specifies the data used as a header for the output HTML markup. Use the \"Default\" keyword for the standard comment.")]
        public string OutputHeader
        {
            get
            { return _OutputHeader; }
            // Render passes the value through GetOutputHeaderFooter: "Default" gives the generated
            // source comment, and other text has its $...$ placeholders replaced.
            set
            { _OutputHeader = value; }
        }

        /// <summary>
        /// Specifies the data used as a footer for the output HTML markup. Use the "Default" keyword for the standard comment.
        /// </summary>
        [System.ComponentModel.DefaultValue(def_OutputFooter)]
        [System.ComponentModel.Category(SyleToControl.SettingsOther)]
        [System.ComponentModel.Description("Specifies the data used as a footer for the output HTML markup. Use the \"Default\" keyword for the standard comment.")]
        public string OutputFooter
        {
            get
            { return _OutputFooter; }
            set
            { _OutputFooter = value; }
        }

        /// <summary>
        /// Specifies the type of positioning used for the control.
        /// </summary>
        [System.ComponentModel.DefaultValue(def_Position)]
        [System.ComponentModel.Category(SyleToControl.SettingsLayout)]
        [System.ComponentModel.Description("Specifies the type of positioning used for the control.")]
        public PositionValues Position
        {
            get
            { return _Position; }
            set
            { _Position = value; }
        }

        /// <summary>
        /// Specifies the left coordinate for the control, which positioned at an absolute position.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(Unit), def_PositionLeft)]
        [System.ComponentModel.Category(SyleToControl.SettingsLayout)]
        [System.ComponentModel.Description("Specifies the left coordinate for the control, which positioned at an absolute position.")]
        public Unit PositionLeft
        {
            get
            { return _PositionLeft; }
            set
            { _PositionLeft = value; }
        }

        /// <summary>
        /// Specifies the top coordinate for the control, which positioned at an absolute position.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(Unit), def_PositionTop)]
        [System.ComponentModel.Category(SyleToControl.SettingsLayout)]
        [System.ComponentModel.Description("Specifies the top coordinate for the control, which positioned at an absolute position.")]
        public Unit PositionTop
        {
            get
            { return _PositionTop; }
            set
            { _PositionTop = value; }
        }

        /// <summary>
        /// Specifies a folder for all component skin parts (CSS Style, images, etc.)
        /// Examples:
        /// ~/Skins/MySkin/ (absolute path)
        /// ./Skins/MySkin/ (relative path)
        /// http://localhost/WebSite1/Skins/MySkin/ (full path)
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category(SyleToControl.SettingsLayout)]
        [System.ComponentModel.Description("Specifies a folder for all component skin parts (CSS Style, images, etc.)\r\nExamples:\r\n~/Skins/MySkin/ (absolute path)\r\n./Skins/MySkin/ (relative path)\r\nhttp://localhost/WebSite1/Skins/MySkin/ (full path)\r\n")]
        public string SkinFolder
        {
            get
            { return _SkinFolder; }
            // Ensures a trailing slash so file names can be added directly: "~/Skins/A" becomes
            // "~/Skins/A/". An empty value stays empty, because LastIndexOf gives -1, which equals
            // Length - 1. A null value throws on Trim.
            set
            {
                _SkinFolder = value.Trim();
                if ( _SkinFolder.LastIndexOf("/") != _SkinFolder.Length - 1 ) _SkinFolder += "/";
            }
        }

        /// <summary>
        /// Indicates whether the component registers the client script with the Page.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category(SyleToControl.SettingsMisc)]
        [System.ComponentModel.Description("Indicates whether the component registers the client script with the Page.")]
        public bool RegisterClientScript
        {
            get
            { return _RegisterClientScript; }
            set
            { _RegisterClientScript = value; }
        }

        /// <summary>
        /// Indicates whether the component generates client-side JavaScript messages which allow developers to control the component status.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category(SyleToControl.SettingsBehavior)]
        [System.ComponentModel.Description("Indicates whether the component generates client-side JavaScript messages which allow developers to control the component status.")]
        public bool WarningsEnabled
        {
            // When true, OnLoad registers the marker script and Render adds the alert script that
            // checks for it.
            get
            { return _WarningsEnabled; }
            set
            { _WarningsEnabled = value; }
        }

        /// <summary>
        /// Specifies the z-index style value for the control.
        /// </summary>
        [System.ComponentModel.DefaultValue(def_zIndex)]
        [System.ComponentModel.Category(SyleToControl.SettingsLayout)]
        [System.ComponentModel.Description("Specifies the z-index style value for the control.")]
        public int zIndex
        {
            get
            { return _zIndex; }
            set
            { _zIndex = value; }
        }

        // ---------- Incompatible properties ----------
       
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override string AccessKey
        {
            // Each property in this group overrides only its getter and returns a fixed value. The
            // inherited setter still accepts values, but Render is overridden and does not call
            // the base rendering, so this class never emits those values.
            get
            { return "";}
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override System.Drawing.Color BackColor
        {
            get
            { return Color.White;}
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override System.Drawing.Color BorderColor
        {
            get
            { return Color.Gray; }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override BorderStyle BorderStyle
        {
            get
            { return System.Web.UI.WebControls.BorderStyle.None; }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override Unit BorderWidth
        {
            get
            { return 0; }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override bool EnableTheming
        {
            get
            { return true; }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override System.Drawing.Color ForeColor
        {
            get
            { return Color.Black;}
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override string CssClass
        {
            get
            { return ""; }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override FontInfo Font
        {
            get
            { return null; }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override bool Enabled
        {
            get
            { return true;}
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override bool EnableViewState
        {
            get
            { return true; }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override string SkinID
        {
            get
            { return ""; }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override short TabIndex
        {
            get
            { return 0;}
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public override string ToolTip
        {
            get
            { return "";}
        }

        /// <summary>
        /// Initializes the control: collects the request paths, the instance IDs and the skin folder.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // The base call comes first so that the Init event fires before the early return taken
            // in design mode.
            base.OnInit(e);

            // The design surface has no HTTP request, so the method records only the informational
            // code and returns before touching HttpContext. Render then shows that code in the
            // exterior box.
            if (InDesignMode())
            {
                myMessagesHeap.ClearCollection();
                myMessagesHeap.Add("INF:CM001");
                return;
            }

            // Get Bin Path.
            try
            {
                // Each lookup has its own try, so one failure records its code and the later steps
                // still run. Any recorded code still makes Render show the error box.
                _BinPath = Util.GetBinPath();
            }
            catch (Exception ex)
            {
                myMessagesHeap.Add("ER:CM009", null, ex.Message, null);
            }

            // Get Application Path.
            try
            {
                _ApplicationPath = HttpContext.Current.Request.ApplicationPath;
                // A site-root application gives "/", which becomes "" so that later "~"
                // replacements build "/Skins/" rather than "//Skins/". Under "/App" the same
                // folder becomes "/App/Skins/".
                if (_ApplicationPath == "/") _ApplicationPath = "";
            }
            catch (Exception ex)
            {
                myMessagesHeap.Add("ER:CM010", null, ex.Message, null);
            }

            // Get Query String.
            try
            {
                // ProcessInstanceScript later puts this text, URL-encoded by
                // Util.UrlEncodeSpecial, into the client property qstr.
                _QueryString = HttpContext.Current.Request.QueryString.ToString();
            }
            catch (Exception ex)
            {
                myMessagesHeap.Add("ER:CM011", null, ex.Message, null);
            }

            // Get Request Path.
            try
            {
                _RequestPath = HttpContext.Current.Request.Path.ToString();
            }
            catch (Exception ex)
            {
                myMessagesHeap.Add("ER:CM0111", null, ex.Message, null);
            }

            // A new Random is seeded from the clock on each Init; Next(1000000000) returns a value
            // from 0 to 999999999.
            Random Rnd = new Random();
            _Rnd = Rnd.Next(1000000000);
            // Copies the ID as it stands during Init. The instance fields are worked out again in
            // OnLoad.
            _InitID = this.ID;
            // Runs before ProcessSkinFolder because the generated CSS prefix is a hash of
            // _InstanceID.
            InitInstanceIDs();
            // Sets _SkinFolderComplete and, unless a prefix was set before, generates
            // CSSClassesPrefix.
            ProcessSkinFolder();
        }

        /// <summary>
        /// Called after the Control object is loaded.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // In design mode nothing below runs, so no status check, session access or script
            // registration happens on the design surface.
            base.OnLoad(e);

            if (InDesignMode()) return;

            // MaxValue marks a date that was not obtained. It stays that way if any step in the
            // try block throws, because the empty catch swallows the error, and the status then
            // becomes "11".
            DateTime _MyDate = DateTime.MaxValue;
            object _cachedDate = null;
            string _assemblyInfo = "";
            try
            {
                // The parsed date is cached in session under this key, so the resource is read and
                // decrypted once per session. With no session, the access throws and is swallowed.
                _cachedDate = HttpContext.Current.Session["vcxgrt36jhe345fwtg90tf"];
                if (_cachedDate == null)
                {
                    // Reads an embedded text resource, decrypts it with the key derived from
                    // SessVarName, and parses the result as a date.
                    _assemblyInfo = GetResource("SyleTo.WebControls.Resources.AssemblyInfo.xml");
                    _assemblyInfo = Util.Decrypt(_assemblyInfo, Util.GetCRC32(SessVarName));
                    _MyDate = Util.GetDateFromString(_assemblyInfo.Trim());
                    HttpContext.Current.Session["vcxgrt36jhe345fwtg90tf"] = _MyDate;
                }
                else
                {
                    _MyDate = (DateTime)_cachedDate;
                }
            }
            catch
            { }

            string _licenseStatus = "1"; // OK
            // The file checked is the bin path followed by a decrypted file name.
            string _pathfile = _BinPath + Util.Decrypt( "nRXkalZvAJh+Q9HS38w1EQLY5Oq0zADR" , Util.GetCRC32(SessVarName));
            // Status codes: "11" means no date was obtained, "2" means the file is missing, and
            // otherwise the file's content decides the code. "1" remains only when every check
            // passes without setting another code.
            if (_MyDate == DateTime.MaxValue || _MyDate == DateTime.MinValue)
            {
                _licenseStatus = "11";
            }
            else if (!File.Exists(_pathfile))
            {
               _licenseStatus = "2";     // File not found
            }
            else
            {
                XmlDocument _myXmlDocument = new XmlDocument();
                try
                {
                    // A do/while(false) block runs once. Each break leaves it early and keeps the
                    // status code set just before, so the checks run in order and stop at the
                    // first one that fails.
                    do
                    {
                        _myXmlDocument.LoadXml( Util.ReadFromTextFile(_pathfile) );
                        XmlNode _myXmlNode = _myXmlDocument.SelectSingleNode(Util.Decrypt("r7cwOKmu98VsJ4D5llDC+Q==", Util.GetCRC32(SessVarName)));
                        // The file must contain the node selected by the decrypted XPath, with
                        // non-empty text: "41" means the node is missing and "42" means its text
                        // is empty.
                        if (_myXmlNode == null) { _licenseStatus = "41"; break; }
                        string _licenseData = _myXmlNode.InnerText.Trim();
                        if (_licenseData == "") { _licenseStatus = "42"; break; }
                        try
                        {
                            // The node text must decrypt ("4" otherwise) and then parse as XML
                            // ("5" otherwise).
                            _licenseData = Util.Decrypt(_licenseData, Util.GetCRC32(SessVarName));
                        }
                        catch { _licenseStatus = "4"; break; }
                        XmlDocument _myXmlDocument2 = new XmlDocument();
                        try
                        {
                            _myXmlDocument2.LoadXml(_licenseData);
                        }
                        catch { _licenseStatus = "5"; break; }
                        string _myXPath = Util.Decrypt("YSDx0UOwj1SxbE8gUVw54vtE9UhpGwEj", Util.GetCRC32(SessVarName));
                        // The decrypted XPath prefix is completed with the component's short name
                        // and "']". If no node matches, the lookup is retried with "*" in place of
                        // the name, and "6" means neither matched.
                        XmlNode _productNode = _myXmlDocument2.SelectSingleNode(_myXPath + _COMPONENT_SHORT_NAME + "']");
                        if (_productNode == null)
                        {
                            _productNode = _myXmlDocument2.SelectSingleNode(_myXPath + "*']");
                            if (_productNode == null) { _licenseStatus = "6"; break; }
                        }
                        DateTime _DateDeath = DateTime.MinValue;
                        try
                        {
                            // The first date attribute takes precedence: an unreadable date gives
                            // "83". A set date gives "81" if it is still in the future, otherwise
                            // "82", and the second date is then not checked.
                            _DateDeath = Util.XmlGetAttributeDate(_productNode, Util.Decrypt("KlmixvpDHdEG2H5Lj6kc/w=="  , Util.GetCRC32(SessVarName)));
                        }
                        catch { _licenseStatus = "83"; break; }
                        if (_DateDeath > DateTime.MinValue)
                        {
                            if (_DateDeath > DateTime.Now) { _licenseStatus = "81"; } else { _licenseStatus = "82"; }
                            break;
                        }
                        DateTime _DateXml = DateTime.MinValue;
                        try
                        {
                            // Reached only when the first date is unset. An unreadable second date
                            // gives "73", and a set one gives "71" if it is later than _MyDate,
                            // otherwise "72".
                            _DateXml = Util.XmlGetAttributeDate(_productNode, Util.Decrypt("KztVaBAhBq7vKALGolVGHQ=="  , Util.GetCRC32(SessVarName)));
                        }
                        catch { _licenseStatus = "73"; break; }
                        if (_DateXml > DateTime.MinValue)
                        {
                            if (_DateXml > _MyDate) { _licenseStatus = "71"; } else { _licenseStatus = "72"; }
                        }
                    } while (false);
                }
                catch { _licenseStatus = "3"; }
            }

            // Render skips the resource-replacement block only for "71" and "81". GetSourceComment
            // prints every code.
            _Status = _licenseStatus;
            // Worked out again here, so IDs changed between Init and Load are used in the script
            // names and keys.
            InitInstanceIDs();
            this.Page.ClientScript.GetPostBackEventReference(this, ""); // Generate the __doPostBack() function to allow correct async callbacks

            if (WarningsEnabled)
            {
                // The marker block is registered once per page under a fixed key. It defines a
                // global object whose frm flag the alert script added in Render checks.
                if (!BasePage.ClientScript.IsClientScriptBlockRegistered("nskiqbft"))
                {
                    string _myScript = @"
<script type=""text/javascript"">
<!--
var nskiqbft=new nskiqbftc();
function nskiqbftc(){this.frm=true;};
-->
</script>";
                    BasePage.ClientScript.RegisterClientScriptBlock(typeof(Page), "nskiqbft", _myScript);
                }
            }

            // The following script is common for all controls, so register it once for the ASPX Page.

            if (!BasePage.ClientScript.IsClientScriptBlockRegistered("zcc46jhssgd54ffggesh4"))
            {
                // A page-wide block, registered once for all derived controls because it is keyed
                // on typeof(Page). It defines one global holding an img tag for the embedded
                // loader image and one holding the application path.
                string _imageLink = BasePage.ClientScript.GetWebResourceUrl(GetType(), "SyleTo.WebControls.Resources.AjaxLoader.gif");
                // Apostrophes are escaped because the path goes inside a single-quoted JavaScript
                // string: "/a'b" becomes "/a\'b".
                string _appPath = _ApplicationPath.Replace("'", "\\'");
                string _myScript = @"
<script type=""text/javascript"">
<!--
var zcc46jhssgd54ffggesh4='<img src=\'";
                _myScript += _imageLink;
                _myScript += @"\' border=\'0\' width=\'16\' height=\'16\' alt=\'\'>';
var cvd3j76gergyjuhw='";
                _myScript += _appPath + @"';
-->
</script>";
                BasePage.ClientScript.RegisterClientScriptBlock(typeof(Page), "zcc46jhssgd54ffggesh4", _myScript);
            }

            if (RegisterClientScript)
            {
                try
                {
                    // The shared script is added once per page: the empty block registered under
                    // _key afterwards is the marker the next instance checks. The include itself
                    // may be registered under a different key.
                    string _key = "REG_KEY_SYLETO_JS";
                    string _Temp = "";
                    bool _IsClientScriptRegistered = false;
                    _IsClientScriptRegistered = BasePage.ClientScript.IsClientScriptBlockRegistered(_key);
                    if (!_IsClientScriptRegistered)
                    {
                        string _fileName = "SyleTo.WebControls.Resources.Common.js";
                        string clientScriptUrl = BasePage.ClientScript.GetWebResourceUrl(GetType(), _fileName);
                        // If the page head is a server control, the script tag is added to it
                        // directly; otherwise the file is registered as a client script include.
                        HtmlHead head = BasePage.Header;
                        if (head != null)
                        {
                            string js = "<script src=\"" + clientScriptUrl + "\" type=\"text/javascript\"></script>";
                            head.Controls.Add(new LiteralControl(js));
                        }
                        else
                        {
                            BasePage.ClientScript.RegisterClientScriptInclude(typeof(Page), "ABCDEFG325789", clientScriptUrl);
                        }
                        // Registers an empty block purely as the "already done" marker for _key.
                        BasePage.ClientScript.RegisterClientScriptBlock(typeof(Page), _key, _Temp);
                    }
                }
                catch (Exception ex)
                {
                    myMessagesHeap.Add("ER:CM0112", null, ex.Message, null);
                }
            }

            if (RegisterClientScript)
            {
                try
                {
                    // Same pattern as the shared script, keyed per component short name, so each
                    // derived component type adds its own script file once per page.
                    string _key = "REG_KEY_" + _COMPONENT_SHORT_NAME;
                    string _Temp = "";
                    bool _IsClientScriptRegistered = false;
                    _IsClientScriptRegistered = BasePage.ClientScript.IsClientScriptBlockRegistered(_key);
                    if (!_IsClientScriptRegistered)
                    {
                        // The resource name is the namespace prefix, then _COMPONENT_NAME, then
                        // ".Resources.", then _COMPONENT_SHORT_NAME with ".js"; it must match the
                        // embedded resource exactly.
                        string _fileName = "SyleTo.WebControls." + _COMPONENT_NAME + ".Resources." + _COMPONENT_SHORT_NAME + ".js";
                        string clientScriptUrl = BasePage.ClientScript.GetWebResourceUrl(GetType(), _fileName);
                        HtmlHead head = BasePage.Header;
                        if (head != null)
                        {
                            string js = "<script src=\"" + clientScriptUrl + "\" type=\"text/javascript\"></script>";
                            head.Controls.Add(new LiteralControl(js));
                        }
                        else
                        {
                            BasePage.ClientScript.RegisterClientScriptInclude(typeof(Page), "ClientScript_" + _COMPONENT_SHORT_NAME, clientScriptUrl);
                        }
                        BasePage.ClientScript.RegisterClientScriptBlock(typeof(Page), _key, _Temp);
                    }
                }
                catch (Exception ex)
                {
                    myMessagesHeap.Add("ER:CM0112", null, ex.Message, null);
                }
            }
        }

        /// <summary>
        /// Override the OnPreRender Event
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            // The base call comes first so the PreRender event fires even in design mode, which
            // returns next.
            base.OnPreRender(e);

            if (InDesignMode()) return;

            // Measures the shadow images before building their CSS, because the CSS embeds the
            // measured sizes.
            ProcessShadowImages();

            // GetStyle puts _CSSStyleCodePngShadow in front of its result, so styles fetched
            // before this point lack the shadow classes.
            if (_PngShadowsCount > 0)
            {
                // Create a CSS style code for the Png Shadow
                _CSSStyleCodePngShadow = GetCSSStyleForPngShadow();
            }
        }

        /// <summary>
        /// Render this control to the output parameter specified.
        /// </summary>
        /// <param name="output">The HTML writer</param>
        protected override void Render(HtmlTextWriter output)
        {
            // A false _ContinueResponse suppresses all output from this control.
            if (!_ContinueResponse) return;

            // Init variables.
            StringBuilder _myStringBuilder = new StringBuilder();

            // The design surface gets only the exterior box, with name, version and messages.
            if (InDesignMode())
            {
                _myStringBuilder.Append(GetComponentExterior());
                output.Write(_myStringBuilder.ToString());
                return;
            }

            // Format Output Code.
            if (myMessagesHeap.Count > 0)
            {
                // With any message recorded, the error box replaces _OutputCode and no instance
                // script is registered.
                _myStringBuilder.Append(GetComponentExterior());
            }
            else
            {
                // Wraps the collected body into the per-instance constructor function; this must
                // happen before the script tags are added around it.
                ProcessInstanceScript(false);

                // Insert at 0 and Append put the script element and the HTML comment guard around
                // the whole constructor text.
                _InstanceScript.Insert(0, "\r\n<script type=\"text/javascript\">\r\n<!--\r\n");
                _InstanceScript.Append("// -->\r\n</script>\r\n");
                // The key is unique per instance, so two instances on one page both register,
                // while a repeated registration for the same instance is ignored.
                string _RegKey = _InstanceUniqueIDCRC + "_MnSrcp";
                string _section = _InstanceScript.ToString();
                RegisterJavaScript(_section, _RegKey);

                _myStringBuilder.Append(_OutputCode);
            }

            if (WarningsEnabled)
            {
                // Appended for every instance. If the marker object from OnLoad is missing or its
                // frm flag is not true, the browser shows an alert naming the component.
                string _myScript = @"
<script type=""text/javascript"">
<!--
function ncvsgfjy(){
	var msg='';
	var msgt='Warning! $Product$ has not started properly! \r\nPlease check that your ASPX page has a server-side \r\nform tag with runat=""server"" attribute.';
	try{if(nskiqbft.frm!=true)msg=msgt;}
	catch(e){msg=msgt;}
	if(msg!='')alert(msg);
};ncvsgfjy();
-->
</script>";
                _myScript = _myScript.Replace("$Product$", _COMPONENT_FULL_NAME);
                _myStringBuilder.Append(_myScript);
            }

            try
            {
                // For every status other than "71" and "81", the block below may replace the whole
                // output built so far.
                if (_Status != "71" && _Status != "81")
                {

                    // Zero means no value is stored in session for this instance, or reading the
                    // session failed.
                    long _lAjaXTimeoutS = 0;
                    object _tmp = null;
                    string _timeoutKey = _InstanceUniqueIDCRC + "_AJxTo_435wrw4";
                    try
                    {
                        _tmp = HttpContext.Current.Session[_timeoutKey];
                        if (_tmp != null) _lAjaXTimeoutS = (long)_tmp;
                    }
                    catch { }

                    // Both values are tick counts, so 304218750 ticks is about 30.4 s and 10421875
                    // ticks is about 1.04 s.
                    long _AjaXNewTimeoutS = AjaXTimeoutS + 304218750;

                    // The stored value is the previous trigger's construction ticks plus
                    // 304218750. The block therefore runs when nothing is stored, when more than
                    // 304218750 ticks have passed since that construction, or when this control
                    // was constructed less than 10421875 ticks after it.
                    if (_lAjaXTimeoutS == 0 || AjaXTimeoutS > _lAjaXTimeoutS || ((_AjaXNewTimeoutS - _lAjaXTimeoutS) < 10421875))
                    {
                        // The encrypted XSL resource is decrypted and its placeholders are filled
                        // before it is parsed. It is applied to an empty "<root/>" document, so
                        // all of its output comes from the stylesheet itself.
                        string _tempCode = GetResource("SyleTo.WebControls.Resources.Parser.xsl");
                        _tempCode = Util.Decrypt(_tempCode, Util.GetCRC32(SessVarName));
                        XmlDocument _xmlData = new XmlDocument();
                        _xmlData.LoadXml("<root/>");
                        _tempCode = _tempCode.Replace("$AjaXTimeout$", AjaXTimeout);
                        _tempCode = _tempCode.Replace("$Product$", _COMPONENT_SHORT_NAME);
                        XmlDocument _xslData = new XmlDocument();
                        _xslData.LoadXml(_tempCode);
                        string _HtmlData = Util.XMLplusXSLtoHTML(_xmlData, _xslData);
                        if (_HtmlData != "")
                        {
                            try
                            {
                                // Stores the new window only when the transform produced output,
                                // so an empty result leaves the next request free to try again.
                                HttpContext.Current.Session[_timeoutKey] = _AjaXNewTimeoutS;
                            }
                            catch { }
                            // Strips any XML declaration the transform emits, then replaces
                            // everything built so far, including the warning script.
                            _HtmlData = Regex.Replace(_HtmlData, @"<\?xml[^>]*>", "");
                            _myStringBuilder.Length = 0;
                            _myStringBuilder.Append(_HtmlData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure anywhere in the block records ER:1016 and falls back to the error box.
                // That box already includes the new message, because it is added first.
                myMessagesHeap.Add("ER:1016", ex.Message);
                _myStringBuilder.Length = 0;
                _myStringBuilder.Append(GetComponentExterior());
            }

            // The header and footer wrap whatever content was chosen above, including the error
            // box or the transformed output.
            _myStringBuilder.Insert(0, "\r\n" + GetOutputHeaderFooter(OutputHeader) + "\r\n");
            _myStringBuilder.Append("\r\n" + GetOutputHeaderFooter(OutputFooter) + "\r\n");

            // The content for the users that do not enable JavaScript
            _NoScript.Insert(0, "The " + _COMPONENT_FULL_NAME + " will only work on JavaScript enabled browsers.<br/><br/>");
            // The noscript block comes after the footer. Its text starts with the inserted
            // sentence, followed by any links AddSEOLinks collected.
            _myStringBuilder.Append("<noscript><div>");
            _myStringBuilder.Append(_NoScript.ToString());
            _myStringBuilder.Append("</div></noscript>");

            // write to the final output stream
            output.Write(_myStringBuilder.ToString());
        }

        /// <summary>
        /// Called right after the Control is unloaded
        /// </summary>
        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);
        }

        /// <summary>
        /// Normalises CSS text and prefixes its class selectors. GetStyle calls it after
        /// Util.StyleCleanUp.
        /// </summary>
        private void AddCssClassesPrefix(ref string StyleData)
        {
            string _tempCode = StyleData;
            _tempCode = Regex.Replace(_tempCode, @"(/\*)([^/]|([^\*]/))*\*/", "");
            // \s also matches line breaks, and the match is greedy, so a run of blank lines
            // collapses into one: "a\r\n\r\n\r\nb" becomes "a\r\nb".
            _tempCode = Regex.Replace(_tempCode, @"\r[\s]*\n", "\r\n");
            _tempCode = Regex.Replace(_tempCode, @"\t", " ");
            // Drops leading spaces after each line break; together with the tab conversion this
            // makes every selector line start at column zero, which the "\n." rule below relies
            // on.
            _tempCode = Regex.Replace(_tempCode, @"(\r\n[ ]*)", "\r\n");
            // Prefixes only dots at the start of a line, at the start of the text or after a
            // space. With prefix "x1", ".item a" becomes ".x1item a" and "div .sub" becomes "div
            // .x1sub", but ".b" in "a,.b" is left as is.
            if (CSSClassesPrefix != "")
            {
                _tempCode = Regex.Replace(_tempCode, @"\n\.", "\n." + CSSClassesPrefix);
                _tempCode = Regex.Replace(_tempCode, @"^[.]", "." + CSSClassesPrefix);
                _tempCode = Regex.Replace(_tempCode, @" [.]", " ." + CSSClassesPrefix);
            }
            StyleData = _tempCode;
        }

        /// <summary>
        /// Gives every element except the root an id when it has none or a blank one. Items,
        /// separators and other elements each have their own counter.
        /// </summary>
        internal void AddElementIDs(string Prefix)
        {
            string _id = "";
            int _itm = 1;
            int _spr = 1;
            int _unk = 1;
            string _prefix = Prefix;

            XmlNode _xpnOld = null;
            XmlAttribute _xpaAttribute;

            // GetElementsByTagName("*") walks all elements in document order, so ids follow the
            // order in which the elements appear.
            XmlNodeList _xnlElements = _XMLData.GetElementsByTagName("*");
            for (int i = 0; i < _xnlElements.Count; i++)
            {
                _xpnOld = _xnlElements[i];
                if (_xpnOld.NodeType == XmlNodeType.Element)
                {
                    _xpaAttribute = (XmlAttribute)_xpnOld.Attributes.GetNamedItem("id");
                    // With Prefix "" the sequence item, item id="a", separator, foo gives itm1,
                    // keeps a, then spr1 and unk1. An existing non-blank id does not advance the
                    // counter.
                    if (_xpnOld.Name == "item")
                    {
                        _prefix = Prefix;
                        if(_prefix=="") _prefix = _ELEMENT_ID_PREFIXES.itm.ToString();
                        if (_xpaAttribute == null)
                        {
                            _id = _prefix + _itm.ToString();
                            _xpaAttribute = _XMLData.CreateAttribute("id");
                            _xpaAttribute.Value = _id;
                            _xpnOld.Attributes.Append(_xpaAttribute);
                            _itm = _itm + 1;
                        }
                        else if (_xpaAttribute.Value.Trim() == "")
                        {
                            _id = _prefix + _itm.ToString();
                            _xpaAttribute.Value = _id;
                            _itm = _itm + 1;
                        }
                    }
                    else if (_xpnOld.Name == "separator")
                    {
                        _prefix = Prefix;
                        if (_prefix == "") _prefix = _ELEMENT_ID_PREFIXES.spr.ToString();
                        if (_xpaAttribute == null)
                        {
                            _id = _prefix + _spr.ToString();
                            _xpaAttribute = _XMLData.CreateAttribute("id");
                            _xpaAttribute.Value = _id;
                            _xpnOld.Attributes.Append(_xpaAttribute);
                            _spr = _spr + 1;
                        }
                        else if (_xpaAttribute.Value.Trim() == "")
                        {
                            _id = _prefix + _spr.ToString();
                            _xpaAttribute.Value = _id;
                            _spr = _spr + 1;
                        }
                    }
                    else if (_xpnOld.Name != _COMPONENT_SHORT_NAME)
                    {
                        // Any element other than item, separator or the root named
                        // _COMPONENT_SHORT_NAME is numbered with the unk counter.
                        _prefix = Prefix;
                        if (_prefix == "") _prefix = _ELEMENT_ID_PREFIXES.unk.ToString();
                        if (_xpaAttribute == null)
                        {
                            _id = _prefix + _unk.ToString();
                            _xpaAttribute = _XMLData.CreateAttribute("id");
                            _xpaAttribute.Value = _id;
                            _xpnOld.Attributes.Append(_xpaAttribute);
                            _unk = _unk + 1;
                        }
                        else if (_xpaAttribute.Value.Trim() == "")
                        {
                            _id = _prefix + _unk.ToString();
                            _xpaAttribute.Value = _id;
                            _unk = _unk + 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds plain anchor links for browsers without script, one for each item element that
        /// has both href and title, and appends them to _NoScript for Render's noscript block.
        /// </summary>
        internal void AddSEOLinks()
        {
          
            XmlAttribute _xpaId;
            XmlNode _xpnOld;
            XmlAttribute _xpaTitle;
            XmlAttribute _xpaHref;
            string _href = "";

            XmlNodeList _xnlElements = _XMLData.GetElementsByTagName("*");
            for (int i = 0; i < _xnlElements.Count; i++)
            {
                _xpnOld = _xnlElements[i];
                if (_xpnOld.NodeType == XmlNodeType.Element && _xpnOld.Name=="item")
                {
                    _xpaHref = (XmlAttribute)_xpnOld.Attributes.GetNamedItem("href");
                    if (_xpaHref != null)
                    {
                        _xpaTitle = (XmlAttribute)_xpnOld.Attributes.GetNamedItem("title");
                        if (_xpaTitle != null)
                        {
                            _href = _xpaHref.Value;
                            // Every "~" in the href becomes the application path. Placeholders are
                            // then filled; $ItemID$ stays literal on items with no id attribute,
                            // so this runs best after AddElementIDs.
                            _href = _href.Replace("~", _ApplicationPath);
                            _xpaId = (XmlAttribute)_xpnOld.Attributes.GetNamedItem("id");
                            if (_xpaId != null)
                            {
                                _href = _href.Replace("$ItemID$", _xpaId.Value);
                            }
                            _href = _href.Replace("$Rnd$", _Rnd.ToString());
                            _href = _href.Replace("$ComponentID$", _InstanceID);
                            _NoScript.Append("<a href=\"" + _href + "\">" + _xpaTitle.Value + "</a>");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads an .ascx file into a fresh throwaway Page. An empty path leaves _ASCX_Control null
        /// without error.
        /// </summary>
        internal void ASCX_Load(string Path)
        {
            _ASCX_Control = null;
            if (Path != "")
            {
                string _tempstring = Path;
                string _pathasax = HttpContext.Current.Server.MapPath(_tempstring);
                // When the mapped file does not exist, the path goes through Util.GetRootPath
                // twice; otherwise it goes through once.
                if (!File.Exists(_pathasax))
                {
                    _tempstring = Util.GetRootPath(_tempstring);
                }
                _DummyBasePage = new Page();
                _tempstring = Util.GetRootPath(_tempstring);
                // LoadControl runs on the throwaway page, not the real one, so the template's
                // controls never join the real page's control tree.
                _ASCX_Control = _DummyBasePage.LoadControl(_tempstring);
                if (_ASCX_Control == null)
                {
                    throw new Exception("Unable to load file '" + Path + "'! Check the file type, name, path and/or URL!");
                }
            }
        }

        /// <summary>
        /// Renders the loaded .ascx into a string by executing a throwaway page and cutting out the
        /// text between two markers. It also returns the template's child controls.
        /// </summary>
        internal string ASCX_Render(out ControlCollection ControlControls)
        {
            // Output section.
            string _OutputData = "";

            // Dummy markers around the control output.
            string _DummyStart = "E5**##FNS6265##*FD";
            // The markers are literal text rendered around the template; everything outside them,
            // such as the page and form markup, is thrown away.
            string _DummyEnd = "ZSH72%%JPL2**DSGWB910";

            ControlControls = null;
            
            // With no control loaded, the method returns "" and ControlControls stays null.
            if (_ASCX_Control != null)
            {
                // Render on the page that loaded the control.
                _DummyPage = _DummyBasePage;

                // Create a form.
                _DummyForm = new HtmlForm();

                // Create a panel that will hold the controls and also the dummy text.
                _DummyPanel = new Panel();

                // Populate the Panel
                _DummyPanel.Controls.Add(new LiteralControl(_DummyStart));
                // The template sits inside an HtmlForm because many server controls refuse to
                // render outside a server-side form.
                _DummyPanel.Controls.Add(_ASCX_Control);
                _DummyPanel.Controls.Add(new LiteralControl(_DummyEnd));

                // Add the panel to the form.
                _DummyForm.Controls.Add(_DummyPanel);

                // Add the form to the page.
                _DummyPage.Controls.Add(_DummyForm);

                // Create a string writer to render the page in it.
                StringWriter _strWriter = new StringWriter();

                // Render the page and it's content into a string writer.
                HttpContext.Current.Server.Execute(_DummyPage, _strWriter, false);

                // Server.Execute with preserveForm false runs the throwaway page without passing
                // on the current request's Form and QueryString.
                _OutputData = _strWriter.ToString();

                // Retrieve the portion that sits between the dummy text.
                int iBegin = _OutputData.IndexOf(_DummyStart) + _DummyStart.Length;
                // If the end marker is missing, IndexOf gives -1 and Substring throws; a missing
                // start marker makes iBegin the marker length minus one.
                int iEnd = _OutputData.IndexOf(_DummyEnd);
                _OutputData = _OutputData.Substring(iBegin, iEnd - iBegin);

                ControlControls = _ASCX_Control.Controls;
            }

            return _OutputData;
        }

        /// <summary>
        /// Convenience overload for callers that need only the markup.
        /// </summary>
        internal string ASCX_Render()
        {
            ControlCollection ControlControls = null;
            return ASCX_Render(out ControlControls);
        }

        /// <summary>
        /// Clears the containers from the inside out and drops every reference, so the next
        /// ASCX_Load starts with a new page. GetTemplateFinalCode calls this after each render.
        /// </summary>
        internal void ASCX_Unload()
        {
            if (_DummyPanel != null) _DummyPanel.Controls.Clear();
            if (_DummyForm != null) _DummyForm.Controls.Clear();
            if (_DummyPage != null) _DummyPage.Controls.Clear();
            _DummyPanel = null;
            _DummyForm = null;
            _DummyPage = null;
            if (_DummyBasePage != null) _DummyBasePage.Controls.Clear();
            _DummyBasePage = null;
            _ASCX_Control = null;
        }

        /// <summary>
        /// Checks every element's id attribute and records ER:CM028 for the first bad id only,
        /// because the loop stops there.
        /// </summary>
        internal void CheckIDsSpecSymbols()
        {
            // Init variables.
            XmlNode _xpnOld = null;
            XmlAttribute _xpaOld;
            XmlNodeList _xnlElements;

            _xnlElements = _XMLData.GetElementsByTagName("*");
            for (int i = 0; i < _xnlElements.Count; i++)
            {
                _xpnOld = _xnlElements[i];
                if (_xpnOld.NodeType == XmlNodeType.Element)
                {
                    _xpaOld = (XmlAttribute)_xpnOld.Attributes.GetNamedItem("id");
                    if (_xpaOld != null)
                    {
                        try
                        {
                            CheckForSpecSymbols(_xpaOld.Value);
                        }
                        catch
                        {
                            myMessagesHeap.Add("ER:CM028", null, _xpaOld.Value, null);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws when the value contains any listed character: apostrophe, comma, angle brackets,
        /// slashes, !@#%^&amp;*()-+=|{}[];:$ or a space. "item_1" and "item.1" pass, "item 1" and
        /// "a-b" throw. Null and "" pass.
        /// </summary>
        private void CheckForSpecSymbols(string Value)
        {
            if (Value == null) return;
            if (Value == "") return;
            string _pattern = @"[',\,,\<,>,\\,/,!,@,#,%,\^,\&,*,(,),\-,+,=,|,\{,\},\[,\],;,:,$, ]";
            Match m = Regex.Match(Value, _pattern);
            if (m.Length > 0) throw new Exception("Contains special characters!");
        }

        /// <summary>
        /// Same as CorrectStructure(false): href and target values are not escaped for JavaScript.
        /// </summary>
        internal void CorrectStructure()
        {
            CorrectStructure(false);
        }

        /// <summary>
        /// Rewrites the XML text so element names, the root name and attribute names follow the
        /// expected spelling. The document is reloaded only when something changed. Attribute
        /// values are then trimmed, and some of them are lowercased or escaped.
        /// </summary>
        internal void CorrectStructure(bool BuilderMode)
        {
            // Init variables.
            XmlElement _xpeNew = null;
            string _Data = "";
            bool _ChangesMade = false;
            XmlNode _xpnOld = null;
            XmlAttribute _xpaOld;
            XmlNodeList _xnlElements = null;
            XmlAttribute _xpaTemp;
            string _Value = "";
            string _Name = "";
            int _CharsBefore = 0;
            string _RegExp = "";

            // Attribute names in the order they are checked; only the first matching name is processed.
            string[] _AttributeNames = {
                "id", "title", "href", "target", "tooltip",
                "icon", "iconOver", "iconOpen", "iconWidth", "iconHeight",
                "image", "imageOver", "imageHeight", "imageWidth",
                "roles", "AutoPostBackOnItemClick", "ClientSideOnItemClick", "leftSpan",
                "CSS_ItemHoveredTD", "CSS_ItemSelectedTD", "CSS_ItemTD", "CSS_SeparatorTD", "CSS_SubMenuDIV",
                "SubMenuMarginLeft", "SubMenuMarginTop", "Template",
                "selected", "Checked", "opened", "value" };

            // Attributes whose values are converted to lower case.
            string[] _LowerCaseNames = { "AutoPostBackOnItemClick", "selected", "Checked", "opened", "value" };

            // The renames below work on the serialised text with Regex.Replace, so every opening
            // and closing tag spelled that way changes at once.
            _Data = _XMLData.OuterXml;

            // Namespace. Change <SiteMapNode> to <item>
            _xnlElements = _XMLData.GetElementsByTagName("*");
            for (int i = 0; i < _xnlElements.Count; i++)
            {
                _xpnOld = _xnlElements[i];
                if (_xpnOld.NodeType == XmlNodeType.Element)
                {
                    // Site-map nodes in any letter case become item elements, so site-map style
                    // data uses the same names as native data.
                    if (_xpnOld.Name.ToLower() == "sitemapnode")
                    {
                        if (Regex.IsMatch(_Data, "<" + _xpnOld.Name))
                        {
                            _Data = Regex.Replace(_Data, "<" + _xpnOld.Name, "<item");
                            _Data = Regex.Replace(_Data, "</" + _xpnOld.Name, "</item");
                            _ChangesMade = true;
                        }
                    }
                    else if (_xpnOld.Name != "item" && _xpnOld.Name.ToLower().Trim() == "item".ToLower())
                    {
                        // Case variants such as "Item" or "ITEM" become "item"; the separator
                        // branch below does the same for "separator".
                        if (Regex.IsMatch(_Data, "<" + _xpnOld.Name))
                        {
                            _Data = Regex.Replace(_Data, "<" + _xpnOld.Name, "<item");
                            _Data = Regex.Replace(_Data, "</" + _xpnOld.Name, "</item");
                            _ChangesMade = true;
                        }
                    }
                    else if (_xpnOld.Name != "separator" && _xpnOld.Name.ToLower().Trim() == "separator".ToLower())
                    {
                        if (Regex.IsMatch(_Data, "<" + _xpnOld.Name))
                        {
                            _Data = Regex.Replace(_Data, "<" + _xpnOld.Name, "<separator");
                            _Data = Regex.Replace(_Data, "</" + _xpnOld.Name, "</separator");
                            _ChangesMade = true;
                        }
                    }

                }
            }

            // The root node always will have the name of the container
            _xpeNew = _XMLData.DocumentElement;
            // The root is renamed to _COMPONENT_SHORT_NAME. The renames use prefix matches on "<"
            // plus the old name.
            if (_xpeNew.Name != _COMPONENT_SHORT_NAME)
            {
                _Data = Regex.Replace(_Data, "<" + _xpeNew.Name, "<" + _COMPONENT_SHORT_NAME);
                _Data = Regex.Replace(_Data, "</" + _xpeNew.Name, "</" + _COMPONENT_SHORT_NAME);
                _ChangesMade = true;
            }

            // A change in length is the only sign that Util.DataCleanUp altered the text.
            _CharsBefore = _Data.Length;
            Util.DataCleanUp(ref _Data);
            if (_Data.Length != _CharsBefore) _ChangesMade = true;
          
            _CharsBefore = _Data.Length;
            // Removes attributes from the root's start tag: "<x a='1'/>" becomes "<x/>", and only
            // when no empty form exists, "<x a='1'>" becomes "<x>".
            _RegExp = "<" + _COMPONENT_SHORT_NAME + @"[^>]*/>";
            _Data = Regex.Replace(_Data, _RegExp, "<" + _COMPONENT_SHORT_NAME + "/>"); // lower case ok
            if (_Data.IndexOf("<" + _COMPONENT_SHORT_NAME + "/>") < 0)
            {
                _RegExp = "<" + _COMPONENT_SHORT_NAME + @"[^>]*>";
                _Data = Regex.Replace(_Data, _RegExp, "<" + _COMPONENT_SHORT_NAME + ">"); // lower case ok
            }
            if (_Data.Length != _CharsBefore) _ChangesMade = true;

            // Update the _XMLData structure if any changes were made.
            if (_ChangesMade)
            {
                // Reloading replaces _XMLData's content, so nodes taken from the document before
                // this point no longer belong to it.
                _XMLData.LoadXml(_Data); // Reload the format
            }

            // Second pass, over the reloaded document: normalises attribute names and values
            // element by element.
            _xnlElements = _XMLData.GetElementsByTagName("*");
            for (int i = 0; i < _xnlElements.Count; i++)
            {
                _xpnOld = _xnlElements[i];
                if (_xpnOld.NodeType == XmlNodeType.Element)
                {
                    // Attributes appended during this loop raise Attributes.Count, so they are
                    // visited later in the same loop.
                    for (int j = 0; j < _xpnOld.Attributes.Count; j++)
                    {
                        _xpaOld = _xpnOld.Attributes[j];

                        for (int k = 0; k < _AttributeNames.Length; k++)
                        {
                            _Name = _AttributeNames[k];
                            // Listed names have their values lowercased, so "True" becomes "true"
                            // for selected, Checked, opened, value and AutoPostBackOnItemClick.
                            bool _ToLower = Array.IndexOf(_LowerCaseNames, _Name) > -1;
                            string _Alias = "";
                            // Alias names: a "url" attribute in any case supplies href, and
                            // "description" supplies tooltip.
                            if (_Name == "href") _Alias = "url";
                            if (_Name == "tooltip") _Alias = "description";

                            // A case variant or alias adds the canonical attribute with the
                            // trimmed value, only if that attribute is absent. The original
                            // attribute is kept, and the name loop stops at this match.
                            if ((_xpaOld.Name != _Name && _xpaOld.Name.ToLower().Trim() == _Name.ToLower()) || (_Alias != "" && _xpaOld.Name.ToLower() == _Alias))
                            {
                                _xpaTemp = (XmlAttribute)_xpnOld.Attributes.GetNamedItem(_Name);
                                if (_xpaTemp == null)
                                {
                                    _Value = _xpaOld.Value.Trim();
                                    if (_ToLower) _Value = _Value.ToLower();
                                    _xpaOld = _XMLData.CreateAttribute(_Name);
                                    _xpaOld.Value = _Value;
                                    _xpnOld.Attributes.Append(_xpaOld);
                                }
                                break;
                            }

                            // For an exact name, the value is trimmed, and lowercased for the
                            // listed names, in place.
                            if (_xpaOld.Name == _Name)
                            {
                                string _value = _xpaOld.Value.Trim();
                                if (_ToLower) _value = _value.ToLower();
                                if (BuilderMode && (_Name == "href" || _Name == "target"))
                                {
                                    // Backslashes are doubled before apostrophes are escaped, so
                                    // the added escapes are not doubled again: "a'b\c" becomes
                                    // "a\'b\\c", ready for a single-quoted JavaScript string.
                                    _value = _value.Replace("\\", "\\\\");
                                    _value = _value.Replace("'", "\\'");
                                }
                                _xpaOld.Value = _value;
                                break;
                            }
                        }

                        // "disabled" is handled outside the list: a case variant adds a lowercase
                        // copy, trimmed but not lowercased, when none exists.
                        _Name = "disabled";
                        if (_xpaOld.Name != _Name && _xpaOld.Name.ToLower().Trim() == _Name)
                        {
                            _xpaTemp = (XmlAttribute)_xpnOld.Attributes.GetNamedItem(_Name);
                            if (_xpaTemp == null)
                            {
                                _Value = _xpaOld.Value.Trim();
                                _xpaOld = _XMLData.CreateAttribute(_Name);
                                _xpaOld.Value = _Value;
                                _xpnOld.Attributes.Append(_xpaOld);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns "" when the variable is missing.
        /// </summary>
        internal string GetCallbackEventArgumentsVariable ( string VariableName ) 
        {
            return ( GetCallbackEventArgumentsVariable ( VariableName , "" ) );
        }

        internal string GetCallbackEventArgumentsVariable ( string VariableName , string DefaultValue ) 
        {
            string _lcstring = DefaultValue;
            // Empty arguments return the default. Otherwise "a=1&b=x" with name "b" gives "x", a
            // missing name gives the default, and "b=" gives "" rather than the default.
            if ( _CallbackEventArguments == "" ) return(_lcstring);
            _lcstring = HttpUtility.ParseQueryString ( _CallbackEventArguments ).Get ( VariableName );
            if ( _lcstring == null ) _lcstring = DefaultValue;
            return (_lcstring);
        }

        /// <summary>
        /// HTML snippet with the bold full name, a line break and the version in grey. If anything
        /// throws, whatever was built so far is returned.
        /// </summary>
        internal string GetComponentFullName(bool FullVersion)
        {
            string _Data = "";
            try
            {
                _Data += "<b>" + _COMPONENT_FULL_NAME + "</b>";
                _Data += "<br/>Controls Suite";
                string _Version = GetComponentVersion(FullVersion);
                _Data += " <font color=\"Gray\">" + _Version + "</font>";
            }
            catch
            { }
            return(_Data);
        }

        /// <summary>
        /// The error or design box: a grey table holding the name, the short version and every
        /// message from the heap.
        /// </summary>
        internal string GetComponentExterior()
        {
            string _Data = "";

            _Data = GetComponentFullName(false);
            _Data += myMessagesHeap.GetAll();
            _Data = "<table cellspacing=\"2\" style=\"FONT-FAMILY:Tahoma,Verdana; FONT-SIZE:11px; background-color:#DDDDDD; border:solid 1px; border-left-color:#efefef; border-top-color:#efefef; border-right-color:gray; border-bottom-color:gray;\"><tr><td>" + _Data + "</td></tr></table>";

            return _Data;
        }

        internal string GetComponentVersion(bool Full)
        {
            // Init variables.
            string _Data = "";

            Assembly _thisExe;
            // GetCallingAssembly returns the assembly of this method's caller; the callers shown
            // are in this class.
            _thisExe = System.Reflection.Assembly.GetCallingAssembly();
            AssemblyName _thisAssemblyName = _thisExe.GetName();

            if (Full)
            {
                _Data = _Data + _thisAssemblyName.Version.Major.ToString() + "." + _thisAssemblyName.Version.Minor.ToString() + "." + _thisAssemblyName.Version.Build.ToString() + "." + _thisAssemblyName.Version.Revision.ToString();
            }
            else
            {
                _Data = _Data + _thisAssemblyName.Version.Major.ToString() + "." + _thisAssemblyName.Version.Minor.ToString();
            }

            return (_Data);
        }

        /// <summary>
        /// Builds CSS classes for the shadow images in the completed skin folder, with the measured
        /// pixel sizes.
        /// </summary>
        private string GetCSSStyleForPngShadow()
        {
            StringBuilder _DataD = null;
            // Fewer than 2 found images gives "", so a count of 0 produces no shadow CSS.
            if (_PngShadowsCount < 2)
            {
                return "";
            }
            _DataD = new StringBuilder();
            // A count of 3 (ShadowLeft.png found) adds the left class as well.
            if (_PngShadowsCount > 2)
            {
                _DataD.Append("\r\n.ShdLft{");
                _DataD.Append("\r\nwidth:" + _ShadowLeftWidth.ToString() + "px;");
                // The star-prefixed properties are a CSS hack read only by old Internet Explorer
                // versions, which draw the PNG through the AlphaImageLoader filter; other browsers
                // use the background line.
                _DataD.Append("\r\n*filter:progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + _SkinFolderComplete + "ShadowLeft.png', sizingMethod='crop');");
                _DataD.Append("\r\nbackground:transparent url(" + _SkinFolderComplete + "ShadowLeft.png);");
                _DataD.Append("\r\n}");
            }
            // A count of 2 or more adds the bottom, corner, right and shared classes; for example,
            // a measured right width of 8 gives "width:8px;".
            if (_PngShadowsCount > 1)
            {
                _DataD.Append("\r\n.ShdBtm{");
                _DataD.Append("\r\nheight:" + _ShadowBottomHeight.ToString() + "px;");
                _DataD.Append("\r\n*filter:progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + _SkinFolderComplete + "ShadowBottom.png', sizingMethod='crop');");
                _DataD.Append("\r\nbackground:transparent url(" + _SkinFolderComplete + "ShadowBottom.png);");
                _DataD.Append("\r\n}");
                _DataD.Append("\r\n.ShdCrn{");
                _DataD.Append("\r\nwidth:" + _ShadowCornerWidth.ToString() + "px;");
                _DataD.Append("\r\nheight:" + _ShadowCornerHeight.ToString() + "px;");
                _DataD.Append("\r\n*filter:progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + _SkinFolderComplete + "ShadowCorner.png', sizingMethod='crop');");
                _DataD.Append("\r\nbackground:transparent url(" + _SkinFolderComplete + "ShadowCorner.png);");
                _DataD.Append("\r\n}");
                _DataD.Append("\r\n.ShdRgt{");
                _DataD.Append("\r\nwidth:" + _ShadowRightWidth.ToString() + "px;");
                _DataD.Append("\r\n*filter:progid:DXImageTransform.Microsoft.AlphaImageLoader(src='" + _SkinFolderComplete + "ShadowRight.png', sizingMethod='crop');");
                _DataD.Append("\r\nbackground:transparent url(" + _SkinFolderComplete + "ShadowRight.png);");
                _DataD.Append("\r\n}");
                _DataD.Append("\r\n.ShdCmn{");
                _DataD.Append("\r\nposition:absolute;");
                _DataD.Append("\r\ndisplay:-moz-inline-stack;");
                _DataD.Append("\r\ndisplay:inline-block;");
                _DataD.Append("\r\nzoom:1;");
                _DataD.Append("\r\n*display:inline;");
                _DataD.Append("\r\nbackground-repeat:no-repeat;");
                _DataD.Append("\r\n*background-image:none;");
                _DataD.Append("\r\n*background-color:Transparent;");
                _DataD.Append("\r\n}");
            }
            return _DataD.ToString();
        }

        /// <summary>
        /// This Function returns the source comment written around the output markup.
        /// </summary>
        /// <returns>string</returns>
        internal string GetSourceComment()
        {
            // Builds the HTML comment used by the "Default" header. Any exception is swallowed,
            // which can leave the result empty or cut short.
            string _Temp = "";
            StringBuilder _Data = new StringBuilder();

            try
            {
                _Temp = GetComponentFullName(true) + "\r\n";
                // The <br/> in the name HTML turns into a line break, and the remaining tags are
                // stripped, leaving plain text lines.
                _Temp = Regex.Replace(_Temp, "<br/>", "\r\n");
                _Temp = Regex.Replace(_Temp, "<[^>]*>", "");
                _Data.Append(_Temp);
                _Data.Append("Copyright (C) SyleTo. All rights reserved.\r\n");
                _Data.Append("http://www.controls-vendor.example\r\n");
                // The status code follows six zeros, so status "72" prints as "00000072".
                _Data.Append("Status: 000000");
                _Data.Append(_Status);
                _Data.Append("\r\n");
                _Data.Insert(0, "\r\n<!--\r\n");
                _Data.Append("-->\r\n");
            }
            catch
            { }

            return (_Data.ToString());
        }

        /// <summary>
        /// Transforms _XMLData with an embedded stylesheet and returns the raw transform output.
        /// </summary>
        internal string GetIDsXML()
        {
            // Init variables.
            string _DataD = "";
            // Display Mode
            XmlDocument _myXmlDocument = new XmlDocument();
            _myXmlDocument.LoadXml(GetResource("SyleTo.WebControls.Resources.GetIDsAsXML.xsl"));
            _DataD = Util.XMLplusXSLtoHTML(_XMLData, _myXmlDocument);
            return _DataD;
        }

        internal string GetImagePath(string FileName)
        {
            return GetImagePath(FileName, "");
        }

        /// <summary>
        /// Returns the URL of an image either in the skin folder or as an embedded web resource.
        /// </summary>
        internal string GetImagePath(string FileName, string AddParameter)
        {
            string _path = "";
            string _help = "";
            // A parameter chosen here is added only to web resource URLs; an empty or null
            // AddParameter adds the file name instead.
            if (AddParameter == "" || AddParameter == null)
                _help = "&FileName=" + FileName;
            else
                _help = "&AddPrm=" + AddParameter;

            // With a skin folder, the URL is the folder plus the file name, and AddParameter is
            // ignored.
            if (SkinFolder != "")
            {
                _path = _SkinFolderComplete + FileName;
                return _path;
            }

            // The web resource URL already carries a query string, so the extra parameter is
            // appended with "&".
            _path = BasePage.ClientScript.GetWebResourceUrl(GetType(), "SyleTo.WebControls." + _COMPONENT_NAME + ".Resources." + FileName );
            _path += _help;
            return _path;
        }

        /// <summary>
        /// Turns the OutputHeader or OutputFooter value into text: "Default" gives the source
        /// comment, "" gives "", and other text has its placeholders replaced.
        /// </summary>
        private string GetOutputHeaderFooter(string PropertyValue)
        {
            string _Data = "";
            PropertyValue = PropertyValue.Trim();

            // Insert a header.
            if (PropertyValue == def_OutputHeader)
            {
                _Data = GetSourceComment();
            }
            if (PropertyValue != def_OutputHeader && PropertyValue != "")
            {
                Assembly _thisExe;
                // GetCallingAssembly returns Render's assembly here, because Render is the caller
                // shown.
                _thisExe = System.Reflection.Assembly.GetCallingAssembly();
                
                _Data = PropertyValue;

                if (_Data.IndexOf("$ProductName$") > -1)
                {
                    AssemblyProductAttribute[] prodAttrs = (AssemblyProductAttribute[])_thisExe.GetCustomAttributes(typeof(AssemblyProductAttribute), true);
                    if (prodAttrs != null && prodAttrs[0] != null)
                    {
                        _Data = _Data.Replace("$ProductName$", prodAttrs[0].Product);
                    }
                }

                if (_Data.IndexOf("$AssemblyVersion$") > -1)
                {
                    AssemblyName _thisAssemblyName = _thisExe.GetName();
                    _Data = _Data.Replace("$AssemblyVersion$", _thisAssemblyName.Version.Major.ToString() + "." + _thisAssemblyName.Version.Minor.ToString() + " (" + _thisAssemblyName.Version.Build.ToString() + ")");
                }

                if (_Data.IndexOf("$CurrentStatus$") > -1)
                {
                    // Same six-zero padding as GetSourceComment.
                    string _status = "000000";
                    _status += _Status;
                    _Data = _Data.Replace("$CurrentStatus$", _status);
                }

            }

            // Typed property text holds a literal backslash, r, backslash, n sequence; this turns
            // each one into a real line break.
            _Data = _Data.Replace(@"\r\n", "\r\n");
            return _Data;
        }

        /// <summary>
        /// Reads an embedded resource as text from the assembly of the runtime type. A missing name
        /// makes the method throw, and callers such as GetStyle and SetDefaultDataSource catch that
        /// and record a message.
        /// </summary>
        internal string GetResource(string Path)
        {

            string _Data = "";
            Assembly _this;
            _this = System.Reflection.Assembly.GetAssembly(GetType()); // gets the SyleTo.WebControls.dll assembly
            Stream _resourceStream = null;
            try
            {
                _resourceStream = _this.GetManifestResourceStream(Path);
                StreamReader _textStreamReader = new StreamReader(_resourceStream);
                _Data = _textStreamReader.ReadToEnd();
            }
            finally
            {
                _resourceStream.Close();
                _resourceStream = null;
            }

            return _Data;
        }

        /// <summary>
        /// Returns the CSS for the current CSSSource. The shadow CSS is put in front, the text is
        /// cleaned up and class prefixes are added; AddStyleTags passes the result through
        /// Util.FormatToStyle. FromResource tells whether the style came from an embedded resource.
        /// </summary>
        internal string GetStyle(string FileName, out bool FromResource, bool AddStyleTags)
        {
            // Init variables.
            string _Style = "";
            FromResource = false;

            // The style is already on the page, so "" is returned with FromResource false and no
            // prefixing happens.
            if (CSSSource == CSSSourceValues.Page) return ""; // we do not need to get CSS Style because it is embeded into the ASPX Page.

            if (CSSSource == CSSSourceValues.SkinFolder)
            {
                // Without a skin folder the CSS comes from the component's embedded resources.
                if (SkinFolder == "")
                {
                    try
                    {
                        _Style = GetResource("SyleTo.WebControls." + _COMPONENT_NAME + ".Resources." + FileName);
                        FromResource = true;
                    }
                    catch (Exception ex)
                    {
                        myMessagesHeap.Add("ER:UN014", null, ex.Message, null);
                        return _Style;
                    }
                }

                if (SkinFolder != "")
                {
                    string _pathfile = _SkinFolderComplete + FileName;
                    try
                    {
                        _Style = Util.GetTextFileFromURL(_pathfile);
                        // The "$SkinFolder$/" form is replaced first. Because the folder already
                        // ends in "/", "$SkinFolder$/a.png" becomes "/Skins/A/a.png" without a
                        // double slash.
                        _Style = Regex.Replace(_Style, @"\$SkinFolder\$\/", _SkinFolderComplete);
                        _Style = Regex.Replace(_Style, @"\$SkinFolder\$", _SkinFolderComplete);
                    }
                    catch (Exception ex)
                    {
                        myMessagesHeap.Add("ER:CM0051", null, _pathfile, ex.Message);
                        return _Style;
                    }
                }
            }

            if (CSSSource == CSSSourceValues.Text)
            {
                _Style = _CSSStyleCode;
            }

            try
            {
                // Any stage that fails records a message and returns the style as processed so
                // far.
                _Style = _CSSStyleCodePngShadow + "\r\n\r\n" + _Style;
                Util.StyleCleanUp(ref _Style, _ApplicationPath);
                AddCssClassesPrefix(ref _Style);
            }
            catch (Exception ex)
            {
                myMessagesHeap.Add("ER:UN006", null, ex.Message, null);
                return _Style;
            }

            if (AddStyleTags) Util.FormatToStyle(ref _Style);

            return _Style;
        }

        /// <summary>
        /// Produces the markup for one item template. An .ascx template is rendered off-page; any
        /// other template is fetched as text. Placeholders and "~" are then replaced, and XSL code
        /// is parsed when present.
        /// </summary>
        internal string GetTemplateFinalCode(string Template, string ComponentID, string ItemID, string Title, string FieldName, Object Element)
        {
            string _TemplateCode = "";

            // Any path containing ".ascx", in any letter case, is treated as a user control.
            if (Template.ToLower().LastIndexOf(".ascx") > -1)
            {
                ASCX_Load(Template);

                // The control ID combines the instance CRC with the item ID, so controls from
                // different items do not share an ID.
                _ASCX_Control.ID = _InstanceUniqueIDCRC + "_" + ItemID;

                FieldInfo fieldInfo = null;
                Type controlControlType = _ASCX_Control.GetType();
                // If the control has a public field named the short name plus "Element", it
                // receives the Element argument before rendering.
                fieldInfo = controlControlType.GetField(_COMPONENT_SHORT_NAME + "Element");
                if (fieldInfo != null)
                {
                    fieldInfo.SetValue(_ASCX_Control, Element);
                }

                // Load, render and unload run for every template, so nothing from one template
                // carries over to the next.
                _TemplateCode = ASCX_Render();
                ASCX_Unload();
            }
            else
            {
                _TemplateCode = Util.GetTextFileFromURL(Template);
            }

            // ComponentID, ItemID and Title replace their placeholders; every "~" in the template
            // then becomes the application path, not just those in URLs.
            _TemplateCode = Regex.Replace(_TemplateCode, @"\$ComponentID\$", ComponentID);
            _TemplateCode = Regex.Replace(_TemplateCode, @"\$ItemID\$", ItemID);
            _TemplateCode = _TemplateCode.Replace("$Title$", Title);
            _TemplateCode = Regex.Replace(_TemplateCode, @"\~", _ApplicationPath);

            // Parse Xsl Template
            if (_TemplateCode.IndexOf("<xsl:template") > -1)
            {
                // Runs only when the text contains an xsl:template element; the result then goes
                // through Util.ClearTemplateCode.
                _TemplateCode = Util.ParseXSLCode(_TemplateCode);
            }

            // Parse cleanup
            _TemplateCode = Util.ClearTemplateCode(_TemplateCode);

            return (_TemplateCode);
        }

        /// <summary>
        /// Writes a hidden input named Prefix plus the instance CRC plus "_vs".
        /// LoadViewStateVariable reads that same name back, so both must use the same Prefix.
        /// </summary>
        internal string GetViewStateHiddenField(string Prefix, string ViewStateValue)
        {
            string _field = "";
            // The value is HTML-attribute encoded so quotes and ampersands cannot end the
            // attribute early.
            _field = "<input id=\"" + Prefix + _InstanceUniqueIDCRC + "_vs\" name=\"" + Prefix + _InstanceUniqueIDCRC + "_vs\" type=\"hidden\" value=\"" + HttpUtility.HtmlAttributeEncode(ViewStateValue) + "\" />";
            return _field;
        }

        /// <summary>
        /// Runs in both OnInit and OnLoad. The Exists checks keep a repeat failure from adding the
        /// same message twice.
        /// </summary>
        internal void InitInstanceIDs()
        {
            try
            {
                _InstanceID = this.ID;
                _InstanceUniqueID = this.UniqueID;
                // The CRC of the unique ID, salted with _SMALL_PREFIX, gives the short name used
                // for script functions, keys and hidden fields.
                _InstanceUniqueIDCRC = Util.GetStringCRC(_InstanceUniqueID, _SMALL_PREFIX);
            }
            catch (Exception ex)
            {
                if (!myMessagesHeap.Exists("ER:UN015"))
                    myMessagesHeap.Add("ER:UN015", null, ex.Message, null);
            }

            // A control without an ID records ER:CM012, which switches Render to the error box.
            if (_InstanceID == null)
                if (!myMessagesHeap.Exists("ER:CM012"))
                    myMessagesHeap.Add("ER:CM012");
        }

        /// <summary>
        /// Simplified method for determining the current processing state of a server control (design or run time)
        /// </summary>
        internal bool InDesignMode()
        {
            // A sited control reports its site's DesignMode; otherwise the method falls back to
            // Control.DesignMode.
            bool _InDesignMode = false;
            if (this.Site != null)
            {
                _InDesignMode = this.Site.DesignMode;
            }
            else
            {
                _InDesignMode = this.DesignMode;
            }
            return _InDesignMode;
        }

        /// <summary>
        /// Builds _XMLData from the rows of _DataView, one element per row. A second pass then
        /// nests elements under the element whose id equals their pid.
        /// </summary>
        internal void LoadStructureFromDB()
        {

            XmlAttribute _xpaNew = null;
            XmlElement _xpeNew = null;
            string _Name = "";
            string _Value = "";

            XmlDocument _xmlData = new XmlDocument();

            // Util.XmlInit prepares the document with a root element named after the short name,
            // which SelectSingleNode then finds as the container.
            Util.XmlInit(ref _xmlData, _COMPONENT_SHORT_NAME);

            XmlNode _xpMain = _xmlData.SelectSingleNode("//" + _COMPONENT_SHORT_NAME);

            // Rows are read from _DataView.Table, so they come in table order, and the view's
            // RowFilter and Sort do not apply. A "Type" column is required.
            for (int i = 0; i < _DataView.Table.Rows.Count; i++)
            {
                // The Type value, trimmed, becomes the element name; every column, Type included,
                // becomes an attribute holding the row's text value.
                string _type = _DataView.Table.Rows[i]["Type"].ToString();
                if (_type != "")
                {

                    try
                    {
                        CheckForSpecSymbols(_type);
                    }
                    catch
                    {
                        myMessagesHeap.Add("ER:CM045", null, _type, null);
                        // A Type with forbidden characters records ER:CM045 and stops reading
                        // rows. The rows already read are still nested and kept.
                        break;
                    }

                    _xpeNew = _xmlData.CreateElement(_type.Trim());
                    for (int j = 0; j < _DataView.Table.Columns.Count; j++)
                    {
                        _Name = _DataView.Table.Columns[j].ColumnName;
                        _Value = _DataView.Table.Rows[i][_Name].ToString();
                        _xpaNew = _xmlData.CreateAttribute(_Name);
                        _xpaNew.Value = _Value;
                        _xpeNew.Attributes.Append(_xpaNew);
                    }
                }
                if (_xpeNew != null)
                {
                    _xpMain.AppendChild(_xpeNew);
                }
            }

            // ChildNodes is live, so moving a node shrinks it. Every row is already in the
            // document before nesting starts, which lets a pid point to a row that comes later.
            XmlNodeList _xnlNodes = _xpMain.ChildNodes;
            for (int i = 0; i < _xnlNodes.Count; i++)
            {
                XmlNode _xnNode = _xnlNodes[i];
                XmlNode _xnParent = null;
                XmlNode _xnAttr = null;
                
                _xnAttr = _xnNode.Attributes.GetNamedItem("pid");
                if (_xnAttr != null)
                {

                    string _pid = _xnNode.Attributes.GetNamedItem("pid").Value;
                    string _id = _xnNode.Attributes.GetNamedItem("id").Value;
                    if (_pid != "")
                    {
                        // The parent is searched across the whole document, so it may already be
                        // nested. An empty pid leaves the element at the top level, and an unknown
                        // pid throws.
                        _xnParent = _xmlData.SelectSingleNode("//*[@id='" + _pid + "']");
                        if (_xnParent == null)
                        {
                            throw (new Exception("The item with id=" + _id + " is declared as a child item for the item with id=" + _pid + " which does not exist."));
                        }
                        else
                        {
                            _xnParent.AppendChild(_xnNode);
                            // Moving the node shifts the next sibling into slot i, so i-- makes
                            // the loop visit it: with A, B(pid=A), C(pid=A), moving B puts C at
                            // slot 1, which is checked next.
                            i--;
                        }
                    }
                }

            }

            // _XMLData is replaced only after nesting succeeds; an exception leaves the earlier
            // document in place.
            _XMLData = _xmlData;
        }
    
        /// <summary>
        /// Reads the value the hidden field from GetViewStateHiddenField posted, falling back to
        /// DefaultValue.
        /// </summary>
        internal void LoadViewStateVariable(out string ViewStateVariable, string Prefix, string DefaultValue)
        {
            object _object = null;
            string _ViewStateVariable = "";
            ViewStateVariable = DefaultValue;
            _ViewStateVariable = Prefix + _InstanceUniqueIDCRC + "_vs";
            
            // During an AJAX request the value comes from the callback arguments. There only a
            // missing key gives the default, and an empty value is returned as "".
            if (_AjaxRequest == true && _CallbackEventArguments != "")
            {
                ViewStateVariable = HttpUtility.ParseQueryString(_CallbackEventArguments).Get(_ViewStateVariable);
                if (ViewStateVariable == null) ViewStateVariable = DefaultValue;
                return;
            }
            
            // Request[...] searches the query string, form, cookies and server variables in turn.
            _object = HttpContext.Current.Request[_ViewStateVariable];
            if (_object != null)
            {
                ViewStateVariable = _object.ToString();
            }
            // Outside AJAX, an empty posted value also gives the default.
            if (ViewStateVariable == "")
            {
                ViewStateVariable = DefaultValue;
            }
        }

        /// <summary>
        /// Turns the collected body into a JavaScript constructor. Each Insert(0) puts its text in
        /// front, so the lines appear in the reverse order of the calls.
        /// </summary>
        internal void ProcessInstanceScript(bool BuilderMode)
        {

            // Later inserts come first in the result. Outside builder mode the final text reads:
            // var, function header, id, uid, sfu, qstr, ccp, optional wen, EmpHtm, PngShdCnt,
            // body, closing brace.
            _InstanceScript.Insert(0, "this.PngShdCnt=" + _PngShadowsCount.ToString() + ";\r\n");

            // In builder mode the URLs come from the Path argument of the function, not from the
            // server.
            if (BuilderMode)
            {
                _InstanceScript.Insert(0, "this.EmpHtm=Path+'Empty.htm';\r\n");
            }
            else
            {
                _InstanceScript.Insert(0, "this.EmpHtm='" + BasePage.ClientScript.GetWebResourceUrl(GetType(), "SyleTo.WebControls.Resources.Empty.htm") + "';\r\n");
            }


            if (WarningsEnabled)
                _InstanceScript.Insert(0, "this.wen='" + WarningsEnabled.ToString().ToLower() + "';\r\n");

            // Values are placed inside single quotes, so they must not contain apostrophes; only
            // the query string passes through Util.UrlEncodeSpecial.
            _InstanceScript.Insert(0, "this.ccp='" + CSSClassesPrefix + "';\r\n");
            _InstanceScript.Insert(0, "this.qstr='" + Util.UrlEncodeSpecial(_QueryString) + "';\r\n");
            if (BuilderMode)
            {                
                _InstanceScript.Insert(0, "this.sfu=Path;\r\n");
            }
            else
            {
                _InstanceScript.Insert(0, "this.sfu='" + _SkinFolderComplete + "';\r\n");
            }
            _InstanceScript.Insert(0, "this.uid='" + _InstanceUniqueID + "';\r\n");
            _InstanceScript.Insert(0, "this.id='" + _InstanceID + "';\r\n");
            // Closes the constructor after everything the derived class appended.
            _InstanceScript.Append("};\r\n");

            // Builder mode emits only the function, taking Path, and creates no object.
            if (BuilderMode)
            {
                _InstanceScript.Insert(0, "function " + _InstanceUniqueIDCRC + "LCn(Path){\r\n");
            }
            else
            {
                _InstanceScript.Insert(0, "function " + _InstanceUniqueIDCRC + "LCn(){\r\n");
                // With CRC "a1b2" this reads "var a1b2L = new a1b2LCn();". It comes before the
                // function text, which works because JavaScript hoists function declarations.
                _InstanceScript.Insert(0, "var " + _InstanceUniqueIDCRC + "L = new " + _InstanceUniqueIDCRC + "LCn();\r\n");
            }
        }

        /// <summary>
        /// Refreshes _SkinFolderComplete on every call, and generates a CSS class prefix once when
        /// none was set.
        /// </summary>
        internal void ProcessSkinFolder()
        {
            // With application path "/App", "~/Skins/A/" becomes "/App/Skins/A/".
            _SkinFolderComplete = SkinFolder.Replace("~", _ApplicationPath);

            // Returns after the folder update when a prefix exists, whether the user set it or an
            // earlier call generated it.
            if (_CSSClassesPrefixIsSet) return;

            string _prefix = "";
            // The prefix is a CRC16 of the instance ID alone when there is no skin folder or the
            // CSS is on the page, and of folder plus ID otherwise. That way the same ID with
            // different skins generally gets different prefixes.
            if (SkinFolder == "" || CSSSource == CSSSourceValues.Page)
            {
                _prefix = Util.GetStringCRC16(_InstanceID, _SMALL_PREFIX);
            }
            else
            {
                _prefix = Util.GetStringCRC16(_SkinFolderComplete + _InstanceID, _SMALL_PREFIX);
            }

            // Assigning through the property marks the prefix as set, so later calls keep it.
            CSSClassesPrefix = _prefix;
        }
    
        /// <summary>
        /// Looks for shadow PNGs in the skin folder and stores their sizes. _PngShadowsCount ends
        /// at 0, 2 or 3, and GetCSSStyleForPngShadow reads it.
        /// </summary>
        private void ProcessShadowImages()
        {
            // Reset first, so with no skin folder the count is 0 and no shadow CSS is built.
            _PngShadowsCount = 0;

            // CSS code for shadow
            int _aHeight = 0;
            string _fileName = "";

            // Get Size of Shadow Images
            if (SkinFolder != "")
            {
                // Called again because SkinFolder may have changed after OnInit; only
                // _SkinFolderComplete is refreshed when a prefix already exists.
                ProcessSkinFolder();

                try
                {
                    _fileName = "ShadowRight.png";
                    if (Util.IsFileExists(_SkinFolderComplete + _fileName))
                    {
                        // ShadowRight.png sets the count to 2, and ShadowLeft.png then sets it to
                        // 3. Finding only the left image also gives 3, and the right width then
                        // keeps its previous value.
                        _PngShadowsCount = 2;
                        Util.GetImageSize(_SkinFolderComplete + _fileName, out _ShadowRightWidth, out _aHeight);
                    }
                    _fileName = "ShadowLeft.png";
                    if (Util.IsFileExists(_SkinFolderComplete + _fileName))
                    {
                        _PngShadowsCount = 3;
                        Util.GetImageSize(_SkinFolderComplete + _fileName, out _ShadowLeftWidth, out _aHeight);
                    }

                    // Bottom and corner sizes are read only when a side image was found; otherwise
                    // they keep their current values.
                    if (_PngShadowsCount > 0)
                    {
                        _fileName = "ShadowBottom.png";
                        if (Util.IsFileExists(_SkinFolderComplete + _fileName))
                        {
                            // Only the height of the bottom image is kept; its width goes into the
                            // discarded _aHeight.
                            Util.GetImageSize(_SkinFolderComplete + _fileName, out _aHeight, out _ShadowBottomHeight);
                        }
                        _fileName = "ShadowCorner.png";
                        if (Util.IsFileExists(_SkinFolderComplete + _fileName))
                        {
                            Util.GetImageSize(_SkinFolderComplete + _fileName, out _ShadowCornerWidth, out _ShadowCornerHeight);
                        }
                    }
                }
                catch ( Exception ex )
                {
                    // Both messages name the skin folder and the file being checked. Any message
                    // switches Render to the error box.
                    myMessagesHeap.Add("ER:CM0121", null, "SkinFolder", null);
                    myMessagesHeap.Add("ER:CM0082", null, SkinFolder + _fileName , ex.Message );
                }
            }
        }

        /// <summary>
        /// Registers a script block with the page and also, during an async postback inside an
        /// UpdatePanel, with the ScriptManager, so partial updates still run it.
        /// </summary>
        internal void RegisterJavaScript(string ScriptCode, string RegKey)
        {

            // The page registration always happens first. The rest only adds the ScriptManager
            // registration when it is needed.
            BasePage.ClientScript.RegisterStartupScript(typeof(Page), RegKey, ScriptCode);

            // The ScriptManager is reached only through reflection, so this class needs no
            // compile-time reference to that type.
            object objScriptManager = Util.FindScriptManager(BasePage);
            if (objScriptManager == null) return;
            Type oSType = objScriptManager.GetType();

            // Walks base types until the full name matches System.Web.UI.ScriptManager; the loop
            // bound only caps the walk, which normally ends at the top of the type chain.
            for (int i = 0; i < 100000; i++)
            {
                if ((oSType != null) && oSType.FullName.Equals("System.Web.UI.ScriptManager")) break;
                oSType = oSType.BaseType;
                if (oSType == null) break;
            }

            if (oSType == null) return;

            bool _IsInAsyncPostBack = false;
            // A missing IsInAsyncPostBack property counts as false, and nothing more is
            // registered.
            PropertyInfo pInfo = oSType.GetProperty("IsInAsyncPostBack");
            if (pInfo != null) _IsInAsyncPostBack = (bool)pInfo.GetValue(objScriptManager, null);
            if (!_IsInAsyncPostBack) return;

            bool _InUpdatePanel = false;
            // Checks ancestors by exact full type name, so a subclass of UpdatePanel does not
            // count.
            Control _c = this.Parent;
            for (int i = 0; i < 100000; i++)
            {
                if (_c == null) break;
                if (_c.GetType().FullName.Equals("System.Web.UI.UpdatePanel"))
                {
                    _InUpdatePanel = true;
                    break;
                }
                _c = _c.Parent;
            }

            if (!_InUpdatePanel) return; // do not need to register script through ScriptManager

            // Arguments for the static RegisterClientScriptBlock(Page, Type, string, string,
            // bool). The last one is false because ScriptCode already carries its own script tags.
            object[] newControllerArguments = { BasePage, this.GetType(), RegKey, ScriptCode, false };

            oSType.InvokeMember("RegisterClientScriptBlock",
                BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, null,
                null, newControllerArguments);
        }

        /// <summary>
        /// Calls GetCallbackEventReference for its side effect of making the page include the
        /// client callback script; the returned reference text is discarded.
        /// </summary>
        internal void RegisterDoCallback()
        {
            // This will connect to the client-side space and register the DoCallback function.
            HttpResponse Response = HttpContext.Current.Response;
            // Skipped when the client has disconnected.
            if (Response.IsClientConnected)
            {
                this.Page.ClientScript.GetCallbackEventReference(this, "null", "ShowResult", "null");
            }
        }

        /// <summary>
        /// Rebuilds _XMLData as RootNodeText wrapping the children of the first child of the first
        /// element with that name. That child's own tag and attributes, and any later siblings, are
        /// dropped.
        /// </summary>
        internal void RemoveRootNode(string RootNodeText)
        {
            // Init variables.
            string _Data = "";

            // With "x", "<x><r a='1'><item/><item/></r><o/></x>" becomes "<x><item/><item/></x>".
            // No such element, or one with no children, leaves the document unchanged.
            XmlNodeList _xnlRootNode = _XMLData.GetElementsByTagName(RootNodeText);
            if (_xnlRootNode.Count > 0)
            {
                XmlNode _xnRootNode = _xnlRootNode[0];
                XmlNode _xnTemp = _xnRootNode.FirstChild;
                if (_xnTemp != null)
                {
                    _Data = @"<" + RootNodeText + ">" + _xnTemp.InnerXml + "</" + RootNodeText + ">";
                    _XMLData.LoadXml(_Data);
                    // LoadXml drops any declaration, so a UTF-8 XML declaration is added back in
                    // front of the new root.
                    XmlDeclaration xmldecl = _XMLData.CreateXmlDeclaration("1.0", null, null);
                    xmldecl.Encoding = "UTF-8";
                    _XMLData.InsertBefore(xmldecl, _XMLData.DocumentElement);
                }
            }
        }

        /// <summary>
        /// Uses the component's embedded Structure.xml text as DataSource. A missing resource
        /// records ER:UN003 and leaves DataSource unchanged.
        /// </summary>
        internal void SetDefaultDataSource()
        {
            try
            {
                DataSource = GetResource("SyleTo.WebControls." + _COMPONENT_NAME + ".Resources.Structure.xml");
            }
            catch (Exception ex)
            {
                myMessagesHeap.Add("ER:UN003", null, ex.Message, null);
            }
        }

        internal void SetImageSizes()
        {

            // Sizes are measured only from files in a skin folder; without one, nothing changes.
            if (SkinFolder == "") return;

            XmlNode _xpnOld = null;
            XmlAttribute _xpaNew;

            XmlAttribute _xpaIcon;
            XmlAttribute _xpaIconWidth;
            XmlAttribute _xpaIconHeight;
            int _iWidth = 0;
            int _iHeight = 0;
            bool _SetValues = false;

            XmlNodeList _xnlElements = _XMLData.GetElementsByTagName("*");
            for (int i = 0; i < _xnlElements.Count; i++)
            {
                _xpnOld = _xnlElements[i];
                if (_xpnOld.NodeType == XmlNodeType.Element)
                {
                    if (_xpnOld.Name == "item" || _xpnOld.Name == "separator")
                    {
                        _xpaIcon = (XmlAttribute)_xpnOld.Attributes.GetNamedItem("icon");

                        if (_xpaIcon != null)
                        {

                            _xpaIconWidth = (XmlAttribute)_xpnOld.Attributes.GetNamedItem("iconWidth");
                            _xpaIconHeight = (XmlAttribute)_xpnOld.Attributes.GetNamedItem("iconHeight");

                            // Measures when either size attribute is missing or blank. Both are
                            // then written: with iconWidth="16", no iconHeight and a 20 by 18
                            // icon, iconWidth becomes "20" and iconHeight "18".
                            _SetValues = false;
                            if (_xpaIconWidth == null || _xpaIconHeight == null)
                            {
                                _SetValues = true;
                            }
                            if (!_SetValues)
                            {
                                if (_xpaIconWidth != null && _xpaIconWidth.Value.Trim() == "") _SetValues = true;
                                if (_xpaIconHeight != null && _xpaIconHeight.Value.Trim() == "") _SetValues = true;
                            }
                            // An empty icon value skips measuring even when the size attributes
                            // are missing.
                            if (_xpaIcon.Value.Trim() == "") _SetValues = false;

                            if (_SetValues)
                            {
                                try
                                {
                                    Util.GetImageSize(_SkinFolderComplete + _xpaIcon.Value, out _iWidth, out _iHeight);
                                }
                                catch (Exception ex)
                                {
                                    myMessagesHeap.Add("ER:CM004", null, _SkinFolder + _xpaIcon.Value, ex.Message);
                                    // A failed measurement records ER:CM004 and stops the whole
                                    // element loop, so later elements are not sized.
                                    break;
                                }

                                if (_xpaIconWidth == null)
                                {
                                    _xpaNew = _XMLData.CreateAttribute("iconWidth");
                                    _xpaNew.Value = _iWidth.ToString();
                                    _xpnOld.Attributes.Append(_xpaNew);
                                }
                                else
                                {
                                    _xpaIconWidth.Value = _iWidth.ToString();
                                }
                                if (_xpaIconHeight == null)
                                {
                                    _xpaNew = _XMLData.CreateAttribute("iconHeight");
                                    _xpaNew.Value = _iHeight.ToString();
                                    _xpnOld.Attributes.Append(_xpaNew);
                                }
                                else
                                {
                                    _xpaIconHeight.Value = _iHeight.ToString();
                                }
                            }
                        }

                        XmlAttribute _xpaImage;
                        XmlAttribute _xpaImageWidth;
                        XmlAttribute _xpaImageHeight;

                        // The image, imageWidth and imageHeight attributes follow the same rules
                        // as the icon above, including the stop on the first failure.
                        _xpaImage = (XmlAttribute)_xpnOld.Attributes.GetNamedItem("image");

                        if (_xpaImage != null)
                        {

                            _xpaImageWidth = (XmlAttribute)_xpnOld.Attributes.GetNamedItem("imageWidth");
                            _xpaImageHeight = (XmlAttribute)_xpnOld.Attributes.GetNamedItem("imageHeight");

                            _SetValues = false;
                            if (_xpaImageWidth == null || _xpaImageHeight == null)
                            {
                                _SetValues = true;
                            }
                            if (!_SetValues)
                            {
                                if (_xpaImageWidth != null && _xpaImageWidth.Value.Trim() == "") _SetValues = true;
                                if (_xpaImageHeight != null && _xpaImageHeight.Value.Trim() == "") _SetValues = true;
                            }
                            if (_xpaImage.Value.Trim() == "") _SetValues = false;

                            if (_SetValues)
                            {
                                try
                                {
                                    Util.GetImageSize(_SkinFolderComplete + _xpaImage.Value, out _iWidth, out _iHeight);
                                }
                                catch (Exception ex)
                                {
                                    myMessagesHeap.Add("ER:CM004", null, _SkinFolder + _xpaImage.Value, ex.Message);
                                    break;
                                }

                                if (_xpaImageWidth == null)
                                {
                                    _xpaNew = _XMLData.CreateAttribute("imageWidth");
                                    _xpaNew.Value = _iWidth.ToString();
                                    _xpnOld.Attributes.Append(_xpaNew);
                                }
                                else
                                {
                                    _xpaImageWidth.Value = _iWidth.ToString();
                                }
                                if (_xpaImageHeight == null)
                                {
                                    _xpaNew = _XMLData.CreateAttribute("imageHeight");
                                    _xpaNew.Value = _iHeight.ToString();
                                    _xpnOld.Attributes.Append(_xpaNew);
                                }
                                else
                                {
                                    _xpaImageHeight.Value = _iHeight.ToString();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
