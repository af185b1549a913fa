using System.Collections.Specialized;

namespace SyleTo.WebControls
{
	/// <summary>
	/// A new instance is created for each lookup, so the catalogue is rebuilt every time and
	/// collected messages live only in that instance.
	/// </summary>
	internal class MessageCollection
	{
		private HybridDictionary MessageStorage;
		private HybridDictionary myMessagesCollection;

		private string _MessageCode = "";
		private string _MessageText = "";

		internal MessageCollection()
		{
		}

		/// <summary>
		/// Gets the count of exception massages.
		/// </summary>
		/// <remarks> </remarks>
		internal int Count
		{
			get
			{
				int _ret = 0;
				if (myMessagesCollection != null)
				{
					_ret = myMessagesCollection.Count;
				}
				return _ret;
			}
		}

		/// <summary>
		/// Gets or sets the exception code.
		/// </summary>
		/// <remarks> </remarks>
		public string MessageCode
		{
			get { return _MessageCode; }
			// Codes are trimmed, so " ER:CM001 " still matches the prefix checks in Add.
			set { _MessageCode = value; if (_MessageCode != null) { _MessageCode = _MessageCode.Trim();} }
		}

		/// <summary>
		/// Gets or sets the exception text. If this property is empty, it is generated automatically
		/// using the MessageCode property.
		/// </summary>
		/// <remarks> </remarks>
		public string MessageText
		{
			get { return _MessageText; }
			set { _MessageText = value; if (_MessageText != null) { _MessageText = _MessageText.Trim();} }
		}

		/// <summary>
		/// Adds exception to the exceptions collection.
		/// </summary>
		/// <remarks>Use MessageCode and MessageText properties to define the MessageCode and MessageText.</remarks>
		private void Add()
		{
			InitClass();

			bool _displayCode = true;
			string _id = System.Guid.NewGuid().ToString();
			string _color = "Black";
			// Codes starting "ER:" show in red with the code; codes starting "INF:" show in green
			// without it; all others show in black with the code.
			if (MessageCode != "")
			{
				if (MessageCode.IndexOf("ER:") == 0)
                {
					_color = "#D90000";
				}
				if (MessageCode.IndexOf("INF:") == 0)
				{
					_color = "Green";
					_displayCode = false;
				}
			}
			string _messageText = MessageText;
			// Double brackets in the catalogue stand in for angle brackets, so "[[BR]]" becomes
			// "<BR>".
			_messageText = _messageText.Replace("[[", "<");
			_messageText = _messageText.Replace("]]", ">");
			string _message = "";

			_message = _message + "<font color=" + _color + ">";
			if (_displayCode)
			{
				_message = _message + "[" + MessageCode + "] ";
			}
			_message = _message + _messageText;
			_message = _message + "</font>";

			// Each entry gets a new GUID key, so adding the same code twice keeps both entries.
			myMessagesCollection.Add(_id, _message);
		}

		/// <summary>
		/// Adds exception to the exceptions collection.
		/// </summary>
		/// <param name="MessageCode">Exception code</param>
		internal void Add(string MessageCode)
		{
			this.MessageCode = MessageCode;
			// The plain lookup keeps any "%%" or "$$" placeholders in the text.
			this.MessageText = GetMessageText(MessageCode);
			Add();
		}

		/// <summary>
		/// Adds exception to the exceptions collection.
		/// </summary>
		/// <param name="MessageCode">Exception code.
		/// Use format "MessageCode = 'ER:CM007' MessageText = 'Your error message'"</param>
		/// <param name="MessageText">Exception text. 
		/// Use format "MessageCode = 'ER:CM007' MessageText = 'Your error message'" </param>
		internal void Add(string MessageCode, string MessageText)
		{
			// Empty text falls back to the catalogue text for the code.
			if (MessageText == null || MessageText == "")
			{
				Add(MessageCode);
				return; 
			}
			this.MessageCode = MessageCode;
			this.MessageText = MessageText;
			Add();
		}

		internal void Add(string MessageCode, string MessageText, string MessageParameter1)
		{
			Add(MessageCode, MessageText, MessageParameter1, null);
		}

