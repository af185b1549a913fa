/*
 * Renders a drop-down combo box whose items come from an XML structure given as inline XML, a URL,
 * an XmlDocument, or the first table of a DataView, DataTable or DataSet. DataBind loads the
 * source into _XMLData, corrects the structure and IDs, sets the selected item ID and builds
 * Elements. OnLoad binds only when Elements is null, and reruns ProcessStructure when the XML's
 * CRC32 differs from _XMLDataHash. OnPreRender appends per-instance JavaScript, the stylesheet,
 * hidden fields and XSL-generated HTML to _OutputCode, and registers shared startup markup. Errors
 * collect in myMessagesHeap, which most steps check before continuing; if any are recorded and no
 * HTML was built, OnPreRender outputs GetComponentExterior instead.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Drawing;
using System.Xml;
using System.Data;
using System.Resources;
using System.Xml.XPath;
using System.Security.Cryptography;
using System.Web.UI.WebControls;
using SyleTo.WebControls;

namespace SyleTo.WebControls
{
    /// <summary>
    /// Implementing IPostBackEventHandler lets a postback aimed at this control reach
    /// RaisePostBackEvent, which raises OnItemClick; the attributes here only affect design-time
    /// tooling.
    /// </summary>
    [ToolboxData("<{0}:SyleToComboBox runat=server></{0}:SyleToComboBox>"),
    Description("Displays a drop-down list of predefined values."),
    Browsable(true),
    ToolboxBitmap(typeof(SyleToComboBox), "SyleToComboBox.ico")]

    public class SyleToComboBox : SyleToControl, IPostBackEventHandler
    {

#region DEFAULTS

        private const bool def_AutoPostBackOnItemClick = false;
        private const bool def_AutoScrollList = false;
        private const string def_DefaultIcon = "";
        /// <summary>
        /// The _DefaultText field repeats this text as a literal rather than using the constant, so
        /// the two must be changed together.
        /// </summary>
        private const string def_DefaultText = "Select item from the list:";
        private const bool def_FadeEffect = true;
        /// <summary>
        /// Sizes are kept as strings because DefaultValue(typeof(Unit), ...) takes a string; the
        /// fields below parse them with int.Parse, so "140" becomes a 140 pixel Unit.
        /// </summary>
        private const string def_ListHeight = "140";
        private const ListOpenValues def_ListOpen = ListOpenValues.OnMouseClick;
        private const ListCloseValues def_ListClose = ListCloseValues.Auto;
        private const bool def_SEOEnabled = false;
        private const string def_StructureFileURL = "";
        private const string def_Width = "220";        


#endregion

#region PUBLIC ENUMERATORS

        /// <summary>
        /// AddInstanceJavaScript maps this to the client flag this.ao: OnMouseOver writes true,
        /// OnMouseClick writes false.
        /// </summary>
        public enum ListOpenValues
        {
            OnMouseClick,
            OnMouseOver
        }

        /// <summary>
        /// AddInstanceJavaScript maps this to the client flag this.acl: Auto writes true,
        /// OnMouseClick writes false.
        /// </summary>
        public enum ListCloseValues
        {
            Auto,
            OnMouseClick
        }

#endregion

#region PRIVATE VARIABLES

        private bool _AutoPostBackOnItemClick;
        private bool _AutoScrollList;
        /// <summary>
        /// Null until DataBind gets past its structure checks; OnLoad binds only while this is
        /// null, and RaisePostBackEvent looks items up in it by ID.
        /// </summary>
        private ComboBoxElementCollection _Elements;
        /// <summary>
        /// These two fields are not initialised, so they start at the first enum member,
        /// OnMouseClick and Auto, which matches def_ListOpen and def_ListClose.
        /// </summary>
        private ListOpenValues _ListOpen;
        private ListCloseValues _ListClose;
        private bool _SEOEnabled;

        /* sizes of the different images */
        private int _MainArrowWidth = 16;
        /// <summary>
        /// These image sizes reach the XSL in GenerateHTML as they stand unless ProcessImages,
        /// which runs only when a SkinFolder is set, replaces them with the measured sizes of the
        /// skin images.
        /// </summary>
        private int _MainArrowHeight = 18;
        private int _SliderArrowUpWidth = 16;
        private int _SliderArrowUpHeight = 16;
        private int _SliderArrowDownWidth = 16;
        private int _SliderArrowDownHeight = 16;
        private int _SliderRulerWidth = 16;
        private int _SliderRulerHeight = 16;

        private string _ClientSideOnItemClick = "";
        private string _ClientSideOnItemOver = "";
        private string _DefaultIcon = "";
        /// <summary>
        /// Measured only when both SkinFolder and DefaultIcon are set, and passed to the XSL only
        /// when DefaultIcon is non-empty.
        /// </summary>
        private int _DefaultIconWidth = 16;
        private int _DefaultIconHeight = 16;
        private string _DefaultText = "Select item from the list:";
        private bool _FadeEffect = def_FadeEffect;
        /// <summary>
        /// Kept in the range 0 to 50: the byte type rules out negatives and the setter clamps
        /// values above 50.
        /// </summary>
        private byte _FadeSpeed = 5;
        /// <summary>
        /// int.Parse("140") gives 140, which converts implicitly to a pixel Unit.
        /// </summary>
        private Unit _ListHeight = int.Parse(def_ListHeight);
        private string _StructureFileURL = "";
        private Unit _Width = int.Parse(def_Width);

#endregion

#region INTERNAL VARIABLES

        /// <summary>
        /// ID of the selected item; empty means none. On a first request it comes from the item
        /// marked selected="true"; LoadViewState then reads it under the "si_" key. OnPreRender
        /// writes it back as a hidden field, and GenerateHTML passes it to the XSL as
        /// SelectedItemID.
        /// </summary>
        internal string vs_SelItemId = "";     
        
