/*
 * Renders a rating control as a row or column of segment images, driven by an XmlDocument of item
 * elements whose default content CreateDataSource generates from SegmentsInTotal. DataBind loads
 * that XML, builds the segment collection and runs ProcessStructure, which validates ids and skin
 * images and stores a CRC of the XML; OnLoad repeats ProcessStructure only when the XML's current
 * CRC no longer matches that hash. OnPreRender emits hidden fields, CSS, the markup (from a
 * template or a generated table) and a per-instance startup script, and a click comes back either
 * as a postback (RaisePostBackEvent) or as a callback (RaiseCallbackEvent, whose reply
 * GetCallbackResult returns). The selected segment id and the numeric default value are shared
 * with RatingSegment.selected and SetValue, and setting one clears the other. Errors collect in
 * myMessagesHeap; the lifecycle stages return early once it is non-empty, and OnPreRender then
 * replaces the output with GetComponentExterior.
 */
using System;
using System.Web;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.Design;
using ComponentModel = System.ComponentModel;

namespace SyleTo.WebControls
{
    /// <summary>
    /// Implements the Rating control.
    /// </summary>
    [ComponentModel.Description("Allows users to select the number of segments (stars) that represents their rating.")]
    [ComponentModel.Browsable(true)]
    [ToolboxData("<{0}:SyleToRating runat=server></{0}:SyleToRating>")]
    [ToolboxBitmap(typeof(SyleToRating), "SyleToRating.ico")]
    public class SyleToRating : SyleToControl, IPostBackEventHandler, ICallbackEventHandler
    {
        /// <summary>
        /// Id of the selected segment, with "" meaning none. OnPreRender writes it to the "ssin_"
        /// hidden field and LoadViewState reads it back; LoadViewStateDefaults,
        /// RatingSegment.selected and SetValue also set it.
        /// </summary>
        internal string vs_SelSegmentId = "";
        /// <summary>
        /// double.MinValue marks the value as unset, and AddInstanceJavaScript emits DfVl only when
        /// the value is greater. SetValue sets it and clears the selection, while selecting a
        /// segment resets it to MinValue, so the two never hold at once through those paths.
        /// </summary>
        internal double _DefaultValue = double.MinValue;

        /// <summary>
        /// ProcessImages sets these flags from the skin folder; when one is false,
        /// AddInstanceJavaScript skips preloading that optional image.
        /// </summary>
        private bool SegmentActive_Exists = true;
        private bool SegmentDisabledActive_Exists = true;

        /// <summary>
        /// Default segment size in pixels; ProcessImages overwrites it with the size of
        /// Segment.gif, and GetSegmentCode uses it unless a segment has its own image.
        /// </summary>
        private int _SegmentWidth = 18;
        private int _SegmentHeight = 18;

        /// <summary>
        /// Both setters trim their value, and AddInstanceJavaScript emits a script only when the
        /// trimmed text is non-empty.
        /// </summary>
        private string _ClientSideAfterCallBack = "";
        private string _ClientSideOnSegmentClick = "";

        #region Class Objects

        /// <summary>
        /// Creates a new instance of the SyleToRating class.
        /// </summary>
        public SyleToRating()
        {
            // Failures while deriving the names are recorded in the message heap instead of being
            // thrown from the constructor.
            try
            {
                _COMPONENT_NAME = this.GetType().Name;
                _COMPONENT_SHORT_NAME = _COMPONENT_NAME.Replace(_COMPANY_NAME, "");
                _COMPONENT_FULL_NAME = _COMPANY_NAME + " " + _COMPONENT_SHORT_NAME;
                _SMALL_PREFIX = "rt";
            }
            catch (Exception ex)
            {
                myMessagesHeap.Add("ER:UN001", null, ex.Message);
                return;
            }
        }

        #endregion

    #region Public Properties
        
        /// <summary>
        /// Indicates whether the control causes an automatic callback to the server when a Segment is clicked.
        /// </summary>
        [ComponentModel.Category("SyleTo Control (Behavior)"), ComponentModel.DefaultValue(def_AutoCallBackOnSegmentClick)]
        [ComponentModel.Description("Specifies whether the control causes an automatic callback to the server when a Segment is clicked.")]
        public bool AutoCallBackOnSegmentClick
        {
            get { return _AutoCallBackOnSegmentClick; }
            set
            {
                _AutoCallBackOnSegmentClick = value;
            }
        }
        private const bool def_AutoCallBackOnSegmentClick = false;
        private bool _AutoCallBackOnSegmentClick;

        /// <summary>
        /// Indicates whether the control causes a postback to the server when a Segment is clicked.
        /// </summary>
        [ComponentModel.Category("SyleTo Control (Behavior)"), ComponentModel.DefaultValue(def_AutoPostBackOnSegmentClick)]
        [ComponentModel.Description("Specifies whether the control causes a postback to the server when a Segment is clicked.")]
        public bool AutoPostBackOnSegmentClick
        {
            // AddInstanceJavaScript emits the postback flag only while AutoCallBackOnSegmentClick
            // is false, so the callback wins when both are set.
            get { return _AutoPostBackOnSegmentClick; }
            set
            {
                _AutoPostBackOnSegmentClick = value;
            }
        }
        private const bool def_AutoPostBackOnSegmentClick = false;
        private bool _AutoPostBackOnSegmentClick;

