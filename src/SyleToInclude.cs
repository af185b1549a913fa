/*
 * Fetches text from a URL and makes it the control's page output. Setting IncludeFileURL also sets
 * DataSource. OnLoad calls DataBind when no content is held yet, and DataBind trims the source and
 * downloads it with RequestURLTimeout. It then runs the base binding and skin-folder processing
 * and lets DataBinding handlers rewrite the text. OnPreRender copies the text into the output
 * code, or the component exterior if the shared message heap holds any message. Most failures are
 * recorded in that heap, while unexpected errors inside DataBind are also rethrown.
 */
namespace SyleTo.WebControls {
	//--------------------------
	// SyleTo Include Class
	//--------------------------
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	[Browsable(true), Description("Inserts the contents of a specified file anywhere within an ASP.NET page."), ToolboxBitmap(typeof(SyleToInclude), "SyleToInclude.ico"), ToolboxData("<{0}:SyleToInclude runat=server></{0}:SyleToInclude>")]
	public class SyleToInclude : SyleToControl {
		//---------------------------
		// Constructor
		//---------------------------
		public SyleToInclude() {
			try {
				this._COMPONENT_NAME = this.GetType().Name;
				this._COMPONENT_SHORT_NAME = this._COMPONENT_NAME.Replace(_COMPANY_NAME, "");
				this._COMPONENT_FULL_NAME = "SyleTo " + this._COMPONENT_SHORT_NAME;
				this._SMALL_PREFIX = "in";
			} catch (Exception exc) {
				// A failure here leaves a message in the heap, which later makes OnLoad skip
				// binding and OnPreRender output the exterior.
				this.myMessagesHeap.Add("ER:UN001", null, exc.Message, null);
				return;
			}
		}
		private const int def_RequestURLTimeout = 2000;

		[Category("SyleTo Control (Behavior)"), DefaultValue(2000), Description("Request URL Timeout in milliseconds (20-200000).")]
		public int RequestURLTimeout {
			get { return this._RequestURLTimeout; }
			set {
				// Values are clamped to 20..200000; for example 10 becomes 20, 500000 becomes
				// 200000 and 5000 is kept.
				int v = SyleToInclude.def_RequestURLTimeout;
				try {
					v = value;
					if (v < 20) {
						v = 20;
					}
					if (v > 200000) {
						v = 200000;
					}
				} catch {
				}
				this._RequestURLTimeout = v;
			}
		}
		private int _RequestURLTimeout = SyleToInclude.def_RequestURLTimeout;

		[Editor(typeof(System.Web.UI.Design.XmlUrlEditor), typeof(System.Drawing.Design.UITypeEditor)), DefaultValue(""), Category("SyleTo Control (Data)"), Description("Include File URL.")]
		public string IncludeFileURL {
			get {
				return this._IncludeFileURL;
			}
			set {
				this._IncludeFileURL = value;
				// DataBind reads DataSource, not this field, so this assignment is what makes the
				// URL take effect.
				this.DataSource = value;
			}
		}
		private const string def_IncludeFileURL = "";
		private string _IncludeFileURL = SyleToInclude.def_IncludeFileURL;

		[DefaultValue(""), Category("SyleTo Control (Events)"), Description("Occurs on the server side when the control binds to a data source.")]
		public event IncludeEventHandler DataBinding;

