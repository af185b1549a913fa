/*
 * Builds a menu "m" from an XML file, a DataTable or nothing, driven by query options, and checks
 * its markup, postbacks, callbacks and browser behaviour. MenuPage records each server click both
 * by Capture and in a div#clicked. Play inlines scripts from ~/Menu into a page, and the browser
 * tests read their result back from div#res through Res. Item ids are checked relative to the
 * generated prefix that Crc extracts, and Part and Tag slice the markup by that prefix. The
 * builder test writes builder.js before it loads MenuBuilderHost, which inlines that file.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Xunit;

namespace SyleTo.WebControls.Tests
{
    /// <summary>
    /// A menu "m" from tests/Site/Menu/Menu.xml (src=table: a DataTable, src=none: nothing set) with
    /// the options in the query (skin=~/Menu/Skin/: a bordered submenu, shadows, an active down arrow);
    /// a click on the server is captured and written into the page.
    /// play=... adds the script that plays the user in the browser.
    /// </summary>
    public class MenuPage : TestPage
    {
        protected override void Build(HtmlForm form)
        {
            SyleToMenu m = new SyleToMenu();
            m.ID = "m";
            if (Query("src") == "table")
            {
                DataTable t = new DataTable();
                // Every column holds strings, and an empty pid marks a top-level item.
                foreach (string c in new string[] { "Type", "id", "pid", "title", "href", "roles", "AutoPostBackOnItemClick" }) t.Columns.Add(c);
                t.Rows.Add("item", "a", "", "Home", "~/MenuTarget.aspx", "", "false");
                t.Rows.Add("item", "b", "", "Products", "", "", "");
                // Books needs Admin and Editors needs Editor, so roles=Admin shows Books and hides
                // Editors.
                t.Rows.Add("item", "b1", "b", "Books", "", "Admin", "");
                t.Rows.Add("separator", "s1", "b", "", "", "", "");
                t.Rows.Add("item", "b2", "b", "Editors", "", "Editor", "");
                m.DataSource = t;
            }
            else if (Query("src") != "none")
            {
                m.StructureFileURL = "~/Menu/Menu.xml";
            }
            // Without a roles parameter the menu gets "*".
            m.Roles = Query("roles", "*");
            m.SEOEnabled = Query("seo") == "1";
            m.LoadOnDemand = Query("lod") == "1";
            m.AutoPostBackOnItemClick = Query("pb") == "1";
            m.BuilderMode = Query("builder") == "1";
            m.SkinFolder = Query("skin");
            if (Query("smo") == "click") m.SubMenusOpen = SyleToMenu.SubMenusOpenValues.OnMouseClick;
            m.SubmenusHideOnItemClick = Query("hide") == "1";
            if (Query("vert") == "1") m.Orientation = SyleToMenu.OrientationValues.Vertical;
            // Joins the item id, the element's title and the selected item id, for example
            // "b1|Book's page|b1". The result goes to Capture for the HTTP tests and into
            // div#clicked for the browser player.
            m.OnItemClick += delegate(object s, MenuEventArgs e)
            {
                string v = e.ItemID + "|" + e.MenuElement.title + "|" + m.GetSelectedItemID();
                Capture("click", v);
                form.Controls.Add(new LiteralControl("<div id=\"clicked\">" + v + "</div>"));
            };
            form.Controls.Add(m);
        }

        protected override string ClientScript_()
        {
            return Query("play") == "" ? "" : "<iframe name=\"fr\"></iframe>" + Play(this, "Play.js", "Play-" + Query("play") + ".js");
        }

        // The scripts in ~/Menu/ (served inline: the xsp4 stand-in gives 404 for files in subfolders).
        internal static string Play(Page page, params string[] files)
        {
            // Files are joined in the order given, so a script can use what the files before it
            // define.
            string js = "";
            foreach (string f in files) js += File.ReadAllText(page.Server.MapPath("~/Menu/" + f)) + "\n";
            return "<script type=\"text/javascript\">\n" + js + "</script>\n";
        }
    }

    /// <summary>Where the menu items navigate to: shows the log the played steps left.</summary>
    public class MenuTarget : TestPage
    {
        protected override void Build(HtmlForm form)
        {
        }

        protected override string ClientScript_()
        {
            return MenuPage.Play(this, "Play.js") + "<script type=\"text/javascript\">L('at', location.search); L('code', S.getItem('code')); Done();</script>\n";
        }
    }

    /// <summary>A page without the control that draws the BuilderMode script (~/Menu/builder.js) into a div.</summary>
    public class MenuBuilderHost : TestPage
    {
        protected override void Build(HtmlForm form)
        {
        }

        protected override string ClientScript_()
        {
            // builder.js is written by BuilderModeScriptDrawsTheMenuIntoAnyPage just before that
            // test loads this page. Its output is drawn into div#dest.
            return "<div id=\"dest\"></div>" + MenuPage.Play(this, "builder.js", "Play.js", "Play-builder.js");
        }
    }

    public class MenuTests
    {
        private static string Crc(string output)
        {
            // Takes the first div whose id is "mn" plus hex digits and is followed by a class
            // attribute. It returns "" when there is none, and every item id is checked with this
            // prefix.
            return Regex.Match(output, "<div id=\"(mn[0-9A-F]+)\" class=").Groups[1].Value;
        }

        // The markup from the element with id="<id>" up to the next submenu block.
        private static string Part(string output, string id)
        {
            int i = output.IndexOf("id=\"" + id + "\"");
            Assert.True(i > -1, id + " missing");
            // The search starts just past id="<id>", which is 4 characters plus the id's length.
            // So Part(o, c + "-s_b") does not stop at the "-s_" inside its own id, and runs on to
            // the next submenu block instead.
            int j = output.IndexOf("-s_", i + id.Length + 4);
            return j < 0 ? output.Substring(i) : output.Substring(i, j - i);
        }

        // The start tag of the element with id="<id>".
        private static string Tag(string output, string id)
        {
            // Only lowercase tag names match, and the tag is cut at the first ">".
            Match m = Regex.Match(output, "<[a-z]+ id=\"" + id + "\"[^>]*>");
            Assert.True(m.Success, id + " missing");
            return m.Value;
        }

        private static string Res(string dom)
        {
            // The lazy match stops at the first "</div>", so the log must not contain one.
            // Entities are decoded so the tests can compare plain text.
            return System.Web.HttpUtility.HtmlDecode(Regex.Match(dom, "<div id=\"res\">(.*?)</div>").Groups[1].Value);
        }

        [Fact]
        public void RendersFromXmlFileWithNestingSeoLinksAndRoles()
        {
            Response r = Site.Get("MenuPage.aspx", "seo=1&roles=Admin");
            string o = r["out:m"], c = Crc(o);
            string bar = Part(o, c), b = Part(o, c + "-s_b"), b2 = Part(o, c + "-s_b2");
            Assert.Contains("<td id=\"" + c + "_a\"", bar);
            Assert.Contains("data-h=\"/MenuTarget.aspx\"", bar);
            Assert.Contains(">Home & more</td>", bar);
            Assert.Contains("><b class=\"tpl\">Tpl of d</b></td>", bar);
            Assert.Contains("-a_b\" src=\"/WebResource.axd?", bar);
            Assert.Contains("FileName=ArrowDown.gif", bar);
            Assert.Contains("data-cl=\"sessionStorage.setItem('code', this.id);\"", bar);
            // b1 is a child of b, so it is only in the submenu block of b and not in the bar.
            Assert.DoesNotContain(c + "_b1", bar);
            Assert.Contains("<td id=\"" + c + "_b1\"", b);
            Assert.Contains("data-pb=\"1\"", b);
            Assert.Contains(c + "_spr1", b);
            Assert.Contains("FileName=ArrowRight.gif", b);
            Assert.Contains(c + "_b3", b);
            // b4 is filtered out of the whole output for Admin, not only out of the submenu.
            Assert.DoesNotContain(c + "_b4", o);
            Assert.Contains("<td id=\"" + c + "_b21\"", b2);
            Assert.Contains("data-t=\"fr\"", b2);
            Assert.Contains("<a href=\"/MenuTarget.aspx\">Home & more</a><a href=\"/MenuTarget.aspx?deep\">Deep</a>", r.Body);
            Assert.Contains("this.ttt_" + c + "_a='<b>Start</b>';", r["script:m"]);
        }

        [Fact]
        public void RendersFromDataTableWithNestingAndRoles()
        {
            // vert=1 puts each item in its own row, so the bar shows right arrows instead of down
            // arrows.
            string o = Site.Get("MenuPage.aspx", "src=table&roles=Admin&vert=1&pb=1")["out:m"], c = Crc(o);
            string bar = Part(o, c), b = Part(o, c + "-s_b");
            Assert.Contains("<tr><td id=\"" + c + "_a\"", bar);
            Assert.DoesNotContain("data-pb", Tag(bar, c + "_a"));
            Assert.Contains("data-pb=\"1\"", Tag(b, c + "_b1"));
            Assert.Contains("<tr><td id=\"" + c + "_b\"", bar);
            Assert.Contains("FileName=ArrowRight.gif", bar);
            Assert.Contains(">Books</td>", b);
            Assert.Contains(c + "_s1", b);
            Assert.DoesNotContain("Editors", o);
            // A user with no roles sees only the items that have none.
            o = Site.Get("MenuPage.aspx", "src=table&roles=")["out:m"];
            Assert.Contains(">Products</td>", o);
            Assert.DoesNotContain("Books", o);
        }

        [Fact]
        public void DefaultStructureWithoutDataSource()
        {
            string o = Site.Get("MenuPage.aspx", "src=none")["out:m"];
            Assert.Contains(">Controls</td>", o);
            Assert.Contains(">ComboBox</td>", o);
        }

        [Fact]
        public void ItemPostBackRaisesOnItemClickWithTheElementAndKeepsTheSelection()
        {
            // The prefix comes from a plain GET, which assumes the postback page generates the
            // same prefix.
            string c = Crc(Site.Get("MenuPage.aspx")["out:m"]);
            Response r = Site.PostBack("MenuPage.aspx", "", "m", "b1", new Dictionary<string, string> { { "sit_" + c + "_vs", "b1" } });
            Assert.Equal("b1|Book's page|b1", r["click"]);
            Assert.Contains("<input id=\"sit_" + c + "_vs\" name=\"sit_" + c + "_vs\" type=\"hidden\" value=\"b1\" />", r["out:m"]);
        }

        [Fact]
        public void LoadOnDemandRendersTheBarAndGetSubMReturnsOneSubmenu()
        {
            string o = Site.Get("MenuPage.aspx", "lod=1")["out:m"], c = Crc(o);
            // With load on demand no submenu block is rendered, and b is only marked data-s="1".
            Assert.DoesNotContain("-s_", o);
            Assert.Contains("data-s=\"1\"", Tag(o, c + "_b"));

            // The callback for IID=b returns only b's submenu. Its child b2 keeps the hover and
            // click handlers and data-s, but b2's own child b21 is left out.
            string body = Site.Callback("MenuPage.aspx", "lod=1", "m", "AJX_CMD=GetSubM&IID=b").Body;
            Assert.StartsWith("0|<div id=\"" + c + "-s_b\"", body);
            Assert.EndsWith("</div>%@6%78**3b", body);
            Assert.Contains(c + "_b1", body);
            Assert.Contains("onmouseover=\"dm.ov(this,event)\" onmouseout=\"dm.ou(this,event)\" onclick=\"dm.c(this,event)\"", Tag(body, c + "_b2"));
            Assert.Contains("data-s=\"1\"", Tag(body, c + "_b2"));
            Assert.DoesNotContain(c + "_b21", body);
            Assert.DoesNotContain("XRXXVXXSXXHXJXIXO", body);

            // An item id that does not exist yields the error text instead of a submenu.
            body = Site.Callback("MenuPage.aspx", "lod=1", "m", "AJX_CMD=GetSubM&IID=zz").Body;
            Assert.StartsWith("0|Error! SyleTo Menu cannot process CallBack request.", body);
        }

        [Fact]
        public void BrowserHoverOpensSubmenusClickPostsBackThenNavigates()
        {
            string res = Res(Browser.Dom("MenuPage.aspx", "play=open&skin=~/Menu/Skin/", 15000));
            Assert.Contains("b=true,4,0,ItemHoveredTD;shd=0,0;", res);
            Assert.Contains("b2=true,true,1,0;arrow=ArrowDownActive.gif;", res);
            Assert.Contains("closed=true,ArrowDown.gif;", res);
            Assert.Contains("tip=block,<b>Start</b>;", res);
            Assert.Contains("clicked=b1|Book's page|b1;", res);
            Assert.Contains("sel=ItemSelectedTD;", res);
            // The expected code is the prefix from a plain GET plus "_c", so the skin and play
            // options must not change the prefix.
            Assert.Contains("at=?go;code=" + Crc(Site.Get("MenuPage.aspx")["out:m"]) + "_c;", res);
        }

        [Fact]
        public void BrowserLoadOnDemandFetchesSubmenusOnHover()
        {
            string res = Res(Browser.Dom("MenuPage.aspx", "lod=1&play=lod"));
            // The whole log is compared. Hovering fetches the submenus, and the click on the deep
            // item opens MenuTarget.aspx?deep in the frame without storing a code.
            Assert.Equal("before=true;b=true,true,1;b2=true,true;at=?deep;code=null;frame=/MenuTarget.aspx?deep;", res);
        }

        [Fact]
        public void BuilderModeScriptDrawsTheMenuIntoAnyPage()
        {
            string o = Site.Get("MenuPage.aspx", "builder=1&vert=1&smo=click&hide=1")["out:m"];
            // The output must consist of nothing but the two markers and the script between them.
            // Singleline lets "." match across newlines.
            Match m = Regex.Match(o, "^<!--Builder_JS_Begin-->(.*)<!--Builder_JS_End-->$", RegexOptions.Singleline);
            Assert.True(m.Success, o);
            Assert.Contains("function PutMenu_m(Path,Dest){", o);
            // The script goes into Site.Dir/Menu, which is where Play reads builder.js from when
            // MenuBuilderHost is requested.
            File.WriteAllText(Path.Combine(Site.Dir, "Menu", "builder.js"), m.Groups[1].Value);
            Assert.Equal("sep=true;over=false;b=true,ItemHoveredTD,Book's page;", Res(Browser.Dom("MenuBuilderHost.aspx")));
        }
    }
}
