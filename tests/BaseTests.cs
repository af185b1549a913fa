/*
 * Builds one menu "m" whose skin, CSS text, data source, item template or UpdatePanel wrapping is
 * chosen by the request's query, then checks what each choice renders. Each test requests
 * BasePage.aspx through Site with a different query and matches text in the menu's captured output
 * ("out:m") or its script ("script:m"). The UpdatePanel test first does a GET to collect the
 * page's hidden fields, then sends them back as an asynchronous postback. Dollar signs in a title
 * are checked separately, because they are special in regular-expression replacements.
 */
using System.Data;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml;
using Xunit;

namespace SyleTo.WebControls.Tests
{
    /// <summary>
    /// A menu "m" that shows what the base class does for every control: skinning (skin=folder,
    /// css=text), data (src=sitemap|xmldoc|dataset), an .ascx item template (tpl=1), an .htm one
    /// (tpl=htm), and ScriptManager with UpdatePanel (up=1).
    /// </summary>
    public class BasePage : TestPage
    {
        protected override void Build(HtmlForm form)
        {
            SyleToMenu m = new SyleToMenu();
            m.ID = "m";
            m.SkinFolder = Query("skin");
            if (Query("css") != "")
            {
                // In text mode every class in CSSText is expected to get the prefix "my", so
                // ".MainDIV" renders as ".myMainDIV".
                m.CSSSource = SyleToControl.CSSSourceValues.Text;
                m.CSSText = Query("css");
                m.CSSClassesPrefix = "my";
            }
            string src = Query("src");
            // Only one src branch applies per request, and a tpl value that comes later replaces
            // whatever data source src set.
            if (src == "sitemap") m.StructureFileURL = "~/Base/Site.sitemap";
            if (src == "xmldoc")
            {
                XmlDocument d = new XmlDocument();
                // Item b is nested inside item a, so the test expects b's markup after a's submenu
                // element.
                d.LoadXml("<Menu><item id=\"a\" title=\"Alpha\" url=\"~/Alpha.aspx\"><item id=\"b\" title=\"Beta\" /></item></Menu>");
                m.DataSource = d;
            }
            if (src == "dataset")
            {
                DataSet s = new DataSet();
                DataTable t = s.Tables.Add();
                // The columns hold strings: pid "a" puts Beta under Alpha, and Alpha's empty pid
                // makes it a top item, the same tree the XmlDocument gives.
                foreach (string c in new string[] { "Type", "id", "pid", "title" }) t.Columns.Add(c);
                t.Rows.Add("item", "a", "", "Alpha");
                t.Rows.Add("item", "b", "a", "Beta");
                m.DataSource = s;
            }
            if (Query("tpl") == "1")
                m.DataSource = "<?xml version=\"1.0\"?><Menu><item id=\"a\" title=\"Alpha\" Template=\"~/Base/Item.ascx\" /></Menu>";
            // "$$" and "$0" are substitution tokens in .NET regular-expression replacements, and
            // the test expects them to appear in the output unchanged.
            if (Query("tpl") == "htm")
                m.DataSource = "<?xml version=\"1.0\"?><Menu><item id=\"a\" title=\"Bait $$5 and $0\" Template=\"~/Menu/Item.htm\" /></Menu>";
            if (Query("up") == "1")
            {
                // An UpdatePanel needs a ScriptManager on the page, so sm is added to the form
                // first.
                ScriptManager sm = new ScriptManager();
                sm.ID = "sm";
                form.Controls.Add(sm);
                UpdatePanel up = new UpdatePanel();
                up.ID = "up";
                form.Controls.Add(up);
                up.ContentTemplateContainer.Controls.Add(m);
                // The menu is already inside the panel's template, so returning here keeps it from
                // also being added to the form directly.
                return;
            }
            form.Controls.Add(m);
        }
    }