		protected override void OnInit(EventArgs e) {
			//
			// Calls the parent's OnInit method
			// You should not need to call your 
			// own OnInit method at runtime or design time
			//
			base.OnInit(e);
			if (this.InDesignMode()) {
				return;
			}
			//-----
			if (this.BasePage == null) {
				// With no page, instance IDs are not set up, and the recorded error stops OnLoad
				// from binding.
				myMessagesHeap.Add("ER:CM014");
				return;
			}
			//-----
			this.InitInstanceIDs();
		}
		protected override void OnLoad(EventArgs e) {
			//
			// Calls the parent's OnLoad method
			//
			base.OnLoad(e);
			if (this.InDesignMode()) {
				return;
			}
			//-----
			this.InitInstanceIDs();
			//-----
			if (myMessagesHeap.Count > 0) {
				// Any earlier error skips binding, leaving OnPreRender to output the exterior.
				return;
			}
			//-----
			if (this.DataSource == null) {
				// An empty string makes DataBind produce empty content instead of recording a
				// missing-URL error.
				this.DataSource = "";
			}
			// Binding runs only while no content is held, so content already bound is not fetched
			// again. An exception rethrown by DataBind is swallowed because its message is already
			// in the heap.
			if (this._HTMLData == "") {
				try {
					DataBind();
				} catch {
				}
			}
		}
		protected override void OnPreRender(EventArgs e) {
			//
			// Calls the parent's OnPreRender method
			// Gives the control a chance to prepare for rendering
			//
			base.OnPreRender(e);
			//-----
			if (this.InDesignMode()) {
				return;
			}
			//-----
			if (myMessagesHeap.Count > 0) {
				//----- Do nothing
			} else {
				//---- No errors
				if (_ContinueResponse == false) {
					// The output code stays unset here, and Render also returns early in this
					// case.
					return;
				}
				try {
					this._OutputCode = this._HTMLData;
				} catch (Exception exc) {
					myMessagesHeap.Add("ER:UN001", null, exc.Message, null);
				}
			}
			if (myMessagesHeap.Count > 0) {
				// This also covers errors recorded in the constructor, OnInit, OnLoad or DataBind.
				this._OutputCode = this.GetComponentExterior();
			}
		}
		protected override void Render(HtmlTextWriter output) {
			if (_ContinueResponse == false) {
				return;
			}
			base.Render(output);
			if (this.InDesignMode()) {
				return;
			}
		}

		//-- This is the Call For Resolve this Control
		public override void DataBind() {
			if (myMessagesHeap.Count > 0) {
				return;
			}
			//-----
			if (this.DataSource == null) {
				myMessagesHeap.Add("ER:CM0161", null, "IncludeFileURL", null);
				return;
			}
			//-----
			this.InitInstanceIDs();
			if (myMessagesHeap.Count > 0) {
				return;
			}
			//-----
			try {
				if (this.DataSource is string) {
					string myIncludeFileURL = "";
					myIncludeFileURL = (string)this.DataSource;
					myIncludeFileURL = myIncludeFileURL.Trim();
					// A blank or whitespace-only URL gives empty content with no error.
					if (myIncludeFileURL == "") {
						this._HTMLData = "";
					} else {
						try {
							this._HTMLData = SyleTo.WebControls.Util.GetTextFileFromURL(myIncludeFileURL, RequestURLTimeout);
						} catch (Exception exc) {
							// The property-level message is added only when IncludeFileURL is set.
							if (IncludeFileURL != "") {
								myMessagesHeap.Add("ER:CM0121", null, "IncludeFileURL", null);
							}
							myMessagesHeap.Add("ER:CM0081", null, myIncludeFileURL, exc.Message);
							return;
						}
					}
				} else {
					// A DataSource that is not a string is rejected and nothing is fetched.
					myMessagesHeap.Add("ER:CM041");
					return;
				}
				//---- Calling the Binding Method of the Parent Class
				base.DataBind();
				//---- Processing Skin Folder
				this.ProcessSkinFolder();
				//---------------------------
				//---- Launch DataBinding Event
				if (DataBinding != null) {
					SyleTo.WebControls.IncludeEventArgs e = new SyleTo.WebControls.IncludeEventArgs();
					e.ComponentID = this.ID;
					e.Contents = this._HTMLData;
					DataBinding(this, e);
					// Whatever the handlers leave in Contents becomes the included text.
					this._HTMLData = e.Contents;
				}
				//---------------------------
			} catch (Exception exc) {
				myMessagesHeap.Add("ER:CM016", null, exc.Message, null);
				//--
				string myMessageText = myMessagesHeap.GetMessageText("ER:CM016", exc.Message);
				// The [[BR]] markers are turned into spaces so the thrown message reads as one
				// line.
				myMessageText = myMessageText.Replace("[[BR]]", " ");
				throw new Exception(myMessageText);
				//--
			}
		}
	}
	//--------------------------
	// Include Events
	//--------------------------
	public class IncludeEventArgs : EventArgs {
		public IncludeEventArgs() {
		}
		/// <summary>
		/// Holds the fetched text for DataBinding handlers, which may replace it.
		/// </summary>
		public string Contents = "";
		public string ComponentID = "";
	}
}
