/*
 * Runs a grid of twelve names in a scripted browser, in CallBack mode or with mode=pb in PostBack
 * mode, and checks what the script logged. The page script polls every 50 ms and runs a step only
 * once its condition holds. Each log entry goes both to div "log" and to the hidden field "plog";
 * the page writes plog back from the posted form, so the log survives postbacks. In callback mode
 * the server events answer through e.Parameter, and ClientSideAfterCallBack appends
 * "command=parameter;" to div "res". In postback mode the events write into label "ev", which the
 * script reads at load.
 */
using System.Data;
using System.Text.RegularExpressions;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Xunit;

namespace SyleTo.WebControls.Tests
{
    /// <summary>
    /// A grid of 12 names (page size 5) in CallBack mode, or PostBack mode with mode=pb. The server
    /// events answer with a Parameter (callbacks) or write themselves into span "ev" (postbacks);
    /// "plog" carries the script's log across postbacks.
    /// </summary>
    public class DataGridClientPage : TestPage
    {
        /// <summary>
        /// Twelve names at page size 5 give three pages of 5, 5 and 2 rows, hence "Page 1 of 3."
        /// </summary>
        private static readonly string[] Names = { "Kim", "Ann", "Max", "Zoe", "Bob", "Eve", "Tom", "Lea", "Sam", "Ida", "Ben", "Joe" };
        private Label _ev = new Label();

        protected override void Build(HtmlForm form)
        {
            DataTable t = new DataTable();
            t.Columns.Add("Name");
            t.Columns.Add("City");
            // Each request builds this table again, and the handlers below only set Parameter or
            // ev, so an insert or delete never changes the rows later shown.
            for (int i = 0; i < Names.Length; i++) t.Rows.Add(Names[i], "C" + i);
            SyleToDataGrid g = new SyleToDataGrid();
            g.ID = "grid";
            g.PageSize = 5;
            g.DataSource = t;
            g.EditForm.Path = "~/DataGridClient/EditForm.ascx";
            // For example, an insert appends "InsRow=ins Neo Rome;"; the script's cbs() counts how
            // often a command appears here.
            g.ClientSideAfterCallBack = "document.getElementById('res').innerHTML+=this.CbCmd+'='+this.CbPrm+';';";
            g.ClientSideOnRowDblClick = "log('dbl '+this.cells[0].textContent);";
            g.AutoResize = SyleToDataGrid.AutoResizeValues.WidthAndHeight;
            if (Query("mode") == "pb")
            {
                g.Mode = SyleToDataGrid.ModeValues.PostBack;
                g.AutoPostBackOnRowClick = true;
            }
            g.InsertCommand += delegate(object s, DataGridEventArgs e) { e.Parameter = "ins " + e.EditFormFields["Name"] + " " + e.EditFormFields["City"]; };
            g.CellValueChanged += delegate(object s, DataGridEventArgs e) { e.Parameter = "cell " + e.GridRow.Cells["Name"].Value + " " + e.GridColumn.ColumnName + " " + e.CellValue; };
            g.DeleteCommand += delegate(object s, DataGridEventArgs e) { e.Parameter = "del " + e.GridRow.Cells["Name"].Value; };
            g.PageNumberChanged += delegate(object s, DataGridEventArgs e) { _ev.Text = "page " + e.PageNumber; };
            g.OnRowClick += delegate(object s, DataGridEventArgs e) { _ev.Text = "click " + e.GridRow.Cells["Name"].Value; };
            g.SortCommand += delegate(object s, DataGridEventArgs e) { _ev.Text = "sort " + e.GridColumn.ColumnName; };
            _ev.ID = "ev";
            form.Controls.Add(_ev);
            form.Controls.Add(new System.Web.UI.LiteralControl("<input type=\"hidden\" id=\"plog\" name=\"plog\" value=\"" +
                System.Web.HttpUtility.HtmlAttributeEncode(Request.Form["plog"] ?? "") + "\" />"));
            form.Controls.Add(g);
        }

