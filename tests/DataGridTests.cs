using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Xunit;

namespace SyleTo.WebControls.Tests
{
	/// <summary>
	/// A grid over five people (RowIDs 0-4 in table order) or over DataGrid/people.db through a
	/// SqlDataSource (src=sql). Options: hide (a column), sum, size (PageSize), order (a sort given
	/// to the bound DataView), filter (RowFilter on the first GET), markup (RowFilter on every request,
	/// as the markup sets it), keep (one table kept across requests), mark (markup in the first row's Name),
	/// tpl (City through DataGrid/Bold.htm, template before format; City of the first row is
	/// captured after rendering). Every event is captured.
	/// </summary>
	public class DataGridPage : TestPage
	{
		/// <summary>
		/// Static, so with keep=1 one table outlives every request in the application domain,
		/// across tests as well.
		/// </summary>
		private static DataTable kept;
		private SyleToDataGrid dg;

		protected override void Build(HtmlForm form)
		{
			dg = new SyleToDataGrid();
			dg.ID = "dg";
			dg.EditForm.Path = "~/DataGrid/EditForm.ascx";
			// Set in Build on every request, unlike "filter", which OnLoad applies on the first
			// GET only.
			if (Query("markup") != "") dg.RowFilter = Query("markup");
			if (Query("bar") != "")
			{
				dg.BottomBar.Template = "~/DataGrid/FullBar.xml";
				dg.ContextMenuRow.Template = "<ContextMenu><item id=\"e\" title=\"Edit\" onclick=\"\"/><separator id=\"s\"/></ContextMenu>";
			}
			if (Query("src") == "sql")
			{
				SqlDataSource ds = new SqlDataSource();
				ds.ID = "people";
				ds.ProviderName = "Mono.Data.Sqlite";
				ds.ConnectionString = "Data Source=" + Server.MapPath("~/DataGrid/people.db") + ";Version=3";
				ds.SelectCommand = "SELECT Name, City, Amount FROM People ORDER BY Amount";
				if (Query("mode") == "reader") ds.DataSourceMode = SqlDataSourceMode.DataReader;
				form.Controls.Add(ds);
				dg.DataSourceID = "people";
			}
			dg.OnRowClick += delegate(object s, DataGridEventArgs e)
			{
				Capture("click", Name(e.GridRow) + "|" + e.GridRowKeyValue + "|" + e.Parameter);
				e.GridRow.CssClass = "clicked";
			};
			dg.SortCommand += delegate(object s, DataGridEventArgs e)
			{
				Capture("sort", e.GridColumn.ColumnName + " " + e.GridColumn.Sorted);
				e.Parameter = "sorted";
			};
			dg.InsertCommand += delegate(object s, DataGridEventArgs e) { Capture("insert", Fields(e.EditFormFields)); };
			dg.UpdateCommand += delegate(object s, DataGridEventArgs e) { Capture("update", Name(e.GridRow) + "|" + e.GridRowKeyValue + "|" + Fields(e.EditFormFields)); };
			dg.DeleteCommand += delegate(object s, DataGridEventArgs e) { Capture("delete", Name(e.GridRow) + "|" + e.GridRowKeyValue); };
			dg.CellValueChanged += delegate(object s, DataGridEventArgs e) { Capture("cell", Name(e.GridRow) + "|" + e.GridColumn.ColumnName + "|" + e.CellValue); };
			dg.CallTheServer += delegate(object s, DataGridEventArgs e)
			{
				Capture("call", Name(e.GridRow) + "|" + e.Parameter);
				e.Parameter = "back;" + e.Parameter;
			};
			form.Controls.Add(dg);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Query("src") != "sql")
			{
				DataTable t = new DataTable();
				t.Columns.Add("Name");
				t.Columns.Add("City");
				t.Columns.Add("Amount", typeof(int));
				t.Rows.Add("Anna", "Berlin", 10);
				t.Rows.Add("Kim", "Paris", 20);
				t.Rows.Add("Max", "Berlin", 30);
				t.Rows.Add("Zoe", "Rome", 40);
				t.Rows.Add("Lee", "Berlin", 50);
				// Markup in a value lets a test check that the grid shows it as text.
				if (Query("mark") != "") t.Rows[0]["Name"] = "<i>Anna</i>";
				// An empty order leaves the view unsorted, but the view is bound only when an
				// order is given.
				t.DefaultView.Sort = Query("order");
				// The first table built is kept; on later keep=1 requests the new table, with its
				// mark and sort, is dropped.
				if (Query("keep") == "1") t = kept = kept ?? t;
				// A sorted view makes list positions differ from the RowIDs 0-4, which is what the
				// edit and delete tests rely on.
				dg.DataSource = Query("order") == "" ? (object)t : t.DefaultView;
			}
			dg.DataBind();
			// Defaults to 20 rows a page; a non-numeric size throws.
			dg.PageSize = int.Parse(Query("size", "20"));
			if (Query("bar") != "") dg.Columns["Name"].Fixed = true;
			if (Query("tpl") != "")
			{
				dg.Columns["City"].Template = "~/DataGrid/Bold.htm";
				dg.Columns["City"].FormatOrder = GridColumn.FormatOrderValues.Template_FormatString;
			}
			if (Query("hide") != "") dg.Columns[Query("hide")].Visible = false;
			if (Query("sum") != "")
			{
				dg.Columns["Name"].Summary = "Total";
				// Over the five rows 10+20+30+40+50 gives "Sum 150".
				dg.Columns["Amount"].Summary = "Sum " + dg.Columns["Amount"].Sum();
			}
			// Postbacks get the filter only through the grid's own fltr_ state field.
			if (Query("filter") != "" && !IsPostBack) dg.RowFilter = Query("filter");
		}

		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			base.Render(writer);
			// Read after rendering, to show that a template changes what is shown and not the
			// stored value.
			if (Query("tpl") != "") Capture("city0", dg.Rows[0].Cells["City"].Value.ToString());
		}

		private static string Name(GridRow row)
		{
			// Events raised without a row are captured as "-".
			return row == null ? "-" : row.Cells["Name"].Value.ToString();
		}

		private static string Fields(Hashtable fields)
		{
			if (fields == null) return "null";
			List<string> list = new List<string>();
			foreach (DictionaryEntry f in fields) list.Add(f.Key + "=" + f.Value);
			// Ordinal order makes the capture independent of Hashtable order, e.g.
			// "City=Oslo,Name=Ann,lbl=".
			list.Sort(StringComparer.Ordinal);
			return string.Join(",", list.ToArray());
		}
	}

	public class DataGridTests
	{
		/// <summary>
		/// Every client id and state field of the grid "dg" carries this prefix.
		/// </summary>
		private static readonly string C = Util.GetStringCRC("dg", "dg");

		/// <summary>The name of a grid state field, e.g. F("pn_").</summary>
		private static string F(string prefix)
		{
			// F("pn_") gives "pn_" + C + "_vs".
			return prefix + C + "_vs";
		}

		/// <summary>A callback argument: AJX_CMD=cmd and the pairs given, state fields named by F.</summary>
		private static string Arg(string cmd, params string[] pairs)
		{
			string arg = "AJX_CMD=" + cmd;
			// Pairs come as name, value; only values are escaped, and an odd count throws on the
			// missing value.
			for (int i = 0; i < pairs.Length; i += 2) arg += "&" + pairs[i] + "=" + Uri.EscapeDataString(pairs[i + 1]);
			return arg;
		}

		private static Dictionary<string, string> Fields(params string[] pairs)
		{
			Dictionary<string, string> d = new Dictionary<string, string>();
			// A repeated name keeps its last value.
			for (int i = 0; i < pairs.Length; i += 2) d[pairs[i]] = pairs[i + 1];
			return d;
		}

		private static string SortedByNameDesc
		{
			// The leading "-" is read as descending: GetPage's sort event reports "Name
			// Descending".
			get { return "-" + C + "_" + Util.GetStringCRC("Name", "cl"); }
		}

		private static List<string> Cells(string html, string tableId)
		{
			List<string> cells = new List<string>();
			// Without Singleline, "." stops at line breaks, so the table must render on one line;
			// no match yields no cells.
			string table = Regex.Match(html, "<table id=\"" + C + "_" + tableId + "\".*?</table>").Value;
			// Only cells whose content sits in a div are counted.
			foreach (Match m in Regex.Matches(table, "<td[^>]*><div[^>]*>(.*?)</div></td>")) cells.Add(m.Groups[1].Value);
			return cells;
		}

		[Fact]
		public void BoundTableRendersHeaderPageDataSummaryAndBottomBar()
		{
			Response r = Site.Get("DataGridPage.aspx", "sum=1&hide=City&size=2");
			string html = r["out:dg"], script = r["script:dg"];
			Assert.Equal(new[] { "Name", "Amount", "&nbsp;" }, Cells(html, "HdTb"));
			// the hidden City column has no summary cell either: each summary stands under its header
			Assert.Equal(new[] { "Total", "Sum 150" }, Cells(html, "RwSumTb"));
			// 5 rows at 2 a page make 3 pages at indices 1-3, so the array holds 4.
			Assert.Contains("this.Pg=new Array(4);this.Pg[1]='<tr id=\"" + C + "_rw0\">{{Anna}{10}}<tr id=\"" + C + "_rw1\">{{Kim}{20}}';", script);
			foreach (string id in new[] { "_BtmBr", "_PgF", "_PgP", "_PgrPgsTd", "_PgN", "_PgL", "_PgrStBrTd", "_PgrItsTd" })
				Assert.Contains("id=\"" + C + id + "\"", html);
			Assert.Contains("this.ppgps='Page <b>$PageNumber$</b> of <b>$PagesInTotal$</b>.';", script);
			// a value's markup is shown as text; a template's markup stays and leaves the value as it was
			r = Site.Get("DataGridPage.aspx", "mark=1&tpl=1");
			Assert.Contains("{{&lt;i&gt;Anna&lt;/i&gt;}{<b>Berlin</b>}{10}}", r["script:dg"]);
			Assert.Equal("Berlin", r["city0"]);
		}

		[Fact]
		public void EveryButtonImageIsServedAndEveryClassStyled()
		{
			Response r = Site.Get("DataGridPage.aspx", "bar=full&sum=1");
			string html = r["out:dg"];
			string ccp = Regex.Match(r["script:dg"], "this.ccp='(.*?)'").Groups[1].Value;
			// every class the markup names has its prefixed rule in Style.CSS (CRLF lines get the prefix)
			MatchCollection classes = Regex.Matches(html, "class=\"" + ccp + "(\\w+)\"");
			foreach (Match m in classes) Assert.Contains("\r\n." + ccp + m.Groups[1].Value + " {", html);
			// 19 distinct prefixed class attributes, summary and bottom bar included.
			Assert.Equal(19, new HashSet<string>(classes.Cast<Match>().Select(m => m.Value)).Count);
			MatchCollection urls = Regex.Matches(r["script:dg"], "src='/(WebResource.axd)\\?([^']*FileName=([^']*))'");
			List<string> names = new List<string>();
			foreach (Match m in urls)
			{
				names.Add(m.Groups[3].Value);
				// Each image is fetched back through WebResource.axd and must be a GIF.
				Assert.StartsWith("GIF89a", Site.Get(m.Groups[1].Value, m.Groups[2].Value).Body);
			}
			Assert.Equal(25, new HashSet<string>(names).Count);
			Assert.Contains("dg.GetXLS('a%FA0b');", html);
		}

		[Fact]
		public void DataSourceIdBindsSqlDataSourceInBothModes()
		{
			string file = Path.Combine(Site.Dir, "DataGrid", "people.db");
			DbProviderFactory factory = DbProviderFactories.GetFactory("Mono.Data.Sqlite");
			using (DbConnection c = factory.CreateConnection())
			{
				c.ConnectionString = "Data Source=" + file + ";Version=3";
				c.Open();
				DbCommand create = c.CreateCommand();
				// Emptied on each run so the grid sees exactly the two rows inserted below.
				create.CommandText = "CREATE TABLE IF NOT EXISTS People (Name TEXT, City TEXT, Amount INTEGER); DELETE FROM People";
				create.ExecuteNonQuery();
				foreach (object[] row in new[] { new object[] { "Ole", "Oslo", 7 }, new object[] { "Ida", "Bonn", 3 } })
				{
					DbCommand insert = c.CreateCommand();
					insert.CommandText = "INSERT INTO People (Name, City, Amount) VALUES (@n, @c, @a)";
					string[] names = { "@n", "@c", "@a" };
					for (int i = 0; i < 3; i++)
					{
						DbParameter p = insert.CreateParameter();
						p.ParameterName = names[i];
						p.Value = row[i];
						insert.Parameters.Add(p);
					}
					insert.ExecuteNonQuery();
				}
			}
			// An empty mode keeps the data source's default mode; "reader" switches to DataReader.
			// ORDER BY Amount puts Ida (3) before Ole (7).
			foreach (string mode in new[] { "", "reader" })
			{
				string script = Site.Get("DataGridPage.aspx", "src=sql&mode=" + mode)["script:dg"];
				Assert.Contains("this.Pg[1]='<tr id=\"" + C + "_rw0\">{{Ida}{Bonn}{3}}<tr id=\"" + C + "_rw1\">{{Ole}{Oslo}{7}}';", script);
			}
		}

		[Fact]
		public void GetPageSortsFiltersAndPages()
		{
			Response r = Site.Callback("DataGridPage.aspx", "size=2", "dg", Arg("GetPage", F("pn_"), "2", F("sci_"), SortedByNameDesc,
				F("scld_"), "2", F("fltr_"), "City='Berlin'", F("sri_"), ""));
			Assert.Equal("Name Descending", r["sort"]);
			// Berlin by name, descending: Max, Lee, then Anna alone on page 2
			Assert.EndsWith("<tr id=\"" + C + "_rw0\">{{Anna}{Berlin}{10}}%W6%98*132,3,sorted", r.Body);
		}

		[Fact]
		public void RowClickPostbackAfterSortNamesTheClickedRow()
		{
			// the client shows rows by RowID: after the sort, row 2 (Max) is the second row shown
			Response r = Site.PostBack("DataGridPage.aspx", "", "dg", "RwCl4sg23bvvcaof_2_p", Fields(F("sci_"), SortedByNameDesc, F("sri_"), "2"));
			// Captured as name, RowID and parameter; the argument ends in RowID 2 and parameter
			// "p".
			Assert.Equal("Max|2|p", r["click"]);
			Assert.Equal("2", r.HiddenFields()[F("sri_")]);
			Assert.Contains("this.rc_2='clicked';", r["script:dg"]);
			Assert.Contains("this.Pg[1]='<tr id=\"" + C + "_rw3\">{{Zoe}", r["script:dg"]);
		}

		[Fact]
		public void EditFormRendersTheAscxAndInsertAndUpdateCarryItsFields()
		{
			// a DataView bound already sorted: list positions differ from the RowIDs the client sends
			Response form = Site.Callback("DataGridPage.aspx", "order=Name%20DESC", "dg", Arg("GetEdFrm", "RID", "2"));
			Assert.EndsWith("WW6D98*172", form.Body);
			string name = Regex.Match(form.Body, "<input[^>]*value=\"Max\"[^>]*id=\"([^\"]*)\"").Groups[1].Value;
			string city = Regex.Match(form.Body, "<input[^>]*value=\"Berlin\"[^>]*id=\"([^\"]*)\"").Groups[1].Value;
			// Input ids end in the field name; the callbacks below post them prefixed with "x".
			Assert.EndsWith("_Name", name);

			Response ins = Site.Callback("DataGridPage.aspx", "order=Name%20DESC", "dg", Arg("InsRow", "x" + name, "Ann", "x" + city, "Oslo"));
			// "lbl" is a further field of the form, posted empty.
			Assert.Equal("City=Oslo,Name=Ann,lbl=", ins["insert"]);
			Assert.EndsWith("*FG%TT*195,", ins.Body);

			Response upd = Site.Callback("DataGridPage.aspx", "order=Name%20DESC", "dg", Arg("UpdRow", F("upri_"), "2", "x" + name, "Maxi", "x" + city, "Bonn"));
			Assert.Equal("Max|2|City=Bonn,Name=Maxi,lbl=", upd["update"]);
			Assert.EndsWith("#R9DWQ%S82,", upd.Body);
		}

		[Fact]
		public void DeleteByCallbackAndPostbackRaisesDeleteCommand()
		{
			// upri_ names RowID 2, which is Max even though the view is sorted by Name descending.
			Response cb = Site.Callback("DataGridPage.aspx", "order=Name%20DESC", "dg", Arg("DelRow", F("upri_"), "2"));
			Assert.Equal("Max|2", cb["delete"]);
			Assert.EndsWith("TY9%SM$#D2,", cb.Body);
			Response pb = Site.PostBack("DataGridPage.aspx", "", "dg", "RwDl23mnndytbxs5ye_2", Fields(F("sci_"), SortedByNameDesc));
			Assert.Equal("Max|2", pb["delete"]);
		}

		[Fact]
		public void UpdCellRaisesCellValueChanged()
		{
			// Encoded so that ";" and quotes reach the handler unchanged.
			Response r = Site.Callback("DataGridPage.aspx", "order=Name%20DESC", "dg", Arg("UpdCell", "RID", "2", "ClmNm", "City", "ClVl", Util.EncodeValue("Oslo; 'x'")));
			Assert.Equal("Max|City|Oslo; 'x'", r["cell"]);
			Assert.EndsWith("O4*ER10ZA", r.Body);
		}

		[Fact]
		public void CallSrvRaisesCallTheServerAndReturnsItsParameter()
		{
			Response r = Site.Callback("DataGridPage.aspx", "order=Name%20DESC", "dg", Arg("CallSrv", "RID", "2", "Prm", Util.EncodeValue("a=1")));
			Assert.Equal("Max|a=1", r["call"]);
			Assert.EndsWith("#$AXM591*back%FA0a%FG01", r.Body);
		}

		[Fact]
		public void ExportReturnsXlsAndHtmlFiles()
		{
			// UTF-16LE: every ASCII character is followed by a zero byte
			string xls = Site.Get("DataGridPage.aspx", "G88F2414E152CE04F=GetXLS&CID=" + C + "&Prm=").Body;
			Assert.Contains("N\0a\0m\0e\0\t\0", xls);
			// Zero bytes removed: a tab-separated header, then quoted values.
			Assert.Contains("Name\tCity\tAmount\n\"Anna\"\t\"Berlin\"\t\"10\"\n\"Kim\"", xls.Replace("\0", ""));
			Assert.DoesNotContain("id=\"form1\"", xls);
			string html = Site.PostBack("DataGridPage.aspx", "", "dg", "HTMxcrdw2870nmfgr_x").Body.Replace("\0", "");
			Assert.Contains("<tr id=\"row_2\"><td>Max</td><td>Berlin</td><td>30</td></tr>", html);
			Assert.DoesNotContain("id=\"form1\"", html);
		}

		[Fact]
		public void FilteredPostbackRendersAndKeepsTheFilter()
		{
			// the page sets RowFilter on the first GET only; the postback carries it in fltr_
			Response r = Site.PostBack("DataGridPage.aspx", "filter=City%3D'Berlin'", "dg", "RwCl4sg23bvvcaof_2");
			Assert.Equal("Max|2|", r["click"]);
			Assert.Equal("City='Berlin'", r.HiddenFields()[F("fltr_")]);
			// RowIDs 0, 2 and 4 are the Berlin rows Anna, Max and Lee.
			Assert.Matches("this.Pg\\[1\\]='<tr id=\"" + C + "_rw0\">[^']*_rw2\">[^']*_rw4\">[^']*';", r["script:dg"]);
			Assert.DoesNotContain("Kim", r["script:dg"]);
		}

		[Fact]
		public void PageNumberPastTheLastPageShowsTheLastPage()
		{
			// 5 rows at 2 a page give 3 pages, so page 9 is clamped to 3.
			Response r = Site.PostBack("DataGridPage.aspx", "size=2", "dg", "PgNm6vbvwoghers6df_9", Fields(F("pn_"), "9"));
			Assert.Equal("3", r.HiddenFields()[F("pn_")]);
			Assert.Contains("this.Pg[3]='<tr id=\"" + C + "_rw4\">{{Lee}", r["script:dg"]);
		}

		[Fact]
		public void FilterTurnedOffStaysOffOnTheNextPostBack()
		{
			Assert.Equal("City='Berlin'", Site.Get("DataGridPage.aspx", "markup=City%3D'Berlin'").HiddenFields()[F("fltr_")]);
			// A "-" before the filter turns it off, although the markup sets RowFilter again on
			// every request.
			Response r = Site.PostBack("DataGridPage.aspx", "markup=City%3D'Berlin'", "dg", "PgNm6vbvwoghers6df_1", Fields(F("fltr_"), "-City='Berlin'"));
			Assert.Equal("-City='Berlin'", r.HiddenFields()[F("fltr_")]);
			Assert.Contains("Kim", r["script:dg"]);
		}

		[Fact]
		public void FilterIsNotLeftOnAKeptTable()
		{
			// This request filters the kept table; the next must still list every row.
			Site.Get("DataGridPage.aspx", "keep=1&filter=City%3D'Berlin'");
			Assert.Contains("Kim", Site.Get("DataGridPage.aspx", "keep=1")["script:dg"]);
		}
	}
}