		/// <summary>
		/// Adds exception to the exceptions collection.
		/// </summary>
		/// <param name="MessageCode">Exception code.</param>
		/// <param name="MessageText">Use '%%' and '$$' to define Message parameter. </param>
		/// <param name="MessageParameter1">Message parameter.</param>
		/// <param name="MessageParameter2">Second Message parameter.</param>
		internal void Add(string MessageCode, string MessageText, string MessageParameter1, string MessageParameter2)
		{
			this.MessageCode = MessageCode;
			this.MessageText = MessageText;
			if (MessageText == "" || MessageText == null)
			{
				this.MessageText = GetMessageText(MessageCode);
			}

			if (MessageParameter1 != "" && MessageParameter1 != null)
			{
				// Parameters are wrapped in bold tags, unlike GetMessageText, which inserts them
				// bare.
				this.MessageText = this.MessageText.Replace("%%", "<b>" + MessageParameter1 + "</b>");
			}
			if (MessageParameter2 != "" && MessageParameter2 != null)
			{
				this.MessageText = this.MessageText.Replace("$$", "<b>" + MessageParameter2 + "</b>");
			}

			Add();
		}

		/// <summary>
		/// Clears exception collection.
		/// </summary>
		/// <remarks> </remarks>
		internal void ClearCollection()
		{
			if (myMessagesCollection == null)
			{
				return;
			}
			if (myMessagesCollection.Count > 0)
			{
				myMessagesCollection.Clear();
			}
		}

		/// <summary>
		/// Checks if an item already exists in exception collection.
		/// </summary>
		/// <param name="MessageCode">Code of exception you are looking for.</param>
		/// <returns>Returns true if exception with the specified code already exists.</returns>
		internal bool Exists(string MessageCode)
		{
			bool _ret = false;
			string _cod = "";
			System.Collections.IDictionaryEnumerator _enumerator;

			InitClass();
			// Must follow InitClass, which creates the dictionary that the Count check below uses.
			if (MessageCode == "")
			{
				return _ret;
			}
			if (myMessagesCollection.Count == 0)
			{
				return _ret;
			}

			_enumerator = myMessagesCollection.GetEnumerator();
			while (_enumerator.MoveNext())
			{
				_cod = _enumerator.Value.ToString().ToLower();
				// Matches by case-insensitive substring of the formatted message, so "ER:CM00"
				// also matches stored "[ER:CM001]". INF messages never contain their code, so they
				// are never found.
				if ( _cod.IndexOf(MessageCode.ToLower())>-1)
				{
					_ret = true;
					break;
				}
			}
			return _ret;
		}

		/// <summary>
		/// Gets all exceptions.
		/// </summary>
		/// <returns>Returns a string, which contains all exceptions which exist in the exception collection at the moment the method is called.</returns>
		internal string GetAll()
		{
			string _exceptions = "";
			System.Collections.IDictionaryEnumerator _enumerator;

			InitClass();

			if (myMessagesCollection == null)
			{
				return _exceptions;
			}
			_enumerator = myMessagesCollection.GetEnumerator();
			while (_enumerator.MoveNext())
			{
				// Every message, including the first, is preceded by two line breaks.
				_exceptions = _exceptions + "<br/><br/>" + _enumerator.Value.ToString();
			}
			return _exceptions;
		}