    public class BaseTests
    {
        [Fact]
        public void SkinFolderGivesPrefixedCssImagesAndShadows()
        {
            Response r = Site.Get("BasePage.aspx", "skin=~/Base/Skin/");
            // p is read from the rendered main div's class, so the checks hold whatever prefix the
            // skin gives; a class "xMainDIV" gives p = "x".
            string o = r["out:m"], p = Regex.Match(o, "class=\"(\\w+)MainDIV\"").Groups[1].Value;
            // "~/Base/Skin/" resolves to "/Base/Skin/" because the site runs at the application
            // root.
            Assert.Contains("." + p + "ItemTD {background:url(/Base/Skin/Item.gif);}", o);
            Assert.Contains("src=\"/Base/Skin/ArrowDown.gif\"", o);
            Assert.Contains("." + p + "ShdRgt{\r\nwidth:5px;", o);
            Assert.Contains("this.PngShdCnt=2;", r["script:m"]);
            Assert.Contains("this.sfu='/Base/Skin/';", r["script:m"]);

            // The CSS is percent-escaped into the query and uses CRLF line breaks; the selectors
            // after a comma must get the prefix as well.
            o = Site.Get("BasePage.aspx", "css=" + System.Uri.EscapeDataString(".MainDIV {color:red;}\r\n.ItemTD, .TextTD {color:blue;}"))["out:m"];
            Assert.Contains(".myMainDIV {color:red;}\r\n.myItemTD, .myTextTD {color:blue;}", o);
            Assert.Contains("class=\"myMainDIV\"", o);
        }

        [Fact]
        public void CssWithLfLineEndingsPrefixesEveryClass()
        {
            // This uses LF-only line breaks, so the class after "\n" must still get the prefix.
            string o = Site.Get("BasePage.aspx", "css=" + System.Uri.EscapeDataString(".MainDIV {color:red;}\n.MainTABLE {color:blue;}"))["out:m"];
            Assert.Contains("\n.myMainTABLE {color:blue;}", o);
        }

        [Fact]
        public void StoredTemplateTextKeepsCharactersOutsideAscii()
        {
            // the form tools/StoreXsl writes a Parser.xsl in, and the control reads it back
            string key = Util.GetCRC32("SyleToMenu");
            // ü, ß and » must come back unchanged after Encrypt and then Decrypt with the same
            // CRC32 key.
            Assert.Equal("Gr\u00fc\u00dfe \u00bb", Util.Decrypt(Util.Encrypt("Gr\u00fc\u00dfe \u00bb", key), key));
        }

        [Fact]
        public void SiteMapXmlDocumentAndDataSetGiveNestedItems()
        {
            Response r = Site.Get("BasePage.aspx", "src=sitemap");
            string o = r["out:m"];
            // The pattern requires, in this order, an element whose id ends in _itm1, the text
            // Start, an id ending in -s_itm1, and then Alpha.
            Assert.Matches("_itm1\"[^>]*>.*Start.*-s_itm1\".*Alpha", o);
            Assert.Contains("The start page", r["script:m"]);
            foreach (string src in new[] { "xmldoc", "dataset" })
            {
                o = Site.Get("BasePage.aspx", "src=" + src)["out:m"];
                // Both the XmlDocument and the DataSet must give Alpha's -s_a element before
                // Beta's item.
                Assert.Matches("_a\"[^>]*>.*Alpha.*-s_a\".*_b\"[^>]*>.*Beta", o);
            }
        }

        [Fact]
        public void AscxItemTemplateRendersItsFormControlsWithTheElement()
        {
            string o = Site.Get("BasePage.aspx", "tpl=1")["out:m"];
            // The .ascx template's text box holds the item title and its Go button renders next to
            // it.
            Assert.Matches("<input[^>]*type=\"text\"[^>]*value=\"Alpha\"", o);
            Assert.Matches("<input[^>]*type=\"submit\"[^>]*value=\"Go\"", o);
        }

        [Fact]
        public void DollarSignsInATitleStandAsTheyAreInItsTemplate()
        {
            Assert.Contains("<b class=\"tpl\">Bait $$5 and $0 of a</b>", Site.Get("BasePage.aspx", "tpl=htm")["out:m"]);
        }

        [Fact]
        public void UpdatePanelPostBackSendsTheInstanceScriptAgain()
        {
            Response g = Site.Get("BasePage.aspx", "up=1");
            System.Collections.Generic.Dictionary<string, string> f = g.HiddenFields();
            // The ScriptManager's form field names the panel and the posting control as "up|m",
            // and __ASYNCPOST marks the request as a partial-page postback.
            f["sm"] = "up|m";
            f["__EVENTTARGET"] = "m";
            f["__ASYNCPOST"] = "true";
            string body = Site.Post("BasePage.aspx", "up=1", f).Body;
            // The reply is ASP.NET AJAX's pipe-delimited delta; it must refresh panel "up" and
            // send a script block that creates the menu instance again.
            Assert.Matches("\\|updatePanel\\|up\\|", body);
            Assert.Matches("scriptBlock\\|ScriptContentWithTags\\|[^|]*var mn[0-9A-F]+L = new mn[0-9A-F]+LCn\\(\\)", body);
        }
    }
}