        // Steps run one after another, each when its condition holds; log() records what was seen.
        protected override string ClientScript_()
        {
            // ready waits until the first row has an id. In postback mode each page load runs one
            // step chosen by ev: empty moves to page 2, "page 2" clicks the second row (Tom), and
            // "click Tom" sorts by the first header. In callback mode the steps wait on callback
            // counts. The order is next page, sort, open insert form, save, edit the first row's
            // city to Paris with Enter, delete the row, then test a double-click and a column
            // drag.
            return @"<div id=""res""></div><div id=""log""></div>
<script type=""text/javascript"">
var C = aXgbd67sbfq1cgrid, E = function (s) { return document.getElementById(C + '_' + s); };
function log(s) { document.getElementById('log').innerHTML += s + '|'; document.getElementById('plog').value += s + '|'; }
function rows() { var t = E('RwTb'), a = [], i; for (i = 0; i < t.rows.length; i++) a.push(t.rows[i].cells[0].textContent); return a.join(','); }
function row(n) { return E('RwTb').rows[n].cells[0]; }
function cbs(c) { return document.getElementById('res').innerHTML.split(c + '=').length - 1; }
function next() { var b = E('PgN'); b.dispatchEvent(new MouseEvent('mouseover')); b.parentNode.click(); }
function run(steps) { var k = 0, t = setInterval(function () { if (k < steps.length && steps[k][0]()) { steps[k][1](); k++; } if (k == steps.length) clearInterval(t); }, 50); }
var ev = document.getElementById('ev').innerHTML, ready = function () { return E('RwTb').rows.length > 0 && E('RwTb').rows[0].id != ''; };
" + (Query("mode") == "pb" ? @"
run([[ready, function () {
  log('rows ' + rows() + ' ev ' + ev + ' sel ' + (document.querySelector('tr.' + window[C + 'L'].ccp + 'RowSelectedTR') || {}).id);
  if (ev == '') next();
  if (ev == 'page 2') row(1).click();
  if (ev == 'click Tom') E('HdTb').rows[0].cells[0].click();
}]]);" : @"
run([
 [ready, function () { log('p1 ' + rows() + ' ' + E('PgrPgsTd').textContent); next(); }],
 [function () { return cbs('GetPage') == 1; }, function () { log('p2 ' + rows() + ' ' + E('PgrPgsTd').textContent); E('HdTb').rows[0].cells[0].click(); }],
 [function () { return cbs('GetPage') == 2; }, function () { log('sorted ' + rows() + ' ' + E('PgrPgsTd').textContent); dg.OpenFormForInsert('grid'); }],
 [function () { return E('EdFrm') != null; }, function () { var l = E('EdFrm').querySelectorAll('input[type=text]'); l[0].value = 'Neo'; l[1].value = 'Rome'; dg.SaveForm(); }],
 [function () { return cbs('GetPage') == 3; }, function () {
   row(0).click(); var c = row(0).parentNode.cells[1]; c.click(); var i = c.firstChild; i.value = 'Paris';
   i.dispatchEvent(new KeyboardEvent('keydown', { keyCode: 13 })); }],
 [function () { return cbs('UpdCell') == 1; }, function () { log('edited ' + row(0).parentNode.cells[1].textContent); dg.DeleteRow('grid'); }],
 [function () { return cbs('GetPage') == 4; }, function () {
   log('after ' + rows()); var c = row(1).parentNode.cells[1], h = E('HdTb').rows[0].cells[0], x = h.getBoundingClientRect().right - 2;
   var m = function (t, e, d, x) { e.dispatchEvent(new MouseEvent(t, { bubbles: true, detail: d, clientX: x })); };
   m('click', c, 1); m('click', c, 2); m('dblclick', c, 2); log('editor ' + (c.firstChild.tagName == 'INPUT'));
   m('mousemove', h, 0, x); m('mousedown', h, 0, x); m('mouseup', document, 0, x + 300);
   log('resized ' + document.getElementById('cws_' + C + '_vs').value + ' gap ' + (E('RwCnDv').clientHeight - E('RwTb').offsetHeight) +
     ' sep ' + document.querySelector('[class$=BottomBarSeparatorTD]').offsetWidth); }]
]);") + @"
</script>
";
        }
    }

    public class DataGridClientTests
    {
        private static string Text(string dom, string id)
        {
            Match m = Regex.Match(dom, "<div id=\"" + id + "\">(.*?)</div>", RegexOptions.Singleline);
            // This returns "(none)" when the div is missing, so a failed assertion shows that the
            // div was absent instead of an empty log.
            return m.Success ? m.Groups[1].Value : "(none)";
        }

        [Fact]
        public void CallBackModePagesSortsInsertsEditsAndDeletes()
        {
            string dom = Browser.Dom("DataGridClientPage.aspx", "", 20000);
            string log = Text(dom, "log");
            Assert.Contains("p1 Kim,Ann,Max,Zoe,Bob Page 1 of 3.|", log);
            Assert.Contains("p2 Eve,Tom,Lea,Sam,Ida Page 2 of 3.|", log);
            // Sorting by Name gives the first five alphabetically, starting again at page 1.
            Assert.Contains("sorted Ann,Ben,Bob,Eve,Ida Page 1 of 3.|", log);
            Assert.Contains("edited Paris|", log);
            // a double-click is the row's, not a cell edit; a wider column keeps the grid fitted (AutoResize)
            Assert.Contains("after Ann,Ben,Bob,Eve,Ida|dbl Ben|editor false|resized '509','211' gap 0 sep 1|", log);
            // The GetPage entries carry an empty parameter because PageNumberChanged sets ev, not
            // Parameter. The edit and the delete both act on Ann, the first row after sorting.
            Assert.Equal("GetPage=;GetPage=;GetEdFrm=;InsRow=ins Neo Rome;GetPage=;UpdCell=cell Ann City Paris;DelRow=del Ann;GetPage=;", Text(dom, "res"));
        }

        [Fact]
        public void PostBackModePagesPostsTheClickedRowAndSorts()
        {
            string dom = Browser.Dom("DataGridClientPage.aspx", "mode=pb", 20000);
            Match plog = Regex.Match(dom, "id=\"plog\" name=\"plog\" value=\"([^\"]*)\"");
            // Nothing is selected on the first two loads, so querySelector finds no row and the id
            // is undefined.
            Assert.StartsWith("rows Kim,Ann,Max,Zoe,Bob ev  sel undefined|rows Eve,Tom,Lea,Sam,Ida ev page 2 sel undefined|", plog.Groups[1].Value);
            Assert.Contains("|rows Eve,Tom,Lea,Sam,Ida ev click Tom sel dg", plog.Groups[1].Value);
            // The log div holds only the last load's entry. Tom and Zoe are the last two of the
            // twelve names in sorted order, the two rows of the third page.
            Assert.Contains("rows Tom,Zoe ev sort Name sel dg", Text(dom, "log"));
        }
    }
}
