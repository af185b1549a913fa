/*
 * Drives a tree control through one test page and checks its HTML, its hidden state fields, its
 * callback answers and its behaviour in a browser. TreeViewPage reads the query string in Build to
 * set up the tree from XML or a DataTable. Its Load handler can then bind the tree and change
 * items before rendering. The page captures "click" and "checked", and TestPage captures the
 * control's output; TreeViewTests reads all of these back through Site. Tests that post hidden
 * fields first fetch the page, because the field names contain the fragment Crc finds in a
 * response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Xunit;

namespace SyleTo.WebControls.Tests
{
    /// <summary>
    /// A tree "tv". Query: src=table (a DataTable in place of the XML), chk, lod, apb (CheckBoxes,
    /// LoadOnDemand, AutoPostBackOnItemClick), set=id:true,id:false (Elements[id].Checked in
    /// Page_Load, then "checked" captures GetCheckedItems), add (an item and a separator added in
    /// Page_Load), play=a|b (the browser scripts).
    /// </summary>
    public class TreeViewPage : TestPage
    {
        /// <summary>
        /// Root r is opened by its attribute. Item a holds a1 and a2, and a separator sits between
        /// a and b. The href of b is app-relative, and the output shows it as /b.aspx.
        /// </summary>
        public const string Xml = "<?xml version=\"1.0\"?><TreeView><item id=\"r\" title=\"Root\" opened=\"true\">" +
            "<item id=\"a\" title=\"Alpha\"><item id=\"a1\" title=\"Alpha One\"/><item id=\"a2\" title=\"Alpha [Two]\"/></item>" +
            "<separator/><item id=\"b\" title=\"Beta\" href=\"~/b.aspx\"/></item></TreeView>";

        private SyleToTreeView _tv;
        /// <summary>
        /// _ev starts empty and gets the clicked id only in the OnItemClick handler, so the browser
        /// test can see in the DOM that the postback raised the event.
        /// </summary>
        private LiteralControl _ev = new LiteralControl("");

        protected override void Build(HtmlForm form)
        {
            _tv = new SyleToTreeView();
            _tv.ID = "tv";
            // Any non-empty value turns a flag on, so chk=1 and chk=0 both enable checkboxes.
            _tv.CheckBoxes = Query("chk") != "";
            _tv.LoadOnDemand = Query("lod") != "";
            _tv.AutoPostBackOnItemClick = Query("apb") != "";
            _tv.DurationExpand = 50;
            if (Query("src") == "table")
            {
                DataTable t = new DataTable();
                // Columns are added by name only. In each row, pid links the row to its parent,
                // and the root has an empty pid. No row gives an opened state, and the table test
                // expects r to render closed.
                foreach (string c in new string[] { "Type", "id", "pid", "title" }) t.Columns.Add(c);
                t.Rows.Add("item", "r", "", "Root");
                t.Rows.Add("item", "a", "r", "Alpha");
                t.Rows.Add("item", "a1", "a", "Alpha One");
                _tv.DataSource = t;
            }
            else
            {
                _tv.DataSource = Xml;
            }
            // The handler records the item id and the title read from the element; a postback for
            // a1 captures "a1:Alpha One".
            _tv.OnItemClick += delegate(object s, TreeViewEventArgs e)
            {
                Capture("click", e.ItemID + ":" + e.TreeViewElement.title);
                _ev.Text = "<div id=\"ev\">" + e.ItemID + "</div>";
            };
            form.Controls.Add(_tv);
            form.Controls.Add(_ev);
            // The res hidden field carries what the browser script wrote, and res1 shows it after
            // the postback. On a first request Request.Form["res"] is null, so res1 is empty.
            form.Controls.Add(new LiteralControl("<input type=\"hidden\" name=\"res\" id=\"res\" value=\"\"/><div id=\"res1\">" + Request.Form["res"] + "</div>"));
            // With neither set nor add the handler returns at once. Otherwise DataBind is called
            // before Elements is used.
            Load += delegate
            {
                if (Query("set") == "" && Query("add") == "") return;
                _tv.DataBind();
                if (Query("add") != "")
                {
                    // add puts item n under b and separator ns under a, then returns without
                    // touching any checks.
                    _tv.Elements.AddChildItem("n", "New", "b");
                    _tv.Elements.AddChildSeparator("ns", "a");
                    return;
                }
                // Each pair is split at the colon: a2:false looks up a2 and sets Checked to false.
                // Any text other than true counts as false, and a pair without a colon throws on
                // index 1.
                foreach (string p in Query("set").Split(','))
                    _tv.Elements[p.Split(':')[0]].Checked = p.Split(':')[1] == "true";
                List<string> ids = new List<string>();
                // The ids are joined in the order GetCheckedItems returns them, so the tests
                // compare exact strings such as r,a,a1.
                foreach (TreeViewElement e in _tv.GetCheckedItems()) ids.Add(e.id);
                Capture("checked", string.Join(",", ids.ToArray()));
            };
        }

        // a: open branch "a", check it, then click "a1" (a postback); after it, report what the
        // reloaded page shows. b: open "a" of a LoadOnDemand tree, then check "a2" once loaded.
        protected override string ClientScript_()
        {
            // Any non-empty play value other than a gets the b script.
            if (Query("play") == "") return "";
            // E finds an element by kind and item id, and V reads a hidden state field by its
            // prefix. S turns a checkbox image into X, -, o or ? by comparing its src with images
            // held on O. W stores a result in res for the postback and also appends it as res2.
            // Script a branches on IsPostBack: its first run opens a, reports, checks a and clicks
            // a1, and the run after the postback only reports.
            return "<script type=\"text/javascript\">\n" +
                "var C=bHydfghtsdg565jdhwtv, O=window[C+'L'];\n" +
                "function E(k,id){return document.getElementById(C+'_'+k+'_'+id);}\n" +
                "function V(p){return document.getElementById(p+C+'_vs').value;}\n" +
                "function S(id){var m=E('k',id).src;return m==O.ChkBxChk.src?'X':m==O.ChkBxChkSm.src?'-':m==O.ChkBx.src?'o':'?';}\n" +
                "function W(t){document.getElementById('res').value=t;document.body.insertAdjacentHTML('beforeend','<div id=\"res2\">'+t+'</div>');}\n" +
                (Query("play") == "a" ? (IsPostBack ?
                "setTimeout(function(){W(V('on_')+'|'+E('c','a').style.display+'|'+V('cn_')+'|'+S('r')+S('a')+S('a1')+S('b'));},300);\n" :
                "setTimeout(function(){E('t','a').click();},300);\n" +
                "setTimeout(function(){var t=E('c','a').style.display+'|'+V('on_')+'|'+(E('t','a').src==O.CllMdl.src);\n" +
                "E('k','a').click();W(t+'|'+V('cn_')+'|'+S('r')+S('a')+S('a1')+S('b'));E('s','a1').click();},1200);\n") :
                "setTimeout(function(){E('t','a').click();},300);\n" +
                "setTimeout(function(){E('k','a2').click();W(E('c','a').innerHTML.indexOf('Alpha [Two]')>-1?E('c','a').style.display+'|'+V('cn_')+'|'+S('a')+S('a1')+S('a2'):'not loaded');},3000);\n") +
                "</script>\n";
        }
    }

    public class TreeViewTests
    {
        private const string Page = "TreeViewPage.aspx";

        /// <summary>
        /// Takes the fragment from the name of the on_..._vs hidden field; if the field is missing
        /// the match fails and the result is empty.
        /// </summary>
        private static string Crc(Response r)
        {
            return Regex.Match(r.Body, "name=\"on_(\\w+)_vs\"").Groups[1].Value;
        }

        /// <summary>
        /// Builds posted hidden fields for opened items (on), scroll position (sb) and checked
        /// items (cn). A null argument leaves that field out.
        /// </summary>
        private static Dictionary<string, string> Fields(string crc, string on, string sb, string cn)
        {
            Dictionary<string, string> f = new Dictionary<string, string>();
            if (on != null) f["on_" + crc + "_vs"] = on;
            if (sb != null) f["sb_" + crc + "_vs"] = sb;
            if (cn != null) f["cn_" + crc + "_vs"] = cn;
            return f;
        }

        [Fact]
        public void RendersTheTreeFromXml()
        {
            Response r = Site.Get(Page, "chk=1");
            // "out:tv" is the markup TestPage captured from the control, while r.Body is the whole
            // page with the init call and hidden fields.
            string crc = Crc(r), o = r["out:tv"];
            Assert.Contains("id=\"" + crc + "_tv\"", o);
            Assert.Contains("onclick=\"tv.t('" + crc + "','a')\"", o);
            Assert.Contains(">Alpha [Two]</td>", o);
            Assert.Contains("onclick=\"tv.k('" + crc + "','a1')\"", o);
            Assert.Contains("data-href=\"/b.aspx\"", o);
            // "r" is opened by its attribute, "a" is closed with its children rendered.
            Assert.Contains("id=\"" + crc + "_c_r\" style=\"display:block;\"", o);
            Assert.Matches("id=\"" + crc + "_c_a\" style=\"display:none;\"><table.*Alpha One", o);
            // The separator's placeholders are replaced by the line width and image.
            Assert.DoesNotContain("N5DGF45UGNDB56FSJFVH", o);
            Assert.DoesNotContain("WED738FGW347gSAeFS009873", o);
            Assert.Contains("tv.i('" + crc + "',0)", r.Body);
            Assert.Contains("this.nids='<r><ir><ia><ia1></ia1><ia2></ia2></ia>", r["script:tv"]);
            // The style's class selectors carry the prefix the markup uses.
            string ccp = Regex.Match(o, "class=\"(\\w+)TreeView\"").Groups[1].Value;
            Assert.Contains("." + ccp + "ItemSelectedTD {", o);
        }

        [Fact]
        public void RendersTheTreeFromADataTable()
        {
            string o = Site.Get(Page, "src=table")["out:tv"];
            // Without an opened value, r renders closed here, unlike in the XML tree. The children
            // are still rendered inside each closed branch.
            Assert.Matches("_c_r\" style=\"display:none;\">.*>Alpha</td>.*_c_a\" style=\"display:none;\">.*>Alpha One</td>", o);
        }

        [Fact]
        public void ItemsAddedInPageLoadAreRendered()
        {
            Response r = Site.Get(Page, "add=1");
            string crc = Crc(r), o = r["out:tv"];
            Assert.Matches("id=\"" + crc + "_c_b\" style=\"display:none;\"><table.*>New</td>", o);
            // Its columns: r (no line), a (a line: b follows a), its own (no line), then the rule.
            Assert.Matches("id=\"" + crc + "_p_ns\"><table[^>]*><tr><td style=\"width:18px;height:1px;\"><table.{0,99}?</table></td>" +
                "<td style=\"width:18px;height:1px;background-image:url\\(/WebResource[^)]*\\);[^\"]*\"><table.{0,99}?</table></td><td style=\"width:18px;height:1px;\">", o);
            Assert.Contains("<ib><in></in></ib>", r["script:tv"]);
        }

        [Fact]
        public void ItemClickPostBackRaisesOnItemClick()
        {
            // Posts back with tv as the target and a1 as the argument, as a click on a1 does when
            // AutoPostBackOnItemClick is set.
            Response r = Site.PostBack(Page, "apb=1", "tv", "a1");
            Assert.Equal("a1:Alpha One", r["click"]);
            Assert.Contains("data-apb=\"true\"", r["out:tv"]);
        }

        [Fact]
        public void GetItemsCallbackAnswersTheChildrenFragment()
        {
            // The first request only supplies the fragment. The callback then asks for the
            // children of a; its answer starts with 0| and holds a2 but no span of a itself.
            string crc = Crc(Site.Get(Page, "lod=1&chk=1"));
            // Load on demand: the closed branch "a" is rendered without its children.
            Assert.DoesNotContain("Alpha One", Site.Get(Page, "lod=1")["out:tv"]);
            Response r = Site.Callback(Page, "lod=1&chk=1", "tv", "AJX_CMD=GetItems&NID=a");
            Assert.StartsWith("0|<table", r.Body);
            Assert.Contains("<td id=\"" + crc + "_s_a2\" data-cn=\"", r.Body);
            Assert.Contains(">Alpha [Two]</td></tr></table>%@%%7_**a,Alpha", r.Body);
            Assert.DoesNotContain("_s_a\"", r.Body);
            // An unknown NID makes the callback answer an error message instead of a fragment.
            Assert.Contains("Error! SyleTo TreeView cannot process CallBack request.", Site.Callback(Page, "lod=1", "tv", "AJX_CMD=GetItems&NID=zz").Body);
        }

        [Fact]
        public void CheckedItemsCascadeOnTheServer()
        {
            string crc = Crc(Site.Get(Page, "chk=1"));
            // a1 stays checked, so its parent a and r stay checked when a2 is unchecked.
            Response r = Site.PostBack(Page, "chk=1&set=a2:false", "", "", Fields(crc, null, null, ",ia1,ia,ir,"));
            // The posted cn value lists checked ids with an i prefix between commas. Here a1, a
            // and r came in checked, and the same list is written back into the cn field.
            Assert.Equal("r,a,a1", r["checked"]);
            Assert.Contains("value=\",ia1,ia,ir,\"", r.Body);
            // Checking a parent checks its children; unchecking the last child unchecks the parents.
            Assert.Equal("r,a,a1,a2", Site.PostBack(Page, "chk=1&set=a:true", "", "", Fields(crc, null, null, ","))["checked"]);
            // a1 was the only checked child of a, so unchecking it empties the list. Unchecking r
            // while everything is checked does the same.
            Assert.Equal("", Site.PostBack(Page, "chk=1&set=a1:false", "", "", Fields(crc, null, null, ",ia1,ia,ir,"))["checked"]);
            Assert.Equal("", Site.PostBack(Page, "chk=1&set=r:false", "", "", Fields(crc, null, null, ",ia1,ia2,ia,ir,"))["checked"]);
        }

        [Fact]
        public void OpenedAndScrollStateSurvivesAPostBack()
        {
            string crc = Crc(Site.Get(Page));
            // Posts r and a as opened and a scroll of 4,37 with no checked state. Branch a then
            // renders open, and both values are written back into their fields.
            Response r = Site.PostBack(Page, "", "", "", Fields(crc, ",r,a,", "4,37", null));
            Assert.Contains("id=\"" + crc + "_c_a\" style=\"display:block;\"", r["out:tv"]);
            Assert.Contains("src=\"/WebResource.axd", Regex.Match(r["out:tv"], "<img id=\"" + crc + "_t_a\"[^>]*>").Value);
            Assert.Contains("id=\"on_" + crc + "_vs\" name=\"on_" + crc + "_vs\" type=\"hidden\" value=\",r,a,\"", r.Body);
            Assert.Contains("id=\"sb_" + crc + "_vs\" name=\"sb_" + crc + "_vs\" type=\"hidden\" value=\"4,37\"", r.Body);
        }

        [Fact]
        public void BrowserTogglesAndChecksAndPostsBack()
        {
            // With apb=1 the click on a1 posts back, so the DOM holds both runs. The first run's
            // result comes back through res into res1, and the second run's result is in res2.
            string dom = Browser.Dom(Page, "chk=1&apb=1&play=a", 15000);
            // Before the postback: "a" opened (Collapse image), checking it checked its children and,
            // by the rule, its parent; then the click on a1 posted back.
            Assert.Contains("<div id=\"res1\">block|,r,a,|true|,ia,ia1,ia2,ir,|-XXo</div>", dom);
            Assert.Contains("<div id=\"ev\">a1</div>", dom);
            // After it: the branch is still open and the checks are shown again (r is semi: b is not checked).
            Assert.Contains("<div id=\"res2\">,r,a,|block|,ia,ia1,ia2,ir,|-XXo</div>", dom);
        }

        [Fact]
        public void BrowserLoadsABranchOnDemand()
        {
            string dom = Browser.Dom(Page, "chk=1&lod=1&play=b", 15000);
            // After a loads on demand, checking a2 puts a2 and its ancestors into cn but not a1.
            // Item a then shows as semi (-).
            Assert.Contains("<div id=\"res2\">block|,ia2,ia,ir,|-oX</div>", dom);
        }
    }
}
