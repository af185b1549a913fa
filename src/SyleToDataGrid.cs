/*
 * Renders a bound data table as a paged, sortable HTML grid driven by client script, and serves
 * that grid's postbacks and callbacks. DataBind turns the source into a DataView with row ids and
 * builds the column and row collections. ProcessData then sorts, filters, orders the columns and
 * counts the pages. PrepareOutputCode, called from OnPreRender, fills an HTML template, writes
 * hidden fields that carry page, sort, selection, size, scroll and filter state, and emits
 * instance script holding the current page. Postback and callback handlers reload that state,
 * match commands by string prefix and raise events. A non-empty myMessagesHeap acts as a shared
 * error flag that halts most steps.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Data.Common;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Text;
using System.Collections;
using System.Xml;
using System.Resources;
using System.IO;



namespace SyleTo.WebControls
{
	/// <summary>
	/// Displays data in a tabular format.
	/// </summary>
	[ToolboxBitmap(typeof(SyleToDataGrid), "SyleToDataGrid.ico")]
	[ToolboxData("<{0}:SyleToDataGrid runat=server></{0}:SyleToDataGrid>")]
	[Browsable(true)]
	[Description("Displays data in a tabular format.")]
	public class SyleToDataGrid : SyleToControl, IPostBackEventHandler, ICallbackEventHandler
	{
		
		#region Initialization

		/// <summary>
		/// Constructor.
		/// </summary>
		public SyleToDataGrid()
			: base()	
		{			
			// Derives the name strings from the runtime type, so a subclass gets names of its own;
			// _COMPANY_NAME is cut out of the type name to form the short name. A failure is
			// recorded in myMessagesHeap rather than thrown, so it surfaces later through the
			// usual message checks.
			try 
			{_COMPONENT_NAME = this.GetType().Name;
			_COMPONENT_SHORT_NAME = _COMPONENT_NAME.Replace(_COMPANY_NAME, "");
			_COMPONENT_FULL_NAME = "SyleTo " + _COMPONENT_SHORT_NAME;
			// "dg" matches the client object that the emitted markup and script call, such as
			// dg.i, dg.srtc and dg.uh.
			_SMALL_PREFIX = "dg";
			} 
			catch (Exception e) 
			{
				myMessagesHeap.Add("ER:UN001", null, e.Message, null); 
			}
		}
		
		/// <summary>
		/// Does nothing in the designer. Without a base page it records ER:CM014 and skips
		/// InitInstanceIDs; every later stage tests myMessagesHeap and stops.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (InDesignMode()) 
				return;

			if (base.BasePage == null) 
			{				
				myMessagesHeap.Add("ER:CM014"); 
				return; 
			}

			// InitInstanceIDs is called again in OnLoad and DataBind, so it has to tolerate
			// repeated calls in one request.
			InitInstanceIDs();
			if (myMessagesHeap.Count > 0) 
				return;
		}

		protected override void OnLoad(EventArgs e)
		{   
			base.OnLoad(e);
			if (InDesignMode()) 
				return;
			
			InitInstanceIDs();            		
			if (myMessagesHeap.Count > 0) 
				return;
			
			// With neither DataSource nor DataSourceID set, SetDefaultDataSource binds a
			// three-row, three-column sample table so that the grid still has data to render.
			if (DataSource == null && DataSourceID == "")
			{
				SetDefaultDataSource();
			}

			// Only DataBind creates _Rows, so null here means the page has not bound the grid by
			// Load. Binding here is best effort: the exception is swallowed, and the ER:CM016
			// message that DataBind records before it rethrows is what stops rendering later.
			if (_Rows == null)
			{
				try
				{
					DataBind();
				}
				catch 
				{}
			}
			
		}

		/// <summary>
		/// With no messages, rendering returns early in two cases: an export has already taken over
		/// the response (_ContinueResponse false), or PrepareOutputCode succeeds. PrepareOutputCode
		/// returns false after recording a message, so the second check then replaces the output
		/// with the GetComponentExterior markup.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (InDesignMode()) 
				return;

			if (myMessagesHeap.Count <= 0)
			{
				if (!_ContinueResponse)
				{
					return;
				}
				if (PrepareOutputCode())
				{
					return;
				}
			}

			if (myMessagesHeap.Count > 0)
			{
				_OutputCode = GetComponentExterior();
			}
		}

		/// <summary>
		/// Builds the output code of the grid. Returns false if an error has occurred.
		/// </summary>
		private bool PrepareOutputCode()
		{
			// Builds the full grid markup into _OutputCode in a fixed order: data processing, page
			// correction, style, bottom bar, export interception, template filling, hidden state
			// fields, context menus and init script. Returns true on success, or when an export
			// has written the response. Returns false as soon as a message has been recorded. Any
			// exception that escapes becomes ER:UN001.
			try
			{
				ProcessData();
				if (myMessagesHeap.Count > 0)
				{
					return false;
				}
				// SetPage needs the rows that ProcessData has already filtered, so that it can
				// clamp the stored page number to the real page count.
				SetPage(vs_PageNumber);

				// A scld_ value of "1" marks a fresh sort. The grid returns to page 1, or to the
				// page holding the selected row when there is more than one page. Any exception
				// from GetPageNumber also falls back to page 1.
				if (vs_SortingCalled == "1")
				{
					vs_PageNumber = 1;
					if (vs_SelRowId != "" && _PageCount > 1)
					{
						try
						{
							vs_PageNumber = GetPageNumber(vs_SelRowId);
						}
						catch
						{
							vs_PageNumber = 1;
						}
					}
				}

				// "Style.CSS" is the default style name. The found flag from GetStyle is not read
				// here; only a message that GetStyle records stops the build.
				string _StyleName = "Style.CSS";
				if (CSSStyleName != "")
				{
					_StyleName = CSSStyleName;
				}
				bool _StyleFound = false;
				_CSSStyleCode = GetStyle(_StyleName, out _StyleFound, true);
				if (myMessagesHeap.Count > 0)
				{
					return false;
				}

				// The hidden input's name and id include the instance id, so several grids on one
				// page keep separate fields.
				_OutputCode = _OutputCode + "<input type=\"hidden\" name=\"_dmm_" + _InstanceUniqueIDCRC + "\" id=\"_dmm_" + _InstanceUniqueIDCRC + "\" value=\"\" />";
				_OutputCode += _CSSStyleCode;

				// LoadBottomBarStructure has to run before GetBottomBar further down, because
				// GetBottomBar reads the BottomBarStructureXMLDoc it loads.
				LoadBottomBarStructure();
				if (myMessagesHeap.Count > 0)
				{
					return false;
				}

				// Export via query string. When _QueryString carries an export command whose CID
				// equals this instance's id, ExportData writes the file into the response and this
				// grid stops rendering. A different CID leaves the request to another grid
				// instance on the page.
				try
				{
					bool _Exported = false;
					_CallbackEventArguments = _QueryString;
					if (_CallbackEventArguments != "")
					{
						string _ExportCommand = GetCallbackEventArgumentsVariable("G88F2414E152CE04F", "");
						string _ComponentID = GetCallbackEventArgumentsVariable("CID", "");
						string _ExportParameter = GetCallbackEventArgumentsVariable("Prm", "");
						if (_ComponentID == _InstanceUniqueIDCRC)
						{
							_Exported = ExportData(_ExportCommand, _ExportParameter);
						}
					}
					if (_Exported)
					{
						_ContinueResponse = false;
						return true;
					}
				}
				catch (Exception ex)
				{
					myMessagesHeap.Add("ER:CM030", null, ex.Message, null);
					return false;
				}

				string _RegExpr = "";
				// The template uses $Name$ placeholders that are filled below. Each z-index is an
				// offset from zIndex (+10 rows, +20 header, +23 summary, +25 fixed parts, +30
				// resize marker), so the layers stack the same way for any base value. The rows
				// table holds only a placeholder cell; the page's row data is delivered through
				// the instance script.
				string _GridCode = "\r\n\t\t\t<div id=\"$UniqueID$_GrDv\" class=\"$CSSClassesPrefix$GridDIV\" style=\"$Position$width:$Width$;height:$Height$;visibility:hidden;z-index:" + zIndex.ToString() + ";\">\r\n\t\t\r\n" +
					"\t\t\t\t<div id=\"$UniqueID$_GrRwDv\" class=\"$CSSClassesPrefix$RowsDIV\" style=\"width:$Width$;height:1px;overflow:hidden;visibility:hidden;text-align:left;z-index:" + (zIndex + 10).ToString() + ";\">\r\n\t\t\t\t\r\n" +
					"\t\t\t\t\t$fixed_headers$\r\n\r\n" +
					"\t\t\t\t\t<div id=\"$UniqueID$_RcDv\" class=\"$CSSClassesPrefix$ColumnResizedDIV\" style=\"width:1px;height:1px;position:absolute;visibility:hidden;z-index:" + (zIndex + 30).ToString() + ";\">\r\n" +
					"\t\t\t\t\t\t<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\"><tr><td></td></tr></table>\r\n" +
					"\t\t\t\t\t</div>\r\n\t\t\t\t\r\n" +
					"\t\t\t\t\t<div id=\"$UniqueID$_HdDv\" class=\"$CSSClassesPrefix$HeaderDIV\" style=\"width:100%;overflow:hidden;position:relative;display:block;z-index:" + (zIndex + 20).ToString() + ";\">\r\n" +
					"\t\t\t\t\t\t<table id=\"$UniqueID$_HdTb\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\" style=\"width:1px;\">\r\n" +
					"\t\t\t\t\t\t<tr>$Header$</tr>\r\n" +
					"\t\t\t\t\t\t</table>\r\n" +
					"\t\t\t\t\t</div>\r\n\r\n" +
					"\t\t\t\t\t$fixed_columns$\r\n\r\n" +
					"\t\t\t\t\t<div id=\"$UniqueID$_RwCnDv\" style=\"width:100%;overflow:auto;position:relative;z-index:" + (zIndex + 10).ToString() + ";\">\r\n" +
					"\t\t\t\t\t\t<div id=\"$UniqueID$_RwDv\" style=\"z-index:" + (zIndex + 20).ToString() + ";\">\r\n" +
					"\t\t\t\t\t\t\t<table id=\"$UniqueID$_RwTb\" border=\"1\" cellpadding=\"0\" cellspacing=\"0\" class=\"$CSSClassesPrefix$RowsTABLE\" style=\"table-layout:fixed;width:1px;\">\r\n" +
					"\t\t\t\t\t\t\t<tr><td>&nbsp;</td></tr>\r\n" +
					"\t\t\t\t\t\t\t</table>\r\n" +
					"\t\t\t\t\t\t</div>\r\n" +
					"\t\t\t\t\t</div>\r\n" +
					"                    $RowSummary$</div>\r\n" +
					"\t\t\t\t$BottomBar$\r\n" +
					"\t\t\t</div>\r\n";

				string _FixedHeaders = "";
				string _FixedColumns = "";
				// The fixed header and fixed column containers are inserted once, as soon as any
				// column is both fixed and visible; the loop breaks at the first such column.
				// Otherwise both placeholders become empty strings.
				for (int i = 0; i < Columns.Count; i++)
				{
					if (Columns[i].Fixed && Columns[i].Visible)
					{
						_FixedHeaders = "<div id=\"$UniqueID$_HdDvFxd\" class=\"$CSSClassesPrefix$HeaderDIV\" style=\"position:absolute;z-index:" + (zIndex + 25).ToString() + ";\">\r\n" +
							"\t\t\t\t\t\t<table id=\"$UniqueID$_HdTbFxd\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\" style=\"width:1px;\">\r\n" +
							"\t\t\t\t\t\t<tr>$HeaderFxd$</tr>\t\t\t\t\t\t\r\n" +
							"\t\t\t\t\t\t</table>\r\n" +
							"\t\t\t\t\t</div>";
						_FixedColumns = "<div id=\"$UniqueID$_RwDvFxd\" class=\"$CSSClassesPrefix$ColumnFixedDIV\" style=\"position:absolute;overflow:hidden;display:block;width:0px;height:0px;z-index:" + (zIndex + 25).ToString() + ";\"></div>";
						break;
					}
				}
				_GridCode = _GridCode.Replace("$fixed_headers$", _FixedHeaders);
				_GridCode = _GridCode.Replace("$fixed_columns$", _FixedColumns);

				string _RowSummary = "";
				bool _SummaryExists = false;
				// The summary row has one cell for each visible column in display order, even a
				// column with no summary, so its cells line up with the header. It is emitted only
				// when at least one visible column has a non-empty Summary.
				for (int i = 0; i < FinalOrderIndexes.Length; i++)
				{
					int _ColIndex = FinalOrderIndexes[i];
					if (Columns[_ColIndex].Visible)
					{
						if (Columns[_ColIndex].Summary != "")
						{
							_SummaryExists = true;
						}
						_RowSummary = _RowSummary + "<td><div style=\"overflow:hidden;\">" + Columns[_ColIndex].Summary + "</div></td>";
					}
				}
				if (_SummaryExists)
				{
					_RowSummary = "<div id=\"$UniqueID$_RwSumDv\" style=\"position:absolute;width:1px;overflow:hidden;display:block;z-index:" + (zIndex + 23).ToString() + ";\">\r\n<table id=\"$UniqueID$_RwSumTb\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\" class=\"$CSSClassesPrefix$RowSummaryTABLE\">\r\n<tr>" + _RowSummary;
					_RowSummary += "</tr></table></div>";
				}
				else
				{
					_RowSummary = "";
				}
				_GridCode = _GridCode.Replace("$RowSummary$", _RowSummary);

				// When GetBottomBar returns markup but BottomBar.Visible is false, $BottomBar$ is
				// replaced with an empty string, which hides the bar while its structure stays
				// loaded.
				string _BottomBarCode = GetBottomBar();
				if (_BottomBarCode.Length > 0)
				{
					string _BottomBarDiv = "";
					if (BottomBar.Visible)
					{
						_BottomBarDiv = "<div id=\"$UniqueID$_BtmBr\" class=\"$CSSClassesPrefix$BottomBarDIV\" style=\"overflow:hidden;width:100%;z-index:" + (zIndex + 10).ToString() + ";\"><table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" class=\"$CSSClassesPrefix$BottomBarTABLE\" style=\"width:100%;\"><tr>" + _BottomBarCode + "</tr></table></div>";
					}
					_GridCode = _GridCode.Replace("$BottomBar$", _BottomBarDiv);
				}

				// $UniqueID$ and $CSSClassesPrefix$ are replaced only after the fixed, summary and
				// bottom bar fragments have been inserted, because those fragments contain the
				// same placeholders.
				_RegExpr = @"\$UniqueID\$";
				_GridCode = Regex.Replace(_GridCode, _RegExpr, _InstanceUniqueIDCRC);

				_RegExpr = @"\$Width\$";
				// The pixel width comes from Width unless the client has posted a resized width in
				// grws_ (vs_GridWidth > 0). Example: Width 420 with a posted grws_ of 600 gives
				// width:600px. Height follows the same rule with grht_.
				int _GridWidth = int.Parse(Width.Value.ToString());
				if (vs_GridWidth > 0)
				{
					_GridWidth = vs_GridWidth;
				}
				_GridCode = Regex.Replace(_GridCode, _RegExpr, _GridWidth.ToString() + "px");

				_RegExpr = @"\$Height\$";
				int _GridHeight = int.Parse(Height.Value.ToString());
				if (vs_GridHeight > 0)
				{
					_GridHeight = vs_GridHeight;
				}
				_GridCode = Regex.Replace(_GridCode, _RegExpr, _GridHeight.ToString() + "px");

				_RegExpr = @"\$Position\$";
				string _Position = "";
				// A Position value of 0 means absolute placement at PositionTop and PositionLeft.
				// Any other value leaves $Position$ empty, so the grid flows with the page.
				if ((int) Position == 0)
				{
					_Position = "position:absolute;";
					_Position = _Position + "top:" + PositionTop.ToString() + ";";
					_Position = _Position + "left:" + PositionLeft.ToString() + ";";
				}
				_GridCode = Regex.Replace(_GridCode, _RegExpr, _Position);

				_RegExpr = @"\$CSSClassesPrefix\$";
				_GridCode = Regex.Replace(_GridCode, _RegExpr, CSSClassesPrefix);

				// Header cells follow FinalOrderIndexes, so their order matches the data cells. A
				// non-null HeaderText overrides ColumnName, and an empty text becomes &nbsp;. Each
				// cell id is the instance id, "_" and Util.GetStringCRC of the column name with
				// prefix "cl"; this is the id that SortRows later reads back from sci_.
				StringBuilder _HeaderSb = new StringBuilder();
				string _HeaderFxd = "";
				for (int i = 0; i < FinalOrderIndexes.Length; i++)
				{
					int _ColIndex = FinalOrderIndexes[i];
					if (Columns[_ColIndex].Visible)
					{
						string _HeaderText = Columns[_ColIndex].ColumnName;
						if (Columns[_ColIndex].HeaderText != null)
						{
							_HeaderText = Columns[_ColIndex].HeaderText;
						}
						if (_HeaderText == "")
						{
							_HeaderText = "&nbsp;";
						}
						string _HeaderID = _InstanceUniqueIDCRC + "_" + Util.GetStringCRC(Columns[_ColIndex].ColumnName, CRC_PREF_COLUMN);
						// Sortable columns get a click handler that calls dg.srtc. Non-sortable
						// columns keep only the mouse-out handler.
						string _HeaderEvents = " onmouseout=\"dg.uh(this);\" onclick=\"dg.srtc(this,0);\"";
						if (!Columns[_ColIndex].Sortable)
						{
							_HeaderEvents = " onmouseout=\"dg.uh(this)\"";
						}
						string _HeaderStyle = "";
						// A fixed column's header appears twice, here and in the fixed header
						// built next. When FixedColumnsOpacity is below 100, this scrolling copy
						// is rendered fully transparent.
						if (FixedColumnsOpacity < 100 && Columns[_ColIndex].Fixed)
						{
							_HeaderStyle = " style=\"filter:alpha(opacity=0);-moz-opacity:0;opacity:0;\"";
						}
						_HeaderSb.Append("<td id=\"" + _HeaderID + "\" class=\"" + CSSClassesPrefix + "HeaderTD\"" + _HeaderEvents + _HeaderStyle + "><div>" + _HeaderText + "</div></td>\r\n");
						if (Columns[_ColIndex].Fixed)
						{
							_HeaderFxd = _HeaderFxd + "<td id=\"fx_" + _HeaderID + "\" class=\"" + CSSClassesPrefix + "HeaderTD\"" + _HeaderEvents + "><div>" + Columns[_ColIndex].FixedColumnMark + _HeaderText + "</div></td>\r\n";
						}
					}
				}
				// A trailing empty header cell is always added after the real columns.
				_HeaderSb.Append("<td class=\"" + CSSClassesPrefix + "HeaderTD\"><div>&nbsp;</div></td>\r\n");

				_RegExpr = @"\$Header\$";
				_GridCode = Regex.Replace(_GridCode, _RegExpr, _HeaderSb.ToString());
				// $HeaderFxd$ exists only inside the fixed-header fragment. _HeaderFxd is
				// non-empty only when a visible column is fixed, which is exactly when that
				// fragment was inserted.
				if (_HeaderFxd != "")
				{
					_RegExpr = @"\$HeaderFxd\$";
					_GridCode = Regex.Replace(_GridCode, _RegExpr, _HeaderFxd);
				}

				// Collapses the template to a single line. Runs of two or more whitespace
				// characters at line starts are removed, whitespace-only gaps between CR and LF
				// are merged, then every CR LF pair and every tab is deleted.
				_RegExpr = @"^\s{2,}";
				_GridCode = Regex.Replace(_GridCode, _RegExpr, "", RegexOptions.Multiline);
				_RegExpr = "\r[\\s]*\n";
				_GridCode = Regex.Replace(_GridCode, _RegExpr, "\r\n");
				_RegExpr = "\r\n";
				_GridCode = Regex.Replace(_GridCode, _RegExpr, "");
				_RegExpr = "\t";
				_GridCode = Regex.Replace(_GridCode, _RegExpr, "");

				// AddInstanceJavaScript renders the current page's rows and fills _NoScript, so it
				// depends on FinalOrderIndexes and the page count that ProcessData produced.
				AddInstanceJavaScript();

				// The selected row is written back to sri_: its RowID in an unkeyed grid, or its
				// encoded key (GetRowIDEncoded) when KeyFieldName is set. GetSelectedRow and
				// GetPageNumber decode that same form.
				GridRow _SelectedRow = GetSelectedRow();
				if (_SelectedRow != null)
				{
					vs_SelRowId = _SelectedRow.RowID;
					if (KeyFieldName != "")
					{
						vs_SelRowId = GetRowIDEncoded(_SelectedRow.RowID);
					}
				}
				_OutputCode += GetViewStateHiddenField("sri_", vs_SelRowId);

				// Sort state is stored as the header cell id, with a leading "-" for descending,
				// for example "-" + instance id + "_" + column hash; SortRows splits it again on
				// that minus. With no sorted column, the previous sci_ value is written unchanged.
				GridColumn _SortedColumn = GetSortedColumn();
				if (_SortedColumn != null)
				{
					string _SortSign = "";
					if (_SortedColumn.Sorted == GridColumn.SortedValues.Descending)
					{
						_SortSign = "-";
					}
					string _SortID = _InstanceUniqueIDCRC + "_" + Util.GetStringCRC(_SortedColumn.ColumnName, CRC_PREF_COLUMN);
					vs_SortColumnId = _SortSign + _SortID;
				}
				_OutputCode += GetViewStateHiddenField("sci_", vs_SortColumnId);
				_OutputCode += GetViewStateHiddenField("pn_", vs_PageNumber.ToString());
				_OutputCode += GetViewStateHiddenField("upri_", vs_UpdRowId);

				// vs_ColumnWidths stays "," until the client posts real widths, or until
				// ResetColumnWidths restores it; in that case GetColumnWidths computes defaults.
				string _ColumnWidths = vs_ColumnWidths;
				if (_ColumnWidths == ",")
				{
					_ColumnWidths = GetColumnWidths();
				}
				_OutputCode += GetViewStateHiddenField("cws_", _ColumnWidths);
				// scld_ is always reset to "0", so a sort request that the client flags is handled
				// in only one response.
				_OutputCode += GetViewStateHiddenField("scld_", "0");
				_OutputCode += GetViewStateHiddenField("hscr_", vs_HorScroll.ToString());
				_OutputCode += GetViewStateHiddenField("vscr_", vs_VerScroll.ToString());

				// grws_ and grht_ echo the size the client resized to, or the declared Width and
				// Height when no size has been posted.
				int _WidthVS = vs_GridWidth;
				if (_WidthVS == 0)
				{
					_WidthVS = int.Parse(Width.Value.ToString());
				}
				_OutputCode += GetViewStateHiddenField("grws_", _WidthVS.ToString());

				int _HeightVS = vs_GridHeight;
				if (_HeightVS == 0)
				{
					_HeightVS = int.Parse(Height.Value.ToString());
				}
				_OutputCode += GetViewStateHiddenField("grht_", _HeightVS.ToString());

				// An empty filter in state falls back to the declared RowFilter before it is
				// written to fltr_.
				if (vs_RowFilter == "")
				{
					vs_RowFilter = RowFilter;
				}
				_OutputCode += GetViewStateHiddenField("fltr_", vs_RowFilter);

				_OutputCode += _GridCode;
				if (myMessagesHeap.Count > 0)
				{
					return false;
				}

				// A menu template is either inline XML containing <ContextMenu> or <contextmenu>,
				// or a URL of a file to fetch. A fetched file is converted only when it contains
				// the mixed-case tag. "~" becomes the application path and $ComponentID$ becomes
				// the instance id. A failure records ER:DG020 with the template, and the message
				// check below then makes the method return false.
				string _MenuCode = "";
				if (ContextMenuHeader.Template != "")
				{
					try
					{
						_MenuCode = ContextMenuHeader.Template;
						if (_MenuCode.IndexOf("<ContextMenu>") > -1 || _MenuCode.IndexOf("<contextmenu>") > -1)
						{
							_MenuCode = GetCntMnuHTMLfromXML(_MenuCode);
						}
						else
						{
							_MenuCode = Util.GetTextFileFromURL(ContextMenuHeader.Template);
							if (_MenuCode.IndexOf("<ContextMenu>") > -1)
							{
								_MenuCode = GetCntMnuHTMLfromXML(_MenuCode);
							}
						}
						_MenuCode = _MenuCode.Replace("~", _ApplicationPath);
					}
					catch (Exception ex)
					{
						myMessagesHeap.Add("ER:DG020", null, ex.Message, ContextMenuHeader.Template);
					}
					_MenuCode = _MenuCode.Replace("$ComponentID$", _InstanceID);
					_OutputCode += "<div id=\"" + _InstanceUniqueIDCRC + "_CnxMnHdr\" style=\"position:absolute;top:0px;left:0px;visibility:hidden;\">" + _MenuCode + "</div>";
				}

				if (ContextMenuRow.Template != "")
				{
					try
					{
						_MenuCode = ContextMenuRow.Template;
						if (_MenuCode.IndexOf("<ContextMenu>") > -1 || _MenuCode.IndexOf("<contextmenu>") > -1)
						{
							_MenuCode = GetCntMnuHTMLfromXML(_MenuCode);
						}
						else
						{
							_MenuCode = Util.GetTextFileFromURL(ContextMenuRow.Template);
							if (_MenuCode.IndexOf("<ContextMenu>") > -1)
							{
								_MenuCode = GetCntMnuHTMLfromXML(_MenuCode);
							}
						}
						_MenuCode = _MenuCode.Replace("~", _ApplicationPath);
					}
					catch (Exception ex)
					{
						myMessagesHeap.Add("ER:DG020", null, ex.Message, ContextMenuRow.Template);
					}
					_MenuCode = _MenuCode.Replace("$ComponentID$", _InstanceID);
					_OutputCode += "<div id=\"" + _InstanceUniqueIDCRC + "_CnxMnRws\" style=\"position:absolute;top:0px;left:0px;visibility:hidden;\">" + _MenuCode + "</div>";
				}

				// Menus added through AddContextMenu are handled the same way, but each uses its
				// Hashtable key as the div id and records ER:DG019 on failure.
				if (_ContextMenuAdd != null)
				{
					IDictionaryEnumerator _MenuEnumerator = _ContextMenuAdd.GetEnumerator();
					while (_MenuEnumerator.MoveNext())
					{
						try
						{
							_MenuCode = _MenuEnumerator.Value.ToString();
							if (_MenuCode.IndexOf("<ContextMenu>") > -1 || _MenuCode.IndexOf("<contextmenu>") > -1)
							{
								_MenuCode = GetCntMnuHTMLfromXML(_MenuCode);
							}
							else
							{
								_MenuCode = Util.GetTextFileFromURL(_MenuEnumerator.Value.ToString());
								if (_MenuCode.IndexOf("<ContextMenu>") > -1)
								{
									_MenuCode = GetCntMnuHTMLfromXML(_MenuCode);
								}
							}
							_MenuCode = _MenuCode.Replace("~", _ApplicationPath);
						}
						catch (Exception ex)
						{
							myMessagesHeap.Add("ER:DG019", null, ex.Message, null);
						}
						_MenuCode = _MenuCode.Replace("$ComponentID$", _InstanceID);
						_OutputCode += "<div id=\"" + _MenuEnumerator.Key.ToString() + "\" style=\"position:absolute;top:0px;left:0px;visibility:hidden;\">" + _MenuCode + "</div>";
					}
				}

				if (myMessagesHeap.Count > 0)
				{
					return false;
				}

				// The init script declares a per-instance variable and a function that calls dg.i
				// with the instance id, deferred by 10 ms with setTimeout. The registration key
				// includes the instance id, so each grid on the page registers its own script.
				string _InitScript = "\r\n<script type=\"text/javascript\">\r\n<!--\r\nvar aXgbd67sbfq1c$ID$='$UniqueID$';\r\nvar $UniqueID$i=function(){dg.i('$UniqueID$',0);};\r\nsetTimeout('$UniqueID$i()',10);\r\n-->\r\n</script>";
				string _InitScriptKey = "rs_IntScr" + _InstanceUniqueIDCRC;
				_InitScript = Regex.Replace(_InitScript, @"\$ID\$", _InstanceID);
				_InitScript = Regex.Replace(_InitScript, @"\$UniqueID\$", _InstanceUniqueIDCRC);
				RegisterJavaScript(_InitScript, _InitScriptKey);
				RegisterDoCallback();

				// The row id column that AddRowIDs added to the bound table is removed once the
				// markup is built, so the table no longer carries it after rendering.
				if (_DataView != null && _DataView.Table.Columns.Contains(COLUMN_NAME_ROW_ID))
				{
					_DataView.Table.Columns.Remove(COLUMN_NAME_ROW_ID);
				}
			}
			catch (Exception ex)
			{
				myMessagesHeap.Add("ER:UN001", null, ex.Message, null);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Renders nothing after an export has written and closed the response.
		/// </summary>
		protected override void Render(HtmlTextWriter output)
		{
			if (!_ContinueResponse)
			{
				return;
			}
			base.Render(output);
		}
	
		#endregion  

		#region Events

		/// <summary>
		/// Occurs on the server side when an insert command is fired.
		/// </summary>
		[Category("SyleTo Control (Events)")]
		[Description("Occurs on the server side when an insert command is fired.")]
		[DefaultValue("")]
		public event DataGridEventHandler InsertCommand;

		/// <summary>
		/// Occurs on the server side when an update command is fired.
		/// </summary>
		[Category("SyleTo Control (Events)")]
		[Description("Occurs on the server side when an update command is fired.")]
		[DefaultValue("")]
		public event DataGridEventHandler UpdateCommand;

		/// <summary>
		/// Occurs on the server side when an delete command is fired.
		/// </summary>
		[Category("SyleTo Control (Events)")]
		[Description("Occurs on the server side when an delete command is fired.")]
		[DefaultValue("")]
		public event DataGridEventHandler DeleteCommand;

		/// <summary>
		/// Occurs on the server side when the row is clicked or double-clicked.
		/// </summary>
		[Category("SyleTo Control (Events)")]
		[Description("Occurs on the server side when the row is clicked or double-clicked.")]
		[DefaultValue("")]
		public event DataGridEventHandler OnRowClick;

		/// <summary>
		/// Occurs on the server side after the page is changed.
		/// </summary>
		[Category("SyleTo Control (Events)")]
		[Description("Occurs on the server side after the page is changed.")]
		[DefaultValue("")]
		public event DataGridEventHandler PageNumberChanged;

		/// <summary>
		/// Occurs on the server side when a sort command is fired.
		/// </summary>
		[Category("SyleTo Control (Events)")]
		[Description("Occurs on the server side when a sort command is fired.")]
		[DefaultValue("")]
		public event DataGridEventHandler SortCommand;

		/// <summary>
		/// Occurs on the server side when the Export To Excel command is fired.
		/// </summary>
		[Category("SyleTo Control (Events)")]
		[Description("Occurs on the server side when the Export To Excel command is fired.")]
		[DefaultValue("")]
		public event DataGridEventHandler ExportToExcel;

		/// <summary>
		/// Occurs on the server side when the Export To HTML command is fired.
		/// </summary>
		[Category("SyleTo Control (Events)")]
		[Description("Occurs on the server side when the Export To HTML command is fired.")]
		[DefaultValue("")]
		public event DataGridEventHandler ExportToHTML;

		/// <summary>
		/// Occurs on the server side when the Custom Export command is fired.
		/// </summary>
		[Category("SyleTo Control (Events)")]
		[Description("Occurs on the server side when the Custom Export command is fired.")]
		[DefaultValue("")]
		public event DataGridEventHandler ExportCustom;

		/// <summary>
		/// Occurs on the server side when the cell value is changed.
		/// </summary>
		[Category("SyleTo Control (Events)")]
		[Description("Occurs on the server side when the cell value is changed.")]
		[DefaultValue("")]
		public event DataGridEventHandler CellValueChanged;

		/// <summary>
		/// Occurs on the server side when we call the server from client side by launching the dg.CallTheServer(); procedure.
		/// </summary>
		[Category("SyleTo Control (Events)")]
		[Description("Occurs on the server side when we call the server from client side by launching the dg.CallTheServer(); procedure.")]
		[DefaultValue("")]
		public event DataGridEventHandler CallTheServer;

		#endregion

		#region Postback and Callback handling

		/// <summary>
		/// Processes an event raised when the form is posted to the server.
		/// </summary>
		/// <param name="eventArgument">The event argument.</param>
		public void RaisePostBackEvent(string eventArgument)
		{
			// Every postback runs ProcessData first, so Rows, FinalOrderIndexes and the page count
			// reflect the posted sort and filter before any handler sees them. The argument is
			// then tested against each command prefix with IndexOf == 0. Most commands do nothing
			// when their event has no handler.
			ProcessData();
			// RowSelectedPB is set only by the row-click command. AddInstanceJavaScript later
			// emits it as this.RwSlPB.
			RowSelectedPB = false;

			// Row click: the text after the prefix is "rowid_parameter", split on '_'. Example:
			// the prefix followed by "7_edit" gives row id "7" and parameter "edit". With a key
			// field the id is the encoded key, which GetRowIDDecoded maps back to the RowID. A
			// missing row throws.
			if (eventArgument.IndexOf("RwCl4sg23bvvcaof_") == 0)
			{
				RowSelectedPB = true;
				if (OnRowClick != null)
				{
					string _Arguments = eventArgument.Replace("RwCl4sg23bvvcaof_", "");
					string _RowID = "";
					string _Parameter = "";
					string[] _Parts = _Arguments.Split(new char[] {'_'});
					if (_Parts.Length > 0)
					{
						_RowID = _Parts[0];
					}
					if (_Parts.Length > 1)
					{
						_Parameter = _Parts[1];
					}

					DataGridEventArgs _Args = new DataGridEventArgs();
					if (KeyFieldName == "")
					{
						_Args.GridRow = Rows[_RowID];
					}
					else
					{
						_RowID = GetRowIDDecoded(_RowID);
						_Args.GridRow = Rows[_RowID];
					}
					_Args.GridRowKeyValue = _RowID;
					_Args.Parameter = _Parameter;
					if (_Args.GridRow == null || _Args.GridRow.Cells == null)
					{
						throw new Exception("The row is not found.");
					}
					OnRowClick(this, _Args);
				}
			}

			// The page-change command only parses the number and reports it to the handler. It
			// does not itself change vs_PageNumber, and a non-numeric value throws.
			if (eventArgument.IndexOf("PgNm6vbvwoghers6df_") == 0 && PageNumberChanged != null)
			{
				string _PageValue = eventArgument.Replace("PgNm6vbvwoghers6df_", "");
				int _PageNumber = 0;
				try
				{
					_PageNumber = int.Parse(_PageValue);
				}
				catch
				{
					throw new Exception("Page Number '" + _PageValue + "' is invalid.");
				}
				DataGridEventArgs _Args = new DataGridEventArgs();
				_Args.PageNumber = _PageNumber;
				PageNumberChanged(this, _Args);
			}

			// The sort command carries an index into Columns in declaration order, not display
			// order. A non-numeric index throws even when no SortCommand handler is attached.
			if (eventArgument.IndexOf("SrtCl9xnbboe342fjssvsd_") == 0)
			{
				string _ColumnValue = eventArgument.Replace("SrtCl9xnbboe342fjssvsd_", "");
				int _ColumnIndex = 0;
				try
				{
					_ColumnIndex = int.Parse(_ColumnValue);
				}
				catch
				{
					throw new Exception("Column Index '" + _ColumnValue + "' is invalid.");
				}
				if (SortCommand != null)
				{
					DataGridEventArgs _Args = new DataGridEventArgs();
					_Args.GridColumn = Columns[_ColumnIndex];
					SortCommand(this, _Args);
				}
			}

			// Delete and update postbacks look up the row the same way as row click, throw if it
			// is gone, and pass the decoded id as GridRowKeyValue.
			if (eventArgument.IndexOf("RwDl23mnndytbxs5ye_") == 0 && DeleteCommand != null)
			{
				string _RowID = eventArgument.Replace("RwDl23mnndytbxs5ye_", "");
				DataGridEventArgs _Args = new DataGridEventArgs();
				if (KeyFieldName == "")
				{
					_Args.GridRow = Rows[_RowID];
				}
				else
				{
					_RowID = GetRowIDDecoded(_RowID);
					_Args.GridRow = Rows[_RowID];
				}
				_Args.GridRowKeyValue = _RowID;
				if (_Args.GridRow == null || _Args.GridRow.Cells == null)
				{
					throw new Exception("The row is not found.");
				}
				DeleteCommand(this, _Args);
			}

			if (eventArgument.IndexOf("RwUpd58gggvxrwte697k_") == 0 && UpdateCommand != null)
			{
				string _RowID = eventArgument.Replace("RwUpd58gggvxrwte697k_", "");
				DataGridEventArgs _Args = new DataGridEventArgs();
				if (KeyFieldName == "")
				{
					_Args.GridRow = Rows[_RowID];
				}
				else
				{
					_RowID = GetRowIDDecoded(_RowID);
					_Args.GridRow = Rows[_RowID];
				}
				_Args.GridRowKeyValue = _RowID;
				if (_Args.GridRow == null || _Args.GridRow.Cells == null)
				{
					throw new Exception("The row is not found.");
				}
				UpdateCommand(this, _Args);
			}

			// Insert carries no row, so the handler receives empty arguments.
			if (eventArgument.IndexOf("RwIns29cgsyjvcxxgsru864g_x") == 0 && InsertCommand != null)
			{
				DataGridEventArgs _Args = new DataGridEventArgs();
				InsertCommand(this, _Args);
			}

			// Export postbacks pass the text after the prefix as the export parameter. A
			// successful export clears _ContinueResponse, so Render writes nothing.
			if (eventArgument.IndexOf("XLSre673ngbspiiyer5_") == 0)
			{
				string _Parameter = eventArgument.Replace("XLSre673ngbspiiyer5_", "");
				if (ExportData("GetXLS", _Parameter))
				{
					_ContinueResponse = false;
				}
			}

			if (eventArgument.IndexOf("HTMxcrdw2870nmfgr_") == 0)
			{
				string _Parameter = eventArgument.Replace("HTMxcrdw2870nmfgr_", "");
				if (ExportData("GetHTML", _Parameter))
				{
					_ContinueResponse = false;
				}
			}

			if (eventArgument.IndexOf("CUSTzojwavdf56525dby_") == 0)
			{
				string _Parameter = eventArgument.Replace("CUSTzojwavdf56525dby_", "");
				if (ExportData("GetCUSTOM", _Parameter))
				{
					_ContinueResponse = false;
				}
			}

			// Cell-edit postback: the remainder is "row;column;value". Each part goes through
			// Util.DecodeValue, and the value is URL-decoded first. A lookup exception is
			// swallowed and reported as "not found". The handler runs before the new value is
			// stored, so _Row.Cells still holds the old value while it runs.
			if (CellEditingEnabled && eventArgument.IndexOf("ClVlCh53gft523nf375gf") == 0 && CellValueChanged != null)
			{
				string _Arguments = eventArgument.Replace("ClVlCh53gft523nf375gf_", "");
				string _RowID = "";
				GridRow _Row = null;
				try
				{
					_RowID = Util.DecodeValue(_Arguments.Split(new char[] {';'})[0]);
					if (KeyFieldName == "")
					{
						_Row = Rows[_RowID];
					}
					else
					{
						_Row = Rows[_RowID];
					}
				}
				catch {}
				if (_Row == null)
				{
					throw new Exception("The row [" + _RowID + "] is not found.");
				}

				string _ColumnName = "";
				GridColumn _Column = null;
				try
				{
					_ColumnName = Util.DecodeValue(_Arguments.Split(new char[] {';'})[1]);
					_Column = Columns[_ColumnName];
				}
				catch {}
				if (_Column == null)
				{
					throw new Exception("The column [" + _ColumnName + "] is not found.");
				}

				string _CellValue = "";
				try
				{
					_CellValue = System.Web.HttpContext.Current.Server.UrlDecode(_Arguments.Split(new char[] {';'})[2]);
					_CellValue = Util.DecodeValue(_CellValue);
				}
				catch
				{
					throw new Exception("Incorrect cell value.");
				}

				DataGridEventArgs _Args = new DataGridEventArgs();
				_Args.GridRow = _Row;
				_Args.GridColumn = _Column;
				_Args.CellValue = _CellValue;
				CellValueChanged(this, _Args);
				_Row.Cells[_ColumnName].Value = _CellValue;
			}

			// CallTheServer postback uses the same ';'-separated layout plus an optional fourth
			// part, the parameter. Every part is optional, and an empty row id or column name
			// leaves that argument unset. The cell is overwritten with the posted value only when
			// both a row and a column were given.
			if (eventArgument.IndexOf("SlVlCh53bir523nf45bv") == 0 && CallTheServer != null)
			{
				DataGridEventArgs _Args = new DataGridEventArgs();
				GridRow _Row = null;
				string _Arguments = eventArgument.Replace("SlVlCh53bir523nf45bv_", "");
				string[] _Parts = _Arguments.Split(new char[] {';'});

				string _RowID = "";
				if (_Parts.Length >= 1)
				{
					_RowID = Util.DecodeValue(_Parts[0]);
				}
				if (_RowID != "")
				{
					try
					{
						if (KeyFieldName == "")
						{
							_Row = Rows[_RowID];
						}
						else
						{
							_Row = Rows[_RowID];
						}
						_Args.GridRow = _Row;
					}
					catch {}
					if (_Row == null)
					{
						throw new Exception("The row [" + _RowID + "] is not found.");
					}
				}

				string _ColumnName = "";
				if (_Parts.Length >= 2)
				{
					_ColumnName = Util.DecodeValue(_Parts[1]);
				}
				if (_ColumnName != "")
				{
					GridColumn _Column = null;
					try
					{
						_Column = Columns[_ColumnName];
						_Args.GridColumn = _Column;
					}
					catch {}
					if (_Column == null)
					{
						throw new Exception("The column [" + _ColumnName + "] is not found.");
					}
				}

				string _CellValue = "";
				if (_Parts.Length >= 3)
				{
					_CellValue = Util.DecodeValue(_Parts[2]);
				}
				if (_CellValue != "")
				{
					_Args.CellValue = _CellValue;
				}

				string _Parameter = "";
				if (_Parts.Length >= 4)
				{
					_Parameter = Util.DecodeValue(_Parts[3]);
				}
				if (_Parameter != "")
				{
					_Args.Parameter = _Parameter;
				}

				CallTheServer(this, _Args);
				if (_Row != null && _ColumnName != "")
				{
					_Row.Cells[_ColumnName].Value = _CellValue;
				}
			}
		}

		/// <summary>
		/// Returns the result of the callback request.
		/// </summary>
		public string GetCallbackResult()
		{
			// Returns whatever RaiseCallbackEvent left in _AJAXCode. ASP.NET calls this after
			// RaiseCallbackEvent in the same callback request.
			return _AJAXCode;
		}

		/// <summary>
		/// Processes a callback request.
		/// </summary>
		/// <param name="eventArgument">The callback arguments.</param>
		public void RaiseCallbackEvent(string eventArgument)
		{
			// Handles client callbacks. _CallbackEventArguments lets
			// GetCallbackEventArgumentsVariable read named values, AJX_CMD selects the command,
			// and LoadViewState restores the hidden-field state before any command runs. Each
			// command leaves its result in _AJAXCode as markup or a fixed marker followed by
			// comma-separated values. Any exception becomes an "Error! ..." text instead.
			try
			{
				string _Result = "";
				_AjaxRequest = true;
				_CallbackEventArguments = eventArgument;
				_AJAXCommand = GetCallbackEventArgumentsVariable("AJX_CMD", "");
				LoadViewState();

				System.Web.HttpResponse _Response = System.Web.HttpContext.Current.Response;
				// Buffering is switched off and the response cleared, so no output written earlier
				// in the request precedes the callback text.
				_Response.Buffer = false;
				_Response.Clear();
				_Response.ClearContent();

				// GetPage: a scld_ of "1" sorts ascending and "2" descending on the column that
				// SortRows resolved, and the handler's Parameter is returned to the client. A
				// missing column throws before the handler is called.
				if (_AJAXCommand == "GetPage")
				{
					ProcessData();
					if (myMessagesHeap.Count > 0)
					{
						throw new Exception(myMessagesHeap.GetAllNoFormat());
					}

					string _SortParameter = "";
					if (vs_SortingCalled == "1" || vs_SortingCalled == "2")
					{
						if (SortCommand != null)
						{
							DataGridEventArgs _Args = new DataGridEventArgs();
							_Args.GridColumn = SortedColumn;
							if (_Args.GridColumn == null)
							{
								throw new Exception("The column is not found.");
							}
							_Args.GridColumn.Sorted = GridColumn.SortedValues.Ascending;
							if (vs_SortingCalled == "2")
							{
								_Args.GridColumn.Sorted = GridColumn.SortedValues.Descending;
							}
							try
							{
								SortCommand(this, _Args);
								_SortParameter = _Args.Parameter;
							}
							catch (Exception ex)
							{
								throw new Exception("Error in the SortCommand event-handling method. \r\n" + ex.Message);
							}
						}
					}

					// The returned page follows the selected row when there is one, and it is
					// clamped to _PageCount. Example: with 45 visible rows and PageSize 20, a
					// selected row with 42 visible rows before it is on page 3; a stored page 5
					// with no selection is cut to 3.
					int _PageNumber = vs_PageNumber;
					if (vs_SelRowId != "")
					{
						_PageNumber = GetPageNumber(vs_SelRowId);
					}
					if (_PageNumber > _PageCount)
					{
						_PageNumber = _PageCount;
					}
					_Result = GetPageData(_PageNumber, false);
					if (_Result == "")
					{
						_Result = "&nbsp;";
					}
					// The reply is the page markup (or &nbsp; when empty), a marker, then
					// "page,visibleRowCount,encodedSortParameter".
					_Result = _Result + "%W6%98*13" + _PageNumber.ToString() + "," + Rows.CountVisible.ToString() + "," + Util.EncodeValue(_SortParameter);
					_AJAXCode = _Result;
					return;
				}

				// GetEdFrm loads the edit form user control, records the request as an insert or,
				// when RID is given, an update of that row, renders the form to HTML and unloads
				// it. The requested row id is appended after the marker; a stale id throws.
				if (_AJAXCommand == "GetEdFrm")
				{
					try
					{
						ASCX_Load(EditForm.Path);
					}
					catch (Exception ex)
					{
						throw new Exception("The Edit Form is not loaded. " + ex.Message);
					}
					string _RowID = GetCallbackEventArgumentsVariable("RID", "");
					_EditFormMethod = EditFormMethodValues.Insert;
					if (_RowID != "")
					{
						_EditFormMethod = EditFormMethodValues.Update;
						GridRow _Row = null;
						if (KeyFieldName == "")
						{
							_Row = Rows[_RowID];
						}
						else
						{
							string _RowIDDecoded = GetRowIDDecoded(_RowID);
							_Row = Rows[_RowIDDecoded];
						}
						if (_Row == null || _Row.Cells == null)
						{
							throw new Exception("The row is not found. Possible reason could be, a selected row has been deleted.");
						}
						// Method and row are stored per request before ASCX_Render, so the form's
						// code can read EditFormMethod and EditFormRow while it renders.
						_EditFormRow = _Row;
					}
					_Result = ASCX_Render();
					if (_Result == "")
					{
						_Result = "&nbsp;";
					}
					ASCX_Unload();
					_Result = _Result + "WW6D98*17" + _RowID;
					_AJAXCode = _Result;
					return;
				}

				// Insert, update and delete callbacks fail with an explicit message when the
				// matching event has no handler. Edit form failures and handler exceptions are
				// rethrown with a prefix naming the step.
				if (_AJAXCommand == "InsRow")
				{
					if (InsertCommand == null)
					{
						throw new Exception("Unable to insert the row. The InsertCommand event-handling method is not defined.");
					}
					try
					{
						ASCX_Load(EditForm.Path);
					}
					catch (Exception ex)
					{
						throw new Exception("The Edit Form is not loaded. " + ex.Message);
					}
					ControlCollection _EditFormControls = null;
					// The rendered HTML is discarded; only the control tree is needed to know
					// which control IDs to read posted values for.
					ASCX_Render(out _EditFormControls);
					Hashtable _EditFormFields = new Hashtable();
					AddEditFormPrmColl(ref _EditFormFields, _EditFormControls);
					ASCX_Unload();

					DataGridEventArgs _Args = new DataGridEventArgs();
					_Args.EditFormFields = _EditFormFields;
					_Args.GridRowKeyValue = "";
					try
					{
						InsertCommand(this, _Args);
					}
					catch (Exception ex)
					{
						throw new Exception("Error in the InsertCommand event-handling method. \r\n" + ex.Message);
					}

					// The id reported for the new row is Rows.Count in an unkeyed grid. In a keyed
					// grid it is the encoded key field value from the form, or the encoded
					// GridRowKeyValue when the form left the key empty and the handler set one.
					string _NewRowID = Rows.Count.ToString();
					if (KeyFieldName != "")
					{
						object _KeyObject = _Args.EditFormFields[KeyFieldName];
						string _KeyValue = "";
						if (_KeyObject != null)
						{
							_KeyValue = _KeyObject.ToString().Trim();
						}
						_NewRowID = GetRowIDEncoded(_KeyValue);
						if (_KeyValue == "" && _Args.GridRowKeyValue != "")
						{
							_NewRowID = GetRowIDEncoded(_Args.GridRowKeyValue);
						}
					}
					_Result = _Result + "*FG%TT*19" + _NewRowID + "," + Util.EncodeValue(_Args.Parameter);
					_AJAXCode = _Result;
					return;
				}

				// Update takes its row from upri_ in state, not from the callback arguments.
				// GridRowKeyValue receives the plain key, or the RowID in an unkeyed grid.
				if (_AJAXCommand == "UpdRow")
				{
					if (UpdateCommand == null)
					{
						throw new Exception("Unable to update the row. The UpdateCommand event-handling method is not defined.");
					}
					try
					{
						ASCX_Load(EditForm.Path);
					}
					catch (Exception ex)
					{
						throw new Exception("The Edit Form is not loaded. " + ex.Message);
					}
					string _RowID = vs_UpdRowId;
					ControlCollection _EditFormControls = null;
					ASCX_Render(out _EditFormControls);
					Hashtable _EditFormFields = new Hashtable();
					AddEditFormPrmColl(ref _EditFormFields, _EditFormControls);
					ASCX_Unload();

					DataGridEventArgs _Args = new DataGridEventArgs();
					_Args.EditFormFields = _EditFormFields;
					_Args.GridRowKeyValue = "";
					if (KeyFieldName == "")
					{
						_Args.GridRow = Rows[_RowID];
						_Args.GridRowKeyValue = _RowID;
					}
					else
					{
						string _RowIDDecoded = GetRowIDDecoded(_RowID);
						_Args.GridRow = Rows[_RowIDDecoded];
						_Args.GridRowKeyValue = _RowIDDecoded;
					}
					if (_Args.GridRow == null || _Args.GridRow.Cells == null)
					{
						throw new Exception("Couldn't update row. The row is not found.");
					}
					try
					{
						UpdateCommand(this, _Args);
					}
					catch (Exception ex)
					{
						throw new Exception("Error in the UpdateCommand event-handling method. \r\n" + ex.Message);
					}

					// After the handler ran, the reported id is re-encoded from the key field
					// value in the form, so a changed key goes back in its new form.
					if (KeyFieldName != "")
					{
						object _KeyObject = _Args.EditFormFields[KeyFieldName];
						string _KeyValue = "";
						if (_KeyObject != null)
						{
							_KeyValue = _KeyObject.ToString().Trim();
						}
						_RowID = GetRowIDEncoded(_KeyValue);
						if (_KeyValue == "" && _Args.GridRowKeyValue != "")
						{
							_RowID = GetRowIDEncoded(_Args.GridRowKeyValue);
						}
					}
					_Result = _Result + "#R9DWQ%S8" + _RowID + "," + Util.EncodeValue(_Args.Parameter);
					_AJAXCode = _Result;
					return;
				}

				// Delete also takes its row from upri_. In a keyed grid the decoded key is passed
				// as GridRowKeyValue and returned after the marker.
				if (_AJAXCommand == "DelRow")
				{
					if (DeleteCommand == null)
					{
						throw new Exception("Unable to delete the row. The DeleteCommand event-handling method is not defined.");
					}
					string _RowID = vs_UpdRowId;
					DataGridEventArgs _Args = new DataGridEventArgs();
					if (KeyFieldName == "")
					{
						_Args.GridRow = Rows[_RowID];
					}
					else
					{
						_RowID = GetRowIDDecoded(_RowID);
						_Args.GridRow = Rows[_RowID];
					}
					if (_Args.GridRow == null || _Args.GridRow.Cells == null)
					{
						throw new Exception("Couldn't delete row. The row is not found.");
					}
					_Args.GridRowKeyValue = _RowID;
					try
					{
						DeleteCommand(this, _Args);
					}
					catch (Exception ex)
					{
						throw new Exception("Error in the DeleteCommand event-handling method. \r\n" + ex.Message);
					}
					_Result = _Result + "TY9%SM$#D" + _RowID + "," + Util.EncodeValue(_Args.Parameter);
					_AJAXCode = _Result;
					return;
				}

				// When CellEditingEnabled is false this command returns without setting _AJAXCode.
				// Unlike the postback path, the stored cell value is not changed here; only the
				// handler sees the new value.
				if (_AJAXCommand == "UpdCell")
				{
					if (CellEditingEnabled)
					{
						if (CellValueChanged == null)
						{
							throw new Exception("Unable to modify the cell. The CellValueChanged event-handling method is not defined.");
						}
						string _RowID = GetCallbackEventArgumentsVariable("RID", "");
						string _ColumnName = GetCallbackEventArgumentsVariable("ClmNm", "");
						string _CellValue = GetCallbackEventArgumentsVariable("ClVl", "");
						DataGridEventArgs _Args = new DataGridEventArgs();

						GridRow _Row = null;
						_RowID = Util.DecodeValue(_RowID);
						if (KeyFieldName == "")
						{
							_Row = Rows[_RowID];
						}
						else
						{
							_Row = Rows[_RowID];
						}
						if (_Row == null)
						{
							throw new Exception("The row [" + _RowID + "] is not found.");
						}

						GridColumn _Column = null;
						_ColumnName = Util.DecodeValue(_ColumnName);
						_Column = Columns[_ColumnName];
						if (_Column == null)
						{
							throw new Exception("The column [" + _ColumnName + "] is not found.");
						}

						try
						{
							_CellValue = Util.DecodeValue(_CellValue);
						}
						catch (Exception ex)
						{
							throw new Exception("Incorrect cell value. " + ex.Message);
						}

						_Args.GridRow = _Row;
						_Args.GridColumn = _Column;
						_Args.CellValue = _CellValue;
						try
						{
							CellValueChanged(this, _Args);
						}
						catch (Exception ex)
						{
							throw new Exception("Error in the CellValueChanged event-handling method. \r\n" + ex.Message);
						}
						_Result = _Result + "O4*ER10ZA" + Util.EncodeValue(_Args.Parameter);
						_AJAXCode = _Result;
						return;
					}
					return;
				}

				// Row and column are optional. A missing CallTheServer handler is not an error;
				// the decoded parameter is simply echoed after the marker.
				if (_AJAXCommand == "CallSrv")
				{
					string _RowID = GetCallbackEventArgumentsVariable("RID", "");
					string _ColumnName = GetCallbackEventArgumentsVariable("ClmNm", "");
					string _CellValue = GetCallbackEventArgumentsVariable("ClVl", "");
					string _Parameter = GetCallbackEventArgumentsVariable("Prm", "");
					DataGridEventArgs _Args = new DataGridEventArgs();

					_RowID = Util.DecodeValue(_RowID);
					if (_RowID != "")
					{
						GridRow _Row = null;
						if (KeyFieldName == "")
						{
							_Row = Rows[_RowID];
						}
						else
						{
							_Row = Rows[_RowID];
						}
						_Args.GridRow = _Row;
						if (_Row == null)
						{
							throw new Exception("The row [" + _RowID + "] is not found.");
						}
					}

					_ColumnName = Util.DecodeValue(_ColumnName);
					if (_ColumnName != "")
					{
						GridColumn _Column = null;
						_Column = Columns[_ColumnName];
						_Args.GridColumn = _Column;
						if (_Column == null)
						{
							throw new Exception("The column [" + _ColumnName + "] is not found.");
						}
					}

					_CellValue = Util.DecodeValue(_CellValue);
					_Args.CellValue = _CellValue;
					_Parameter = Util.DecodeValue(_Parameter);
					_Args.Parameter = _Parameter;

					if (CallTheServer != null)
					{
						try
						{
							CallTheServer(this, _Args);
						}
						catch (Exception ex)
						{
							throw new Exception("Error in the CallTheServer event-handling method. \r\n" + ex.Message);
						}
					}
					_Result = _Result + "#$AXM591*" + Util.EncodeValue(_Args.Parameter);
					_AJAXCode = _Result;
					return;
				}

				// Any command not matched above ends in the error text below.
				throw new Exception("Unknown command '" + _AJAXCommand + "'.");
			}
			catch (Exception ex)
			{
				// The error text itself becomes the callback result, so the client receives it
				// instead of a marker-delimited reply.
				_AJAXCode = "Error! " + _COMPONENT_FULL_NAME + " cannot process CallBack request. \r\nException Details: " + ex.Message;
			}
		}

		#endregion


		#region Properties

		/// <summary>
		/// Specifies whether the control causes a postback to the server when a row is clicked.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("Specifies whether the control causes a postback to the server when a row is clicked.")]
		[DefaultValue(false)]
		public bool AutoPostBackOnRowClick
		{
			get{return _AutoPostBackOnRowClick;}
			set {_AutoPostBackOnRowClick = value;}
		}
		private bool _AutoPostBackOnRowClick = false;

		/// <summary>
		/// Specifies whether the control causes a postback to the server when a row is double-clicked.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("Specifies whether the control causes a postback to the server when a row is double-clicked.")]
		[DefaultValue(false)]
		public bool AutoPostBackOnRowDblClick
		{
			get{return _AutoPostBackOnRowDblClick;}
			set {_AutoPostBackOnRowDblClick = value;}
		}
		private bool _AutoPostBackOnRowDblClick = false;

		/// <summary>
		/// Specifies the way for DataGrid to be resized (if necessary) when data is loaded.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("Specifies the way for DataGrid to be resized (if necessary) when data is loaded.")]
		[DefaultValue(AutoResizeValues.None)]
		public AutoResizeValues AutoResize
		{
			get{return _AutoResize;}
			set {_AutoResize = value;}
		}
		private AutoResizeValues _AutoResize = AutoResizeValues.None;

		/// <summary>
		/// Represents the Bottom Bar.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SyleTo Control (Layout)")]
		[Description("Represents the Bottom Bar.")]
		public GridBottomBar BottomBar
		{
			get
			{ 
					// Created on first access, so the getter never returns null.
					if (_BottomBar == null)
					{
						_BottomBar = new GridBottomBar();
					}
					return _BottomBar;
			}
		}
		private GridBottomBar _BottomBar = null;

		/// <summary>
		/// Specifies whether the cell editing is enabled.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("Specifies whether the cell editing is enabled.")]
		[DefaultValue(true)]
		public bool CellEditingEnabled
		{
			get{return _CellEditingEnabled;}
			set {_CellEditingEnabled = value;}
		}
		private bool _CellEditingEnabled = true;

		/// <summary>
		/// Specifies the client-side code to be launched after CallBack request.
		/// </summary>
		[Category("SyleTo Control (Events)")]		
		[Description("Specifies the client-side code to be launched after CallBack request.")]
		[DefaultValue("")]
		public string ClientSideAfterCallBack
		{
			// The client-side code strings are trimmed here. AddInstanceJavaScript later places
			// each one inside a single-quoted script string with its single quotes escaped.
			get{return _ClientSideAfterCallBack;}
			set {_ClientSideAfterCallBack = value.Trim();}
		}
		private string _ClientSideAfterCallBack = "";

		/// <summary>
		/// Specifies the client-side code to be launched after DataGrid initialization.
		/// </summary>
		[Category("SyleTo Control (Events)")]		
		[Description("Specifies the client-side code to be launched after DataGrid initialization.")]
		[DefaultValue("")]
		public string ClientSideAfterInit
		{
			get{return _ClientSideAfterInit;}
			set {_ClientSideAfterInit = value.Trim();}
		}
		private string _ClientSideAfterInit = "";

		/// <summary>
		/// Specifies the client-side code to be launched before Cell Update.
		/// </summary>
		[Category("SyleTo Control (Events)")]		
		[Description("Specifies the client-side code to be launched before Cell Update.")]
		[DefaultValue("")]
		public string ClientSideBeforeCellUpdate
		{
			get{return _ClientSideBeforeCellUpdate;}
			set {_ClientSideBeforeCellUpdate = value.Trim();}
		}
		private string _ClientSideBeforeCellUpdate = "";

		/// <summary>
		/// Specifies the client-side code to be launched before the context menu for header is displayed.
		/// </summary>
		[Category("SyleTo Control (Events)")]		
		[Description("Specifies the client-side code to be launched before the context menu for header is displayed.")]
		[DefaultValue("")]
		public string ClientSideOnContextMenuHeader
		{
			get{return _ClientSideOnContextMenuHeader;}
			set {_ClientSideOnContextMenuHeader = value.Trim();}
		}
		private string _ClientSideOnContextMenuHeader = "";

		/// <summary>
		/// Specifies the client-side code to be launched before the context menu for rows is displayed.
		/// </summary>
		[Category("SyleTo Control (Events)")]		
		[Description("Specifies the client-side code to be launched before the context menu for rows is displayed.")]
		[DefaultValue("")]
		public string ClientSideOnContextMenuRow
		{
			get{return _ClientSideOnContextMenuRow;}
			set {_ClientSideOnContextMenuRow = value.Trim();}
		}
		private string _ClientSideOnContextMenuRow = "";

		/// <summary>
		/// Specifies the client-side code to be launched when a new page is opened.
		/// </summary>
		[Category("SyleTo Control (Events)")]		
		[Description("Specifies the client-side code to be launched when a new page is opened.")]
		[DefaultValue("")]
		public string ClientSideOnPage
		{
			get{return _ClientSideOnPage;}
			set {_ClientSideOnPage = value.Trim();}
		}
		private string _ClientSideOnPage = "";

		/// <summary>
		/// Specifies the client-side code to be launched when a row is clicked.
		/// </summary>
		[Category("SyleTo Control (Events)")]		
		[Description("Specifies the client-side code to be launched when a row is clicked.")]
		[DefaultValue("")]
		public string ClientSideOnRowClick
		{
			get{return _ClientSideOnRowClick;}
			set {_ClientSideOnRowClick = value.Trim();}
		}
		private string _ClientSideOnRowClick = "";

		/// <summary>
		/// Specifies the client-side code to be launched when a row is double-clicked.
		/// </summary>
		[Category("SyleTo Control (Events)")]		
		[Description("Specifies the client-side code to be launched when a row is double-clicked.")]
		[DefaultValue("")]
		public string ClientSideOnRowDblClick
		{
			get{return _ClientSideOnRowDblClick;}
			set {_ClientSideOnRowDblClick = value.Trim();}
		}
		private string _ClientSideOnRowDblClick = "";

		/// <summary>
		/// Represents a Columns of a DataGrid.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Bindable(false)]
		public GridColumnCollection Columns
		{
			get
			{
				// Stays null until DataBind creates the collection.
				return _Columns;
			}
		}
		private GridColumnCollection _Columns;

		/// <summary>
		/// Specifies the text that will be shown on the confirmation dialog before a row is deleted.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("Specifies the text that will be shown on the confirmation dialog before a row is deleted.")]
		[DefaultValue("")]
		public string ConfirmTextDelete
		{
			get{return _ConfirmTextDelete;}
			set {_ConfirmTextDelete = value.Trim();}
		}
		private string _ConfirmTextDelete = "";

		/// <summary>
		/// Specifies the text that will be shown on the confirmation dialog before a row is inserted.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("Specifies the text that will be shown on the confirmation dialog before a row is inserted.")]
		[DefaultValue("")]
		public string ConfirmTextInsert
		{
			get{return _ConfirmTextInsert;}
			set {_ConfirmTextInsert = value.Trim();}
		}
		private string _ConfirmTextInsert = "";

		/// <summary>
		/// Specifies the text that will be shown on the confirmation dialog before a row is updated.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("Specifies the text that will be shown on the confirmation dialog before a row is updated.")]
		[DefaultValue("")]
		public string ConfirmTextUpdate
		{
			get{return _ConfirmTextUpdate;}
			set {_ConfirmTextUpdate = value.Trim();}
		}
		private string _ConfirmTextUpdate = "";

		/// <summary>
		/// Represents the Context Menu for Header.
		/// </summary>
		[Description("Represents the Context Menu for Header.")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SyleTo Control (Layout)")]
		public GridContextMenuHeader ContextMenuHeader
		{
			get
			{ 
				if (_ContextMenuHeader == null)
				{
					_ContextMenuHeader = new GridContextMenuHeader();
				}
				return _ContextMenuHeader;
			}
			set {_ContextMenuHeader = value;}
		}
		private GridContextMenuHeader _ContextMenuHeader = null;

		/// <summary>
		/// Represents the Context Menu for Row.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SyleTo Control (Layout)")]
		[Description("Represents the Context Menu for Row.")]
		public GridContextMenuRow ContextMenuRow
		{
			get
			{ 
				if (_ContextMenuRow == null)
				{
					_ContextMenuRow = new GridContextMenuRow();
				}
				return _ContextMenuRow;
			}
			set {_ContextMenuRow = value;}
		}
		private GridContextMenuRow _ContextMenuRow = null;

		/// <summary>
		/// Specifies the ID of the control from which the DataGrid retrieves its list of data items.
		/// </summary>
		[IDReferenceProperty(typeof(DataSourceControl))]
		[Category("SyleTo Control (Data)")]		
		[Description("Specifies the ID of the control from which the DataGrid retrieves its list of data items.")]
		[DefaultValue("")]
		public string DataSourceID
		{
			get 
			{
				return _DataSourceID;
			}
			set 
			{
				// Null becomes empty and surrounding spaces are trimmed. An empty value makes
				// DataBind use DataSource instead.
				_DataSourceID = value;
				if (_DataSourceID == null) 
					_DataSourceID = "";

				if (_DataSourceID.Length <= 0)
					_DataSourceID = "";
				
				_DataSourceID = _DataSourceID.Trim();
			}
		}
		private string _DataSourceID = "";

		/// <summary>
		/// Represents the Edit Form.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("Represents the Edit Form.")]
		[Category("SyleTo Control (Layout)")]
		public GridEditForm EditForm
		{
			get
			{ 
				if (_EditForm == null)
				{
					_EditForm = new GridEditForm();
				}
				return _EditForm;
			}
		}
		private GridEditForm _EditForm = null;

		/// <summary>
		/// The method (insert or update) the Edit Form has been opened for.
		/// </summary>
		public static EditFormMethodValues EditFormMethod
		{
			// Backed by HttpContext.Items, so it reads Undefined until a GetEdFrm callback in the
			// same request sets it.
			get{return SyleToDataGrid._EditFormMethod;}
		}

		/// <summary>
		/// The row the Edit Form has been opened for.
		/// </summary>
		public static GridRow EditFormRow
		{
			get{return SyleToDataGrid._EditFormRow;}
		}

		/// <summary>
		/// Specifies the opacity factor applied to the fixed columns. Range: 0-100.
		/// </summary>
		[Bindable(false)]		
		[Description("Specifies the opacity factor applied to the fixed columns. Range: 0-100.")]
		[Category("SyleTo Control (Layout)")]
		[DefaultValue(_def_FixedColumnsOpacity)]
		public byte FixedColumnsOpacity
		{
			get 
			{ 
				return _FixedColumnsOpacity;
			}
			set 
			{ 
				// Values above 100 are capped at 100. Below 100 a fraction string is also stored:
				// 5 gives "0.05", 45 gives "0.45".
				this._FixedColumnsOpacity = value;
				if (this._FixedColumnsOpacity > 100) 
				{
					this._FixedColumnsOpacity = 100;
				}			
				if (this._FixedColumnsOpacity < 100) 
				{
					if (this._FixedColumnsOpacity < 10) 
					{	
						this.FixedColumnsOpacityFractional = "0." + "0" + this._FixedColumnsOpacity.ToString();
					}
					else 
					{	
						this.FixedColumnsOpacityFractional = "0." + this._FixedColumnsOpacity.ToString();
					}
				}	
			}
		}
		private byte _FixedColumnsOpacity = _def_FixedColumnsOpacity;
		private string FixedColumnsOpacityFractional = "1";
		private const byte _def_FixedColumnsOpacity = 100;

		/// <summary>
		/// Specifies the height of DataGrid. Range: 60-2048.
		/// Example: 500px
		/// </summary>
		[DefaultValue(typeof(Unit), _def_Height)]		
		[Description("Specifies the height of DataGrid. Range: 60-2048.\r\nExample: " + _def_Height_sample)]
		[Bindable(false)]
		[Category("SyleTo Control (Layout)")]
		public override Unit Height
		{
			get 
			{ 
				return _Height;
			}
			set 
			{ 
				// Clamped to 60-2048 pixels, for example 30 becomes 60, and copied to
				// vs_GridHeight. SetHeightFromViewState then turns false, so LoadViewState no
				// longer replaces a height set in code with the posted grht_.
				_Height = value;
				int _MinHeight = 60;
				int _MaxHeight = 2048;
				if (_Height.Value < _MinHeight)
				{
					_Height = _MinHeight;
				}
				if (_Height.Value > _MaxHeight)
				{
					_Height = _MaxHeight;	
				}				
				vs_GridHeight = Convert.ToInt32(_Height.Value);
				SetHeightFromViewState = false;
			}
		}
		/// <summary>
		/// The string constant feeds both this initial value and the DefaultValue attribute.
		/// </summary>
		private Unit _Height = int.Parse(_def_Height);
		private bool SetHeightFromViewState = true;
		private const string _def_Height = "260";
		private const string _def_Height_sample = "500px";

		/// <summary>
		/// Specifies whether the hovered row is highlighted.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("Specifies whether the hovered row is highlighted.")]
		[DefaultValue(true)]
		public bool HighlightHoveredRow
		{
			get{return _HighlightHoveredRow;}
			set {_HighlightHoveredRow = value;}
		}
		private bool _HighlightHoveredRow = true;

		/// <summary>
		/// Specifies whether the selected row is highlighted.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("Specifies whether the selected row is highlighted.")]
		[DefaultValue(true)]
		public bool HighlightSelectedRow
		{
			get{return _HighlightSelectedRow;}
			set {_HighlightSelectedRow = value;}
		}
		private bool _HighlightSelectedRow = true;

		/// <summary>
		/// Specifies the name of column that uniquely identifies each record stored in the table.
		/// </summary>
		[Category("SyleTo Control (Data)")]		
		[Description("Specifies the name of column that uniquely identifies each record stored in the table.")]
		[DefaultValue("")]
		public string KeyFieldName
		{
			get{return _KeyFieldName;}
			// Empty means rows are identified by the generated row id column. Otherwise rows are
			// identified by this column, which AddRowIDs makes the table's primary key.
			set {_KeyFieldName = value.Trim();}
		}
		private string _KeyFieldName = "";

		/// <summary>
		/// The message to be displayed when control is ready for an action.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("The message to be displayed when control is ready for an action.")]
		[DefaultValue(_def_MessageReady)]
		public string MessageReady
		{
			get{return _MessageReady;}
			set {_MessageReady = value.Trim();}
		}
		private string _MessageReady = _def_MessageReady;
		private const string _def_MessageReady = "Ready";

		/// <summary>
		/// The message to be displayed when there are no records in the data source.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("The message to be displayed when there are no records in the data source.")]
		[DefaultValue(_def_MessageNoRecords)]
		public string MessageNoRecords
		{
			get{return _MessageNoRecords;}
			set {_MessageNoRecords = value.Trim();}
		}
		private string _MessageNoRecords = _def_MessageNoRecords;
		private const string _def_MessageNoRecords = "No records to display.";

		/// <summary>
		/// The message to be displayed when control loads records.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("The message to be displayed when control loads records.")]
		[DefaultValue(_def_MessageLoading)]
		public string MessageLoading
		{
			get{return _MessageLoading;}
			set {_MessageLoading = value.Trim();}
		}
		private string _MessageLoading = _def_MessageLoading;
		private const string _def_MessageLoading = "Loading...";

		/// <summary>
		/// The message to be displayed when control inserts a record.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("The message to be displayed when control inserts a record.")]
		[DefaultValue(_def_MessageInserting)]
		public string MessageInserting
		{
			get{return _MessageInserting;}
			set {_MessageInserting = value.Trim();}
		}
		private string _MessageInserting = _def_MessageInserting;
		private const string _def_MessageInserting = "Inserting...";

		/// <summary>
		/// The message to be displayed when control updates a record.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("The message to be displayed when control updates a record.")]
		[DefaultValue(_def_MessageUpdating)]
		public string MessageUpdating
		{
			get{return _MessageUpdating;}
			set {_MessageUpdating = value.Trim();}
		}
		private string _MessageUpdating = _def_MessageUpdating;
		private const string _def_MessageUpdating = "Updating...";

		/// <summary>
		/// The message to be displayed when control deletes a record.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("The message to be displayed when control deletes a record.")]
		[DefaultValue(_def_MessageDeleting)]
		public string MessageDeleting
		{
			get{return _MessageDeleting;}
			set {_MessageDeleting = value.Trim();}
		}
		private string _MessageDeleting = _def_MessageDeleting;
		private const string _def_MessageDeleting = "Deleting...";

		/// <summary>
		/// The message to be displayed when control launches custom asynchronous call.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("The message to be displayed when control launches custom asynchronous call.")]
		[DefaultValue(_def_MessageProcessing)]
		public string MessageProcessing
		{
			get{return _MessageProcessing;}
			set {_MessageProcessing = value.Trim();}
		}
		private string _MessageProcessing = _def_MessageProcessing;
		private const string _def_MessageProcessing = "Processing...";

		/// <summary>
		/// Specifies the running mode of the DataGrid.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("Specifies the running mode of the DataGrid.")]
		[DefaultValue(ModeValues.CallBack)]
		public ModeValues Mode
		{
			// AddInstanceJavaScript passes the mode to the client as MoD 'cb' or 'pb'.
			get{return _Mode;}
			set {_Mode = value;}
		}
		private ModeValues _Mode = ModeValues.CallBack;

		/// <summary>
		/// Returns the number of pages on which the records are rendered.
		/// </summary>
		[DefaultValue(0)]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Bindable(false)]
		public int PageCount
		{
			get
			{
				// Set by CalcPageCount. It stays 0 before ProcessData runs, and also when no row
				// is visible.
				return this._PageCount;
			}
		}
		private int _PageCount = 0;

		/// <summary>
		/// Specifies the maximum number of rows to be displayed on a single page of the DataGrid control. Range: 1-10000.
		/// The total number of pages is calculated automatically depending on data amount.
		/// Example: 100
		/// </summary>
		[Category("SyleTo Control (Data)")]		
		[Description("Specifies the maximum number of rows to be displayed on a single page of the DataGrid control. Range: 1-10000.\r\nThe total number of pages is calculated automatically depending on data amount.\r\nExample: 100")]
		[DefaultValue(_def_PageSize)]
		public int PageSize
		{
			get
			{return _PageSize;}
			set
			{
				// Clamped to 1-10000: 0 becomes 1 and 20000 becomes 10000.
				_PageSize = value;
				if (_PageSize < 1)
				{
					_PageSize = 1;
				}
				if (_PageSize > 10000)
				{
					_PageSize = 10000;
				}
			}
		}
		private int _PageSize = _def_PageSize;
		private const int _def_PageSize = 20;
	

		/// <summary>
		/// Specifies whether a row is selected when the user right-clicks on the row.
		/// </summary>
		[Category("SyleTo Control (Behavior)")]		
		[Description("Specifies whether a row is selected when the user right-clicks on the row.")]
		[DefaultValue(true)]
		public bool RightClickSelect
		{
			get{return _RightClickSelect;}
			set {_RightClickSelect = value;}
		}
		private bool _RightClickSelect = true;

		/// <summary>
		/// Represents a Rows of a DataGrid.
		/// </summary>
		[Bindable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public GridRowCollection Rows
		{
			get{return _Rows;}
		}
		private GridRowCollection _Rows;

		/// <summary>
		/// Specifies the expression used to filter which rows are viewed in the DataGrid.
		/// Example: City='Berlin'
		/// </summary>
		[Category("SyleTo Control (Data)")]		
		[Description("Specifies the expression used to filter which rows are viewed in the DataGrid.\r\nExample: City='Berlin'")]
		[DefaultValue("")]
		public string RowFilter
		{
			get
			{
				return _RowFilter;
			}
			set 
			{
				// Also copies the trimmed value into vs_RowFilter, the value that ApplyRowFilter
				// prefers over RowFilter.
				_RowFilter = value.Trim();
				vs_RowFilter = _RowFilter;
			}
		}
		private string _RowFilter = "";

		/// <summary>
		/// Indicates whether the DataGrid renders an additional NOSCRIPT section with links which correspond to grid pages and rows.
		/// </summary>
		[Category("SyleTo Control (Other)")]
		[Description("Indicates whether the DataGrid renders an additional NOSCRIPT section with links which correspond to grid pages and rows.")]
		[DefaultValue(_def_SEOEnabled)]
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
		private bool _SEOEnabled = _def_SEOEnabled;
		private const bool _def_SEOEnabled = false;

		/// <summary>
		/// Specifies the width of DataGrid. Range: 100-4096.
		/// Example: 600px
		/// </summary>
		[Bindable(false)]
		[DefaultValue(typeof(Unit), _def_Width)]		
		[Description("Specifies the width of DataGrid. Range: 100-4096.\r\nExample: " + _def_Width_sample)]
		[Category("SyleTo Control (Layout)")]
		public override Unit Width
		{
			get 
			{ 
				return _Width;
			}
			set 
			{ 
				// Clamped to 100-4096 pixels and copied to vs_GridWidth. SetWidthFromViewState
				// turns false, so a posted grws_ no longer overrides a width set in code.
				_Width = value;
				int _MinWidth = 100;
				int _MaxWidth = 4096;
				if (_Width.Value < _MinWidth)
				{
					_Width = _MinWidth;
				}
				if (_Width.Value > _MaxWidth)
				{
					_Width = _MaxWidth;	
				}				
				vs_GridWidth = Convert.ToInt32(_Width.Value);
				SetWidthFromViewState = false;
			}
		}
		private Unit _Width = int.Parse(_def_Width);
		private bool SetWidthFromViewState = true;
		private const string _def_Width = "420";
		private const string _def_Width_sample = "600px";

		#endregion

		#region Local Properties

		/// <summary>
		/// Default bottom bar icon size. When a SkinFolder is set, ProcessImages replaces it with
		/// the measured size of ButtonPageFirst.gif.
		/// </summary>
		private int BarImagesWidth = 20;
		private int BarImagesHeight = 20;

		/// <summary>
		/// Default sort arrow size. When a SkinFolder is set, ProcessImages replaces it with the
		/// measured size of SortArrowAsc.gif.
		/// </summary>
		private int SortImagesWidth = 13;
		private int SortImagesHeight = 10;

		/// <summary>
		/// Maps client property names to image URLs. ProcessBottomBarButton fills it, and
		/// AddInstanceJavaScript emits each entry as a preloaded Image.
		/// </summary>
		private Hashtable BottomBarButtons = null;

		/// <summary>
		/// Maps a column name to a user control path. GetPageData fills it for columns whose
		/// Template contains ".ascx", and CellApplyTemplate renders those columns through the
		/// control.
		/// </summary>
		private Hashtable ASCXTemplates = null;

		/// <summary>
		/// Scroll offsets and client-resized size read back from hidden fields. A size of 0 means
		/// the client has not resized the grid.
		/// </summary>
		private int vs_HorScroll = 0;
		private int vs_VerScroll = 0;
		private int vs_GridWidth = 0;
		private int vs_GridHeight = 0;
		
		/// <summary>
		/// Pager texts with $Name$ placeholders, sent to the client. Info elements of the bottom
		/// bar XML replace them with their inner XML.
		/// </summary>
		private string NumPagesTemplate = "Page <b>$PageNumber$</b> of <b>$PagesInTotal$</b>.";
		private string NumRowsTemplate = "Rows <b>$ItemFirst$</b> to <b>$ItemLast$</b> of <b>$ItemsInTotal$</b>.";

		/// <summary>
		/// Filter button tooltips. Attributes of the RowFilter button in the bottom bar XML can
		/// replace them.
		/// </summary>
		private string BtmFltrNo = "There is no current filter.";
		private string BtmFltrON = "Filter is switched ON. Click to switch OFF the filter.";
		private string BtmFltrOFF = "Filter is switched OFF. Click to switch ON the last saved filter.";

		/// <summary>
		/// Extra context menus added through AddContextMenu: the div id maps to the XML or the
		/// template URL.
		/// </summary>
		private Hashtable _ContextMenuAdd = null;
		
		/// <summary>
		/// Prefix passed to Util.GetStringCRC for every column id. Header ids, sort state and the
		/// non-resizable and non-sortable lists all use it, so they match each other.
		/// </summary>
		internal const string CRC_PREF_COLUMN = "cl";

		/// <summary>
		/// Default download names. Export handlers may replace them through ExportFileName.
		/// </summary>
		private const string EXPORT_FILE_NAME_XLS = "DataGridExport.xls";
		private const string EXPORT_FILE_NAME_HTML = "DataGridExport.html";
		private const string EXPORT_FILE_NAME_CUSTOM = "DataGridExport.custom";

		/// <summary>
		/// Bottom bar layout loaded by LoadBottomBarStructure. Null means loading failed and no bar
		/// markup is produced.
		/// </summary>
		private XmlDocument BottomBarStructureXMLDoc = null;

		/// <summary>
		/// Column indexes in display order, with fixed columns first; SetFinalColumnOrderIndexes
		/// rebuilds it during ProcessData.
		/// </summary>
		private int[] FinalOrderIndexes;
		/// <summary>
		/// Maps RowID to a CSS class for rows with a custom class; AddRemoveRowCssClass keeps it
		/// current.
		/// </summary>
		private Hashtable _RowCSSClasses;
		/// <summary>
		/// True only during a postback that carried a row click.
		/// </summary>
		private bool RowSelectedPB;
		/// <summary>
		/// The column SortRows resolved in the last ProcessData; the GetPage callback passes it to
		/// SortCommand.
		/// </summary>
		private GridColumn SortedColumn;

		/// <summary>
		/// Name of the Int32 column added to the bound table when no KeyFieldName is set. Its
		/// values are the records' table positions 0..n-1 at bind time.
		/// </summary>
		internal static string COLUMN_NAME_ROW_ID = "Expr001:RowID";
		// Kept per request, so a request that opens an edit form never sees another request's row.
		private static EditFormMethodValues _EditFormMethod
		{
			get
			{
				object _Method = HttpContext.Current.Items["SyleToDataGrid.EditFormMethod"];
				return _Method == null ? EditFormMethodValues.Undefined : (EditFormMethodValues) _Method;
			}
			set { HttpContext.Current.Items["SyleToDataGrid.EditFormMethod"] = value; }
		}
		private static GridRow _EditFormRow
		{
			get { return (GridRow) HttpContext.Current.Items["SyleToDataGrid.EditFormRow"]; }
			set { HttpContext.Current.Items["SyleToDataGrid.EditFormRow"] = value; }
		}

		#endregion
			
		#region Local Properties used in ViewState

		/// <summary>
		/// Defaults used when a hidden field is absent. LoadViewState reads them from pn_, sci_,
		/// sri_, upri_, cws_, scld_ and fltr_, which PrepareOutputCode writes.
		/// </summary>
		private int vs_PageNumber = 1;
		internal string vs_SortColumnId = "";
		internal string vs_SelRowId = "";	// RowID OR encoded key
		private string vs_UpdRowId = "";
		internal string vs_ColumnWidths = ",";
		/// <summary>
		/// "0" means no pending sort; "1" and "2" ask for an ascending or descending sort.
		/// </summary>
		private string vs_SortingCalled = "0";
		private string vs_RowFilter = "";

		#endregion

		#region Enums

		/// <summary>
		/// Specifies the way the DataGrid is resized when data is loaded.
		/// </summary>
		public enum AutoResizeValues
		{
			/// <summary>
			/// The DataGrid is not resized.
			/// </summary>
			None = 0,
			/// <summary>
			/// The width is adjusted.
			/// </summary>
			Width = 1,
			/// <summary>
			/// The height is adjusted.
			/// </summary>
			Height = 2,
			/// <summary>
			/// The width and the height are adjusted.
			/// </summary>
			WidthAndHeight = 3
		}

		/// <summary>
		/// Specifies the method the Edit Form is opened for.
		/// </summary>
		public enum EditFormMethodValues
		{
			/// <summary>
			/// A row is inserted.
			/// </summary>
			Insert = 0,
			/// <summary>
			/// A row is updated.
			/// </summary>
			Update = 1,
			/// <summary>
			/// The method is not defined.
			/// </summary>
			Undefined = 2
		}

		/// <summary>
		/// Specifies the running mode of the DataGrid.
		/// </summary>
		public enum ModeValues
		{
			/// <summary>
			/// The DataGrid uses callbacks.
			/// </summary>
			CallBack = 0,
			/// <summary>
			/// The DataGrid uses postbacks.
			/// </summary>
			PostBack = 1
		}

		#endregion

		#region Local methods

		/// <summary>
		/// Adds a context menu to the grid.
		/// </summary>
		/// <param name="ID">The identifier of the context menu.</param>
		/// <param name="ContextMenu">The XML code of the menu or the path to its template file.</param>
		public void AddContextMenu(string ID, string ContextMenu)
		{
			// Hashtable.Add throws when the same ID is added twice. Menus are rendered in
			// PrepareOutputCode, so they have to be added before PreRender.
			if (_ContextMenuAdd == null)
			{
				_ContextMenuAdd = new Hashtable();
			}
			_ContextMenuAdd.Add(ID, ContextMenu);
		}

		/// <summary>
		/// Walks the edit form's control tree depth first. For each control with an ID it reads the
		/// callback value named "x" + ClientID and normalises line breaks: CR LF becomes LF, then
		/// every LF becomes CR LF, so "a\nb" and "a\r\nb" both yield "a\r\nb". Two controls with
		/// the same ID make Hashtable.Add throw.
		/// </summary>
		private void AddEditFormPrmColl(ref Hashtable _Hashtable, ControlCollection _ControlCollection)
		{
			foreach (Control _Control in _ControlCollection)
			{
				if (_Control.ID != null)
				{
					string _Value = GetCallbackEventArgumentsVariable("x" + _Control.ClientID, "");
					string _RegExpr = "\r\n";
					_Value = Regex.Replace(_Value, _RegExpr, "\n");
					_RegExpr = "\n";
					_Value = Regex.Replace(_Value, _RegExpr, "\r\n");
					_Hashtable.Add(_Control.ID, _Value);
				}
				if (_Control.HasControls())
				{
					AddEditFormPrmColl(ref _Hashtable, _Control.Controls);
				}
			}
		}

		/// <summary>
		/// Appends property assignments for the client object to _InstanceScript: behaviour flags,
		/// messages, pager templates, preloaded images, column metadata and the current page's row
		/// data. Optional values are emitted only when set. Each text value escapes single quotes
		/// because it is written inside a single-quoted script string.
		/// </summary>
		private void AddInstanceJavaScript()
		{
			
			// common

			if (AutoResize == AutoResizeValues.Width)
			{
				_InstanceScript.Append("this.aursz='w';\r\n");
			}
			if (AutoResize == AutoResizeValues.Height)
			{
				_InstanceScript.Append("this.aursz='h';\r\n");
			}
			if (AutoResize == AutoResizeValues.WidthAndHeight)
			{
				_InstanceScript.Append("this.aursz='wh';\r\n");
			}
			
			if (ConfirmTextInsert != "")
			{
				_InstanceScript.Append("this.cnfIns='" + ConfirmTextInsert.Replace("'", "\\'") + "';\r\n");
			}
			if (ConfirmTextUpdate != "")
			{
				_InstanceScript.Append("this.cnfUpd='" + ConfirmTextUpdate.Replace("'", "\\'") + "';\r\n");
			}
			if (ConfirmTextDelete != "")
			{
				_InstanceScript.Append("this.cnfDlt='" + ConfirmTextDelete.Replace("'", "\\'") + "';\r\n");
			}
			if (AutoPostBackOnRowClick)
			{
				_InstanceScript.Append("this.AtPBClRw='true';\r\n");
			}
			if (AutoPostBackOnRowDblClick)
			{				
				_InstanceScript.Append("this.AtPBDblClRw='true';\r\n");
			}
			if (ClientSideOnRowClick != "")
			{
				_InstanceScript.Append("this.ClRwClk='" + ClientSideOnRowClick.Replace("'", "\\'") + "';\r\n");
			}
			if (ClientSideOnRowDblClick != "")
			{	
				_InstanceScript.Append("this.ClDblClRw='" + ClientSideOnRowDblClick.Replace("'", "\\'") + "';\r\n");
			}
			if (ClientSideOnPage != "")
			{
				_InstanceScript.Append("this.ClPg='" + ClientSideOnPage.Replace("'", "\\'") + "';\r\n");
			}
			if (ClientSideAfterCallBack != "")
			{
				_InstanceScript.Append("this.ClAfCB='" + ClientSideAfterCallBack.Replace("'", "\\'") + "';\r\n");
			}
			if (ClientSideAfterInit != "")
			{
				_InstanceScript.Append("this.ClAfIn='" + ClientSideAfterInit.Replace("'", "\\'") + "';\r\n");
			}
			if (ClientSideBeforeCellUpdate != "")
			{
				_InstanceScript.Append("this.BfClUpd='" + ClientSideBeforeCellUpdate.Replace("'", "\\'") + "';\r\n");
			}
			
			if (ClientSideOnContextMenuHeader != "")
			{
				_InstanceScript.Append("this.ClOnCMh='" + ClientSideOnContextMenuHeader.Replace("'", "\\'") + "';\r\n");
			}			
			if (ClientSideOnContextMenuRow != "")
			{
				_InstanceScript.Append("this.ClOnCMr='" + ClientSideOnContextMenuRow.Replace("'", "\\'") + "';\r\n");
			}

			_InstanceScript.Append("this.ppgps='" + NumPagesTemplate + "';\r\n");
			_InstanceScript.Append("this.ppgits='" + NumRowsTemplate + "';\r\n");

			_InstanceScript.Append("this.rwsop=" + this.PageSize.ToString() + ";\r\n");
			_InstanceScript.Append("this.rwsit=" + this.Rows.CountVisible.ToString() + ";\r\n");

			// cnrsz and cnsrt list the ids of non-resizable and non-sortable columns, with a comma
			// before the first id and after each id. Example: two such columns A and B give
			// ",A,B,".
			_InstanceScript.Append("this.cnrsz=',");
			for (int i = 0; i < FinalOrderIndexes.Length; i++)
			{
				int _ColIndex = FinalOrderIndexes[i];

				if (Columns[_ColIndex].Resizable == false)
				{
					_InstanceScript.Append(Util.GetStringCRC(Columns[_ColIndex].ColumnName, SyleToDataGrid.CRC_PREF_COLUMN) + ",");
				}
			}
			_InstanceScript.Append("';\r\n");

			_InstanceScript.Append("this.cnsrt=',");
			for (int i = 0; i < FinalOrderIndexes.Length; i++)
			{
				int _ColIndex = FinalOrderIndexes[i];

				if (Columns[_ColIndex].Sortable == false)
				{
					_InstanceScript.Append(Util.GetStringCRC(Columns[_ColIndex].ColumnName, SyleToDataGrid.CRC_PREF_COLUMN) + ",");
				}
			}
			_InstanceScript.Append("';\r\n");

			_InstanceScript.Append("this.PKs='';\r\n");
			_InstanceScript.Append("this.AutCls='';\r\n");
			
			int _RequestedPageNum = 0;
			
			// With SEOEnabled, the PageNum query value selects the page whose row links go into
			// the NOSCRIPT block. A value that does not parse is ignored.
			if (SEOEnabled)
			{
				object objPageNum = System.Web.HttpContext.Current.Request["PageNum"];
				if (objPageNum != null)
				{
					try
					{
						_RequestedPageNum = int.Parse(objPageNum.ToString());
					}
					catch{}
				}
			}
		
			// this.Pg gets one slot per page plus slot 0, because pages are numbered from 1. Only
			// the current page vs_PageNumber is filled here; the GetPage callback delivers other
			// pages.
			_InstanceScript.Append("this.Pg=new Array(" + (this._PageCount + 1).ToString() + ");");

			string _PageData = "";
			for (int i = 1; i <= this._PageCount; i++)
			{
				_PageData = "";
				if (vs_PageNumber == i)
				{
					try
					{
						_PageData = GetPageData(i, false);
						// GetPageData appends row links to _NoScript as a side effect. _NoScript
						// is therefore cleared and GetPageData called again for the requested
						// page, whose returned markup is discarded.
						if (SEOEnabled && _RequestedPageNum > 0)
						{
							_NoScript.Length = 0;
							GetPageData(_RequestedPageNum, false);
						}
					}
					catch(Exception e)
					{
						myMessagesHeap.Add("ER:CM018", null, e.Message, null);
					}
					_InstanceScript.Append("this.Pg[" + i + "]='" + _PageData + "';");
				}
				
				// One link per page is appended after any row links.
				if (SEOEnabled)
				{
					string _PageURL = "?PageNum=" + i.ToString();
					_NoScript.Append("<a href=\"" + _PageURL + "\">P</a>");
				}
			}
			
			
			// cccs is sized by the visible column count, while each entry is indexed by the
			// column's position in Columns.
			_InstanceScript.Append("this.cccs=new Array(" + this.Columns.CountVisible.ToString() + ");\r\n");
			for (int i = 0; i < FinalOrderIndexes.Length; i++)
			{
				int _ColIndex = FinalOrderIndexes[i];

				if (Columns[_ColIndex].CssClass != "")
				{
					_InstanceScript.Append("this.cccs[" + _ColIndex + "]='" + CSSClassesPrefix + Columns[_ColIndex].CssClass + "';\r\n");
				}
			}

			// Row classes are keyed by RowID, or by encoded key in a keyed grid, which matches the
			// ids GetPageData writes into the row elements.
			if (_RowCSSClasses != null)
			{
				IDictionaryEnumerator _CSSClassEnumerator = _RowCSSClasses.GetEnumerator();
			
				while (_CSSClassEnumerator.MoveNext())
				{
					string _RowID = _CSSClassEnumerator.Key.ToString();
					if (KeyFieldName != "")
					{
						_RowID = GetRowIDEncoded(_RowID);
					}
					_InstanceScript.Append("this.rc_" + _RowID + "='" + _CSSClassEnumerator.Value.ToString() + "';\r\n");
				}
			}

			_InstanceScript.Append("this.SortImgWidth=" + SortImagesWidth.ToString() + ";this.SortImgHeight=" + SortImagesHeight.ToString() + ";\r\n");
			
			_InstanceScript.Append("this.SortAsc=new Image();this.SortAsc.src='" + GetImagePath("SortArrowAsc.gif") + "';\r\n");
			_InstanceScript.Append("this.SortDesc=new Image();this.SortDesc.src='" + GetImagePath("SortArrowDesc.gif") + "';\r\n");

			_InstanceScript.Append("this.RwFltEn=false;\r\n");

			if (BottomBarButtons != null)
			{
				IDictionaryEnumerator _ButtonEnumerator = BottomBarButtons.GetEnumerator();
				while (_ButtonEnumerator.MoveNext())
				{
					_InstanceScript.Append("this." + _ButtonEnumerator.Key.ToString() + "=new Image();");
					_InstanceScript.Append("this." + _ButtonEnumerator.Key + ".src='" + _ButtonEnumerator.Value.ToString() + "';\r\n");
				}
			}

			_InstanceScript.Append("this.MsgFltNo='" + BtmFltrNo.Replace("'", "\\'") + "';\r\n");
			_InstanceScript.Append("this.MsgFltON='" + BtmFltrON.Replace("'", "\\'") + "';\r\n");
			_InstanceScript.Append("this.MsgFltOFF='" + BtmFltrOFF.Replace("'", "\\'") + "';\r\n");

			_InstanceScript.Append("this.ascmc=0;\r\n");

			_InstanceScript.Append("this.MsgRd='" + MessageReady.Replace("'", "\\'") +  "';\r\n");
			_InstanceScript.Append("this.MsgNR='" + MessageNoRecords.Replace("'", "\\'") +  "';\r\n");
			_InstanceScript.Append("this.MsgLd='" + MessageLoading.Replace("'", "\\'") +  "';\r\n");
			_InstanceScript.Append("this.MsgIns='" + MessageInserting.Replace("'", "\\'") +  "';\r\n");
			_InstanceScript.Append("this.MsgUpd='" + MessageUpdating.Replace("'", "\\'") +  "';\r\n");
			_InstanceScript.Append("this.MsgDel='" + MessageDeleting.Replace("'", "\\'") +  "';\r\n");
			_InstanceScript.Append("this.MsgPrc='" + MessageProcessing.Replace("'", "\\'") +  "';\r\n");
			
			// The edit form positions are emitted as integers, and only when an edit form path is
			// set.
			if (EditForm.Path != "")
			{
				int _Position = 0;
				
				_Position = (int) EditForm.PositionInsert;
				_InstanceScript.Append("this.EFInP=" + _Position.ToString() + ";\r\n");

				_Position = (int) EditForm.PositionUpdate;
				_InstanceScript.Append("this.EFUpP=" + _Position.ToString() + ";\r\n");
			}

			// If reading BasePage.IsPostBack throws, "0" is reported.
			string _IsPostBack = "0";
			try
			{
				if (BasePage.IsPostBack) 
				{_IsPostBack = "1";
				}
			} 
			catch {}

			_InstanceScript.Append("this.AFPB='" + _IsPostBack + "';\r\n");

			_InstanceScript.Append("this.hhr='" + HighlightHoveredRow.ToString().ToLower() + "';\r\n");
			_InstanceScript.Append("this.hsr='" + HighlightSelectedRow.ToString().ToLower() + "';\r\n");

			// Context menus stack 50 above zIndex, over every grid layer.
			int CntMnuZi = 0;
			CntMnuZi = zIndex + 50;			
			if (ContextMenuHeader.Template != "")
			{
				_InstanceScript.Append("this.CnMnHdAC='" + ContextMenuHeader.AutoClose.ToString().ToLower() + "';\r\n");
				_InstanceScript.Append("this.CnMnHdZi=" + CntMnuZi.ToString() + ";\r\n");
			}
			if (ContextMenuRow.Template != "")
			{
				_InstanceScript.Append("this.CnMnRwAC='" + ContextMenuRow.AutoClose.ToString().ToLower() + "';\r\n");
				_InstanceScript.Append("this.CnMnRwZi=" + CntMnuZi.ToString() + ";\r\n");
			}

			if (this.Mode == ModeValues.CallBack)
			{_InstanceScript.Append("this.MoD='cb';\r\n");
			}
			if (this.Mode == ModeValues.PostBack)
			{_InstanceScript.Append("this.MoD='pb';\r\n");
			}

			if (this.RowSelectedPB)
			{_InstanceScript.Append("this.RwSlPB='1';\r\n");
			}
			
			// ClmNms lists visible columns in display order as "name:$flag". Flag 1 marks an
			// editable cell: editing is enabled on the grid and on the column, and the column is
			// not fixed. Example: "Name:$1,Id:$0".
			StringBuilder _sb = new StringBuilder();
			for (int i = 0; i < this.FinalOrderIndexes.Length; i++)
			{
				int _Index = this.FinalOrderIndexes[i];
				if (Columns[_Index].Visible)
				{
					
					string _CanBeEdited = "0";
					if (CellEditingEnabled)
					{
						if (Columns[_Index].CellEditingEnabled)
						{
							if (!Columns[_Index].Fixed)
							{
								_CanBeEdited = "1";
							}
						}
					}

					_sb.Append(this.Columns[_Index].ColumnName);
					_sb.Append(":$");
					_sb.Append(_CanBeEdited);
					if (i < this.FinalOrderIndexes.Length - 1)
					{_sb.Append(",");
					}
				}
			}

			if (_sb.Capacity > 0)
			{_InstanceScript.Append("this.ClmNms='" + _sb.ToString() + "';\r\n");
			}

			// FxCls counts visible fixed columns. With none, the fixed-column properties are
			// omitted.
			int _FixedColumns = 0;
			for (int i = 0; i < this.Columns.Count; i++)
			{
				if (Columns[i].Fixed && Columns[i].Visible)
				{
					_FixedColumns++;
				}
			}
			if (_FixedColumns > 0)
			{
				_InstanceScript.Append("this.FxCls=" + _FixedColumns.ToString() + ";\r\n");
				_InstanceScript.Append("this.FxClsOpc=" + FixedColumnsOpacity.ToString() + ";\r\n");
			}
			if (RightClickSelect)
			{
				_InstanceScript.Append("this.RgClSl='1';\r\n");
			}
			_InstanceScript.Append("this.zInd=" + zIndex.ToString() + ";\r\n");
			// Clmns is the total column count, hidden columns included. Wgth is the declared
			// width, not the client-resized one.
			_InstanceScript.Append("this.Clmns=" + this._Columns.Count + ";\r\n");
			_InstanceScript.Append("this.Wgth=" + int.Parse(this._Width.Value.ToString()).ToString() + ";\r\n");
		}

		/// <summary>
		/// Keeps _RowCSSClasses in step with a row's CssClass. Any old entry for the RowID is
		/// removed first, and a new one is added only for a non-empty class, so an empty class
		/// clears the entry. A null row is ignored.
		/// </summary>
		internal void AddRemoveRowCssClass(GridRow _GridRow)
		{
			if (_GridRow == null)
			{
				return;
			}
			object _Key = _GridRow.RowID;
			if (_RowCSSClasses == null)
			{
				_RowCSSClasses = new Hashtable();
			}
			if (_RowCSSClasses.ContainsKey(_Key))
			{
				_RowCSSClasses.Remove(_Key);
			}
			if (_GridRow.CssClass != "")
			{
				_RowCSSClasses.Add(_Key, _GridRow.CssClass);
			}
		}

		/// <summary>
		/// Gives every record an identity. Without a key field, the COLUMN_NAME_ROW_ID Int32 column
		/// is added if the table lacks it, and the table's rows are numbered 0..n-1 in table order,
		/// independent of any view sort or filter.
		/// </summary>
		private void AddRowIDs()
		{
			DataColumn dc = null;

			if (_DataView == null)
			{
				return;
			}

			if (KeyFieldName == "")
			{
				if (!_DataView.Table.Columns.Contains(SyleToDataGrid.COLUMN_NAME_ROW_ID)) 
				{
					dc = new DataColumn();
					dc.DataType = System.Type.GetType("System.Int32");
					dc.AllowDBNull = false;
					dc.Caption = SyleToDataGrid.COLUMN_NAME_ROW_ID;
					dc.ColumnName = SyleToDataGrid.COLUMN_NAME_ROW_ID;
					dc.DefaultValue = -1;
					_DataView.Table.Columns.Add(dc);
				}
				int ExpressRowID_DataColumn = _DataView.Table.Columns.Count - 1;
				for(int i = 0; i < _DataView.Table.Rows.Count; i++)
				{
					_DataView.Table.Rows[i][ExpressRowID_DataColumn] = i;
				}
			}

			// With a key field, that column becomes the table's primary key. DataTable rejects
			// duplicate or null values there, and that failure is reported as non-unique values.
			if (KeyFieldName != "") 
			{
				try 
				{
					_DataView.Table.PrimaryKey = new DataColumn[] {_DataView.Table.Columns[KeyFieldName] };
				} 
				catch 
				{
					throw new Exception("The column '" + KeyFieldName + "' does not currently have unique values.");
				}
			}
		}

		/// <summary>
		/// Applies the row filter to the current Data View saved in the grid.
		/// </summary>
		public void ApplyRowFilter()
		{
			// Filters through the DataView, then copies the result onto the grid rows as
			// _VisibleByFilter, the flag that paging and export count. vs_RowFilter wins over
			// RowFilter. A value starting with "-" clears the view filter while the text stays in
			// state. Every row is hidden first, then each record still in the view is looked up by
			// its id and shown.
			string _FilterExpression = "";

			try
			{
				// Needs DataBind to have built Rows. Otherwise the ER:DG022 text is thrown and
				// wrapped in the message below.
				if (_Rows == null)
				{
					throw new Exception(myMessagesHeap.GetMessageText("ER:DG022"));
				}

				_FilterExpression = RowFilter;
				if (vs_RowFilter != "")
				{
					_FilterExpression = vs_RowFilter;
				}

				if (_FilterExpression != "")
				{
					// "--" ---> restore "NULL" filter
					string _ExpressionSign = _FilterExpression.Substring(0, 1);
					if (_ExpressionSign == "-")
					{
						_DataView.RowFilter = "";
					}
					else
					{
						_DataView.RowFilter = _FilterExpression;
					}
				}
				else
				{
					_DataView.RowFilter = _FilterExpression;
				}

				if (_DataView.RowFilter == "")
				{
					for (int i = 0; i < this.Rows.Count; i++)
					{
						this.Rows[i]._VisibleByFilter = true;
					}
				}
				else
				{
					int i = 0;
					// hide all rows
					for (i = 0; i < this.Rows.Count; i++)
					{
						this.Rows[i]._VisibleByFilter = false;
					}
					// Records are matched to grid rows by the id column's trimmed string value,
					// the same form SortRows uses.
					DataColumn _IDColumn = GetColumnWithID();
					for (i = 0; i < _DataView.Count; i++)
					{
						string _RowID = "";
						_RowID = _DataView[i].Row[_IDColumn.ColumnName].ToString().Trim();
						this.Rows[_RowID]._VisibleByFilter = true;
					}
				}
			}
			catch(Exception e)
			{					
				throw new Exception("Unable to apply the Row Filter. " + e.Message);
			}
		}

		/// <summary>
		/// The page count is ceil(visible rows / PageSize), or 0 when no row is visible or there is
		/// no data view. Example: 41 rows with PageSize 20 give 3; 20 rows give 1.
		/// </summary>
		private void CalcPageCount()
		{
			if (Rows == null)
			{return;
			}
			
			int _ItemsCount = this.Rows.CountVisible;

			if (_ItemsCount == 0)
			{this._PageCount = 0;
				return;
			}
			if (_DataView == null)
			{this._PageCount = 0;
				return;
			}

			if (_ItemsCount <= this.PageSize)
			{
				this._PageCount = 1;
				return;
			}

			if (_ItemsCount > this.PageSize)
			{
				double ceil = 0;
				ceil = System.Math.Ceiling((double) _ItemsCount /
					(double) this.PageSize);
				this._PageCount = int.Parse(ceil.ToString());
			}
		}	

		/// <summary>
		/// Builds a cell's HTML from a column template, from one of three sources. A user control
		/// from ASCXTemplates is rendered per cell with id "instance_rowid", and its public GridRow
		/// and GridColumn fields are set by reflection. Otherwise a text template is fetched once
		/// from Column.Template, cleaned and cached in Column.TemplateCode. Otherwise the value is
		/// returned unchanged.
		/// </summary>
		private string CellApplyTemplate(string CellValue, string RowID, GridColumn Column, Hashtable myCells, GridRow myRow)
		{
			string _CellData;
			_CellData = CellValue;

			IDictionaryEnumerator _IDictionaryEnumerator = null;

			if (this.ASCXTemplates != null && this.ASCXTemplates.ContainsKey(Column.ColumnName))
			{
				try
				{
					string _TemplateURL = (string) this.ASCXTemplates[Column.ColumnName];
					this.ASCX_Load(_TemplateURL);
					this._ASCX_Control.ID = this._InstanceUniqueIDCRC + "_" + RowID;

					FieldInfo _FieldInfo = null;
					Type _Type = null;
					_Type = this._ASCX_Control.GetType();
					
					_FieldInfo = _Type.GetField("GridRow");
					if (_FieldInfo != null)
					{_FieldInfo.SetValue(_ASCX_Control, myRow);		//GridRow
					}					
					_FieldInfo = _Type.GetField("GridColumn");
					if (_FieldInfo != null)
					{_FieldInfo.SetValue(_ASCX_Control, Column);	//GridColumn
					}
					
					_CellData = this.ASCX_Render();
					this.ASCX_Unload();
					
					// Each custom variable key is used as a regex pattern with its "$" escaped; a
					// key already written as "\$" is not escaped twice. Example: key "$Total$"
					// becomes the pattern "\$Total\$".
					if (Column._CustomVariables != null)
					{
						_IDictionaryEnumerator = Column._CustomVariables.GetEnumerator();
						string _RegExpr2 = "";
						while (_IDictionaryEnumerator.MoveNext())
						{
							_RegExpr2 = _IDictionaryEnumerator.Key.ToString();
							_RegExpr2 = _RegExpr2.Replace("$", "\\$");
							_RegExpr2 = _RegExpr2.Replace("\\\\$", "\\$");
							_CellData = Regex.Replace(_CellData, _RegExpr2, _IDictionaryEnumerator.Value.ToString());
						}
					}

					if (_CellData == "")
					{
						_CellData = "&nbsp;";
					}
					return _CellData;
				}
				catch (Exception e)
				{
					throw new Exception("Unable to load template for the column '" + Column.ColumnName + "'. Exception Details: " + e.Message);
				}
			}

			// The template file is read and cleaned only while TemplateCode is empty; later cells
			// reuse the cached text. Custom variables are applied at that point, so they end up in
			// the cache.
			if (Column.TemplateCode == "")
			{
				string _TemplateCode = "";
				try
				{_TemplateCode = Util.GetTextFileFromURL(Column.Template);
				}
				catch (Exception e)
				{
					throw new Exception("Unable to open the column's template file '" + Column.Template + "'. Exception Details: " + e.Message);
				}

				_TemplateCode = Util.ClearTemplateCode(_TemplateCode);
				
				if (Column._CustomVariables != null)
				{
					_IDictionaryEnumerator = Column._CustomVariables.GetEnumerator();
					string _RegExpr2 = "";
					while (_IDictionaryEnumerator.MoveNext())
					{
						_RegExpr2 = _IDictionaryEnumerator.Key.ToString();
						_RegExpr2 = _RegExpr2.Replace("$", "\\$");
						_RegExpr2 = _RegExpr2.Replace("\\\\$", "\\$");
						_TemplateCode = Regex.Replace(_TemplateCode, _RegExpr2, _IDictionaryEnumerator.Value.ToString());
					}
				}
				
				Column.TemplateCode = _TemplateCode;
			}

			// Per-cell placeholders: $RowID$ gets the plain key (decoded) or the RowID,
			// $CellValue$ the already formatted value, $ComponentID$ the instance id, $ColumnName$
			// the column name, "~" the application path, and $Name$ the raw value of each column
			// of the row.
			if (Column.TemplateCode != "")
			{
				try
				{
					string _CellTemplate = Column.TemplateCode;
					string _RowIDDecoded = RowID;
					if (KeyFieldName != "")
					{
						_RowIDDecoded = GetRowIDDecoded(RowID);
					}
					_CellTemplate = Regex.Replace(_CellTemplate, @"\$RowID\$", _RowIDDecoded);
					_CellTemplate = Regex.Replace(_CellTemplate, @"\$CellValue\$", CellValue);
					_CellTemplate = Regex.Replace(_CellTemplate, @"\$ComponentID\$", this._InstanceID);
					_CellTemplate = Regex.Replace(_CellTemplate, @"\$ColumnName\$", Column.ColumnName);
					_CellTemplate = Regex.Replace(_CellTemplate, @"\~", this._ApplicationPath);
					
					_IDictionaryEnumerator = myCells.GetEnumerator();
					while (_IDictionaryEnumerator.MoveNext())
					{
						_CellTemplate = Regex.Replace(_CellTemplate, @"\$" + _IDictionaryEnumerator.Key + @"\$", _IDictionaryEnumerator.Value.ToString());
					}

					// A template that contains "<xsl:template" is handed to Util.ParseXSLCode, and
					// its result becomes the cell.
					if (_CellTemplate.IndexOf("<xsl:template") > -1)
					{
						_CellData = Util.ParseXSLCode(_CellTemplate);
					}
					else
					{
						_CellData = _CellTemplate;
					}
				}
				catch(Exception e)
				{
					throw new Exception("The column template code is incorrect. " + e.Message);
				}
			}

			return _CellData;
		}

		/// <summary>
		/// Turns a raw value into display text. Null gives an empty string. When a FormatString is
		/// set, FormatCell replaces the text and the result is HTML-encoded. A formatting failure
		/// records ER:DG016 and keeps the text computed before.
		/// </summary>
		private string CellFormatData(object CellValue, GridColumn Column)
		{			
			string _CellData = string.Empty;
			if (CellValue != null)
			{
				_CellData = CellValue.ToString();
				// A plain value is encoded like a formatted one. Template output, which comes first
				// in the Template_FormatString order, is markup and stays as it is.
				if (Column.Template == "" || Column.FormatOrder == SyleTo.WebControls.GridColumn.FormatOrderValues.FormatString_Template)
				{
					_CellData = System.Web.HttpContext.Current.Server.HtmlEncode(_CellData);
				}
			}
			
			if (Column.FormatString != "")
			{
				try
				{
					_CellData = FormatCell(CellValue, Column.FormatType, Column.FormatString, Column.FormatProvider);
					_CellData = System.Web.HttpContext.Current.Server.HtmlEncode(_CellData);
				}
				catch(Exception e)
				{
					myMessagesHeap.Add("ER:DG016", null, e.Message, null);
				}
			}

			return _CellData;
		}

		/// <summary>
		/// Binds data with DataGrid control.
		/// </summary>
		public override void DataBind()
		{
			// Converts whatever is bound into _DataView, then adds record ids, reads hidden state
			// and creates the column and row collections. The source is checked in order: a
			// control found by DataSourceID, a DataView, a DataTable, the first table of a
			// DataSet, or anything the platform DataGrid can bind. A failure is recorded as
			// ER:CM016 and rethrown with "[[BR]]" replaced by spaces.
			if (myMessagesHeap.Count > 0)
			{return;
			}
			
			if (DataSource == null && DataSourceID == "")
			{
				myMessagesHeap.Add("ER:CM015"); 
				return;
			}
			
			Control _DataSourceControl = null;
			if (DataSource == null && DataSourceID != "")
			{
				try
				{
					_DataSourceControl = Util.FindControl(BasePage, DataSourceID);
				}
				catch
				{
					_DataSourceControl = null;
				}
				if (_DataSourceControl == null)
				{
					myMessagesHeap.Add("ER:DG030", null, this.ID, DataSourceID);
					return;
				}
			}

			InitInstanceIDs();
			if (myMessagesHeap.Count > 0)
			{return;
			}

			try
			{
				if (_DataSourceControl != null)
				{
					bool _DataLoaded = false;
					// Only SqlDataSource is handled among data source controls. Any other control
					// type, or a Select result that is neither a DataView nor a data reader,
					// records ER:CM047.
					if (_DataSourceControl is System.Web.UI.WebControls.SqlDataSource)
					{
						SqlDataSource _SqlDataSource = (SqlDataSource) _DataSourceControl;
						object _Object = null;
						_Object = _SqlDataSource.Select(DataSourceSelectArguments.Empty);
                        
						if (_Object is System.Data.DataView)
						{
							_DataView = (DataView) _Object;
							_DataLoaded = true;
						}
						else if (_Object is System.Data.IDataReader)
						{
							DataTable _DataTable = new DataTable();
							_DataTable.Load((System.Data.IDataReader) _Object);
							_DataView = _DataTable.DefaultView;
							_DataLoaded = true;
						}
					}
					if (!_DataLoaded)
					{
						myMessagesHeap.Add("ER:CM047"); 
						return;
					}
				}
				else
				{

					// For a DataSet only Tables[0] is used.
					if (this.DataSource is DataView)
					{
						this._DataView = (DataView) this.DataSource;
					}
					else 
					if (this.DataSource is DataTable)
					{
						this._DataView = new DataView((DataTable) this.DataSource);
					}
					else 
					if (this.DataSource is DataSet)
					{
						this._DataView = new DataView(((DataSet) this.DataSource).Tables[0]);
					}
					else
					{
						// The platform DataGrid renders the data as an HTML table. The markup is
						// cut down to bare table, tr and td tags, every other tag is escaped as
						// text, and the result is parsed as XML.
						DataGrid _TemporaryDataGrid = new DataGrid();
						_TemporaryDataGrid.ID = this._InstanceID;
						_TemporaryDataGrid.DataSource = this.DataSource;
						_TemporaryDataGrid.DataBind();
						
						System.Text.StringBuilder _sb = new System.Text.StringBuilder();
						_TemporaryDataGrid.RenderControl(new HtmlTextWriter(new System.IO.StringWriter(_sb)));
						string _Output = _sb.ToString();
						_TemporaryDataGrid.Dispose();
						
						if (_Output == "")
						{
							_Output = "<table><tr><td></td></tr></table>";
						}
						
						_Output = Regex.Replace(
							_Output, 
							@"<table[^>]*>", 
							"<table>"
							);			
						_Output = Regex.Replace(
							_Output, 
							@"<", 
							"&lt;"
							);			
						_Output = Regex.Replace(
							_Output, 
							">", 
							"&gt;"
							);
						
						_Output = Regex.Replace(
							_Output, 
							@"&lt;table&gt;", 
							"<table>"
							);			
						_Output = Regex.Replace(
							_Output, 
							@"&lt;/table&gt;", 
							"</table>"
							);

						_Output = Regex.Replace(
							_Output, 
							@"&lt;tr&gt;", 
							"<tr>"
							);			
						_Output = Regex.Replace(
							_Output, 
							@"&lt;/tr&gt;", 
							"</tr>"
							);
						
						_Output = Regex.Replace(
							_Output, 
							@"&lt;td&gt;", 
							"<td>"
							);			
						_Output = Regex.Replace(
							_Output, 
							@"&lt;/td&gt;", 
							"</td>"
							);

						// Escaping "&" last turns entities into literal text that survives XML
						// parsing. Example: a cell "A&amp;B" becomes "A&amp;amp;B", its InnerText
						// is "A&amp;B", and HtmlDecode gives "A&B".
						_Output = Regex.Replace(
							_Output, 
							@"&", 
							"&amp;"
							);

						XmlDocument _XmlDocument = new XmlDocument();
						// With a null XmlResolver the parser does not fetch external entities or
						// DTDs.
						_XmlDocument.XmlResolver = null;
						_XmlDocument.LoadXml(_Output);
			
						DataTable _DataTable = new DataTable("TableDefault");
						// Each child of the table element is a row. The first one, the DataGrid's
						// header, supplies the column names; later rows supply string values.
						for (int i = 0; i < _XmlDocument.DocumentElement.ChildNodes.Count; i++)
						{
							XmlNode _Row = _XmlDocument.DocumentElement.ChildNodes[i];
							if (i == 0)
							{
								for (int j = 0; j < _Row.ChildNodes.Count; j++)
								{
									XmlNode _Col = _Row.ChildNodes[j];
									string _ColName = _Col.InnerText;
									_DataTable.Columns.Add(new DataColumn(_ColName));
								}
							}
							if (i > 0)
							{
								object[] _ArrayRow = new object[_Row.ChildNodes.Count];
								for (int j = 0; j < _Row.ChildNodes.Count; j++)
								{
									XmlNode _Col = _Row.ChildNodes[j];
									string _ColValue = _Col.InnerText;
									// The cell holds the rendered HTML of the value; the grid encodes it
									// again when it shows it, so the value itself is kept.
									_ArrayRow[j] = HttpUtility.HtmlDecode(_ColValue);
								}
								_DataTable.Rows.Add(_ArrayRow);
							}	
						}
						_DataView = _DataTable.DefaultView;
					}
				}

				// AddRowIDs has to come first, because GetColumnWithID, used by SortRows and
				// ApplyRowFilter, looks up the id column it adds. LoadViewState runs before the
				// collections are created.
				AddRowIDs();				
				LoadViewState();
				
				if (myMessagesHeap.Count > 0)
				{return;
				}
								
				// Columns and rows are rebuilt on every DataBind, which discards per-row and
				// per-column settings made before it.
				this._Columns = new GridColumnCollection(this);
				this._Rows = new GridRowCollection(this);

				base.DataBind();
				
				// Skin and image sizes are read after binding. A bad skin folder records messages
				// and stops here.
				ProcessSkinFolder();
				ProcessImages();

				if (myMessagesHeap.Count > 0)
				{return;
				}
			}
			catch(Exception e)
			{
				myMessagesHeap.Add("ER:CM016", null, e.Message, null);
				string _Exc_Msg = myMessagesHeap.GetMessageText("ER:CM016", e.Message);
				_Exc_Msg = _Exc_Msg.Replace("[[BR]]", " ");
				throw new Exception(_Exc_Msg);
			}

		}

		/// <summary>
		/// For GetXLS, GetHTML or GetCUSTOM, writes an export as a file download and returns true;
		/// any other command returns false and touches nothing. The handler gets default data,
		/// name, content type and parameter. Unless its arguments report changed data through
		/// _ExportDataChangedByUser, ProcessData runs again and the data is regenerated, using the
		/// ExportShowHeader it chose.
		/// </summary>
		private bool ExportData(string Command, string Parameter)
		{
			bool ret = false;
			System.Web.HttpResponse response = System.Web.HttpContext.Current.Response;
			string exportData = "";
			string FileName = "";
			string ContentType = "text/plain";
			byte[] CustomBytes = null;

			if (Command == "GetXLS")
			{				
				exportData = GetXLStoExport(true);
				FileName = EXPORT_FILE_NAME_XLS;
				ContentType = "application/vnd.ms-excel";

				if (ExportToExcel != null)
				{
					DataGridEventArgs e = new DataGridEventArgs();
					e.ExportData = exportData;
					e._ExportDataChangedByUser = false;
					e.ExportFileName = FileName;
					e.ExportShowHeader = true;
					e.Parameter = Parameter;
					e.ExportContentType = ContentType;

					ExportToExcel(this, e);
					if (!e._ExportDataChangedByUser)
					{
						ProcessData();
						exportData = GetXLStoExport(e.ExportShowHeader);
					}
					else
					{
						exportData = e.ExportData;
					}
					ContentType = e.ExportContentType;
					FileName = e.ExportFileName;
				}
				ret = true;
			}
			
			if (Command == "GetHTML")
			{	
				exportData = GetHTMLtoExport(true);
				FileName = EXPORT_FILE_NAME_HTML;
				ContentType = "application/octet-stream";

				if (ExportToHTML != null)
				{
					DataGridEventArgs e = new DataGridEventArgs();
					e.ExportData = exportData;
					e._ExportDataChangedByUser = false;
					e.ExportFileName = FileName;
					e.ExportShowHeader = true;
					e.Parameter = Parameter;
					e.ExportContentType = ContentType;

					ExportToHTML(this, e);
					if (!e._ExportDataChangedByUser)
					{
						ProcessData();
						exportData = GetHTMLtoExport(e.ExportShowHeader);
					}
					else
					{
						exportData = e.ExportData;
					}
					ContentType = e.ExportContentType;
					FileName = e.ExportFileName;
				}
				ret = true;
			}

			// Custom export has no built-in content: without a handler the file contains "File is
			// empty.". A handler may instead supply raw bytes through ExportBytes.
			if (Command == "GetCUSTOM")
			{	
				exportData = "File is empty.";
				FileName = EXPORT_FILE_NAME_CUSTOM;
				ContentType = "application/octet-stream";

				if (ExportCustom != null)
				{
					DataGridEventArgs e = new DataGridEventArgs();
					e.ExportData = exportData;
					e._ExportDataChangedByUser = false;
					e.ExportFileName = FileName;
					e.ExportShowHeader = true;
					e.Parameter = Parameter;
					e.ExportContentType = ContentType;

					ExportCustom(this, e);
					if (!e._ExportDataChangedByUser)
					{
						ProcessData();
					}
					else
					{
						exportData = e.ExportData;
					}
					CustomBytes = 	e.ExportBytes;
					ContentType = e.ExportContentType;
					FileName = e.ExportFileName;
				}
				ret = true;
			}
			
			// Text is written as UTF-16 (Encoding.Unicode) preceded by its byte order mark, and
			// Content-Length includes the mark. Example: "ab" is 4 bytes plus 2, so 6. Supplied
			// ExportBytes are sent as they are, with no mark. Afterwards the response is flushed
			// and closed.
			if (ret)
			{
				if (exportData == "")
				{exportData = " ";
				}

				response.Buffer = false; 
				response.Clear();
				response.ClearContent();
				response.AddHeader("Content-Disposition", "attachment;filename=" + FileName);
				response.ContentType = ContentType;

				bool _WritePreamble = true;
				byte[] UnicodePreamble = System.Text.Encoding.Unicode.GetPreamble();
				if (CustomBytes == null)
				{
					CustomBytes = System.Text.Encoding.Unicode.GetBytes(exportData);
				}
				else
				{
					_WritePreamble = false;
				}
				int contentLength = CustomBytes.Length;
				if (_WritePreamble && exportData != "")
				{
					contentLength = contentLength + UnicodePreamble.Length;
				}
				response.AddHeader("Content-Length", contentLength.ToString());
				response.AddHeader("Accept-Header", contentLength.ToString());
				response.AddHeader("Accept-Ranges", "bytes");  
				if (exportData != "")
				{
					if (_WritePreamble)
					{
						response.BinaryWrite(System.Text.Encoding.Unicode.GetPreamble());
					}
				}
				response.BinaryWrite(CustomBytes);
				response.Flush(); 
				response.Close(); 
			}

			return ret;
		}

		/// <summary>
		/// Formats by the column's FormatType. string uses string.Format with the value as {0},
		/// bool ignores FormatString, and the numeric, DateTime and Guid types use ToString(format,
		/// provider). The value is unboxed to exactly that type, so a type mismatch throws and is
		/// rethrown naming the type. DBNull and unlisted types give "".
		/// </summary>
		private string FormatCell(object CellValue, Type FormatType, string FormatString, IFormatProvider FormatProvider)
		{
			string _FormattedValue = "";
			if (CellValue == DBNull.Value) 
			{return "";
			}
			try
			{
				if (FormatType == typeof(string)) 
				{
					_FormattedValue = string.Format(FormatString, CellValue.ToString());
					return _FormattedValue;
				}

				if (FormatType == typeof(bool)) 
				{
					_FormattedValue = ((bool) CellValue).ToString(FormatProvider);
					return _FormattedValue;
				}

				if (FormatType == typeof(DateTime)) 
				{
					_FormattedValue = ((DateTime) CellValue).ToString(FormatString, FormatProvider);
					return _FormattedValue;
				}

				if (FormatType == typeof(decimal)) 
				{
					_FormattedValue = ((decimal) CellValue).ToString(FormatString, FormatProvider);
					return _FormattedValue;
				}

				if (FormatType == typeof(short)) 
				{
					_FormattedValue = ((short) CellValue).ToString(FormatString, FormatProvider);
					return _FormattedValue;
				}

				if (FormatType == typeof(int)) 
				{
					_FormattedValue = ((int) CellValue).ToString(FormatString, FormatProvider);
					return _FormattedValue;
				}
				
				if (FormatType == typeof(byte)) 
				{
					_FormattedValue = ((byte) CellValue).ToString(FormatString, FormatProvider);
					return _FormattedValue;
				}				
				
				if (FormatType == typeof(long)) 
				{
					_FormattedValue = ((long) CellValue).ToString(FormatString, FormatProvider);
					return _FormattedValue;
				}

				if (FormatType == typeof(float)) 
				{
					_FormattedValue = ((float) CellValue).ToString(FormatString, FormatProvider);
					return _FormattedValue;
				}

				if (FormatType == typeof(double)) 
				{
					_FormattedValue = ((double) CellValue).ToString(FormatString, FormatProvider);
					return _FormattedValue;
				}

				if (FormatType == typeof(Guid)) 
				{
					_FormattedValue = ((Guid) CellValue).ToString(FormatString, FormatProvider);
					return _FormattedValue;
				}
				
			}
			catch(Exception e)
			{
				throw new Exception("The value was not recognized as a valid '" + FormatType.ToString() + "'. " + e.Message);
			}

			return _FormattedValue;
		}

		/// <summary>
		/// Builds the default width list for cws_: one quoted value per visible column in display
		/// order, the declared pixel width when set, otherwise an equal share from GetColumnWidth.
		/// Example: "'100','211'". Returns "" when there are no visible columns.
		/// </summary>
		internal string GetColumnWidths()
		{
			string _Widths = "";
			if (Columns.Count < 1)
			{return "";
			}

			if (Columns.CountVisible == 0)
			{return "";
			}
			
			int _IndexVisCol = 0;
			for (int i = 0; i < FinalOrderIndexes.Length; i++)
			{
				int _Index = FinalOrderIndexes[i];
				if (Columns[_Index].Visible)
				{					
					string _Width = "";
					if (Columns[_Index].Width != Unit.Empty)
					{
						_Width = int.Parse(Columns[_Index].Width.Value.ToString()).ToString();
					}
					else
					{
						_Width = (GetColumnWidth(_IndexVisCol)).ToString();
					}

					_Widths = _Widths + ",'" + _Width + "'";
					_IndexVisCol++;
				}
			}
			_Widths = _Widths.Substring(1);

			return _Widths;
		}

		/// <summary>
		/// Each column gets an equal share of the declared grid width: ceil(width / count) - 1,
		/// clamped to GridColumn.COLUMN_WIDTH_MIN..MAX. The last visible column takes the
		/// remainder, so the total matches. Example: 420px and 3 columns give 139, 139 and 420 -
		/// 278 = 142, before clamping.
		/// </summary>
		private int GetColumnWidth(int Index)
		{
			int _Width = 0;

			if (Columns.CountVisible < 1)
			{return _Width;
			}

			int _TotalCols = Columns.CountVisible;

			int _ColWidth = 0;
			double _EqualWidth = Math.Ceiling(this._Width.Value / _TotalCols);
			_ColWidth = int.Parse(_EqualWidth.ToString()) - 1;
			if (_ColWidth < GridColumn.COLUMN_WIDTH_MIN)
			{_ColWidth = GridColumn.COLUMN_WIDTH_MIN;
			}
			if (_ColWidth > GridColumn.COLUMN_WIDTH_MAX)
			{_ColWidth = GridColumn.COLUMN_WIDTH_MAX;
			}

			if (Index == _TotalCols - 1)
			{
				_ColWidth = int.Parse(this._Width.Value.ToString()) - (_ColWidth * (_TotalCols - 1));
				if (_ColWidth < GridColumn.COLUMN_WIDTH_MIN)
				{_ColWidth = GridColumn.COLUMN_WIDTH_MIN;
				}
				if (_ColWidth > GridColumn.COLUMN_WIDTH_MAX)
				{_ColWidth = GridColumn.COLUMN_WIDTH_MAX;
				}
			}

			return _ColWidth;
		}

		/// <summary>
		/// Reverses a column id by hashing each column name with the "cl" prefix until one matches.
		/// Returns "" when none matches.
		/// </summary>
		private string GetColumnNameByCRC(string CRC)
		{
			string _Field = "";
			string _ColumnName = "";

			for (int i = 0; i < Columns.Count; i++)
			{
				_ColumnName = Columns[i].ColumnName;
				if (Util.GetStringCRC(_ColumnName, CRC_PREF_COLUMN) == CRC)
				{
					_Field = _ColumnName;
					break;
				}
			}
			return _Field;
		}

		/// <summary>
		/// Builds tab-separated text for the Excel export from the row markup that GetPageData
		/// produces, with ExportToXLS true so that Exportable decides the columns. The header row
		/// holds the exportable captions with tags stripped. A single space is returned when no
		/// column is exportable.
		/// </summary>
		private string GetXLStoExport(bool ShowHeader)
		{
			string _DataLine = "";
			string _RegExpr = "";

			// if no available columns
			bool _ExportableIsAvailable = false;
			for (int i = 0; i < this.Columns.Count; i++)
			{
				if (this.Columns[i].Exportable)
				{
					_ExportableIsAvailable = true;
					break;
				}
			}
			if (!_ExportableIsAvailable)
			{
				_DataLine = " ";
				return _DataLine;
			}

			if (ShowHeader)
			{
				string _ColumnName = "";
				string _HeaderData = "";
						
				for (int i = 0; i < FinalOrderIndexes.Length; i++)
				{						
					int _ColIndex = FinalOrderIndexes[i];	
					
					if (Columns[_ColIndex].Exportable)
					{
						_ColumnName = Columns[_ColIndex].ColumnName;
						if (Columns[_ColIndex].HeaderText != null) 
						{
							_ColumnName = Columns[_ColIndex].HeaderText;
						}

						if (_ColumnName != "") 
						{
							_RegExpr = @"<[^>]*>";
							_ColumnName = Regex.Replace(_ColumnName, _RegExpr, "");
						}

						if (_ColumnName != "") 
						{
							_HeaderData = _HeaderData + _ColumnName + "\t";
						} 
						else 
						{
							_HeaderData = _HeaderData + " " + "\t";
						}
					}
				}

				// A marker is appended, and the final tab together with the marker becomes a
				// newline, which drops only the trailing tab. Example: "Id\tName\t" becomes
				// "Id\tName" plus a newline.
				if (_HeaderData != "")
				{
					_HeaderData = _HeaderData + "12sadfdr6sdvqw64dfbdf47";
					_HeaderData = _HeaderData.Replace("\t12sadfdr6sdvqw64dfbdf47", System.Environment.NewLine);
				}

				_DataLine = _DataLine + _HeaderData; 
			}

			System.Text.StringBuilder _sb = new System.Text.StringBuilder();
			string BodyHTMLquick = "";
			// Every page is rendered, so the export covers all visible, filtered rows rather than
			// only the current page.
			for (int pg = 0; pg < this.PageCount; pg++)
			{
				_sb.Append(GetPageData(pg + 1, true));
			}
			BodyHTMLquick = _sb.ToString();

			// Row markup is "{{a}{b}}" per row. Once the <tr> tags are removed, the replacements
			// turn it into quoted, tab-separated lines: "{{a}{b}}" becomes "a" and "b" in quotes,
			// joined by a tab, followed by a newline. An empty cell "{}" first becomes a temporary
			// marker, which is removed at the end.
			_RegExpr = @"<tr id=""" + this._InstanceUniqueIDCRC + "[^>]*>";
			BodyHTMLquick = System.Text.RegularExpressions.Regex.Replace(BodyHTMLquick, _RegExpr, "");
			
			_RegExpr = @"{}";
			BodyHTMLquick = System.Text.RegularExpressions.Regex.Replace(BodyHTMLquick, _RegExpr, "{%DFG3%26}");
			_RegExpr = @"{{";
			BodyHTMLquick = System.Text.RegularExpressions.Regex.Replace(BodyHTMLquick, _RegExpr, "\"");
			_RegExpr = @"}}";
			BodyHTMLquick = System.Text.RegularExpressions.Regex.Replace(BodyHTMLquick, _RegExpr, "\"" + System.Environment.NewLine);
			_RegExpr = @"}{";
			BodyHTMLquick = System.Text.RegularExpressions.Regex.Replace(BodyHTMLquick, _RegExpr, "\"\t\"");
			_RegExpr = @"%DFG3%26";
			BodyHTMLquick = System.Text.RegularExpressions.Regex.Replace(BodyHTMLquick, _RegExpr, "");

			// Reverses the escapes GetPageData applied to ', \, { and }. <br/> line breaks become
			// spaces and HTML entities are decoded, so cells hold plain text.
			_RegExpr = @"%5a";
			BodyHTMLquick = System.Text.RegularExpressions.Regex.Replace(BodyHTMLquick, _RegExpr, @"'");
			_RegExpr = @"%5b";
			BodyHTMLquick = System.Text.RegularExpressions.Regex.Replace(BodyHTMLquick, _RegExpr, @"\");
			_RegExpr = @"%7b";
			BodyHTMLquick = System.Text.RegularExpressions.Regex.Replace(BodyHTMLquick, _RegExpr, @"{");
			_RegExpr = @"%7d";
			BodyHTMLquick = System.Text.RegularExpressions.Regex.Replace(BodyHTMLquick, _RegExpr, @"}");
			_RegExpr = @"<br/>";
			BodyHTMLquick = System.Text.RegularExpressions.Regex.Replace(BodyHTMLquick, _RegExpr, @" ");

			BodyHTMLquick = HttpContext.Current.Server.HtmlDecode(BodyHTMLquick);

			_DataLine = _DataLine + BodyHTMLquick;

			return _DataLine;
		}

		/// <summary>
		/// Builds a standalone XHTML page with one table. Unlike the Excel export, it reads Cells
		/// values directly rather than the templated markup, and escapes &amp;, &lt; and &gt;
		/// itself. Rows must be visible and pass the filter. In an unkeyed grid the row ids get the
		/// "row_" prefix.
		/// </summary>
		private string GetHTMLtoExport(bool ShowHeader)
		{
			System.Text.StringBuilder _RetData = new System.Text.StringBuilder();
			string _RegExpr = "";

			string _AllDataStart = "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n" +
				"<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n" +
				"<head>\r\n" +
				"<title>DataGridExport</title>\r\n" +
				"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\r\n" +
				"</head>\r\n" +
				"<body>\r\n" +
				"<table border=\"1\" cellpadding=\"0\" cellspacing=\"0\">\r\n";
			string _AllDataEnd = "</table>\r\n" +
				"</body>\r\n" +
				"</html>\r\n";
			
			// if no available columns
			bool _ExportableIsAvailable = false;
			for (int i = 0; i < this.Columns.Count; i++)
			{
				if (this.Columns[i].Exportable)
				{
					_ExportableIsAvailable = true;
					break;
				}
			}
			if (!_ExportableIsAvailable)
			{
				_RetData.Append(_AllDataStart);
				_RetData.Append("<tr><td>&nbsp;</td></tr>");
				_RetData.Append(_AllDataEnd);
				return _RetData.ToString();
			}

			_RetData.Append(_AllDataStart);
			
			if (ShowHeader)
			{
				if (this.Columns.Count > 0)
				{
					_RetData.Append("<tr id=\"GridHeader\">");
				}
				string _ColumnName = "";
				for (int i = 0; i < FinalOrderIndexes.Length; i++)
				{						
					int _ColIndex = FinalOrderIndexes[i];
					if (Columns[_ColIndex].Exportable)
					{
						_ColumnName = Columns[_ColIndex].ColumnName;
						if (Columns[_ColIndex].HeaderText != null) 
						{
							_ColumnName = Columns[_ColIndex].HeaderText;
						}

						if (_ColumnName != "") 
						{
							_RegExpr = @"<[^>]*>";
							_ColumnName = Regex.Replace(_ColumnName, _RegExpr, "");
						}
						
						if (_ColumnName != "") 
						{
							_RetData.Append("<td>" + _ColumnName + "</td>");
						} 
						else 
						{
							_RetData.Append("<td>&nbsp;</td>");
						}
					}
				}
				if (this.Columns.Count > 0)
				{
					_RetData.Append("</tr>\r\n");
				}
			}

			// Rows are written in the grid's current sorted order.
			for (int j = 0; j < this.Rows.Count; j++)
			{
				if (this.Rows[j].Visible && this.Rows[j]._VisibleByFilter)
				{
					string _RowID = this.Rows[j].RowID;
					if (KeyFieldName == "")
					{
						_RowID = "row_" + _RowID;
					}
					if (this.Columns.Count > 0)
					{
						_RetData.Append("<tr id=\"" + _RowID + "\">");
					}
					string _ColData = "";
					for (int i = 0; i < FinalOrderIndexes.Length; i++)
					{						
						int _ColIndex = FinalOrderIndexes[i];

						if (Columns[_ColIndex].Exportable)
						{						
							_ColData = Rows[j].Cells[_ColIndex].Value.ToString();
							if (_ColData != "") 
							{
								_RegExpr = @"&";
								_ColData = Regex.Replace(_ColData, _RegExpr, "&amp;");
								_RegExpr = "<";							
								_ColData = Regex.Replace(_ColData, _RegExpr, "&lt;");
								_RegExpr = ">";							
								_ColData = Regex.Replace(_ColData, _RegExpr, "&gt;");
								_RetData.Append("<td>" + _ColData + "</td>");
							} 
							else 
							{
								_RetData.Append("<td>&nbsp;</td>");
							}
						}
					}
					if (this.Columns.Count > 0)
					{
						_RetData.Append("</tr>\r\n");
					}
				}
			}
			
			_RetData.Append(_AllDataEnd);
			return _RetData.ToString();
		}

		/// <summary>
		/// Retrieves a page number by the ROW ID (on which a row specified is placed).
		/// First page is 1.
		/// If the ID has not been found, reverts in 1.
		/// </summary>	
		/// <param name="RowID">The ID of a row.</param>
		private int GetPageNumber(string RowID)
		{
			// Finds the 1-based page of a row by counting the visible, filtered rows before it in
			// the sorted Rows list: page = ceil((count + 1) / PageSize). Example: 43 rows before
			// it with PageSize 20 give ceil(44/20) = 3. An empty, unknown or undecodable id, or a
			// single page, gives 1.
			int _PageNumber = 1;

			if (RowID == "")
			{return 1;
			}

			GridRow _TargetGridRow = null;
			int _BuiltInRowCount = 0;

			if (KeyFieldName == "")
			{
				_TargetGridRow = Rows[RowID];
			}
			else
			{
				try
				{
					_TargetGridRow = Rows[GetRowIDDecoded(RowID)];
				}
				catch{}
			}

			if (_TargetGridRow == null) 
			{
				return 1;
			}

			this.CalcPageCount();
			if (this.PageCount == 0 || this.PageCount == 1)
			{
				return 1;
			}

			int i = 0;
			for (; i < Rows.Count; i++)
			{
				if (Rows[i] == _TargetGridRow)
				{break;
				}
				if (Rows[i].Visible && Rows[i].VisibleByFilter)
				{_BuiltInRowCount++;
				}
			}

			double ceil = 0;
			ceil = System.Math.Ceiling((double) (_BuiltInRowCount + 1) /
				(double) this.PageSize);
			_PageNumber = int.Parse(ceil.ToString());
			
			return _PageNumber;
		}

		/// <summary>
		/// Produces one page in the compact form the client script parses. Each row is &lt;tr
		/// id="instance_rw&lt;id&gt;"&gt;{ followed by one {value} per included column (a column's
		/// class name may come before its brace) and a closing }. Rows are the visible, filtered
		/// ones in sorted order. A keyed grid adds a trailer of encodedId=encodedKey; pairs.
		/// </summary>
		private string GetPageData(int Page, bool ExportToXLS)
		{				
			string _RetData = "";
			int _Start = 0;
			int _Count = 0;
			System.Text.StringBuilder _PrimaryKeys = null;

			if (this._Rows == null)
			{
				throw new Exception(myMessagesHeap.GetMessageText("ER:DG022"));
			}
			
			int _RowsCount = Rows.CountVisible;

			if (_RowsCount == 0) {return _RetData;} 

			if (Columns.CountVisible == 0)
			{return _RetData;
			}

			if (!ExportToXLS && this.Columns.CountVisible == 0)
			{return _RetData;
			}

			ArrayList _VisIndexes = new ArrayList();	// indexes of visible rows
			
			for (int i = 0; i < Rows.Count; i++)
			{
				if (Rows[i].Visible && Rows[i]._VisibleByFilter)
				{
					_VisIndexes.Add(i);
				}
			}

			// Page p covers positions (p-1)*PageSize up to p*PageSize, capped at the visible
			// count. Example: PageSize 20 with 45 rows gives page 3 positions 40..44.
			_Start = (Page - 1) * PageSize;
			_Count = Page * PageSize;
			if (_Count > _RowsCount)
			{_Count = _RowsCount;
			}

			System.Text.StringBuilder _sb = new System.Text.StringBuilder();
			string _RowID_csv = "";
			string _RowID_final = "";
			for (int j = _Start; j < _Count; j++)
			{
				int _RowIndex = (int) _VisIndexes[j];
				_RowID_final = Rows[_RowIndex].RowID;
				// In a keyed grid the element id is the encoded key value. The plain key, with CR,
				// LF and tab removed and passed through Util.EncodeValue, is collected for the
				// trailer.
				if (KeyFieldName != "")
				{
					_RowID_csv = Rows[_RowIndex].Cells[KeyFieldName].Value.ToString();
					_RowID_final = GetRowIDEncoded(_RowID_csv);
					System.Text.RegularExpressions.Regex _Regex2 = null;
					_Regex2 = new  System.Text.RegularExpressions.Regex(@"\r");
					_RowID_csv = _Regex2.Replace(_RowID_csv, "");
					_Regex2 = new  System.Text.RegularExpressions.Regex(@"\n");
					_RowID_csv = _Regex2.Replace(_RowID_csv, "");
					_Regex2 = new  System.Text.RegularExpressions.Regex(@"\t");
					_RowID_csv = _Regex2.Replace(_RowID_csv, "");
					_RowID_csv = Util.EncodeValue(_RowID_csv);
					if (_PrimaryKeys == null)
					{
						_PrimaryKeys = new System.Text.StringBuilder();
					}
					_PrimaryKeys.Append(_RowID_final);
					_PrimaryKeys.Append("=");
					_PrimaryKeys.Append(_RowID_csv);
					_PrimaryKeys.Append(";");
				}
				
				_sb.Append("<tr id=\"");
				_sb.Append(this._InstanceUniqueIDCRC);
				_sb.Append("_rw");
				_sb.Append(_RowID_final);
				_sb.Append("\"");
				_sb.Append(">");
				_sb.Append("{");
				
				// With SEOEnabled each row also adds to _NoScript a link that carries its plain
				// RowID or key.
				if (SEOEnabled)
				{
					string _RowIDDecoded = _RowID_final;
					if (KeyFieldName != "")
					{_RowIDDecoded = GetRowIDDecoded(_RowID_final);
					}
					string _RowURL = "?RowID=" + _RowIDDecoded;
					_NoScript.Append("<a href=\"" + _RowURL + "\">R</a>");
				}

				// The raw values of all columns, keyed by column name, feed the $Name$ template
				// placeholders. A missing cell counts as an empty string.
				Hashtable _RowCells = new Hashtable();
				for (int i = 0; i < FinalOrderIndexes.Length; i++)
				{
					int _ColIndex = FinalOrderIndexes[i];
					GridCell _Cell = Rows[_RowIndex].Cells[_ColIndex];
					object _Cell_VALUE = string.Empty;
					if (_Cell != null)
					{
						_Cell_VALUE = _Cell.Value;
					}
					_RowCells.Add(Columns[_ColIndex].ColumnName, _Cell_VALUE);
				}

				for (int i = 0; i < FinalOrderIndexes.Length; i++)
				{
					int _ColIndex = FinalOrderIndexes[i];

					// The Excel export includes Exportable columns; screen output includes Visible
					// ones.
					bool CanBeExported = true;

					if (ExportToXLS)
					{
						if (!Columns[_ColIndex].Exportable)
						{
							CanBeExported = false;
						}
					}
					else
					{
						if (!Columns[_ColIndex].Visible)
						{
							CanBeExported = false;
						}
					}

					if (CanBeExported)
					{
						string _Template = "";
						_Template = Columns[_ColIndex].Template.ToLower();
						
						// A template containing ".ascx" is registered once per column name, so
						// CellApplyTemplate renders it as a user control.
						if (_Template.LastIndexOf(".ascx") > -1)
						{
							if (this.ASCXTemplates == null)
							{
								this.ASCXTemplates = new Hashtable();
							}
							if (!this.ASCXTemplates.ContainsKey(Columns[_ColIndex].ColumnName))
							{
								_Template = Columns[_ColIndex].Template.Trim();
								this.ASCXTemplates.Add(Columns[_ColIndex].ColumnName, _Template);
							}
						}

						if (!ExportToXLS && Columns[_ColIndex].CssClass != "")
						{
							_sb.Append(this.CSSClassesPrefix);
							_sb.Append(Columns[_ColIndex].CssClass);
						}	
					
						_sb.Append("{");
						
						string _Data = "";

						int _LineNumber = j + 1;

						// Line-number columns show the 1-based position among all visible rows,
						// counted across pages: the first row on page 3 with PageSize 20 shows 41.
						if (Columns[_ColIndex].LineNumbers)
						{
							_Data = _LineNumber.ToString();
						}
						else
						{
							_Data = _RowCells[Columns[_ColIndex].ColumnName].ToString();
						}

						// The format order matters only for screen output; Excel receives the raw
						// value. FormatString_Template formats first and passes the result to the
						// template. Template_FormatString applies the template first, converts its
						// text back to the cell's type with Convert.ChangeType, and then formats
						// that.
						if (!ExportToXLS)
						{
							if (Columns[_ColIndex].FormatOrder == SyleTo.WebControls.GridColumn.FormatOrderValues.FormatString_Template)
							{					
								object _CellValue = _RowCells[Columns[_ColIndex].ColumnName];
								if (Columns[_ColIndex].LineNumbers)
								{
									_CellValue = _LineNumber;
								}
								_Data = CellFormatData(_CellValue, Columns[_ColIndex]);
								if (Columns[_ColIndex].Template != "") 
								{								
									_Data = CellApplyTemplate(_Data, _RowID_final, Columns[_ColIndex], _RowCells, Rows[_RowIndex]);
								}
							}

							if (Columns[_ColIndex].FormatOrder == SyleTo.WebControls.GridColumn.FormatOrderValues.Template_FormatString)
							{					
								if (Columns[_ColIndex].Template != "") 
								{
									_Data = CellApplyTemplate(_Data, _RowID_final, Columns[_ColIndex], _RowCells, Rows[_RowIndex]);
								}

								GridCell _Cell = Rows[_RowIndex].Cells[_ColIndex];
								Type _CellType = _Cell.Value.GetType();
								object _ReconvertedValue = System.Convert.ChangeType(_Data, _CellType);
								_Data = CellFormatData(_ReconvertedValue, Columns[_ColIndex]);
							}							
						}

						// Characters that delimit the row format are escaped: ' as %5a, \ as %5b,
						// { as %7b and } as %7d. GetXLStoExport reverses this. Line breaks in any
						// form become <br/>, and tabs become two non-breaking spaces.
						_Data = _Data.Replace("'", "%5a").Replace(@"\", "%5b").Replace("{", "%7b").Replace("}", "%7d");
					
						Regex _Regex2 = null;
						_Regex2 = new  Regex(@"\r\n");
						_Data = _Regex2.Replace(_Data, "\n");
						_Regex2 = new  Regex(@"\n");
						_Data = _Regex2.Replace(_Data, "\r\n");
						_Regex2 = new  Regex(@"\r\n");
						_Data = _Regex2.Replace(_Data, "<br/>");
						_Regex2 = new  Regex(@"\t");
						_Data = _Regex2.Replace(_Data, "&nbsp;&nbsp;");

						// In fixed columns that have a template, every ' id="' in the cell gets
						// the prefix _Tm9_, which changes every id the template produced.
						if (Columns[_ColIndex].Fixed)
						{
							if (Columns[_ColIndex].Template != "")
							{
								_Data = Regex.Replace(_Data, @" id=""", @" id=""_Tm9_");
							}
						}

						_sb.Append(_Data);
						
						_sb.Append("}");
					}
				}
				_sb.Append("}");
			}
			_RetData = _sb.ToString();
		
			// The key trailer is appended only for screen output, after a marker that the client
			// splits on.
			if (!ExportToXLS && _PrimaryKeys != null)
			{
			if (_PrimaryKeys.Capacity > 0){_RetData = _RetData + "$$*45G##TSD" + _PrimaryKeys.ToString();}
			}
			
			return _RetData;
		}


		/// <summary>
		/// Returns the first encountered selected row.
		/// </summary>
		public GridRow GetSelectedRow()
		{
			// Prefers the first row flagged Selected. Otherwise it resolves the stored sri_ id,
			// decoding it in a keyed grid. An id that no longer decodes gives null.
			GridRow _SelectedRow = null;
			if (this.Rows != null)
			{
				for (int i = 0; i < this.Rows.Count; i++)
				{
					if (this.Rows[i].Selected)
					{
						_SelectedRow = this.Rows[i];
						break;
					}
				}
			}
			if (_SelectedRow == null && this.vs_SelRowId != "")
			{
				if (KeyFieldName != "")
				{
					string _RowID = "";
					try
					{
						_RowID = GetRowIDDecoded(vs_SelRowId);
					}
					catch{}
					if (_RowID != "")
					{
						_SelectedRow = Rows[_RowID];
					}
				}
				if (KeyFieldName == "")
				{
					_SelectedRow = Rows[vs_SelRowId];
				}
			}
			
			return _SelectedRow;
		}

		/// <summary>
		/// Returns the first found sorted column.
		/// </summary>
		public GridColumn GetSortedColumn()
		{
			// Returns the first column in declaration order whose Sorted is not Unsorted, or null.
			GridColumn _SortedColumn = null;
			if (this.Columns != null)
			{
				for (int i = 0; i < this.Columns.Count; i++)
				{
					if (this.Columns[i].Sorted !=  GridColumn.SortedValues.Unsorted)
					{
						_SortedColumn = this.Columns[i];
						break;
					}
				}
			}
			
			return _SortedColumn;
		}

		/// <summary>
		/// Index of the smallest value. On ties the earliest index wins, because only a strictly
		/// smaller value moves it. An empty array gives 0.
		/// </summary>
		private int GetIndexOfMin(ref int[] a)
		{		
			int _IndexMin = 0;		

			for (int i = 1; i <= a.Length - 1; i++)
			{
				if (a[_IndexMin] > a[i])
				{
					_IndexMin = i;
				}
			}

			return _IndexMin;
		}

		/// <summary>
		/// Converts &lt;ContextMenu&gt; XML into a table. Each item element becomes a row with
		/// optional id, onclick, icon and title (attribute names accepted in a few casings), and
		/// each separator element becomes an empty separator row; other nodes are ignored. The
		/// wrapper table is emitted only when the document contains item elements.
		/// </summary>
		private string GetCntMnuHTMLfromXML(string XmlCode)
		{
			System.Text.StringBuilder _sb = new System.Text.StringBuilder();

			XmlDocument CntMnuXmlDoc = new XmlDocument();
			CntMnuXmlDoc.XmlResolver = null;
			XmlAttribute CntMnuAttribute = null;
			int	CntMnuIconWidth = 0;
			int	CntMnuIconHeight = 0;
			XmlAttribute CntMnuIconWidthAttribute = null;
			XmlAttribute CntMnuIconHeightAttribute = null;
			bool CntMnuNoIcon = false;

			CntMnuXmlDoc.LoadXml(XmlCode);
			XmlNodeList _XmlItems = CntMnuXmlDoc.SelectNodes("//item");
			if (_XmlItems.Count > 0)
			{_sb.Append("<div class=\"" + this.CSSClassesPrefix + "ContextMenuDIV\"><table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">");
			}
	
			XmlNodeList _XmlCntMenuChild = CntMnuXmlDoc.SelectSingleNode("//ContextMenu").ChildNodes;

			foreach(XmlNode _Node in _XmlCntMenuChild)
			{
				if (_Node.NodeType == XmlNodeType.Element)
				{
					if (_Node.Name != "")
					{
						if (_Node.Name.ToLower() == "item")
						{
							_sb.Append("<tr><td class=\"" + this.CSSClassesPrefix + "ContextMenuItemTD\" onmouseover=\"dg.CnMnItmOver(this);\" onmouseout=\"dg.CnMnItmOut(this);\"");
						
							CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("id");
							if (CntMnuAttribute == null)
							{
								CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("Id");
							}
							if (CntMnuAttribute == null)
							{
								CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("ID");
							}
							if (CntMnuAttribute != null)
							{
								_sb.Append(" id=\"" + CntMnuAttribute.Value + "\"");
							}

							CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("onclick");
							if (CntMnuAttribute == null)
							{
								CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("onClick");
							}
							if (CntMnuAttribute == null)
							{
								CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("OnClick");
							}
							if (CntMnuAttribute != null)
							{
								_sb.Append(" onclick=\"" + CntMnuAttribute.Value + "\"");
							}
						
							_sb.Append(">");
						
							CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("icon");
							if (CntMnuAttribute == null)
							{
								CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("Icon");
							}
							if (CntMnuAttribute != null)
							{
								_sb.Append("<img src=\"" + this._SkinFolderComplete + CntMnuAttribute.Value + "\" hspace=\"2\" vspace=\"0\" border=\"0\" align=\"absmiddle\" alt=\"\"");
						
								CntMnuIconWidthAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("iconWidth");
								CntMnuIconHeightAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("iconHeight");
						
								// The icon size comes from iconWidth and iconHeight when both are
								// present and non-blank. Otherwise Util.GetImageSize measures the
								// file in the skin folder. A measuring failure records ER:CM004
								// and ends processing of the remaining items.
								CntMnuNoIcon = false;
								if (CntMnuIconWidthAttribute == null || CntMnuIconHeightAttribute == null)
								{
									CntMnuNoIcon = true;
								}
								if (!CntMnuNoIcon)
								{
									if (CntMnuIconWidthAttribute != null)
									{
										if (CntMnuIconWidthAttribute.Value.Trim() == "")
										{
											CntMnuNoIcon = true;
										}
									}
									if (CntMnuIconHeightAttribute != null)
									{
										if (CntMnuIconHeightAttribute.Value.Trim() == "")
										{
											CntMnuNoIcon = true;
										}
									}
								}							
								if (CntMnuAttribute.Value.Trim() == "")
								{
									CntMnuNoIcon = false;
								}
								if (CntMnuNoIcon)
								{
									try
									{
										Util.GetImageSize(this._SkinFolderComplete + CntMnuAttribute.Value, out CntMnuIconWidth, out CntMnuIconHeight);
									} 
									catch (Exception e)
									{
										myMessagesHeap.Add("ER:CM004", null, this.SkinFolder + CntMnuAttribute.Value, e.Message);
										break;
									}	
								}
								else
								{
									CntMnuIconWidth = int.Parse(CntMnuIconWidthAttribute.Value.Trim());
									CntMnuIconHeight = int.Parse(CntMnuIconHeightAttribute.Value.Trim());
								}
						
								_sb.Append(" width=\"" + CntMnuIconWidth.ToString() + "\"");
								_sb.Append(" height=\"" + CntMnuIconHeight.ToString() + "\"");
								_sb.Append(" />");
							}
						
							CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("title");
							if (CntMnuAttribute == null)
							{
								CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("Title");
							}
							if (CntMnuAttribute != null)
							{
								_sb.Append("&nbsp;" + CntMnuAttribute.Value);
							}
							
							
							_sb.Append("</td></tr>");
						}					

						if (_Node.Name.ToLower() == "separator")
						{
							_sb.Append("<tr><td class=\"" + this.CSSClassesPrefix + "ContextMenuSeparatorTD\"");

						
							CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("id");
							if (CntMnuAttribute == null)
							{
								CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("Id");
							}
							if (CntMnuAttribute == null)
							{
								CntMnuAttribute = (XmlAttribute) _Node.Attributes.GetNamedItem("ID");
							}
							if (CntMnuAttribute != null)
							{
								_sb.Append(" id=\"" + CntMnuAttribute.Value + "\"");
							}

							_sb.Append(">");
						
							_sb.Append("</td></tr>");
						}
					}
				}
			}
			if (_XmlItems.Count > 0)
			{
				_sb.Append("</table></div>");
			}

			return _sb.ToString();
		}

		/// <summary>
		/// Turns the children of &lt;BottomBar&gt; into table cells in document order: Spacer
		/// (padding from Width), Button, Info with Data "pages" or "rows" (its inner XML becomes
		/// the pager template), StatusBar and Separator. A 99% cell is added when there is no
		/// status bar, and a final 1% cell always follows. The $UniqueID$ in ids is filled later by
		/// PrepareOutputCode.
		/// </summary>
		private string GetBottomBar()
		{
			System.Text.StringBuilder _sb = new System.Text.StringBuilder();
			XmlAttribute _xmlNext = null;
			string _Attribute = "";
			XmlAttribute _xmlTitle = null;
			string _Title = "";
			bool _StatusBarAdded = false;

			if (BottomBarStructureXMLDoc == null)
			{return "";
			}

			XmlNodeList _XmlBottomBarChild = BottomBarStructureXMLDoc.SelectSingleNode("//BottomBar").ChildNodes;

			string _SpacerWidth;
			foreach(XmlNode _Node in _XmlBottomBarChild)
			{
				if (_Node.Name.ToLower() == "spacer")
				{
					_SpacerWidth = "0";
					_xmlNext = (XmlAttribute) _Node.Attributes.GetNamedItem("Width");
					if (_xmlNext != null)
					{_SpacerWidth = _xmlNext.Value.ToLower();
					}
					_sb.Append("<td class=\"" + this.CSSClassesPrefix + "BottomBarSpacerTD\" style=\"width:1%;padding-right:" + _SpacerWidth + "px;\">&nbsp;</td>");
				}

				if (_Node.Name.ToLower() == "button")
				{
					_sb.Append(ProcessBottomBarButton(_Node));
				}

				if (_Node.Name.ToLower() == "info")
				{
					_xmlNext = (XmlAttribute) _Node.Attributes.GetNamedItem("Data");
					if (_xmlNext != null)
					{
						_Attribute = _xmlNext.Value.ToLower();
						switch(_Attribute)
						{
								case "pages":
								{
									_Title = "";
									_xmlTitle = (XmlAttribute) _Node.Attributes.GetNamedItem("Title");
									if (_xmlTitle != null) 
									{_Title = _xmlTitle.Value;
									}

									NumPagesTemplate = _Node.InnerXml.Trim();
									_sb.Append("<td id=\"$UniqueID$_PgrPgsTd\" class=\"" + this.CSSClassesPrefix + "BottomBarPagesTD\"" +
										" style=\"white-space:nowrap;cursor:default;width:1%;\"" +
										" title=\"" + _Title + "\">&nbsp;</td>");
									break;
								}
							
								case "rows":
								{
									_Title = "";
									_xmlTitle = (XmlAttribute) _Node.Attributes.GetNamedItem("Title");
									if (_xmlTitle != null) 
									{_Title = _xmlTitle.Value;
									}

									NumRowsTemplate = _Node.InnerXml.Trim();
									_sb.Append("<td id=\"$UniqueID$_PgrItsTd\" class=\"" + this.CSSClassesPrefix + "BottomBarRowsTD\"" +
										" style=\"white-space:nowrap;cursor:default;width:1%;\"" +
										" title=\"" + _Title + "\">&nbsp;</td>");
									break;
								}		
						}
					}
				}

				if (_Node.Name.ToLower() == "statusbar")
				{		
					_Title = "";
					_xmlTitle = (XmlAttribute) _Node.Attributes.GetNamedItem("Title");
					if (_xmlTitle != null) 
					{_Title = _xmlTitle.Value;
					}
					_sb.Append("<td id=\"$UniqueID$_PgrStBrTd\" class=\"" + this.CSSClassesPrefix + "BottomBarStatusBarTD\"" +
						" style=\"white-space:nowrap;cursor:default;width:99%;\"" +
						" title=\"" + _Title + "\">&nbsp;</td>");
					_StatusBarAdded = true;
				}
				
				if (_Node.Name.ToLower() == "separator")
				{
					_sb.Append("<td style=\"width:1px;\" class=\"" + this.CSSClassesPrefix + "BottomBarSeparatorTD\"><table border=\"0\" cellpadding=\"0\" cellspacing=\"0\"><tr><td style=\"width:1px;height:1px;\"></td></tr></table></td>");
				}
			}

			if (!_StatusBarAdded)
			{_sb.Append("<td style=\"white-space:nowrap;cursor:default;width:99%;\">&nbsp;</td>");
			}

			_sb.Append("<td style=\"width:1%;\">&nbsp;</td>");
			
			return _sb.ToString();
		}

		/// <summary>
		/// Returns the column that identifies a record: the key field, which has to exist, or the
		/// generated row id column.
		/// </summary>
		internal DataColumn GetColumnWithID()
		{
			DataColumn _IDColumn = null;
			if (KeyFieldName != "")
			{			
				_IDColumn = _DataView.Table.Columns[KeyFieldName];
				if (_IDColumn == null)
				{
					throw new Exception("The primary key column name '" + KeyFieldName + "' is invalid or cannot be found.");
				}
			}
			else
			{
				_IDColumn = _DataView.Table.Columns[SyleToDataGrid.COLUMN_NAME_ROW_ID];
			}
			return _IDColumn;
		}

		/// <summary>
		/// Maps an encoded key back to its RowID by encoding every row's RowID and comparing, a
		/// linear scan over all rows. Throws when nothing matches.
		/// </summary>
		private string GetRowIDDecoded(string RowID)
		{
			string _RowIDrestored = "";
			string _RowIDEncoded = "";
			for (int i = 0; i < Rows.Count; i ++)
			{
				_RowIDEncoded = GetRowIDEncoded(Rows[i].RowID);
				if (_RowIDEncoded == RowID)
				{
					_RowIDrestored = Rows[i].RowID;
					break;
				}
			}
			if (_RowIDrestored == "")
			{
				throw new Exception("The row cannot be found. Possible reason could be, a selected row has been deleted.");
			}
			return _RowIDrestored;
		}

		/// <summary>
		/// The encoded form is Util.GetStringCRC of the id with an empty prefix; an empty id stays
		/// empty. GetRowIDDecoded reverses it by re-encoding and comparing.
		/// </summary>
		internal static string GetRowIDEncoded(string RowID)
		{
			string _RowIDencoded = RowID;
			if (RowID == "")
			{
				return RowID;
			}
			_RowIDencoded = Util.GetStringCRC(RowID, "");
			return _RowIDencoded;
		}

		/// <summary>
		/// Loads the bottom bar layout: from BottomBar.Template (fetched and cleaned) when it is
		/// set and the bar is visible, otherwise from the embedded resource named after the
		/// component. A failure records a message and leaves BottomBarStructureXMLDoc null, so
		/// GetBottomBar returns "".
		/// </summary>
		private void LoadBottomBarStructure()
		{
			string _CustomizedBottomBar = "";

			if (BottomBarStructureXMLDoc == null) 
			{
				BottomBarStructureXMLDoc = new XmlDocument();
				BottomBarStructureXMLDoc.XmlResolver = null;
			}

			if (this.BottomBar.Template != "" && this.BottomBar.Visible)
			{
				try
				{
					bool _TemplateLoaded = true;
					try
					{
						_CustomizedBottomBar = Util.GetTextFileFromURL(this.BottomBar.Template);
					}
					catch (Exception e)
					{
						myMessagesHeap.Add("ER:DG0021", null, this.BottomBar.Template, e.Message);
						_TemplateLoaded = false;
					}

					if (_TemplateLoaded)
					{
						_CustomizedBottomBar = Util.ClearTemplateCode(_CustomizedBottomBar);					
						BottomBarStructureXMLDoc.LoadXml(_CustomizedBottomBar);
					}
				}
				catch (Exception e)
				{
					myMessagesHeap.Add("ER:DG001", null, e.Message, null);
					BottomBarStructureXMLDoc = null;
				}
			}
			else
			{				
				_CustomizedBottomBar = GetResource("SyleTo.WebControls." + this._COMPONENT_NAME + ".Resources.BottomBar.xml");
				try
				{
					this.BottomBarStructureXMLDoc.LoadXml(_CustomizedBottomBar);
				}
				catch (Exception e)
				{
					myMessagesHeap.Add("ER:DG001", null, e.Message, null);
					BottomBarStructureXMLDoc = null;
				}
			}

			try
			{			
				XmlAttribute _xmlTitle = null;
				XmlNode _xmlButton = null;
				// TitleNoFilter, TitleFilterON and TitleFilterOFF on the RowFilter button replace
				// the tooltips that are sent to the client as MsgFltNo, MsgFltON and MsgFltOFF.
				_xmlButton = BottomBarStructureXMLDoc.SelectSingleNode("//BottomBar/Button[@Action='RowFilter']");
				if (_xmlButton != null)
				{
					_xmlTitle = (XmlAttribute) _xmlButton.Attributes.GetNamedItem("TitleNoFilter");
					if (_xmlTitle != null) 
					{BtmFltrNo = _xmlTitle.Value;
					}
					_xmlTitle = (XmlAttribute) _xmlButton.Attributes.GetNamedItem("TitleFilterON");
					if (_xmlTitle != null) 
					{BtmFltrON = _xmlTitle.Value;
					}
					_xmlTitle = (XmlAttribute) _xmlButton.Attributes.GetNamedItem("TitleFilterOFF");
					if (_xmlTitle != null) 
					{BtmFltrOFF = _xmlTitle.Value;
					}
				}
			}
			catch
			{this.BottomBarStructureXMLDoc = null;
			}
		}

		/// <summary>
		/// Reads each hidden state field through LoadViewStateVariable with a default: pn_ "1",
		/// scld_ "0", scrolls "0", cws_ ",". The posted width and height are read only while
		/// SetWidthFromViewState and SetHeightFromViewState are true. Numeric fields go through
		/// int.Parse, so a non-numeric value throws.
		/// </summary>
		private void LoadViewState()
		{
			string _PageNumber = "";
			
			LoadViewStateVariable(out _PageNumber, "pn_", "1");
			this.vs_PageNumber = int.Parse(_PageNumber);
			
			LoadViewStateVariable(out this.vs_SortColumnId, "sci_", "");
			LoadViewStateVariable(out this.vs_SelRowId, "sri_", "");
			LoadViewStateVariable(out this.vs_UpdRowId, "upri_", "");
			LoadViewStateVariable(out this.vs_ColumnWidths, "cws_", ",");
			LoadViewStateVariable(out this.vs_SortingCalled, "scld_", "0");
			
			string _HorScroll = "";
			LoadViewStateVariable(out _HorScroll, "hscr_", "0");
			this.vs_HorScroll = int.Parse(_HorScroll);

			string _VerScroll = "";
			LoadViewStateVariable(out _VerScroll, "vscr_", "0");
			this.vs_VerScroll = int.Parse(_VerScroll);

			if (this.SetWidthFromViewState)
			{
				string _GridWidth = "";
				LoadViewStateVariable(out _GridWidth, "grws_", "0");
				this.vs_GridWidth = int.Parse(_GridWidth);
			}

			if (this.SetHeightFromViewState)
			{
				string _GridHeight = "";
				LoadViewStateVariable(out _GridHeight, "grht_", "0");
				this.vs_GridHeight = int.Parse(_GridHeight);
			}

			LoadViewStateVariable(out this.vs_RowFilter, "fltr_", "");

		}

		/// <summary>
		/// Builds one button cell from a Button element, matching attribute names
		/// case-insensitively. The Action chooses the client call, the starting icon (the disabled
		/// image for paging and filter buttons) and the images registered in BottomBarButtons.
		/// Hover images are registered when no SkinFolder is set or when the file exists in it.
		/// </summary>
		private string ProcessBottomBarButton(XmlNode node)
		{
			string _RetData = "";

			XmlAttribute _NodeAttribute = null;
			string _NodeAttributeName = "";

			string _Action = "";
			string _Title = "";
			string _Parameter = "";
			string _ClientCode = "";
			string _IconFile = "";
			string _IconOverFile = "";
			string _EventType = "";
			string _AdditionalId = "";
			string _Event = "onclick";
			string _Id = "";
			string _Icon = "";
			Guid _Guid;
			
			for (int i = 0; i < node.Attributes.Count; i++)
			{
				_NodeAttribute = node.Attributes[i];
				
				_NodeAttributeName = "Action";
				if (_NodeAttribute.Name.ToLower().Trim() ==  _NodeAttributeName.ToLower())
				{
					_Action = _NodeAttribute.Value.Trim();
				}
				
				_NodeAttributeName = "Title";
				if (_NodeAttribute.Name.ToLower().Trim() ==  _NodeAttributeName.ToLower())
				{
					_Title = _NodeAttribute.Value.Trim();
				}

				_NodeAttributeName = "Parameter";
				if (_NodeAttribute.Name.ToLower().Trim() ==  _NodeAttributeName.ToLower())
				{
					_Parameter = _NodeAttribute.Value.Trim();
				}

				_NodeAttributeName = "ClientCode";
				if (_NodeAttribute.Name.ToLower().Trim() ==  _NodeAttributeName.ToLower())
				{
					_ClientCode = _NodeAttribute.Value.Trim();
				}

				_NodeAttributeName = "Icon";
				if (_NodeAttribute.Name.ToLower().Trim() ==  _NodeAttributeName.ToLower())
				{
					_IconFile = _NodeAttribute.Value.Trim();
				}

				_NodeAttributeName = "IconOver";
				if (_NodeAttribute.Name.ToLower().Trim() ==  _NodeAttributeName.ToLower())
				{
					_IconOverFile = _NodeAttribute.Value.Trim();
				}

				_NodeAttributeName = "EventType";
				if (_NodeAttribute.Name.ToLower().Trim() ==  _NodeAttributeName.ToLower())
				{
					_EventType = _NodeAttribute.Value.Trim();
					_Event = "onclick";
					if (_EventType == "doubleclick")
					{_Event = "ondblclick";
					}
				}
			}
			
			if (BottomBarButtons == null)
			{
				BottomBarButtons = new Hashtable();
			}									
			
			// Built-in actions replace any ClientCode attribute. Only "custom" and unrecognised
			// actions keep it, and an unrecognised action gets no icon.
			if (_Action.ToLower() == "pagefirst")
			{_AdditionalId = "";
				_Id = this._InstanceUniqueIDCRC	+ "_PgF";
				_ClientCode = "dg.nvtp('Fp');";
				_Icon = GetImagePath("ButtonPageFirstDisabled.gif");
				this.BottomBarButtons.Add("PgF", GetImagePath("ButtonPageFirst.gif"));
				this.BottomBarButtons.Add("PgFd", GetImagePath("ButtonPageFirstDisabled.gif"));
				if (SkinFolder == "" ||
					Util.IsFileExists(_SkinFolderComplete + "ButtonPageFirstActive.gif")
					)
				{this.BottomBarButtons.Add("PgFo", GetImagePath("ButtonPageFirstActive.gif"));
				}
			} 
			else if (_Action.ToLower() == "pageprev")
			{_AdditionalId = "";
				_Id = this._InstanceUniqueIDCRC	+ "_PgP";
				_ClientCode = "dg.nvtp('Pp');";
				_Icon = GetImagePath("ButtonPagePreviousDisabled.gif");
				this.BottomBarButtons.Add("PgP", GetImagePath("ButtonPagePrevious.gif"));
				this.BottomBarButtons.Add("PgPd", GetImagePath("ButtonPagePreviousDisabled.gif"));
				if (SkinFolder == "" ||
					Util.IsFileExists(_SkinFolderComplete + "ButtonPagePreviousActive.gif")
					)
				{this.BottomBarButtons.Add("PgPo", GetImagePath("ButtonPagePreviousActive.gif"));
				}
			} 
			else if (_Action.ToLower() == "pagenext")
			{_AdditionalId = "";
				_Id = this._InstanceUniqueIDCRC	+ "_PgN";
				_ClientCode = "dg.nvtp('Np');";
				_Icon = GetImagePath("ButtonPageNextDisabled.gif");
				this.BottomBarButtons.Add("PgN", GetImagePath("ButtonPageNext.gif"));
				this.BottomBarButtons.Add("PgNd", GetImagePath("ButtonPageNextDisabled.gif"));
				if (SkinFolder == "" ||
					Util.IsFileExists(_SkinFolderComplete + "ButtonPageNextActive.gif")
					)
				{this.BottomBarButtons.Add("PgNo", GetImagePath("ButtonPageNextActive.gif"));
				}
			} 
			else if (_Action.ToLower() == "pagelast")
			{_AdditionalId = "";
				_Id = this._InstanceUniqueIDCRC	+ "_PgL";
				_ClientCode = "dg.nvtp('Lp');";
				_Icon = GetImagePath("ButtonPageLastDisabled.gif");
				this.BottomBarButtons.Add("PgL", GetImagePath("ButtonPageLast.gif"));
				this.BottomBarButtons.Add("PgLd", GetImagePath("ButtonPageLastDisabled.gif"));
				if (SkinFolder == "" ||
					Util.IsFileExists(_SkinFolderComplete + "ButtonPageLastActive.gif")
					)
				{this.BottomBarButtons.Add("PgLo", GetImagePath("ButtonPageLastActive.gif"));
				}
			} 
			else if (_Action.ToLower() == "rownew")
			{
				_AdditionalId = "";
				_Id = this._InstanceUniqueIDCRC	+ "_RwN";
				_ClientCode = "dg.OpenFormForInsert();";
				_Icon = GetImagePath("ButtonRowNew.gif");
				this.BottomBarButtons.Add("RwN", GetImagePath("ButtonRowNew.gif"));
				if (SkinFolder == "" ||
					Util.IsFileExists(_SkinFolderComplete + "ButtonRowNewActive.gif")
					)
				{this.BottomBarButtons.Add("RwNo", GetImagePath("ButtonRowNewActive.gif"));
				}
			}
			else if (_Action.ToLower() == "exporttoexcel")
			{_AdditionalId = "";

				// Export and custom button ids are a prefix plus Util.GetCRC16 of a new Guid, so
				// they differ from one render to the next.
				string _IdPrefix = "XLS";
				_Guid = Guid.NewGuid();
				_Id = _IdPrefix + Util.GetCRC16(_Guid.ToString());
				_ClientCode = "dg.GetXLS('" + Util.EncodeValue(_Parameter) + "');";
				
				_Icon = GetImagePath("ButtonGetXLS.gif");
				this.BottomBarButtons.Add(_Id, GetImagePath("ButtonGetXLS.gif"));
				if (SkinFolder == "" ||
					Util.IsFileExists(_SkinFolderComplete + "ButtonGetXLSActive.gif")
					)
				{this.BottomBarButtons.Add(_Id + "o", GetImagePath("ButtonGetXLSActive.gif"));
				}
			}
			else if (_Action.ToLower() == "exporttohtml")
			{_AdditionalId = "";

				string _IdPrefix = "HTML";
				_Guid = Guid.NewGuid();
				_Id = _IdPrefix + Util.GetCRC16(_Guid.ToString());
				_ClientCode = "dg.GetHTML('" + Util.EncodeValue(_Parameter) + "');";
				_Icon = GetImagePath("ButtonGetHTML.gif");
				this.BottomBarButtons.Add(_Id, GetImagePath("ButtonGetHTML.gif"));
				if (SkinFolder == "" ||
					Util.IsFileExists(_SkinFolderComplete + "ButtonGetHTMLActive.gif")
					)
				{this.BottomBarButtons.Add(_Id + "o", GetImagePath("ButtonGetHTMLActive.gif"));
				}
			}
			else if (_Action.ToLower() == "exportcustom")
			{_AdditionalId = "";

				string _IdPrefix = "CUST";
				_Guid = Guid.NewGuid();
				_Id = _IdPrefix + Util.GetCRC16(_Guid.ToString());
				_ClientCode = "dg.GetCUSTOM('" + Util.EncodeValue(_Parameter) + "');";
				_Icon = _SkinFolderComplete  + _IconFile;
				this.BottomBarButtons.Add(_Id, _SkinFolderComplete +  _IconFile);
				if (SkinFolder != "" &&
					Util.IsFileExists(_SkinFolderComplete + _IconOverFile)
					)
				{this.BottomBarButtons.Add(_Id + "o", _SkinFolderComplete + _IconOverFile);
				}
			}
			else if (_Action.ToLower() == "rowfilter")
			{_AdditionalId = this._InstanceUniqueIDCRC	+ "_RwFltrTD";
				
				_Id = this._InstanceUniqueIDCRC	+ "_RwFltr";
				_ClientCode = "dg.ActDctFlt();";
				_Icon = GetImagePath("ButtonRowFilterDisabled.gif");
				this.BottomBarButtons.Add("RwFltOn", GetImagePath("ButtonRowFilterOn.gif"));
				this.BottomBarButtons.Add("RwFltOf", GetImagePath("ButtonRowFilterOff.gif"));
				this.BottomBarButtons.Add("RwFltDs", GetImagePath("ButtonRowFilterDisabled.gif"));
				if (SkinFolder == "" ||
					Util.IsFileExists(_SkinFolderComplete + "ButtonRowFilterOnActive.gif")
					)
				{this.BottomBarButtons.Add("RwFltOno", GetImagePath("ButtonRowFilterOnActive.gif"));
				}
				if (SkinFolder == "" ||
					Util.IsFileExists(_SkinFolderComplete + "ButtonRowFilterOffActive.gif")
					)
				{this.BottomBarButtons.Add("RwFltOfo", GetImagePath("ButtonRowFilterOffActive.gif"));
				}
			}
			else if (_Action.ToLower() == "custom")
			{_AdditionalId = "";
				
				string _IdPrefix = "CB";
				_Guid = Guid.NewGuid();
				_Id = _IdPrefix + Util.GetCRC16(_Guid.ToString());
				_Icon = _SkinFolderComplete + _IconFile;
				this.BottomBarButtons.Add(_Id, _SkinFolderComplete + _IconFile);
				if (SkinFolder != "" &&
					Util.IsFileExists(_SkinFolderComplete + _IconOverFile)
					)
				{
					this.BottomBarButtons.Add(_Id + "o", _SkinFolderComplete + _IconOverFile);
				}
			}

			// EventType "doubleclick" binds the client code to ondblclick; any other value uses
			// onclick. Every icon is sized with BarImagesWidth and BarImagesHeight.
			_RetData = ("<td");
			if (_AdditionalId != "")
			{
				_RetData = _RetData + " id=\"" + _AdditionalId + "\"";
			}
			_RetData = _RetData +
				" class=\"" + this.CSSClassesPrefix + "BottomBarButtonTD\"" +
				" style=\"width:1%;\"" +  
				" " + _Event + "=\"" + _ClientCode + "\"" +
				" title=\"" + _Title + "\">";

			_RetData = _RetData +
				"<img id=\"" + _Id + "\"" +
				" src=\"" + _Icon + "\"" +
				" onmouseover=\"dg.MvPgBt(this);\"" +
				" onmouseout=\"dg.OuPgBt(this);\"" +
				" style=\"display:block;\"" +
				" width=\"" + this.BarImagesWidth.ToString() + "\"" +
				" height=\"" + this.BarImagesHeight.ToString() + "\"" +
				" alt=\"" + _Title + "\"" +
				"/>";
			
			_RetData = _RetData + "</td>";

			return _RetData;
		}

		/// <summary>
		/// Prepares rows and columns before output or events use them. SortRows orders Rows and
		/// returns the sort column, ApplyRowFilter sets _VisibleByFilter,
		/// SetFinalColumnOrderIndexes fixes the column order and CalcPageCount the page count.
		/// Sorting has to come first because it clears the view's RowFilter. A filter failure
		/// records ER:CM018 and skips the last two steps.
		/// </summary>
		private void ProcessData()
		{
			try
			{
				this.SortedColumn = this.SortRows();

				try
				{                                
					this.ApplyRowFilter();
				}
				catch (Exception e)
				{
					myMessagesHeap.Add("ER:CM018", null, e.Message, null);
                    return;
				}

				this.SetFinalColumnOrderIndexes();

				CalcPageCount();
			}
			catch (Exception e)
			{
				myMessagesHeap.Add("ER:DG101", e.Message);
			}
		}

		/// <summary>
		/// With a SkinFolder, the bar and sort image sizes are measured from its files. A missing
		/// file records two messages naming the folder and the image.
		/// </summary>
		private void ProcessImages()
		{
			if (SkinFolder != "")
			{
				string _ImageName = "";
				try
				{
					_ImageName = "ButtonPageFirst.gif";
					Util.GetImageSize(_SkinFolderComplete + _ImageName, out this.BarImagesWidth, out this.BarImagesHeight);
					_ImageName = "SortArrowAsc.gif";
					Util.GetImageSize(_SkinFolderComplete + _ImageName, out this.SortImagesWidth, out this.SortImagesHeight);
				} 
				catch (Exception er)
				{
					myMessagesHeap.Add("ER:CM0121", null, "SkinFolder", null);
					myMessagesHeap.Add("ER:CM0082", null, SkinFolder + _ImageName, er.Message);
				}	
			}
		}

		/// <summary>
		/// Resets the column widths information stored between postbacks.
		/// </summary>
		public void ResetColumnWidths()
		{
			// "," is the value that makes PrepareOutputCode compute default widths again.
			vs_ColumnWidths = ",";
		}

		/// <summary>
		/// Sets the DataGrid control, and the client code, into the beginning page.
		/// </summary>
		public void ResetPageNumber()
		{
			vs_PageNumber = 1;
		}

		/// <summary>
		/// Resets the real scroll bar of the grid horizontally and then vertically.
		/// This command forces the real scroll bar to be zeroed at once.
		/// </summary>
		public void ResetScrollbars()
		{
			vs_HorScroll = 0;
			vs_VerScroll = 0;
		}
		
		/// <summary>
		/// Unselects the currently selected row.
		/// </summary>
		public void ResetSelectedRow()
		{
			// The stored id is cleared first, so GetSelectedRow can then return only a row flagged
			// Selected, and that flag is cleared too.
			vs_SelRowId = "";
			GridRow _SelectedRow = null;
			_SelectedRow = GetSelectedRow();
			if (_SelectedRow != null)
			{_SelectedRow.Selected = false;
			}
		}

		/// <summary>
		/// Resets the sorted column in the DataGrid control (if the grid has been sorted).
		/// </summary>
		public void ResetSortedColumn()
		{
			// Clears the sort state and every column's Sorted, so SortRows restores the default
			// order.
			vs_SortColumnId = "";
			for (int i = 0; i < Columns.Count; i ++)
			{
				Columns[i].Sorted = GridColumn.SortedValues.Unsorted;
			}
		}

		/// <summary>
		/// Sets the final column's order index.
		/// </summary>
		internal void SetFinalColumnOrderIndexes()
		{
			//
			//	Any fixed column gets OrderIndexFinal = OrderIndexFinal - 2200
			//
			for (int i = 0; i < Columns.Count; i++)
			{
				if (Columns[i].Fixed)
				{
					Columns[i].OrderIndexFinal = Columns[i].OrderIndexFinal - 2200;
				}
			}

			// A selection sort. Each pass takes the smallest remaining order index, records its
			// column index and marks it used with 100000. Example: order indexes [2, 0, 1] give
			// FinalOrderIndexes [1, 2, 0]. A fixed column with order 3 becomes -2197 and comes
			// first; ties keep declaration order.
			int[] _FinalColumnOrderIndexes = new int[Columns.Count];
			for (int i = 0; i < Columns.Count; i ++)
			{
				_FinalColumnOrderIndexes[i] = Columns[i].OrderIndexFinal;
			}

			//
			//	Column indexes sorted by their order indexes
			//
			FinalOrderIndexes = new int[Columns.Count];
			for (int i = 0; i < _FinalColumnOrderIndexes.Length; i ++)
			{
				int _IndexOfMin = GetIndexOfMin(ref _FinalColumnOrderIndexes);
				_FinalColumnOrderIndexes[_IndexOfMin] = 100000; 
				FinalOrderIndexes[i] = _IndexOfMin;	
			}
		}

		/// <summary>
		/// DataRowCollection.Add copies the array's values, so the same array can supply all three
		/// rows.
		/// </summary>
		private void SetDefaultDataSource()
		{
			DataTable _DataTable = new DataTable("TableDefault");
			_DataTable.Columns.Add(new DataColumn("Column0"));
			_DataTable.Columns.Add(new DataColumn("Column1"));
			_DataTable.Columns.Add(new DataColumn("Column2"));
			object[] _ArrayRow = new object[3];
			_ArrayRow[0] = "abc";
			_ArrayRow[1] = "abc";
			_ArrayRow[2] = "abc";
			_DataTable.Rows.Add(_ArrayRow);
			_DataTable.Rows.Add(_ArrayRow);
			_DataTable.Rows.Add(_ArrayRow);
			DataSource = _DataTable;
		}

		/// <summary>
		/// Sets the current page. This command overloads the POSTBACK current page value. Even if Page property was called during POSTBACK, the value
		/// of the embedded variable will be overriden. If the page number exceeds the page amount then the page number will be set by the maximal page
		/// available.
		/// </summary>
		/// <param name="PageNumber">A page number required.</param>
		public void SetPage(int PageNumber)
		{				
			// Clamps to at least 1. Above 1 it recomputes the page count and clamps to it, unless
			// there are no pages. Example: 7 with 3 pages gives 3; 0 gives 1.
			vs_PageNumber = PageNumber;

			if (vs_PageNumber < 1) 
			{
				vs_PageNumber = 1;
			}

			if (vs_PageNumber > 1) 
			{
				CalcPageCount();
				if (this.PageCount > 0)
				{
					if (vs_PageNumber > this.PageCount) 
					{
						vs_PageNumber = this.PageCount;
					}
				}
			}
		}
		
		/// <summary>
		/// Sorts the rows of a DataGrid. If there are several columns to sort, sorts the rows by the first found column. If no column to sort
		/// has been found the data will be seted into an initial state.
		/// </summary>
		public GridColumn SortRows()
		{
			// Resolves the sort column from sci_ state (a leading "-" means descending) or, when
			// the state is empty, from the first column marked Sorted, and sorts the DataView with
			// "Name ASC" or "Name DESC". The grid rows are not re-read: each row's RowIndex is set
			// to its record's position in the view, and Rows is sorted with RowComparer.
			GridColumn _SortedColumn = null;

			string _SortedColumnName = "";
			string _DataTableSortMethod = "";

			try
			{
				if (vs_SortColumnId != "")
				{
					if (vs_SortColumnId.IndexOf("-") < 0)
					{
						// Only the prefix of this instance is stripped. An id carrying another
						// prefix does not resolve to a column, which leaves the sort empty.
						_SortedColumnName = GetColumnNameByCRC(vs_SortColumnId.Replace(this._InstanceUniqueIDCRC + "_", ""));
						_DataTableSortMethod = _SortedColumnName + " ASC";
					}
					if (vs_SortColumnId.IndexOf("-") == 0)
					{
						_SortedColumnName = GetColumnNameByCRC(vs_SortColumnId.Replace("-" + this._InstanceUniqueIDCRC + "_", ""));
						_DataTableSortMethod = _SortedColumnName + " DESC";
					}
					if (_SortedColumnName != "")
					{						
						_SortedColumn = Columns[_SortedColumnName];						
					}

				}

				if (vs_SortColumnId == "")
				{				
					_SortedColumn = GetSortedColumn();
					if (_SortedColumn != null)
					{
						if (_SortedColumn.Sorted == GridColumn.SortedValues.Ascending)
						{
							_DataTableSortMethod = _SortedColumn.ColumnName + " ASC";
						}
						if (_SortedColumn.Sorted == GridColumn.SortedValues.Descending)
						{
							_DataTableSortMethod = _SortedColumn.ColumnName + " DESC";
						}
					}
				}

				if (_SortedColumn == null)
				{
					_DataTableSortMethod = "";
				}

				// The filter is cleared so that every record gets a position; ApplyRowFilter sets
				// it again later. With an empty Sort, ApplyDefaultSort orders by the primary key
				// when the table has one, as in a keyed grid.
				_DataView.RowFilter = "";
				_DataView.ApplyDefaultSort = true;
				_DataView.Sort = _DataTableSortMethod;

				// get the position of each row in the sorted view
				System.Collections.Generic.Dictionary<string, int> _RowIndexes = new System.Collections.Generic.Dictionary<string, int>();
				DataColumn _IDColumn = GetColumnWithID();
				int i = 0;
				string _RowID = "";
				// _RowIndexes.Add throws on a duplicate id, and the lookup throws when a grid row
				// has no record. Both end as "Unable to sort the rows".
				for (i = 0; i < _DataView.Count; i++)
				{
					_RowID = _DataView[i].Row[_IDColumn.ColumnName].ToString().Trim();
					_RowIndexes.Add(_RowID, i);
				}

				// refresh row indexes
				GridRow _Row = null;
				for (i = 0; i < this._Rows.Count; i++)
				{
					_Row = this._Rows[i];
					_Row.RowIndex = _RowIndexes[_Row.RowID];
				}
				
				// help the GC module
				_RowIndexes = null; 

				// sort all rows
				RowComparer _RowComparer = new RowComparer();
				this._Rows.Sort(_RowComparer);

				return _SortedColumn;
			}
			catch (Exception e)
			{
				throw new Exception("Unable to sort the rows. " + e.Message);
			}
		}

		#endregion
	}
}