        /// <summary>
        /// Gets or sets the client-side code to be launched after CallBack request.
        /// Use the following variables: 
        /// <l>
        /// rt.SELSEGMENT_ID_LAST (selected Segment ID before callback);
        /// rt.SELSEGMENT_VALUE_LAST (selected Segment value before callback);
        /// rt.SELSEGMENT_ID (selected Segment ID after callback);
        /// rt.SELSEGMENT_VALUE (selected Segment value after callback).
        /// </l>
        /// </summary>
        [ComponentModel.Category("SyleTo Control (Events)"), ComponentModel.DefaultValue("")]
        [ComponentModel.Description("Specifies the client-side code to be launched after CallBack request.")]
        public string ClientSideAfterCallBack
        {
            get { return _ClientSideAfterCallBack; }
            set
            {
                // Trimming means an all-whitespace script counts as empty, and
                // AddInstanceJavaScript then emits nothing for it.
                _ClientSideAfterCallBack = value.Trim();
            }
        }

        /// <summary>
        /// Gets or sets the client-side code to be launched when a segment is clicked.
        /// Use the following variables: 
        /// <l>
        /// rt.SegmentID (id of the clicked Segment);
        /// rt.SegmentValue (value of the clicked Segment);
        /// rt.SELSEGMENT_ID_LAST (selected Segment ID before callback).
        /// </l>
        /// </summary>
        [ComponentModel.Category("SyleTo Control (Events)"), ComponentModel.DefaultValue("")]
        [ComponentModel.Description("Specifies the client-side code to be launched when a segment is clicked.")]
        public string ClientSideOnSegmentClick
        {
            get { return _ClientSideOnSegmentClick; }
            set
            {
                _ClientSideOnSegmentClick = value.Trim();
            }
        }

        /// <summary>
        /// Specifies the fill direction for the control.
        /// </summary>
        public enum DirectionValues
        {
            /// <summary>
            /// Starts from left to right or from top to bottom, depending on Orientation property value.
            /// </summary>
            Standard = 0,
            /// <summary>
            /// Starts from right to left or from bottom to top, depending on Orientation property value.
            /// </summary>
            Reversed = 1,
            /// <summary>
            /// Shows no animation.
            /// </summary>
            None = 2
        }
        /// <summary>
        /// Gets or sets the value indicating the fill direction for the control.
        /// </summary>
        [ComponentModel.Category("SyleTo Control (Behavior)"), ComponentModel.DefaultValue(def_Direction)]
        [ComponentModel.Description("Specifies the fill direction for the control.")]
        public DirectionValues Direction
        {
            // AddInstanceJavaScript maps this value to 'S', 'R' or 'N' in the client script.
            get { return _Direction; }
            set
            {
                _Direction = value;
            }
        }
        private const DirectionValues def_Direction = DirectionValues.Standard;
        private DirectionValues _Direction;

        /// <summary>
        /// Specifies the value indicating the orientation of segments.
        /// Horizontal orientation - the segments are positioned horizontally,
        /// Vertical orientation - the segments are positioned vertically.
        /// </summary>
        public enum OrientationValues
        {
            /// <summary>
            /// The segments are positioned horizontally.
            /// </summary>
            Horizontal = 0,
            /// <summary>
            /// The segments are positioned vertically.
            /// </summary>
            Vertical = 1
        }
        /// <summary>
        /// Gets or sets the value indicating the orientation of segments.
        /// Horizontal orientation - the segments are positioned horizontally,
        /// Vertical orientation - the segments are positioned vertically.
        /// </summary>
        [ComponentModel.Category("SyleTo Control (Layout)"), ComponentModel.DefaultValue(def_Orientation)]
        [ComponentModel.Description("Specifies the value indicating the orientation of segments.")]
        public OrientationValues Orientation
        {
            // With Vertical, GetRatingCode writes one table row per segment in reverse index
            // order.
            get { return _Orientation; }
            set
            {
                _Orientation = value;
            }
        }
        private const OrientationValues def_Orientation = OrientationValues.Horizontal;
        private OrientationValues _Orientation;
 
        /// <summary>
        /// Gets or sets a value indicating whether the segments of the control can be clicked.
        /// </summary>
        [ComponentModel.Category("SyleTo Control (Behavior)"), ComponentModel.DefaultValue(def_ReadOnly)]
        [ComponentModel.Description("Specifies a value indicating whether the segments of the control can be clicked.")]
        public bool ReadOnly
        {
            // When true, GetSegmentCode leaves out the mouse-over, mouse-out and click handlers,
            // so the images are not interactive.
            get { return _ReadOnly; }
            set
            {
                _ReadOnly = value;
            }
        }
        private const bool def_ReadOnly = false;
        private bool _ReadOnly;

        /// <summary>
        /// Gets the collection of segments for this rating control.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RatingSegmentCollection Segments { get { return _Segments; } }
        /// <summary>
        /// Stays null until DataBind creates it, and OnLoad uses that null to decide whether to
        /// bind.
        /// </summary>
        private RatingSegmentCollection _Segments;


        /// <summary>
        /// Gets or sets the total number of segments. Range: 1-1024.
        /// </summary>
        [ComponentModel.Category("SyleTo Control (Data)"), ComponentModel.DefaultValue(def_SegmentsInTotal)]
        [ComponentModel.Description("Specifies the total number of segments. Range: 1-1024.")]
        public int SegmentsInTotal
        {
            get { return _SegmentsInTotal; }
            set
            {
                // The value is clamped to 1..1024 (0 becomes 1, 2000 becomes 1024).
                // CreateDataSource then replaces DataSource with freshly generated XML, so any
                // DataSource assigned earlier is discarded; the new XML is loaded only at the next
                // DataBind.
                _SegmentsInTotal = value;
                if (_SegmentsInTotal < 1) { _SegmentsInTotal = 1; }
                if (_SegmentsInTotal > 1024) { _SegmentsInTotal = 1024; }
                CreateDataSource();
            }
        }
        private const int def_SegmentsInTotal = 5;
        private int _SegmentsInTotal = def_SegmentsInTotal;