#endregion

#region CONSTRUCTOR

        public SyleToComboBox()
        {

            try
            {
                // GetType() returns the runtime type, so a subclass's own name ends up in these
                // fields, and GenerateHTML uses that name for the embedded parser resource path
                // and its key.
                _COMPONENT_NAME = this.GetType().Name;
                // Removes the _COMPANY_NAME text from the type name; DataBind passes this short
                // name to Util.XmlInit.
                _COMPONENT_SHORT_NAME = _COMPONENT_NAME.Replace(_COMPANY_NAME, "");
                _COMPONENT_FULL_NAME = "SyleTo " + _COMPONENT_SHORT_NAME;
                _SMALL_PREFIX = "cb";
            }
            catch (Exception e)
            {
                // The exception is recorded rather than thrown; OnLoad and OnPreRender then skip
                // their work because the message heap is non-empty.
                myMessagesHeap.Add("ER:UN001", null, e.Message, null);                
            }            

        }

#endregion        

#region PARSE UI

        #region PROPERTIES

        [Category("SyleTo Control (Behavior)"),
        Description("Specifies whether the control causes a postback to the server when an Item is clicked."),
        DefaultValue(def_AutoPostBackOnItemClick)]
        public bool AutoPostBackOnItemClick
        {
            get
            {
                return (this._AutoPostBackOnItemClick);
            }
            set
            {
                this._AutoPostBackOnItemClick = value;
            }
        }

        [Category("SyleTo Control (Behavior)"),
        Description("Enables content auto scrolling while the mouse cursor is moving over the opened DropDown List."),
        DefaultValue(def_AutoScrollList)]
        public bool AutoScrollList
        {
            get
            {
                return (this._AutoScrollList);
            }
            set
            {
                this._AutoScrollList = value;
            }
        }

        [Category("SyleTo Control (Events)"),
        Description("Specifies the client-side code to be launched when an item is clicked."),
        DefaultValue("")]
        public string ClientSideOnItemClick
        {
            get
            {
                return (this._ClientSideOnItemClick);
            }
            set
            {
                // An empty value after trimming disables the hook, because AddInstanceJavaScript
                // emits this.ClClk only when this is non-empty. Assigning null throws at Trim.
                this._ClientSideOnItemClick = value.Trim();
            }
        }

        [Category("SyleTo Control (Behavior)"),
        Description("Specifies the client-side code to be launched while the mouse cursor is moving over the DropDown List items."),
        DefaultValue("")]
        public string ClientSideOnItemOver
        {
            get
            {
                return (this._ClientSideOnItemOver);
            }
            set
            {
                // Emitted as this.ClOvr only when non-empty after trimming. Assigning null throws
                // at Trim.
                this._ClientSideOnItemOver = value.Trim();
            }
        }

        [Category("SyleTo Control (Appearance)"),
        Description("Image filename for the Default Icon while no items are selected from the DropDown List.\r\n" +
                    "Example:\r\nDefaultIcon.gif"),
        DefaultValue("")]
        public string DefaultIcon
        {
            get
            {
                return (this._DefaultIcon);
            }
            set
            {
                // A filename relative to the skin folder: GenerateHTML prefixes it with
                // _SkinFolderComplete, and ProcessImages measures it there.
                this._DefaultIcon = value.Trim();
            }
        }

        [Category("SyleTo Control (Appearance)"),
        Description("Default ComboBox text. Default text is displayed if no items are selected from the DropDown List.\r\n" +
                    "Example:\r\n\"" + def_DefaultText + "\""),
        DefaultValue(def_DefaultText)]
        public string DefaultText
        {
            get
            {
                return (this._DefaultText);
            }
            set
            {
                this._DefaultText = value.Trim();
            }
        }

        [Browsable(false),
        Bindable(false),
        DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public ComboBoxElementCollection Elements
        {
            get
            {
                // Returns null before a successful DataBind.
                return (this._Elements);
            }
        }

        [Category("SyleTo Control (Effects)"),
        Description("Specifies whether the control displays the DropDown List with animated Fade effect."),
        DefaultValue(def_FadeEffect)]
        public bool FadeEffect
        {
            get
            {
                return (this._FadeEffect);
            }
            set
            {
                this._FadeEffect = value;
            }
        }

        [Category("SyleTo Control (Effects)"),
        Description("Specifies the speed of Fade Effect. Range: 0-50."),
        DefaultValue(5)]
        public byte FadeSpeed
        {
            get
            {
                return (this._FadeSpeed);
            }
            set
            {
                this._FadeSpeed = value;
                    // Values above 50 are clamped, so 80 is stored as 50.
                    if (_FadeSpeed > 50)
                    {
                        _FadeSpeed = 50;                        
                    }
            }
        }

        [Category("SyleTo Control (Layout)"),
        Description("DropDown List height.\r\n" +
                    "Example:\r\n200px"),
        DefaultValue(typeof(Unit), def_ListHeight)]
        public Unit ListHeight
        {
            get
            {
                return (this._ListHeight);
            }
            set
            {
                // The cast truncates any fraction and the unit type is dropped, so the stored
                // value is always pixels: "5em" becomes 5 pixels. Any negative value is replaced
                // with 140.
                int tempVal = (int)value.Value;
                if (tempVal < 0)
                {
                    tempVal = int.Parse(def_ListHeight);
                }
                this._ListHeight = tempVal;
            }
        }

        [Category("SyleTo Control (Behavior)"),
        Description("Indicates whether the DropDown List is opened by mouse click or automatically."),
        DefaultValue(def_ListOpen)]
        public ListOpenValues ListOpen
        {
            get
            {
                return (this._ListOpen);
            }
            set
            {
                this._ListOpen = value;
            }
        }

        [Category("SyleTo Control (Behavior)"),
        Description("Indicates whether the DropDown List is closed by mouse click or automatically."),
        DefaultValue(def_ListClose)]
        public ListCloseValues ListClose
        {
            get
            {
                return (this._ListClose);
            }
            set
            {
                this._ListClose = value;
            }
        }

        [Category("SyleTo Control (Other)"),
        Description("Indicates whether the control renders an additional NOSCRIPT section " +
                    "with links let all search engines index the website properly."),
        DefaultValue(def_SEOEnabled)]
        public bool SEOEnabled
        {
            get
            {
                return (this._SEOEnabled);
            }
            set
            {
                this._SEOEnabled = value;
            }
        }

        [Category("SyleTo Control (Data)"),
        Description("Specifies the URL to the structure file.\r\n" +
                    "Examples:\r\n~/Structures/ComboBox.xml (absolute path)." +
                    "/Structures/ComboBox.xml (relative path)\r\nhttp://localhost/WebSite1/Structures/ComboBox.xml (full path)\r\n"),
        DefaultValue(def_StructureFileURL),
        Editor(typeof(System.Web.UI.Design.XmlUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string StructureFileURL
        {
            get
            {
                return (this._StructureFileURL);
            }
            set
            {
                this._StructureFileURL = value.Trim();
                // Also assigning DataSource makes DataBind take its string branch with this URL; a
                // later assignment to DataSource replaces it.
                this.DataSource = _StructureFileURL;
            }
        }

        [Category("SyleTo Control (Layout)"),
        Description("Specifies the ComboBox width in pixels.\r\n" +
                    "Example:\r\n300px"),
        DefaultValue(typeof(Unit), def_Width)]
        public override Unit Width
        {
            get
            {
                return (this._Width);
            }
            set
            {
                // Stored in this control's own field rather than the base Width; GenerateHTML
                // passes only Width.Value, so the unit is not rendered.
                this._Width = value;
            }
        }

        #endregion

        #region EVENTS

        // Raised on Server Side When Item Clicked
        [Description("Occurs on the server side when the item is clicked."),
        Category("SyleTo Control (Events)"),
        DefaultValue("")]
        public event ComboBoxEventHandler OnItemClick;



        #endregion

        #region ON INIT

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // At design time no IDs are set up and no messages are recorded.
            if (InDesignMode()) { return; }

            if (BasePage == null)
            {
                // A null BasePage is recorded as ER:CM014; OnLoad and OnPreRender then find a
                // non-empty heap and skip their work.
                myMessagesHeap.Add("ER:CM014");                
            	return;
            }           

            InitInstanceIDs();                           

        }

        #endregion

        #region ON LOAD
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (InDesignMode()) { return; }
            
            // DataBind repeats this call, so IDs are set up whichever of OnLoad or an explicit
            // DataBind call runs first.
            InitInstanceIDs();            

            // Messages left by the constructor or OnInit stop loading here.
            if (myMessagesHeap.Count > 0) { return; }

            if (DataSource == null)
            {
                // SetDefaultDataSource runs only when nothing was assigned; if DataSource stays
                // null, DataBind records ER:CM0162.
                SetDefaultDataSource();
            }

            // The page's OnLoad runs before its child controls' OnLoad, so a DataBind call in page
            // load code has already set _Elements and prevents a second bind here.
            if (_Elements == null)
            {
                try
                {
                    // DataBind rethrows after recording ER:CM016; the exception is discarded here
                    // because the message check below already stops the method.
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

            // With _XMLData null the CRC stays empty and is compared as is.
            string XMLDataCRC = "";
            if (_XMLData != null)
            {
                XMLDataCRC = Util.GetCRC32(_XMLData.OuterXml);
            }

            // _XMLDataHash is set only when ProcessStructure completes without messages. DataBind
            // already calls ProcessStructure, so this reruns it only when the XML changed since
            // then or when the last run stopped on an error.
            if (XMLDataCRC != _XMLDataHash)
            {
                ProcessStructure();
            }
            
        }
        #endregion

        #region ON PRE RENDER
        protected override void OnPreRender(System.EventArgs e)
        {

            base.OnPreRender(e);

            if (InDesignMode()) { return; }

            // Stays true unless the full HTML is built, so recorded messages cause the output to
            // be replaced with GetComponentExterior below.
            bool renderNoHTML = true;

            if (myMessagesHeap.Count <= 0)
            {

                if (_ContinueResponse == false)
                {
                    // Leaves _OutputCode untouched, and Render also writes nothing in this state.
                    return;
                }

                try
                {

                    // Reads _XMLData, so it relies on a successful bind; a null document throws,
                    // and the catch below turns that into ER:UN001.
                    AddInstanceJavaScript();                   

                    // "Style.CSS" is used unless CSSStyleName gives another stylesheet.
                    string tmpCSSStyleName = "Style.CSS";
                    if (CSSStyleName != "")
                    {
                        tmpCSSStyleName = CSSStyleName;
                    }

                    bool fromResource;
                    // fromResource reports whether GetStyle took the stylesheet from the embedded
                    // resources rather than the skin.
                    _CSSStyleCode = GetStyle(tmpCSSStyleName, out fromResource, true);

                    if (myMessagesHeap.Count <= 0)
                    {

                        // Only styles taken from the resources have the $SkinFolder$ placeholder
                        // replaced with the slider background image path.
                        if (fromResource)
                        {
                            // Each $SkinFolder$ placeholder becomes the slider background image
                            // path followed by this fixed query suffix.
                            string tmpScrollURL = GetImagePath("SliderBackground.gif") + "&r43vcdg56twgvf=";
                            _CSSStyleCode = System.Text.RegularExpressions.Regex.Replace(_CSSStyleCode, @"\$SkinFolder\$", tmpScrollURL);
                        }

                        // An empty hidden field whose name and id come from the instance CRC,
                        // emitted ahead of the styles.
                        _OutputCode += "<input type=\"hidden\" name=\"_dmm_" + _InstanceUniqueIDCRC + "\" " + "id=\"_dmm_" + _InstanceUniqueIDCRC + "\" value=\"\" />";

                        _OutputCode += _CSSStyleCode;
                        // Writing the current selection back under "si_" lets LoadViewState
                        // restore it on the next postback.
                        _OutputCode += GetViewStateHiddenField("si_", vs_SelItemId );                    

                        if (this.SEOEnabled)
                        {
                            AddSEOLinks();
                        }

                        // GenerateHTML records errors instead of throwing, so the heap is checked
                        // again before its output is used.
                        GenerateHTML();

                        if (myMessagesHeap.Count <= 0)
                        {

                            // The HTML before the separator marker goes first, then any text that
                            // followed it.
                            _OutputCode += _HTMLData;
                            _OutputCode += _HTMLAddData;

                            // Generating page scripts
                            string tmpKey = "CB_REG_KEY";
                            // Shared container markup used by the client cb object, one copy per
                            // page.
                            string tmpScript = "";
                            tmpScript += "<div id=\"cbcDv\"></div>";
                            tmpScript += "<div onmouseover=\"cb.ahs('+');\" onmouseout=\"cb.ahs('-');\" onclick=\"cb.SmClk(this);\" id=\"cbcv\" style=\"z-index:0; left:0px; visibility:hidden; position:absolute; top:0px;\">";
                            tmpScript += "<table id=\"cbcvt\" cellspacing=\"0\" border=\"0\"><tr><td></td></tr></table>";
                            tmpScript += "</div>";

                            if (!BasePage.ClientScript.IsClientScriptBlockRegistered(tmpKey))
                            {
                                // RegisterStartupScript keeps only the first registration for a
                                // given type and key, so several combo boxes on one page share one
                                // container.
                                BasePage.ClientScript.RegisterStartupScript(typeof(Page), tmpKey, tmpScript);
                            }

                            // Defines a function named after the instance CRC that calls cb.i with
                            // that CRC and 0, and runs it through setTimeout after 10 ms.
                            string tmpInitJS = "\r\n<script type=\"text/javascript\">\r\n<!--\r\nvar $UniqueID$i=function(){cb.i('$UniqueID$',0);};\r\nsetTimeout('$UniqueID$i()',10);\r\n-->\r\n</script>";
                            // The key includes the instance CRC, so each combo box registers its
                            // own init script.
                            string tmpInitJSKey = "rs_IntScr" + _InstanceUniqueIDCRC;
                            tmpInitJS = tmpInitJS.Replace("$UniqueID$", _InstanceUniqueIDCRC);
                            this.RegisterJavaScript(tmpInitJS, tmpInitJSKey);

                            renderNoHTML = false;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any exception becomes ER:UN001, which makes the check below switch the
                    // output to GetComponentExterior.
                    myMessagesHeap.Add("ER:UN001", null, ex.Message, null);
                }

            }

            if (renderNoHTML && this.myMessagesHeap.Count > 0)
            {
                this._OutputCode = GetComponentExterior();
            }

        }
        #endregion

        #region ON RENDER
        protected override void Render(HtmlTextWriter output)
        {

            // Nothing is written when _ContinueResponse is false, matching OnPreRender's early
            // return.
            if (_ContinueResponse == false)
            {
                return;
            }
            
            base.Render(output);

            if (InDesignMode()) { return; }

        }
        #endregion
        
        #region RAISE POST BACK EVENT
        /// <summary>
        /// ASP.NET calls this during postback event handling, which comes after Load, so OnLoad has
        /// normally filled _Elements by then. Nothing happens when no handler is attached. The
        /// event argument is treated as the clicked item's ID.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {

            if (OnItemClick != null)
            {

                ComboBoxEventArgs myComboBoxEventArgs = new ComboBoxEventArgs();
                
                //Invoke the custom event
                myComboBoxEventArgs.ComponentID = this.ID;
                myComboBoxEventArgs.ItemID = eventArgument;
                // The element is looked up by that same ID in the bound collection.
                myComboBoxEventArgs.ComboBoxElement = this._Elements[myComboBoxEventArgs.ItemID];                

                OnItemClick(this, myComboBoxEventArgs);
            }

        }
        #endregion

        #endregion

        #region INSTANCE GLOBAL VARIABLES
        /// <summary>
        /// Appends one "this.name=value;" statement per client setting to _InstanceScript: image
        /// preloads, list behaviour, the fade effect, client hooks, z-index, and per-item icon
        /// pairs taken from the XML.
        /// </summary>
        private void AddInstanceJavaScript()
        {

            // ListHeight is always in pixels (see its setter), so this emits a plain number such
            // as this.lsth=140.
            this._InstanceScript.Append("this.lsth=" + this.ListHeight.Value.ToString() + ";\r\n");

            /* Main Arrow Image */
            _InstanceScript.Append("this.ma=new Image();" + 
                                     "this.ma.src='" + GetImagePath("MainArrow.gif") + "';\r\n");

            /* Slider Ruler */
            _InstanceScript.Append("this.r=new Image();" +
                                     "this.r.src='" + GetImagePath("SliderRuler.gif") + "';\r\n");         

            /* Slider Arrow Up */
            _InstanceScript.Append("this.au=new Image();" +
                                     "this.au.src='" + GetImagePath("SliderArrowUp.gif") + "';\r\n");

            /* Slider Arrow Down */
            _InstanceScript.Append("this.ad=new Image();" +
                                     "this.ad.src='" + GetImagePath("SliderArrowDown.gif") + "';\r\n");

            // Without a skin folder all four active-state images are preloaded unconditionally.
            if (SkinFolder == "")
            {

                /* Main Arrow Image Active State */
                _InstanceScript.Append("this.maa=new Image();" +
                                         "this.maa.src='" + GetImagePath("MainArrowActive.gif") + "';\r\n");

                /* Slider Ruler Active State */
                _InstanceScript.Append("this.ra=new Image();" +
                                         "this.ra.src='" + GetImagePath("SliderRulerActive.gif") + "';\r\n");                

                /* Slider Arrow Up Active State */
                 _InstanceScript.Append("this.aua=new Image();" +
                                          "this.aua.src='" + GetImagePath("SliderArrowUpActive.gif") + "';\r\n");

                /* Slider Arrow Down Active State */
                _InstanceScript.Append("this.ada=new Image();" +
                                         "this.ada.src='" + GetImagePath("SliderArrowDownActive.gif") + "';\r\n");


            }
            // With a skin folder, each active-state image is preloaded only if that file exists
            // under _SkinFolderComplete; a missing file leaves the client property unset.
            if (SkinFolder != "")
            {
                /* Checking for Main Arrow Image Active State Skin */
                if (Util.IsFileExists(this._SkinFolderComplete + "MainArrowActive.gif"))
                {
                    /* Main Arrow Image Active State */
                    _InstanceScript.Append("this.maa=new Image();" +
                                             "this.maa.src='" + GetImagePath("MainArrowActive.gif") + "';\r\n");
                }
                /* Checking for Slider Ruler Active State Skin */
                if (Util.IsFileExists(this._SkinFolderComplete + "SliderRulerActive.gif"))
                {
                    /* Slider Ruler Active State */
                    _InstanceScript.Append("this.ra=new Image();" +
                                             "this.ra.src='" + GetImagePath("SliderRulerActive.gif") + "';\r\n");
                }
                /* Checking for Slider Arrow Up Active State Skin */
                if (Util.IsFileExists(this._SkinFolderComplete + "SliderArrowUpActive.gif"))
                {
                    /* Slider Arrow Up Active State */
                     _InstanceScript.Append("this.aua=new Image();" +
                                              "this.aua.src='" + GetImagePath("SliderArrowUpActive.gif") + "';\r\n");
                }
                /* Checking for Slider Arrow Down Active State Skin */
                if (Util.IsFileExists(this._SkinFolderComplete + "SliderArrowDownActive.gif"))
                {                    
                    /* Slider Arrow Down Active State */                    
                    _InstanceScript.Append("this.ada=new Image();" +
                                             "this.ada.src='" + GetImagePath("SliderArrowDownActive.gif") + "';\r\n");
                }
            }

            /* List Open Mode (Default: On Click) */
            bool ao = false;
            if (this.ListOpen == ListOpenValues.OnMouseOver)
            {
                ao = true;
            }

            // bool.ToString() gives "True" or "False", so ToLower is needed to produce the
            // JavaScript literals true and false.
            _InstanceScript.Append("this.ao=" + ao.ToString().ToLower() + ";\r\n");

            /* List Close Mode (Default: Auto) */
            bool acl = true;
            if (this.ListClose == ListCloseValues.OnMouseClick)
            {
                acl = false;
            }

            _InstanceScript.Append("this.acl=" + acl.ToString().ToLower() + ";\r\n");

            /* Auto Scroll */
            if (this.AutoScrollList)
            {
                // Only a true value is emitted; when AutoScrollList is false the property is left
                // unset.
                _InstanceScript.Append("this.as=true;\r\n");
            }

            /* Fade Effect */

            _InstanceScript.Append("this.TrEff=" + this.FadeEffect.ToString().ToLower() + ";\r\n");
            // FadeSpeed is within 0 to 50 (see its setter).
            _InstanceScript.Append("this.TrSpd=" + this.FadeSpeed.ToString() + ";\r\n");

            /* Client On Item Click */
            if (this.ClientSideOnItemClick != "")
            {
                // Single quotes are escaped so the code fits in a single-quoted JavaScript string:
                // alert('x') becomes alert(\'x\').
                _InstanceScript.Append("this.ClClk='" + this.ClientSideOnItemClick.Replace("'", "\\'") + "';\r\n");
            }

            /* Client On Item Over */
            if (this.ClientSideOnItemOver != "")
            {
                _InstanceScript.Append("this.ClOvr='" + this.ClientSideOnItemOver.Replace("'", "\\'") + "';\r\n");
            }

            /* zIndex */
            _InstanceScript.Append("this.zi=" + this.zIndex + ";\r\n");

            XmlNode tempnode = null;
            // GetElementsByTagName("*") returns every element in document order, at any depth.
            XmlNodeList nodelist = _XMLData.GetElementsByTagName("*");

            int f;
            string temp_id;
            XmlAttribute icon, iconover;

            for (f = 0; f < nodelist.Count; f++)
            {

                tempnode = nodelist[f];

                if (tempnode.NodeType == XmlNodeType.Element)
                {
                    switch (tempnode.Name)
                    {
                        /* ITEM */
                        case "item":
                            // Expects every item to have an id attribute; DataBind runs
                            // AddElementIDs before this.
                            temp_id = tempnode.Attributes.GetNamedItem("id").Value;

                            // Custom Icons
                            if (SkinFolder != "")
                            {
                                icon = (XmlAttribute)tempnode.Attributes.GetNamedItem("icon");
                                iconover = (XmlAttribute)tempnode.Attributes.GetNamedItem("iconOver");
                                // Blank or whitespace-only icon attributes are treated as missing.
                                if (icon != null && icon.Value.Trim() == "")
                                {
                                    icon = null;
                                }
                                if (iconover != null && iconover.Value.Trim() == "")
                                {
                                    iconover = null;
                                }

                                // Preloads are emitted only when both icons are present:
                                // icon="a.gif" with iconOver="" emits nothing.
                                if (iconover != null && icon != null)
                                {
                                    // Paths are relative to the client's this.sfu; for item id 7
                                    // this creates this.i7Ic and this.i7IcO.
                                    _InstanceScript.Append("this.i" + temp_id + "Ic=new Image();" + "this.i" + temp_id + "Ic.src=this.sfu+'" + icon.Value.Trim() + "';\r\n");
                                    _InstanceScript.Append("this.i" + temp_id + "IcO=new Image();" + "this.i" + temp_id + "IcO.src=this.sfu+'" + iconover.Value.Trim() + "';\r\n");
                                }
                            }

                            break;
                    }//switch
                }

            }

        }
        #endregion

        #region DATA BIND
        public override void DataBind()
        {

            // Messages recorded earlier stop binding without an exception.
            if (myMessagesHeap.Count > 0) { return; }

            #region NO DATA SOURCE

            if (this.DataSource == null)
            {
                // No exception is thrown; the message names both StructureFileURL and DataSource
                // as ways to supply data.
                myMessagesHeap.Add("ER:CM0162", null,"StructureFileURL", "DataSource");
                return;
            }

            #endregion
            
            InitInstanceIDs();
            
            if (myMessagesHeap.Count > 0) { return; }

            try
            {

                string XMLDataString = "";

                /* Data Source: STRING */
                if (this.DataSource is String)
                {
                    string tmpString = "";
                    tmpString = (string)this.DataSource;
                    tmpString = tmpString.Trim();

                    #region NO STRING SOURCE ASSIGNED

                    // A string that is empty after trimming is rejected with ER:CM015.
                    if (tmpString == "")
                    {
                        myMessagesHeap.Add("ER:CM015");
                        return;
                    }

                    #endregion

                    /* Inline Xml supplied */
                    if (tmpString.IndexOf("<ComboBox") > -1 || tmpString.IndexOf("<?xml") > -1)
                    {
                        XMLDataString = tmpString;
                    }
                    else
                    /* OR URL to the Xml File is supplied */
                    {
                        try
                        {
                            XMLDataString = Util.GetTextFileFromURL(tmpString);
                        }
                        catch (Exception e0)
                        {
                            // When StructureFileURL is set, an extra message names that property
                            // as the cause.
                            if (this.StructureFileURL != "")
                            {
                                myMessagesHeap.Add("ER:CM0121", null, "StructureFileURL", null);
                            }
                            myMessagesHeap.Add("ER:CM0081", null, tmpString, e0.Message);
                            return;
                        }
                    }

                    #region XML PARSE ERROR

                    try 
	                {

                        // An existing document is reused; LoadXml replaces its whole content.
                        if (_XMLData == null)
                        {
                            _XMLData = new XmlDocument();
                        }

                        _XMLData.LoadXml(XMLDataString);
	
	                }
	                catch (Exception eparse)
	                {
		                myMessagesHeap.Add ("ER:CM027", null, eparse.Message, null);
                        return;
	                }

                    #endregion

                }

                #region XML DATA INIT

                /* Data Source: XML DOC */
                else if (this.DataSource is XmlDocument)
                {
                    // The caller's document is used by reference, so the structure corrections
                    // below change it in place.
                    _XMLData = (XmlDocument)this.DataSource;
                    XMLDataString = _XMLData.OuterXml;

                    // An empty document is first initialised by Util.XmlInit with the component's
                    // short name.
                    if (XMLDataString == "")
                    {
	                    Util.XmlInit(ref _XMLData, _COMPONENT_SHORT_NAME);
                        XMLDataString = _XMLData.OuterXml;
                    }

                    if (!_XMLData.HasChildNodes)
                    {
                        myMessagesHeap.Add("ER:CM041");
                        return;
                    }

                }
                else
                /* Data Source: FROM DATAVIEW */
                if (this.DataSource is DataView)
                {

                    // LoadStructureFromDB builds the structure from _DataView.
                    this._DataView = (DataView)this.DataSource;

                    this.LoadStructureFromDB();

                }
                else
                /* Data Source: FROM DATATABLE */
                if (this.DataSource is DataTable)
                {

                    DataTable dt = (DataTable)this.DataSource;
                    this._DataView = dt.DefaultView;

                    this.LoadStructureFromDB();

                }
                else
                /* Data Source: FROM DATASET */
                if (this.DataSource is DataSet)
                {

                    DataSet ds = (DataSet)this.DataSource;
                    // A DataSet with no tables is rejected; otherwise only its first table is
                    // used.
                    if (ds.Tables.Count == 0) 
                    {
                        myMessagesHeap.Add("ER:CM041");
                        return; 
                    }

                    this._DataView = ds.Tables[0].DefaultView;

                    this.LoadStructureFromDB();

                }
                else
                {
                    // Any other DataSource type is rejected.
                    myMessagesHeap.Add("ER:CM041");
                    return;
                }
                #endregion

                // The structure is corrected before IDs are added, and both happen before the
                // selection is read, so the IDs read below are final.
                this.CorrectStructure(false);

                this.AddElementIDs("");

                // This runs before LoadViewState because LoadViewState passes the current
                // vs_SelItemId along with the "si_" key.
                this.LoadViewStateDefaults();

                this.LoadViewState();

                // Checking for structure errors and warnings
                if (this.myMessagesHeap.Count > 0)
                {
                    return;
                }

                this._Elements = new ComboBoxElementCollection(this);

                // Control.DataBind binds this control's data-binding expressions and those of its
                // children.
                base.DataBind();

                // On success this also stores _XMLDataHash, so the CRC comparison in OnLoad skips
                // a second run.
                this.ProcessStructure();

            }
            catch (Exception e)
            {               
                // Only exceptions reach here; the early returns above record a message and return
                // without throwing.
                myMessagesHeap.Add("ER:CM016", null, e.Message, null);
                string FinalError = myMessagesHeap.GetMessageText("ER:CM016", e.Message);
                // [[BR]] markers in the message text become spaces in the rethrown exception's
                // message.
                FinalError = FinalError.Replace("[[BR]]", " ");
                throw new Exception(FinalError);
            }
            
        }
        #endregion

        #region GENERATE HTML
        private void GenerateHTML()
        {


            try
            {
	            // The resource path and the decryption key both come from _COMPONENT_NAME, so they
	            // follow the runtime type name; a failure at either step is recorded as ER:UN026.
	            string tmpString = GetResource("SyleTo.WebControls." + this._COMPONENT_NAME + ".Resources.Parser.xsl").Trim();
	            tmpString = Util.Decrypt(tmpString, Util.GetCRC32(_COMPONENT_NAME));
	            _DataParser = new XmlDocument();
	            _DataParser.LoadXml(tmpString);
            }
            catch (Exception ex)
            {                
                myMessagesHeap.Add("ER:UN026", null, ex.Message, null);                
                return;
            }
            
            try
            {

                string tmpString = "";

                // XSL VARIABLES INIT
                Util.SetXSLVariable(_DataParser, "InstanceID", _InstanceID);
                // The XSL receives the instance ID, the unique ID and its CRC; the CRC is the same
                // one used to build the hidden field names and client script names.
                Util.SetXSLVariable(_DataParser, "ID", _InstanceUniqueID);
                Util.SetXSLVariable(_DataParser, "IDCRC", _InstanceUniqueIDCRC);
                Util.SetXSLVariable(_DataParser, "ApplicationPath", this._ApplicationPath);
                Util.SetXSLVariable(_DataParser, "AutoPostBackOnItemClick", this.AutoPostBackOnItemClick.ToString().ToLower());
                Util.SetXSLVariable(_DataParser, "ClientSideOnItemClick", this.ClientSideOnItemClick);

                // The icon path and its measured size are set only when DefaultIcon is non-empty.
                if (this.DefaultIcon != "")
                {
                    Util.SetXSLVariable(_DataParser, "DefaultIcon", this._SkinFolderComplete + this.DefaultIcon);
                    Util.SetXSLVariable(_DataParser, "DefaultIconWidth", this._DefaultIconWidth.ToString());
                    Util.SetXSLVariable(_DataParser, "DefaultIconHeight", this._DefaultIconHeight.ToString());
                }

                /* Main Arrow Image Size */
                tmpString = GetImagePath("MainArrow.gif");
                Util.SetXSLVariable(_DataParser, "MainArrow", tmpString);
                Util.SetXSLVariable(_DataParser, "MainArrowWidth", this._MainArrowWidth.ToString());
                Util.SetXSLVariable(_DataParser, "MainArrowHeight", this._MainArrowHeight.ToString());

                /* Slider Arrow Up Image Size */
                tmpString = GetImagePath("SliderArrowUp.gif");
                Util.SetXSLVariable(_DataParser, "SliderArrowUp", tmpString);
                Util.SetXSLVariable(_DataParser, "SliderArrowUpWidth", this._SliderArrowUpWidth.ToString());
                Util.SetXSLVariable(_DataParser, "SliderArrowUpHeight", this._SliderArrowUpHeight.ToString());

                /* Slider Arrow Down Image Size */
                tmpString = GetImagePath("SliderArrowDown.gif");
                Util.SetXSLVariable(_DataParser, "SliderArrowDown", tmpString);
                Util.SetXSLVariable(_DataParser, "SliderArrowDownWidth", this._SliderArrowDownWidth.ToString());
                Util.SetXSLVariable(_DataParser, "SliderArrowDownHeight", this._SliderArrowDownHeight.ToString());

                /* Slider Ruler Image Size */
                tmpString = GetImagePath("SliderRuler.gif");
                Util.SetXSLVariable(_DataParser, "SliderRuler", tmpString);
                Util.SetXSLVariable(_DataParser, "SliderRulerWidth", this._SliderRulerWidth.ToString());
                Util.SetXSLVariable(_DataParser, "SliderRulerHeight", this._SliderRulerHeight.ToString());

                Util.SetXSLVariable(_DataParser, "CSSClassesPrefix", CSSClassesPrefix);

                if (SkinFolder != "")
                {
                    // The skin folder variable is set only when SkinFolder is non-empty.
                    Util.SetXSLVariable(_DataParser, "SkinFolder", this._SkinFolderComplete);
                }

                Util.SetXSLVariable(_DataParser, "DefaultText", this.DefaultText);

                // ADDITIONAL
                Util.SetXSLVariable(_DataParser, "position", this.Position.ToString());
                // Only the numeric values of positions and width are passed, so the XSL receives
                // numbers without units.
                Util.SetXSLVariable(_DataParser, "left", this.PositionLeft.Value.ToString());
                Util.SetXSLVariable(_DataParser, "top", this.PositionTop.Value.ToString());
                Util.SetXSLVariable(_DataParser, "width", this.Width.Value.ToString());
                // The HTML gets zIndex + 1, while AddInstanceJavaScript gives the client object
                // zIndex itself.
                Util.SetXSLVariable(_DataParser, "zIndex", (this.zIndex + 1).ToString());

                // SELECTED ITEM ID
                Util.SetXSLVariable(_DataParser, "SelectedItemID", this.vs_SelItemId);


                tmpString = Util.XMLplusXSLtoHTML(_XMLData, _DataParser);

                // The transform output is split at the first occurrence of this marker: "A" +
                // marker + "B" gives "A" in _HTMLData and "B" in _HTMLAddData.
                string sep = "X6XFXX2XXSXXYX8XX";
                int sepIndex = tmpString.IndexOf(sep);

                // Requiring sepIndex > 0 means a marker at position 0, or no marker, leaves the
                // whole output in _HTMLData and _HTMLAddData unchanged.
                if (sepIndex > 0)
                {

                    this._HTMLData = tmpString.Substring(0, sepIndex);

                    this._HTMLAddData = tmpString.Substring( sepIndex + sep.Length);

                }
                else
                {

                    this._HTMLData = tmpString;

                }


            }
            catch (Exception ex)
            {
                // A transform failure is recorded rather than thrown, so OnPreRender skips the
                // HTML and falls back to GetComponentExterior.
                myMessagesHeap.Add("ER:UN028", null, ex.Message, null);
            }

        }
        #endregion

        #region GET SELECTED ITEMS
        /// <summary>
        /// This function returns Selected ItemID. 
        /// Execute this function within the page_load event.
        /// </summary>
        /// <returns>string</returns>
        public string GetSelectedItemID()
        {

            string returnValue = "";
            object reqValue = null;

            try
            {
                // Reads the request field named after the instance CRC plus "h" and removes every
                // "CRC_" occurrence: with CRC "abc", the posted value "abc_5" gives "5".
                reqValue = System.Web.HttpContext.Current.Request[this._InstanceUniqueIDCRC + "h"];
                
                if (reqValue != null)
                {
                    returnValue = reqValue.ToString();
                    returnValue = returnValue.Replace(this._InstanceUniqueIDCRC + "_", "");
                }

            }
            catch { }
            // A missing field, or any exception while reading it, gives "".
            return returnValue;
        }
        #endregion        

        #region LOAD VIEW STATE

        private void LoadViewState()
        {
            try
            {
                // Read failures are recorded as ER:UN027 and stop DataBind at its following
                // message check.
                LoadViewStateVariable(out this.vs_SelItemId, "si_", this.vs_SelItemId);
            }
            catch (Exception e)
            {
                myMessagesHeap.Add("ER:UN027", null, e.Message, null);
            }
        }

        #endregion

        #region LOAD VIEW STATE DEFAULTS

        private void LoadViewStateDefaults()
        {

            // Runs only on the first request: on a postback the selection comes from LoadViewState
            // instead.
            if (_XMLData == null) { return; }

            if (BasePage.IsPostBack) { return; }


            XmlNode tempnode = null;
            XmlAttribute tempItemAttr;
            XmlNodeList nodelist = _XMLData.GetElementsByTagName("*");

            for (int f = 0; f < nodelist.Count; f++)
            {

                tempnode = nodelist[f];

                if (tempnode.NodeType == XmlNodeType.Element && tempnode.Name == "item")
                {

                    // Item
                    // selected
                    tempItemAttr = (XmlAttribute)tempnode.Attributes.GetNamedItem("selected");
                    // The first item in document order with selected="true" wins, checked
                    // case-insensitively after trimming; items marked later are ignored.
                    if (tempItemAttr != null && tempItemAttr.Value.ToLower().Trim() == "true")
                    {
                        this.vs_SelItemId = tempnode.Attributes.GetNamedItem("id").Value;
                        return;
                    }

                }

            }


        }

        #endregion

        #region PROCESS IMAGES
        private void ProcessImages()
        {

            if (this.SkinFolder != "")
            {

                // tempFile always holds the file being measured, so the error message below names
                // the file that failed.
                string tempFile = "";

                try
                {

                    // DefaultIcon
                    if (this.DefaultIcon != "")
                    {

                        tempFile = this.DefaultIcon;
                        // Sizes measured before a failure are kept; the remaining ones keep their
                        // previous values.
                        Util.GetImageSize(this._SkinFolderComplete + tempFile, out this._DefaultIconWidth, out this._DefaultIconHeight);

                    }

                    // MainArrow
                    tempFile = "MainArrow.gif";
                    Util.GetImageSize(this._SkinFolderComplete + tempFile, out this._MainArrowWidth, out this._MainArrowHeight);

                    // SliderArrowUp
                    tempFile = "SliderArrowUp.gif";
                    Util.GetImageSize(this._SkinFolderComplete + tempFile, out this._SliderArrowUpWidth, out this._SliderArrowUpHeight);

                    // SliderArrowDown
                    tempFile = "SliderArrowDown.gif";
                    Util.GetImageSize(this._SkinFolderComplete + tempFile, out this._SliderArrowDownWidth, out this._SliderArrowDownHeight);

                    // SliderRuler
                    tempFile = "SliderRuler.gif";
                    Util.GetImageSize(this._SkinFolderComplete + tempFile, out this._SliderRulerWidth, out this._SliderRulerHeight);

                }
                catch (Exception e)
                {
                    myMessagesHeap.Add("ER:CM0121", null, "SkinFolder", null);
                    myMessagesHeap.Add("ER:CM0082", null, this.SkinFolder + tempFile, e.Message);
                }

            }

        }
        #endregion

        #region PROCESS STRUCTURE
        /// <summary>
        /// The steps run in order: remove duplicate IDs, check IDs for special symbols, process the
        /// skin folder and image sizes, measure skin images, and finally store the structure hash.
        /// Each step runs only if no messages were recorded before it.
        /// </summary>
        private void ProcessStructure()
        {
            // Removing Duplicated ids
            try
            {
                Util.XmlCheckDuplicatedIDs(ref this._XMLData);
            }
            catch (Exception e)
            {
                myMessagesHeap.Add("ER:CM043", null, e.Message, null);
                return;
            }

            // Checking ids for special symbols
            this.CheckIDsSpecSymbols();
            if (this.myMessagesHeap.Count > 0)
            {
                return;
            }


            this.ProcessSkinFolder();

            this.SetImageSizes();

            if (this.myMessagesHeap.Count > 0)
            {
                return;
            }

            this.ProcessImages();

            if (this.myMessagesHeap.Count > 0) { return; }
            
            // The hash is stored only after every step succeeds, so OnLoad reruns this method on
            // the next request after any failure.
            this._XMLDataHash = Util.GetCRC32(this._XMLData.OuterXml);
        }
        #endregion

    }
}