		/// <summary>
		/// Gets all exception texts.
		/// </summary>
		/// <returns>Returns a string, which contains all exception texts which exist in 
		/// the exception collection at the moment the method is called.</returns>
		internal string GetAllNoFormat()
		{
			string _exceptions = GetAll();
			// Line breaks become CRLF before the tags are stripped; the non-greedy pattern removes
			// each tag separately, leaving only the text between them.
			_exceptions = System.Text.RegularExpressions.Regex.Replace(_exceptions, "<br ?/?>", "\r\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			string _rem = "<.*?>";
			_exceptions = System.Text.RegularExpressions.Regex.Replace(_exceptions, _rem, "");
			return _exceptions;
		}

		/// <summary>
		/// Gets the exception message text for the specified exception code.
		/// </summary>
		/// <param name="MessageCode">The string value of the exception code.</param>
		/// <returns></returns>
		internal string GetMessageText(string MessageCode)
		{
			return GetMessageText(MessageCode, null, null); 
		}

		/// <summary>
		/// Gets the exception message text for the specified exception code.
		/// </summary>
		/// <param name="MessageCode">The string value of the exception code.</param>
		/// <param name="MessageParameter1">Use '%%' and '$$' to define Message parameter. </param>
		/// <returns></returns>
		internal string GetMessageText(string MessageCode, string MessageParameter1)
		{
			return GetMessageText(MessageCode, MessageParameter1, null);
		}

		/// <summary>
		/// Gets the exception message text for the specified exception code.
		/// </summary>
		/// <param name="MessageCode">The string value of the exception code.</param>
		/// <param name="MessageParameter1">Use '%%' and '$$' to define Message parameter. </param>
		/// <param name="MessageParameter2">Second Message parameter.</param>
		/// <returns></returns>
		internal string GetMessageText(string MessageCode, string MessageParameter1, string MessageParameter2)
		{
			string _ret = "";
			InitClass();
			if (MessageStorage.Contains(MessageCode))
			{
				_ret = MessageStorage[MessageCode].ToString();
			}
			else
			{
				// Unknown codes fall back to the generic "0000" text, whose "%%" then takes the
				// first parameter.
				_ret = MessageStorage["0000"].ToString();
			}

			// Null or empty parameters leave their placeholders in the text.
			if (MessageParameter1 != "" && MessageParameter1 != null)
			{
				_ret = _ret.Replace("%%", MessageParameter1);
			}
			if (MessageParameter2 != "" && MessageParameter2 != null)
			{
				_ret = _ret.Replace("$$", MessageParameter2);
			}
			return _ret;
		}

		/// <summary>
		/// Initializes class properties.
		/// </summary>
		/// <remarks> </remarks>
		private void InitClass()
		{
			if (myMessagesCollection == null)
			{
				myMessagesCollection = new HybridDictionary();
			}
			if (MessageStorage == null)
			{
				// Filled only once per instance; codes are compared with exact, case-sensitive
				// keys.
				MessageStorage = new HybridDictionary();
				// for treeview
				MessageStorage.Add("INF:CM001", "Open the page in your browser to see output.");
				MessageStorage.Add("0000", "An error occured! Please contact support![[BR]]Exception Details:[[BR]]%%");
				MessageStorage.Add("ER:CM001", "The URL %% not found.");
				MessageStorage.Add("ER:CM002", "Wrong XML format: %%. [[BR]]Exception Details:[[BR]]$$");
				MessageStorage.Add("ER:CM004", "Unable to load file %%! [[BR]]Exception Details:[[BR]]$$");
				MessageStorage.Add("ER:CM0051", "CSS File %% not found! Please add this file to the Skin Folder!");
				MessageStorage.Add("ER:CM0052", "The file %% not found! Please add this file to the Skin Folder!");
				MessageStorage.Add("ER:CM0081", "Unable to load file %%! Check the file type, name, path and/or URL!");
				MessageStorage.Add("ER:CM0082", "Unable to load file %%!");
				MessageStorage.Add("ER:CM009", "Unable to define the bin path! Please contact support! [[BR]]Exception Details:[[BR]]%%");
				MessageStorage.Add("ER:CM010", "Unable to define application path! Please contact support! [[BR]]Exception Details:[[BR]]%%");
				MessageStorage.Add("ER:CM011", "Unable to define query string! Please contact support! [[BR]]Exception Details:[[BR]]%%");
				MessageStorage.Add("ER:CM0111", "Unable to define Request Path! Please contact support! [[BR]]Exception Details:[[BR]]%%");
				MessageStorage.Add("ER:CM0112", "Unable to register client-side script! Please contact support! [[BR]]Exception Details:[[BR]]%%");
				MessageStorage.Add("ER:CM012", "Component ID is not specified!");
				MessageStorage.Add("ER:CM0121", "Check the %% property!");
				MessageStorage.Add("ER:CM014", "The BasePage property has not been set!");
				MessageStorage.Add("ER:CM015", "The DataSource property has not been set or is invalid.");
				MessageStorage.Add("ER:CM016", "The DataBind() procedure has been terminated. [[BR]]Exception Details:[[BR]]%%");
				MessageStorage.Add("ER:CM0161", "The DataBind() procedure has been terminated. [[BR]]Set the %% property.");
				MessageStorage.Add("ER:CM0162", "The DataBind() procedure has been terminated. [[BR]]Set the %% or $$ property.");
				MessageStorage.Add("ER:CM017", "Unable to load image file. [[BR]]Exception Details:[[BR]]%%");
				MessageStorage.Add("ER:CM018", "Unable to load data. [[BR]]Exception Details:[[BR]]%%");
				MessageStorage.Add("ER:CM026", "Unable to load the User Control '%%'! [[BR]]Exception Details:[[BR]]$$");
                MessageStorage.Add("ER:CM027", "The XML Structure is incorrect! [[BR]]Exception Details:[[BR]]%%");
                MessageStorage.Add("ER:CM028", "Element ID cannot contain special characters and spaces! [[BR]]Details: %%");
                MessageStorage.Add("ER:CM029", "Two or more elements in the Structure are identified by the id='%%'. Assign each element a unique id value.");
                MessageStorage.Add("ER:CM030", "Unable to export data. [[BR]]Exception Details: '%%'");
                MessageStorage.Add("ER:CM031", "The elements collection is empty. Set the DataSource property and call the DataBind() method to create collection of elements.");
                MessageStorage.Add("ER:CM0311", "The structure (collection of elements) does not correspond to DataSource. Set the DataSource property and call the DataBind() method to create collection of elements.");
                MessageStorage.Add("ER:CM032", "Root element not found.");
                MessageStorage.Add("ER:CM033", "The Element [%%] cannot be found.");
                MessageStorage.Add("ER:CM035", "Parent ID is incorrect or empty!");
                MessageStorage.Add("ER:CM037", "The element [%%] cannot be moved to itself.");
                MessageStorage.Add("ER:CM038", "The element [%%] cannot be moved to new parent element [$$] which is a child of the moved element.");
                MessageStorage.Add("ER:CM039", "Specified icon %% was out of the range of valid values.");
                MessageStorage.Add("ER:CM040", "Specified image %% was out of the range of valid values.");
                MessageStorage.Add("ER:CM041", "The DataBind() procedure has been terminated. The DataSource is empty or invalid.");
                MessageStorage.Add("ER:CM042", "Element ID cannot be generated automatically.");
                MessageStorage.Add("ER:CM043", "An error occurred while the Structure was being loaded. [[BR]]Exception Details:[[BR]]%%");
                MessageStorage.Add("ER:CM044", "Unable to process User Roles! [[BR]]Exception Details:[[BR]]%%");
                MessageStorage.Add("ER:CM045", "Type cannot contain special characters and spaces! [[BR]]Details: %%");
                MessageStorage.Add("ER:CM046", "Unable to load template  '%%'. [[BR]]Exception Details: $$");
                MessageStorage.Add("ER:CM047", "Failed to find or load the registered .Net Framework Data Provider.");

				// for grid
				MessageStorage.Add("ER:DG001", "Incorrect structure of the Bottom Bar Template (Wrong XML format)! [[BR]]Exception Details:[[BR]]%%");
				MessageStorage.Add("ER:DG0021", "Unable to load the Bottom Bar Template '%%'! Check the file name and path!");
                MessageStorage.Add("ER:DG016", "Invalid column format. [[BR]]Exception Details:[[BR]]%%");
				MessageStorage.Add("ER:DG019", "Unable to load template for Context Menu! [[BR]]Exception Details:[[BR]]%%");
				MessageStorage.Add("ER:DG020", "Unable to load template for Context Menu! [[BR]]Exception Details:[[BR]]%% [[BR]]Template:[[BR]]$$");
				MessageStorage.Add("ER:DG022", "The rows collection is empty. Set the DataSource property and call the DataBind() method to create collection of rows.");
				MessageStorage.Add("ER:DG023", "The columns collection is empty. Set the DataSource property and call the DataBind() method to create collection of columns.");
				MessageStorage.Add("ER:DG024", "The cells collection is empty. Set the DataSource property and call the DataBind() method to create collection of cells.");
				MessageStorage.Add("ER:DG025", "Column template is not found. Please set the 'Column.Template' property.");
                MessageStorage.Add("ER:DG029", "Unable to load collection of %%. Exception Details: $$");
                MessageStorage.Add("ER:DG030", "The DataSourceID of '%%' must be the ID of a control of type IDataSource. A control with ID '$$' could not be found.");
                MessageStorage.Add("ER:DG031", "The DataSourceID of '%%' must be the ID of a control of type IDataSource. '$$' is not an IDataSource.");
				// for PageCentric
                MessageStorage.Add("ER:RT001", "The 'SegmentDisabled' is not specified! Set the 'Rating.Segments[...].SegmentDisabled' property. ");
			}
		}
	}
}