        /// <summary>
        /// Gets or sets a path to the template file for the Rating control.
        /// </summary>
        [ComponentModel.Category("SyleTo Control (Layout)"), ComponentModel.DefaultValue("")]
        [ComponentModel.Description("Specifies the path to the template file for the Rating control.")]
        public string Template
        {
            get { return _Template; }
            set
            {
                // GenerateHTML reads the file at this path through Util.GetTextFileFromURL; an
                // empty value selects the generated table layout instead.
                _Template = value.Trim();
            }
        }
        private string _Template = "";

        #endregion

    #region Events
        /// <summary>
        /// Occurs on the server side when the segment is clicked.
        /// </summary>
        [ComponentModel.Category("SyleTo Control (Events)"), ComponentModel.DefaultValue("")]
        [ComponentModel.Description("Occurs on the server side when the segment is clicked.")]
        public event RatingEventHandler OnSegmentClick;

        /// <summary>
        /// Occurs on the server side when we call the server from client side by launching the rt.CallTheServer(); procedure.
        /// </summary>
        [ComponentModel.Category("SyleTo Control (Events)"), ComponentModel.DefaultValue("")]
        [ComponentModel.Description("Occurs on the server side when we call the server from client side by launching the rt.CallTheServer(); procedure.")]
        public event RatingEventHandler CallTheServer;
    #endregion

    #region Event Handlers
        /// <summary>
        /// Actions to be performed on component Initialization.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Design mode stops initialization here, and a missing BasePage is recorded as an
            // error before any ids are set up.
            base.OnInit(e);
            
            if (InDesignMode())
            {
                return;
            }

            if (BasePage == null)
            {
                myMessagesHeap.Add("ER:CM014");
                return;
            }

            InitInstanceIDs();

            if (myMessagesHeap.Count > 0) { return; }

            // DataSource is regenerated from SegmentsInTotal here, which replaces any string
            // DataSource present at this point.
            CreateDataSource();
        }

        /// <summary>
        /// This method is called during the load stage of the component's lifecycle.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (InDesignMode())
            {
                return;
            }

            // InitInstanceIDs runs again here because OnInit may have returned before reaching it.
            InitInstanceIDs();

            if (myMessagesHeap.Count > 0) { return; }

            // A null _Segments means page code did not call DataBind, so binding happens here. The
            // exception is swallowed because DataBind records its message in the heap before
            // rethrowing, and the check below stops on it.
            if (_Segments == null)
            {
                try { DataBind();}
                catch { }
            }

            if (myMessagesHeap.Count > 0) { return; }

            // ProcessStructure stores the CRC of the XML when it completes, so a different CRC
            // here means the XML changed afterwards (for example through RatingSegment.Add) or was
            // never fully processed. With no XML the CRC stays "".
            string XMLDataCRC = "";

            if (_XMLData != null) { XMLDataCRC = Util.GetCRC32(_XMLData.OuterXml); }

            if (XMLDataCRC != _XMLDataHash) { ProcessStructure(); }
        }

        /// <summary>
        /// This method is called during the pre-rendering stage of the component's lifecycle.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (InDesignMode())
            {
                return;
            }

            // Any recorded error replaces the whole output with GetComponentExterior instead of
            // the control's markup.
            if (myMessagesHeap.Count > 0)
            {
                _OutputCode = GetComponentExterior();
                return;
            }

            // With _ContinueResponse false nothing is emitted, and Render skips output as well.
            if (!_ContinueResponse) { return; }

            try
            {
                // The instance script is built first because it reads Segments, SkinFolder images
                // and the click settings.
                AddInstanceJavaScript();

                string styleName = "Style.CSS";
                if (CSSStyleName != "") { styleName = CSSStyleName; }

                bool FromResource = false;

                // GetStyle reports through FromResource whether the CSS came from a resource
                // rather than a file.
                _CSSStyleCode = GetStyle(styleName, out FromResource, true);
                if (myMessagesHeap.Count > 0)
                {
                    _OutputCode = GetComponentExterior();
                    return;
                }

                // A resource style holds $SkinFolder$ placeholders that must be replaced with
                // a real path.
                if (FromResource)
                {
                    string sliderURL = GetImagePath("SliderBackground.gif") + "&r43vcdg56twgvf=";
                    _CSSStyleCode = Regex.Replace(_CSSStyleCode, @"\$SkinFolder\$", sliderURL);
                }

                // Output order: an empty hidden input named "_dmm_" plus the instance CRC, then
                // CSS, then the hidden field holding the selection, then the markup and extra
                // markup.
                _OutputCode += "<input type=\"hidden\" name=\"_dmm_" + _InstanceUniqueIDCRC + "\" id=\"_dmm_" + _InstanceUniqueIDCRC + "\" value=\"\" />";
                _OutputCode += _CSSStyleCode; 
                // save view state values in the page
                _OutputCode += GetViewStateHiddenField("ssin_", vs_SelSegmentId);
                // building main code
                GenerateHTML();
                // GetSegmentCode returns "" on a missing image and records the error, so this
                // check is what turns that into the error exterior.
                if (myMessagesHeap.Count > 0)
                {
                    _OutputCode = GetComponentExterior();
                    return;
                }
                _OutputCode += _HTMLData;
                _OutputCode += _HTMLAddData;

                // Startup script with $ID$ and $UniqueID$ replaced below. With a unique id "a1b2"
                // it defines a1b2i as a function calling rt.i('a1b2',0) and runs it through a 10
                // ms setTimeout rather than inline.
                string js = "\r\n<script type=\"text/javascript\">\r\n" +
                    "<!--\r\nvar pxcry6Dgbs3dfTo$ID$='$UniqueID$';\r\n" +
                    "var $UniqueID$i=function(){rt.i('$UniqueID$',0);};\r\nsetTimeout('$UniqueID$i()',10);\r\n" +
                    "-->\r\n</script>";

                // The key includes the instance CRC, so each control on the page registers its own
                // startup script.
                string scriptKey = "rs_IntScr" + _InstanceUniqueIDCRC;
                js = Regex.Replace(js, @"\$ID\$", _InstanceID);
                js = Regex.Replace(js, @"\$UniqueID\$", _InstanceUniqueIDCRC);
                RegisterJavaScript(js, scriptKey);

                RegisterDoCallback();
            }
            catch (Exception ex)
            {
                // An unexpected exception is recorded and the output is replaced with the error
                // exterior.
                myMessagesHeap.Add("ER:UN001", null, ex.Message);

                if (myMessagesHeap.Count > 0)
                {
                    _OutputCode = GetComponentExterior();
                }
            }
        }

        /// <summary>
        /// This method is called during the rendering stage of the component's lifecycle.
        /// </summary>
        protected override void Render(HtmlTextWriter output)
        {
            // When _ContinueResponse is false no markup is written at all.
            if (!_ContinueResponse) { return; }
            
            base.Render(output);

            if (InDesignMode())
            {
                return;
            }
        }
    #endregion

    #region Interface Implementations
        /// <summary>
        /// Handles postback events.
        /// </summary>
        /// <param name="eventArgument"></param>
        public void RaisePostBackEvent(string eventArgument)
        {
            // With no subscriber, a postback does nothing. Otherwise eventArgument must be an existing
            // segment id.
            if (OnSegmentClick != null)
            {
                // SegmentValue comes from int.Parse of the segment's value attribute, and
                // Parameter keeps its default "" because a postback carries only the segment id.
                RatingEventArgs EventArgs = new RatingEventArgs();
                EventArgs.ComponentID = this.ID;
                EventArgs.SegmentID = eventArgument;
                EventArgs.SegmentValue = _Segments[EventArgs.SegmentID].value;
                EventArgs.RatingSegment = _Segments[EventArgs.SegmentID];
                OnSegmentClick(this, EventArgs);
            }
        }
    #endregion

    #region Callback Implementation

        /// <summary>
        /// Gets the Callback result.
        /// </summary>
        /// <returns></returns>
        public string GetCallbackResult()
        {
            // Returns the reply that RaiseCallbackEvent stored, since ASP.NET calls
            // RaiseCallbackEvent first and then this method.
            return _AJAXCode;
        }

        /// <summary>
        /// Performs the Callback event.
        /// </summary>
        /// <param name="eventArgument"></param>
        public void RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                string OutData = "";
                // The raw argument is stored so that GetCallbackEventArgumentsVariable can pick
                // out named variables such as AJX_CMD, SgID and Prm.
                _AjaxRequest = true;
                _CallbackEventArguments = eventArgument;
                _AJAXCommand = GetCallbackEventArgumentsVariable("AJX_CMD");
                // Reads the selected segment id from the hidden field, since a callback does not
                // go through OnLoad's full processing.
                LoadViewState();
                HttpResponse Response = HttpContext.Current.Response;
                // Response buffering is turned off and any pending output is cleared before the
                // handlers run.
                Response.Buffer = false;
                Response.Clear();
                Response.ClearContent();

                /* ------CallSrv--------*/
                if (_AJAXCommand == "CallSrv")
                {
                    // Both values arrive encoded and are decoded with Util.DecodeValue below.
                    string SegmentID = GetCallbackEventArgumentsVariable("SgID");
                    string Parameter = GetCallbackEventArgumentsVariable("Prm");

                    RatingEventArgs EventArgs = new RatingEventArgs();
                    EventArgs.ComponentID = this.ID;
                    SegmentID = Util.DecodeValue(SegmentID);
                    // An empty segment id is allowed: the handlers then get SegmentID "",
                    // SegmentValue 0 and a null RatingSegment, and only Parameter carries data.
                    if (SegmentID != "")
                    {
                        RatingSegment Segment = Segments[SegmentID];
                        // An unknown id throws; the outer catch turns that into an error reply.
                        if (Segment == null)
                        {
                            throw new Exception(
                                 "The Segment [" + SegmentID + "] is not found.");
                        }
                        EventArgs.RatingSegment = Segment;
                        EventArgs.SegmentID = SegmentID;
                        EventArgs.SegmentValue = Segment.value;
                    }
                    Parameter = Util.DecodeValue(Parameter);
                    EventArgs.Parameter = Parameter;

                    // OnSegmentClick runs before CallTheServer on the same EventArgs, so either
                    // handler may rewrite Parameter and the second sees the first's change. A
                    // handler exception is rethrown with a prefix naming the event and ends up in
                    // the error reply.
                    if (OnSegmentClick != null)
                    {
                        try
                        {
                            OnSegmentClick(this, EventArgs);
                            Parameter = EventArgs.Parameter;
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(
                                "Error in the OnSegmentClick event-handling method. \r\n" + ex.Message);
                        }
                    }

                    if (CallTheServer != null)
                    {
                        try
                        {
                            CallTheServer(this, EventArgs);
                            Parameter = EventArgs.Parameter;
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(
                                "Error in the CallTheServer event-handling method. \r\n" + ex.Message);
                        }
                    }

                    // Result layout: "&nbsp;" + marker + id,value,encodedParam. For example,
                    // segment "sgm3" with value 3 gives "&nbsp;#$RGJ795*sgm3,3," followed by the
                    // encoded parameter.
                    OutData = "&nbsp;";

                    OutData += "#$RGJ795*";
                    OutData += SegmentID;
                    OutData += "," + EventArgs.SegmentValue;
                    OutData += "," + Util.EncodeValue(Parameter);

                    // GetCallbackResult returns this string to the client.
                    _AJAXCode = OutData;
                    /* ------ End CallSrv --------*/
                    
                    return;
                }

                // Only the "CallSrv" command is handled; any other command takes this path to the
                // error reply.
                throw new Exception("Unknown command '" + _AJAXCommand + "'.");
            }
            catch (Exception ex)
            {
                // An error reply starts with "Error! " plus the component's full name and the
                // exception message, and it replaces any partial result.
                _AJAXCode = "Error! " + _COMPONENT_FULL_NAME + " cannot process CallBack request. " +
                    "\r\nException Details: " + ex.Message;
                return;
            }
        }
    #endregion

    #region Internal Methods (Values)

        /// <summary>
        /// Builds the instance-specific javascript.
        /// </summary>
        private void AddInstanceJavaScript()
        {
            // Each statement assigns a "this." member in the client-side instance object: the
            // segment count, then the id list _NodeIDs that ProcessStructure prepared.
            _InstanceScript.Append("this.sgmTtl=" + SegmentsInTotal.ToString() + ";\r\n");
            _InstanceScript.Append("this.nids='" + _NodeIDs + "';\r\n");
            if (_DefaultValue > double.MinValue)
            {
                // DfVl is written only after SetValue has given a real value, because the MinValue
                // sentinel fails the comparison.
                _InstanceScript.Append("this.DfVl='" + _DefaultValue.ToString() + "';\r\n");
            }
            if (ClientSideOnSegmentClick != "")
            {
                // Single quotes are escaped because the code is embedded in a single-quoted script
                // string.
                _InstanceScript.Append("this.ClClk='" + ClientSideOnSegmentClick.Replace("'", "\\'") + "';\r\n");
            }
            // Default images are preloaded; the active variants only when ProcessImages found the
            // files.
            _InstanceScript.Append("this.sgm=new Image();this.sgm.src='" + GetImagePath("Segment.gif") + "';\r\n");
            if (SegmentActive_Exists)
            {
                _InstanceScript.Append("this.sgmA=new Image();this.sgmA.src='" + GetImagePath("SegmentActive.gif") + "';\r\n");
            }
            _InstanceScript.Append("this.sgmD=new Image();this.sgmD.src='" + GetImagePath("SegmentDisabled.gif") + "';\r\n");
            if (SegmentDisabledActive_Exists)
            {
                _InstanceScript.Append("this.sgmDA=new Image();this.sgmDA.src='" + GetImagePath("SegmentDisabledActive.gif") + "';\r\n");
            }
            string SegmentImage = "";
            string SegmentID = "";
            // A segment may override any of the four images. Only its non-empty attributes produce
            // members named after the segment id, for example sgmA_ plus the id for imageActive,
            // each with a path under _SkinFolderComplete.
            for (int i = 0; i < Segments.Count; i++ )
            {
                
                SegmentID = Segments[i].id;
                SegmentImage = Segments[i].image;
                if (SegmentImage != "")
                {
                    _InstanceScript.Append( "this.sgm_" + SegmentID + "=new Image();this.sgm_" + SegmentID + ".src='" + _SkinFolderComplete + SegmentImage + "';\r\n");
                }
                SegmentImage = Segments[i].imageActive;
                if (SegmentImage != "")
                {
                    _InstanceScript.Append( "this.sgmA_" + SegmentID + "=new Image();this.sgmA_" + SegmentID + ".src='" + _SkinFolderComplete + SegmentImage + "';\r\n");
                }
                SegmentImage = Segments[i].imageDisabled;
                if (SegmentImage != "")
                {
                    _InstanceScript.Append( "this.sgmD_" + SegmentID + "=new Image();this.sgmD_" + SegmentID + ".src='" + _SkinFolderComplete + SegmentImage + "';\r\n");
                }
                SegmentImage = Segments[i].imageDisabledActive;
                if (SegmentImage != "")
                {
                    _InstanceScript.Append( "this.sgmDA_" + SegmentID + "=new Image();this.sgmDA_" + SegmentID + ".src='" + _SkinFolderComplete + SegmentImage + "';\r\n");
                }
            }
            // Standard becomes 'S', Reversed 'R' and None 'N'.
            string DirValue = "S";
            if (Direction == DirectionValues.Reversed) { DirValue = "R"; }
            if (Direction == DirectionValues.None) { DirValue = "N"; }
            _InstanceScript.Append("this.dir='" + DirValue + "';\r\n");
            if (AutoPostBackOnSegmentClick && !AutoCallBackOnSegmentClick)
            {
                _InstanceScript.Append("this.AtPB='true';\r\n");
            }
            if (AutoCallBackOnSegmentClick)
            {
                _InstanceScript.Append("this.AtCB='true';\r\n");
            }
            if (ClientSideAfterCallBack != "")
            {
                _InstanceScript.Append("this.ClAfCB='" + ClientSideAfterCallBack.Replace("'", "\\'") + "';\r\n");
            }
            // Minimum and maximum start at 0, so MnVl is never above 0 and MxVl never below 0.
            // Segment values 1..5 give MnVl=0 and MxVl=5, and values -2 and 3 give -2 and 3.
            int SegmentValue = 0;
            int MinValue = 0;
            int MaxValue = 0;
            for (int i = 0; i < Segments.Count; i++)
            {
                SegmentValue = Segments[i].value;
                if (SegmentValue < MinValue) { MinValue = SegmentValue; }
                if (SegmentValue > MaxValue) { MaxValue = SegmentValue; }
            }
            _InstanceScript.Append("this.MnVl=" + MinValue.ToString() + ";\r\n");
            _InstanceScript.Append("this.MxVl=" + MaxValue.ToString() + ";\r\n");
        }

        /// <summary>
        /// Builds the default XML string with one item per segment and value = index + 1.
        /// SegmentsInTotal = 3 gives items (index 0, value 1), (1, 2) and (2, 3). The items carry
        /// no id; DataBind adds ids after loading.
        /// </summary>
        private void CreateDataSource()
        {
            string TempString = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Rating>";

            for (int i = 0; i < SegmentsInTotal; i++)
            {
                TempString += "<item index=\"" + i.ToString() + "\" value=\"" + (i + 1).ToString() + "\" />";
            }

            TempString += "</Rating>";
            DataSource = TempString;
        }

        /// <summary>
        /// Binds a data source to the component and generates it's body.
        /// </summary>
        public override void DataBind()
        {
            // DataBind stops if earlier stages recorded errors and falls back to generated data
            // when no DataSource is set.
            if (myMessagesHeap.Count > 0) { return; }

            if (DataSource == null)
            {
                CreateDataSource();
            }

            InitInstanceIDs();
            if (myMessagesHeap.Count > 0) { return; }

            try
            {
                // Only a non-empty string holding XML is accepted; any other DataSource type is
                // recorded as an error.
                if (DataSource is string)
                {
                    string DSource = (string)DataSource;
                    DSource = DSource.Trim();
                    if (DSource == "")
                    {
                        myMessagesHeap.Add("ER:CM015");
                        return;
                    }

                    try
                    {
                        // An existing XmlDocument is reused, and LoadXml replaces its whole
                        // content.
                        if (_XMLData == null) { _XMLData = new XmlDocument(); }
                        _XMLData.LoadXml(DSource);
                    }
                    catch (Exception ex)
                    {
                        myMessagesHeap.Add("ER:CM027", null, ex.Message);
                        return;
                    }
                }
                else
                {
                    myMessagesHeap.Add("ER:CM041");
                    return;
                }

                // Order matters: LoadViewStateDefaults reads each item's id attribute, so ids are
                // added first, and LoadViewState runs after it so a posted selection overrides the
                // XML's selected="true".
                CorrectStructure();
                AddElementIDs("sgm");

                LoadViewStateDefaults();
                LoadViewState();

                if (myMessagesHeap.Count > 0) { return; }

                _Segments = new RatingSegmentCollection(this);
                // ProcessStructure runs last and stores the XML hash, so OnLoad does not repeat it
                // unless the XML changes.
                base.DataBind();

                ProcessStructure();
            }
            catch (Exception ex)
            {
                // The error is recorded and also rethrown with [[BR]] markers turned into spaces;
                // OnLoad swallows that rethrow and relies on the recorded message.
                myMessagesHeap.Add("ER:CM016", null, ex.Message);
                string emsg = myMessagesHeap.GetMessageText("ER:CM016", ex.Message);
                emsg = emsg.Replace("[[BR]]", " ");
                throw new Exception(emsg);
            }
        }
    #endregion

    #region Internal Methods (Functionality)
        /// <summary>
        /// Builds Html-markup code.
        /// </summary>
        private void GenerateHTML()
        {
        // Produces _HTMLData either from the Template file with placeholders filled in or from
        // GetRatingCode. On a template error _HTMLData is left as it was.
        try
        {
            string OutputText = "";
            string tmpHtml = "";
            string SegmentCode = "";
            string Placeholder = "";

            if (Template != "")
            {
                try
                {
                    tmpHtml = Util.GetTextFileFromURL(Template);
                    // "$SkinFolder$/" is replaced before "$SkinFolder$" so that the form followed
                    // by a slash is consumed together with the slash. Every "~" in the template
                    // becomes the application path.
                    tmpHtml = Regex.Replace(tmpHtml, @"\$SkinFolder\$\/", _SkinFolderComplete);
                    tmpHtml = Regex.Replace(tmpHtml, @"\$SkinFolder\$", _SkinFolderComplete);
                    tmpHtml = Regex.Replace(tmpHtml, @"\~", _ApplicationPath);

                    // Each segment's image tag can be placed by id or by index, and both forms are
                    // filled. Index 0 with id "sgmA" fills both "$SegmentID_sgmA$" and
                    // "$SegmentIndex_0$".
                    for (int i = 0; i < _Segments.Count; i++)
                    {
                        SegmentCode = GetSegmentCode(i);

                        Placeholder = @"\$SegmentID_" + Segments[i].id + @"\$";
                        if (Regex.IsMatch(tmpHtml, Placeholder))
                        {
                            tmpHtml = Regex.Replace(tmpHtml, Placeholder, SegmentCode);
                        }
                        Placeholder = @"\$SegmentIndex_" + i.ToString() + @"\$";
                        if (Regex.IsMatch(tmpHtml, Placeholder))
                        {
                            tmpHtml = Regex.Replace(tmpHtml, Placeholder, SegmentCode);
                        }
                    }
                    // The filled template is wrapped in the same main div that GetRatingCode uses,
                    // so client handlers find it by the "_md" id.
                    tmpHtml = GetMainDivCode() + tmpHtml + "</div>";
                    OutputText = tmpHtml;
                }
                catch (Exception ex)
                {
                    myMessagesHeap.Add("ER:CM046", null, Template, ex.Message);
                    return;
                }
            }
            else
            {
                // Without a template, the layout is the generated table.
                if (OutputText == "") { OutputText = GetRatingCode(); }
            }

            _HTMLData = OutputText;
        }
        catch (Exception ex)
        {
            myMessagesHeap.Add("ER:UN028", null, ex.Message);
        }
        }

        private string GetMainDivCode()
        {
            // The wrapper's id is the instance CRC plus "_md", and its onmouseout calls rt.uM.
            return "<div class=\"" + CSSClassesPrefix + "RatingDIV\" id=\"" + _InstanceUniqueIDCRC + "_md\" onmouseout=\"rt.uM(this);\">";
        }

        /// <summary>
        /// Builds a borderless table: horizontal puts all cells in one row, vertical puts one row
        /// per segment. In vertical mode the index is reversed, so with 3 segments the rows hold
        /// indexes 2, 1, 0 and index 0 is at the bottom.
        /// </summary>
        private string GetRatingCode()
        {
            StringBuilder TempData = new StringBuilder();
            bool Vertical = false;
            string SegmentCode = "";

            if (Orientation == OrientationValues.Vertical) { Vertical = true; }

            int dataIndex = 0;

            TempData.Append(GetMainDivCode());
            TempData.Append("<table border=\"0\" class=\"" + CSSClassesPrefix + "RatingTABLE\" cellpadding=\"0\" cellspacing=\"0\">");
            if (!Vertical) { TempData.Append("<tr>"); }

            for (int i = 0; i < _Segments.Count; i++)
            {
                dataIndex = i;
                if (Vertical) { dataIndex = _Segments.Count - i - 1; }
                SegmentCode = GetSegmentCode(dataIndex);
                if (Vertical)
                {
                    TempData.Append("<tr><td>" + SegmentCode + "</td></tr>");
                }
                else
                {
                    TempData.Append("<td>" + SegmentCode + "</td>");
                }
            }
            if (!Vertical) { TempData.Append("</tr>"); }
            TempData.Append("</table>");

            TempData.Append("</div>");

            return TempData.ToString();
        }

        /// <summary>
        /// Gets Html-markup code from the raw data for this Segment.
        /// </summary>
        private string GetSegmentCode(int Index)
        {
            // Every image starts with the skin default size and the shared disabled image as its
            // src.
            int ImageWidth = _SegmentWidth;
            int ImageHeight = _SegmentHeight;

            string Image = "";
            string sDisabled = "SegmentDisabled.gif";

            // A segment with its own image needs a SkinFolder, an existing image file (its real
            // size is then used) and an existing imageDisabled file. A missing piece records an
            // error and returns "", and the caller's heap check stops rendering.
            if (SkinFolder != "" && _Segments[Index].image != "")
            {
                Image = _Segments[Index].image;
                if (!Util.IsFileExists(_SkinFolderComplete + Image))
                {
                    myMessagesHeap.Add("ER:CM0052", null, _SkinFolderComplete + Image);
                    return "";
                }
                Util.GetImageSize(_SkinFolderComplete + Image, out ImageWidth, out ImageHeight);

                sDisabled = _Segments[Index].imageDisabled;
                if (sDisabled == "")
                {
                    myMessagesHeap.Add("ER:RT001");
                    return "";
                }
                if (!Util.IsFileExists(_SkinFolderComplete + sDisabled))
                {
                    myMessagesHeap.Add("ER:CM0052", null, _SkinFolderComplete + sDisabled);
                    return "";
                }
            }

            string pToolTip = "";
            // A non-empty title becomes the image's tooltip.
            if (_Segments[Index].title != "") { pToolTip = " title = \"" + _Segments[Index].title + "\""; }

            string pJavaScript = "";
            if (!this.ReadOnly)
            {
                pJavaScript = " onmouseover=\"rt.v(this);\" onmouseout=\"rt.u(this);\" onclick=\"rt.cl(this);\"";
            }

            // The img id is the instance CRC, "_" and the segment id, so the client can map an
            // image back to its segment.
            return "<img id=\"" + _InstanceUniqueIDCRC + "_" + _Segments[Index].id +
                                "\" class=\"" + CSSClassesPrefix + "SegmentIMG\" src=\"" + GetImagePath(sDisabled) + "\"" +
                                " width=\"" + ImageWidth.ToString() + "\" height=\"" + ImageHeight.ToString() + 
                                "\" border=\"0\" alt=\"\"" + pJavaScript + pToolTip + " />";
        }

        /// <summary>
        /// Loads ViewState variables from the hidden field.
        /// </summary>
        private void LoadViewState()
        {
            try
            {
                // Reads the "ssin_" hidden field that OnPreRender writes, so the selection carries
                // over between requests.
                LoadViewStateVariable(out vs_SelSegmentId, "ssin_", vs_SelSegmentId);
            }
            catch (Exception ex)
            {
                myMessagesHeap.Add("ER:UN027", null, ex.Message);
            }
        }

        /// <summary>
        /// Loads default values from the data.
        /// </summary>
        private void LoadViewStateDefaults()
        {
            // Runs only on the first request: on postbacks the hidden field holds the selection
            // instead. The first item whose selected attribute is "true" after trimming and
            // lower-casing wins, so " True " counts, and later items are ignored.
            if (_XMLData == null) { return; }
            if (BasePage.IsPostBack) { return; }
            
            XmlNode _Node = null;
            XmlAttribute _Attribute = null;
            XmlNodeList Nodes = _XMLData.GetElementsByTagName("*");
            for (int i = 0; i < Nodes.Count; i++)
            {
                _Node = Nodes[i];
                
                if (_Node.NodeType == XmlNodeType.Element && _Node.Name == "item")
                {
                    _Attribute = (XmlAttribute)_Node.Attributes.GetNamedItem("selected");
                    
                    if (_Attribute != null)
                    {
                        if (_Attribute.Value.ToLower().Trim() == "true")
                        {
                            vs_SelSegmentId = _Node.Attributes.GetNamedItem("id").Value;
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Gets images from the skin folder.
        /// </summary>
        private void ProcessImages()
        {
            // Runs only when a SkinFolder is set. Segment.gif and SegmentDisabled.gif are
            // required, and a missing file is recorded as an error. The active variants are
            // optional and only clear their flags. Segment.gif's size becomes the default segment
            // size.
            if (SkinFolder != "")
            {
                string someFile = "";
                try
                {
                    // The flags are reset first so each run re-checks the files instead of keeping
                    // an earlier result.
                    SegmentActive_Exists = true;
                    SegmentDisabledActive_Exists = true;

                    someFile = "Segment.gif";
                    if (!Util.IsFileExists(_SkinFolderComplete + someFile))
                    {
                        myMessagesHeap.Add("ER:CM0052", null, _SkinFolderComplete + someFile);
                    }
                    else
                    {
                        Util.GetImageSize(_SkinFolderComplete + someFile, out _SegmentWidth, out _SegmentHeight);
                    }

                    someFile = "SegmentActive.gif";
                    if (!Util.IsFileExists(_SkinFolderComplete + someFile)) { SegmentActive_Exists = false; }

                    someFile = "SegmentDisabled.gif";
                    if (!Util.IsFileExists(_SkinFolderComplete + someFile))
                    {
                        myMessagesHeap.Add("ER:CM0052", null, _SkinFolderComplete + someFile);
                    }

                    someFile = "SegmentDisabledActive.gif";
                    if (!Util.IsFileExists(_SkinFolderComplete + someFile)) { SegmentDisabledActive_Exists = false; }
                }
                catch (Exception ex)
                {
                    // someFile names the file that was being checked when the exception occurred.
                    myMessagesHeap.Add("ER:CM0121", null, "SkinFolder");
                    myMessagesHeap.Add("ER:CM0082", null, SkinFolder + someFile, ex.Message);
                }
            }
        }

        /// <summary>
        /// Processes changes in the component's structure.
        /// </summary>
        private void ProcessStructure()
        {
            // The steps run in a fixed order: duplicate ids, id symbols, skin folder, image sizes,
            // the client id list, then skin images. Any recorded error stops the sequence.
            try
            {
                Util.XmlCheckDuplicatedIDs(ref _XMLData);
            }
            catch (Exception ex)
            {
                myMessagesHeap.Add("ER:CM043", null, ex.Message);
                return;
            }

            CheckIDsSpecSymbols();
            if (myMessagesHeap.Count > 0) { return; }

            ProcessSkinFolder();

            SetImageSizes();
            if (myMessagesHeap.Count > 0) { return; }

            _NodeIDs = GetIDsXML();
            ProcessImages();
            if (myMessagesHeap.Count > 0) { return; }

            // The hash is updated only when every step passed, so OnLoad's comparison still sees a
            // mismatch after a failed run.
            _XMLDataHash = Util.GetCRC32(_XMLData.OuterXml);
        }

    #endregion

    #region Public Methods

        /// <summary>
        /// Sets the rating value.
        /// </summary>
        /// <param name="Value"></param>
        public void SetValue(double Value)
        {
            // Clearing the selection makes the numeric value what AddInstanceJavaScript sends as
            // DfVl.
            vs_SelSegmentId = "";
            _DefaultValue = Value;
        }

    #endregion
    }

    /// <summary>
    /// Represents the event arguments for the segment click event.
    /// </summary>
    public class RatingEventArgs : EventArgs
    {
        #region Element Attributes
        /// <summary>
        /// Component identifier.
        /// </summary>
        public string ComponentID = "";
        /// <summary>
        /// Identifier of the segement which was clicked.
        /// </summary>
        public string SegmentID = "";
        /// <summary>
        /// Value of the segement which was clicked.
        /// </summary>
        public int SegmentValue = 0;
        /// <summary>
        /// Corresponding RatingSegment object.
        /// </summary>
        public RatingSegment RatingSegment;
        #endregion

        #region Custom Attributes
        /// <summary>
        /// Holds the decoded Prm from a callback; handlers may replace it, and RaiseCallbackEvent
        /// sends the final value back encoded.
        /// </summary>
        string _Parameter = "";
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the parameter or data received from the client side.
        /// </summary>
        public string Parameter
        { 
            get { return _Parameter; }
            set { _Parameter = value; }
        }
        #endregion
    }
}
