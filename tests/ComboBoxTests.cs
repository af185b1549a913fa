/*
 * Renders one combobox, cb1, from XML, a DataTable, items built in code, a file or the control's
 * embedded structure, and checks the markup, postback handling and browser behaviour. ComboBoxPage
 * records what the server saw in two ways: through Capture under the keys "click" and "selected",
 * and as notes in div "res". With play set, its script drives mouse events one step at a time and
 * collects log entries with cbLog. end() stores those entries in sessionStorage, so the page
 * loaded after the postback can show them again beside the server's notes. The tests read either a
 * Site response or the final DOM that Browser.Dom returns.
 */
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using Xunit;

namespace SyleTo.WebControls.Tests
{
    /// <summary>
    /// One combobox "cb1". src=xml|table|code|(none: the embedded Structure.xml); play=click|hover
    /// adds the script that plays the user in the browser; the page shows in div "res" the steps the
    /// script stored and what the server saw (OnItemClick, GetSelectedItemID).
    /// </summary>
    public class ComboBoxPage : TestPage
    {
        /// <summary>
        /// The XML has six items (a to f) and one separator. Item b is selected, turns postback off
        /// for itself and has its own click code. Item a has an href and a target, and item c has a
        /// tooltip and an icon.
        /// </summary>
        public const string Xml = "<ComboBox><item id='a' title='Alpha' href='~/Land.aspx' target='_blank'/>" +
            "<item id='b' title='Beta' selected='true' AutoPostBackOnItemClick='false' ClientSideOnItemClick='own()'/><separator/>" +
            "<item id='c' title='Gamma' tooltip='Third' icon='g.gif'/><item id='d' title='Delta'/><item id='e' title='Epsilon'/><item id='f' title='Zeta'/></ComboBox>";

        /// <summary>
        /// The client id prefix that every test selector is built on: Crc+"t" is the box cell,
        /// Crc+"h" the hidden field, Crc+"_d" item d and Crc+"l" the list.
        /// </summary>
        public static readonly string Crc = Util.GetStringCRC("cb1", "cb");

        private SyleToComboBox _cb;
        /// <summary>
        /// Notes the server writes into div "res"; view state is turned off below, so a postback
        /// shows only that request's notes instead of piling them on earlier ones.
        /// </summary>
        private Literal _res = new Literal();

        protected override void Build(HtmlForm form)
        {
            _cb = new SyleToComboBox();
            _cb.ID = "cb1";
            _cb.CSSClassesPrefix = "p_";
            if (Query("src") == "xml") _cb.DataSource = Xml;
            if (Query("src") == "table")
            {
                DataTable t = new DataTable();
                t.Columns.Add("Type"); t.Columns.Add("id"); t.Columns.Add("title");
                t.Rows.Add("item", "r1", "Row one"); t.Rows.Add("separator", "s1", ""); t.Rows.Add("item", "r2", "Row two");
                _cb.DataSource = t;
            }
            // An empty XmlDocument leaves the items to be added in code during OnLoad.
            if (Query("src") == "code") _cb.DataSource = new XmlDocument();
            if (Query("src") == "file") _cb.StructureFileURL = "~/ComboBox/Items.xml";
            // When the text parameter is absent, the control's own default text stays.
            _cb.DefaultText = Query("text", _cb.DefaultText);
            _cb.DefaultIcon = Query("icon");
            _cb.AutoPostBackOnItemClick = Query("pb") == "1";
            // The list height defaults to 140; the browser tests pass 60 so that six items
            // overflow and the slider appears.
            _cb.ListHeight = int.Parse(Query("lh", "140"));
            // Only play=hover opens the list on mouse over and turns on auto scroll; every other
            // value opens it on click.
            _cb.ListOpen = Query("play") == "hover" ? SyleToComboBox.ListOpenValues.OnMouseOver : SyleToComboBox.ListOpenValues.OnMouseClick;
            _cb.AutoScrollList = Query("play") == "hover";
            // These client handlers log the item's data-i value, so a click on item d logs
            // "clk:d".
            _cb.ClientSideOnItemClick = "cbLog('clk:'+this.getAttribute('data-i'))";
            _cb.ClientSideOnItemOver = "cbLog('ovr:'+this.getAttribute('data-i'))";
            _cb.OnItemClick += delegate(object s, ComboBoxEventArgs e)
            {
                // The entry is "control id|item id|title", for example "cb1|c|Gamma".
                Capture("click", e.ComponentID + "|" + e.ItemID + "|" + e.ComboBoxElement.title);
                _res.Text += " event:" + e.ItemID;
            };
            form.Controls.Add(_cb);
            _res.EnableViewState = false;
            form.Controls.Add(new Literal { Text = "<div id=\"res\">" });
            form.Controls.Add(_res);
            form.Controls.Add(new Literal { Text = "</div>" });
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // This runs after base.OnLoad, and the tests expect the selection posted from the
            // browser here ("sel:d").
            Capture("selected", _cb.GetSelectedItemID());
            _res.Text += " sel:" + _cb.GetSelectedItemID();
            if (Query("src") == "code")
            {
                // DataBind comes first, then the two items and a separator are added, with x2
                // marked selected, so the box shows "Built two".
                _cb.DataBind();
                _cb.Elements.AddItem("x1", "Built one");
                _cb.Elements.AddSeparator();
                _cb.Elements.AddItem("x2", "Built two").selected = true;
            }
        }

        protected override string ClientScript_()
        {
            string play = Query("play");
            // Without play, or on a postback, the script only puts the saved steps in front of the
            // server's notes in "res".
            if (play == "" || IsPostBack) return "<script>var s=sessionStorage.steps;if(s)document.getElementById('res').insertAdjacentText('afterbegin',s);</script>";
            // Each step runs 700 ms after the one before, and the first starts 300 ms after load;
            // cbLog entries build up in st until end() writes them out.
            return "<script>var crc='" + Crc + "',st=[];" +
                "function cbLog(x){st.push(x);}" +
                "function $(i){return document.getElementById(i);}" +
                "function ev(el,n,rel){el.dispatchEvent(new MouseEvent(n,{bubbles:true,relatedTarget:rel||null}));}" +
                "function vis(){return getComputedStyle($('cbcv')).visibility;}" +
                "function end(){sessionStorage.steps=st.join(' ');$('res').insertAdjacentText('afterbegin',st.join(' '));}" +
                "var steps=" + (play == "click" ? Click : Hover) + ";" +
                "function run(k){if(k<steps.length){steps[k]();setTimeout(function(){run(k+1);},700);}}" +
                "setTimeout(function(){run(0);},300);</script>";
        }

        // Click opens the list right under the box, the slider appears past ListHeight and scrolls, a
        // second click closes, choosing an item shows it in the box, fills the fields and posts back.
        private const string Click = "[" +
            "function(){cbLog('start:'+vis());ev($(crc+'t'),'click');}," +
            "function(){cbLog('open:'+vis()+','+$('cbcv').style.opacity+','+($('cbcvt').contains($(crc+'c')))+',slider:'+$(crc+'s').style.display+','+$(crc+'c').offsetHeight+',under:'+($(crc+'l').getBoundingClientRect().top+','+$(crc+'l').getBoundingClientRect().left==$(crc).getBoundingClientRect().bottom+','+$(crc).getBoundingClientRect().left));" +
            "ev($(crc+'sd'),'mousedown');ev(document,'mouseup');cbLog('down:'+($(crc+'c').scrollTop>0));ev($(crc+'t'),'click');cbLog('again:'+vis());ev($(crc+'t'),'click');}," +
            "function(){ev($(crc+'c'),'mouseover');ev($(crc+'_d'),'mouseover');cbLog('over:'+$(crc+'_d').className);ev($(crc+'_d'),'click');" +
            "cbLog('box:'+$(crc+'t').textContent+',si:'+$('si_'+crc+'_vs').value+',h:'+$(crc+'h').value+',after:'+vis());end();}]";

        // Hover opens, leaving closes, auto scroll follows the mouse, an item's own code runs instead of
        // the control's, an item with href navigates, and near the window's bottom the list opens above.
        private const string Hover = "[" +
            "function(){ev($(crc+'t'),'mouseover');cbLog('hover:'+vis());ev($('cbcv'),'mouseout');}," +
            "function(){cbLog('left:'+vis());ev($(crc+'t'),'mouseover');var c=$(crc+'c'),q=c.getBoundingClientRect();" +
            "c.dispatchEvent(new MouseEvent('mousemove',{bubbles:true,clientY:q.bottom-1}));cbLog('auto:'+(c.scrollTop>0));" +
            "window.own=function(){cbLog('own');};ev($(crc+'_b'),'click');cbLog('box:'+$(crc+'t').textContent);" +
            "window.open=function(h,t){cbLog('open:'+h+','+t);};ev($(crc+'t'),'mouseover');ev($(crc+'_a'),'click');" +
            "$(crc).style.marginTop=(innerHeight-50)+'px';ev($(crc+'t'),'mouseover');cbLog('above:'+(Math.abs($(crc+'l').getBoundingClientRect().bottom-$(crc).getBoundingClientRect().top)<1));end();}]";
    }

    public class ComboBoxTests
    {
        private static readonly string C = ComboBoxPage.Crc;

        private static string Box(string output)
        {
            // This returns the inner HTML of the box cell, the text and icon the combobox shows;
            // the match stops at the first closing td.
            return Regex.Match(output, "<td id=\"" + C + "t\"[^>]*>(.*?)</td>").Groups[1].Value;
        }

        [Fact]
        public void RendersFromXmlWithTheSelectedItemInTheBox()
        {
            Response r = Site.Get("ComboBoxPage.aspx", "src=xml&pb=1");
            string o = r["out:cb1"];
            Assert.Contains("<span>Beta</span>", Box(o));
            // The hidden field Crc+"h" holds the client id of the selected item, Crc+"_b".
            Assert.Contains("value=\"" + C + "_b\"", Regex.Match(o, "<input[^>]*name=\"" + C + "h\"[^>]*>").Value);
            Assert.Contains("id=\"si_" + C + "_vs\" name=\"si_" + C + "_vs\" type=\"hidden\" value=\"b\"", o);
            // "p_Item" followed by a space or a quote matches one class attribute per item,
            // including "p_Item p_ItemSelected", but not ".p_ItemOver" in the CSS.
            Assert.Equal(6, Regex.Matches(o, "class=\"p_Item[ \"]").Count);
            Assert.Contains("class=\"p_Separator\"", o);
            // Per item: the postback flag (control-level or its own), client code, href with ~ resolved, target.
            Assert.Contains("data-i=\"a\" class=\"p_Item\" data-pb=\"true\" data-href=\"/Land.aspx\" data-tgt=\"_blank\"", o);
            Assert.Contains("data-i=\"b\" class=\"p_Item p_ItemSelected\" data-pb=\"false\" data-clk=\"own()\"", o);
            Assert.Contains("title=\"Third\"><img class=\"p_Icon\" src=\"g.gif\"", o);
            // The embedded CSS gets the prefix, and the slider background its resource URL.
            Assert.Contains(".p_ItemOver", o);
            Assert.Matches(@"url\('[^']*WebResource\.axd\?[^']*&r43vcdg56twgvf=SliderBackground\.gif'\)", o);
            // The body must call cb.i with the prefix and contain the shared element cbcv, which
            // the scripts test for visibility.
            Assert.Contains("cb.i('" + C + "',0)", r.Body);
            Assert.Contains("id=\"cbcv\"", r.Body);
        }

        [Fact]
        public void RendersFromADataTableWithDefaultTextAndIcon()
        {
            string o = Site.Get("ComboBoxPage.aspx", "src=table&text=Pick%20one&icon=d.gif")["out:cb1"];
            // No row is selected, so the box holds exactly the default icon at 16 by 16 and the
            // default text.
            Assert.Equal("<img class=\"p_Icon\" src=\"d.gif\" width=\"16\" height=\"16\" alt=\"\"><span>Pick one</span>", Box(o));
            Assert.Contains("id=\"" + C + "_r1\" data-i=\"r1\"", o);
            Assert.Contains("<span>Row two</span>", o);
            Assert.Contains("class=\"p_Separator\"", o);
            // With no selection the hidden field holds the prefix followed by an empty item id.
            Assert.Contains("value=\"" + C + "_\"", o);
        }

        [Fact]
        public void RendersItemsBuiltInCodeFromAFileAndTheDefaultStructure()
        {
            string o = Site.Get("ComboBoxPage.aspx", "src=code")["out:cb1"];
            Assert.Contains("<span>Built two</span>", Box(o));
            Assert.Contains("data-i=\"x1\"", o);
            // A file with another root and case variants of the names: Item, Title, url, Separator, True.
            o = Site.Get("ComboBoxPage.aspx", "src=file")["out:cb1"];
            Assert.Contains("<span>Second from file</span>", Box(o));
            Assert.Contains("data-i=\"f1\" class=\"p_Item\" data-pb=\"false\" data-href=\"/Next.aspx\"><span>From file</span>", o);
            Assert.Contains("class=\"p_Separator\"", o);
            // An empty query takes neither branch, so the embedded structure is used and its first
            // item shows.
            Assert.Contains("<span>First item</span>", Box(Site.Get("ComboBoxPage.aspx", "")["out:cb1"]));
        }

        [Fact]
        public void SelectionMadeInTheBrowserSurvivesAPostBack()
        {
            Dictionary<string, string> chosen = new Dictionary<string, string> { { "si_" + C + "_vs", "d" }, { C + "h", C + "_d" } };
            // The chosen fields are posted without a control or item argument, so the control
            // raises no item click and r["click"] stays null.
            Response r = Site.PostBack("ComboBoxPage.aspx", "src=xml", "", "", chosen);
            Assert.Equal("d", r["selected"]);
            Assert.Contains("<span>Delta</span>", Box(r["out:cb1"]));
            Assert.Equal("d", r.HiddenFields()["si_" + C + "_vs"]);
            Assert.Null(r["click"]);
        }

        [Fact]
        public void ItemPostBackRaisesOnItemClick()
        {
            // Naming cb1 and item c raises OnItemClick, and its Capture gives "cb1|c|Gamma".
            Assert.Equal("cb1|c|Gamma", Site.PostBack("ComboBoxPage.aspx", "src=xml&pb=1", "cb1", "c")["click"]);
        }

        [Fact]
        public void BrowserClickOpensTheListAndChoosingAnItemPostsBack()
        {
            string dom = Browser.Dom("ComboBoxPage.aspx", "src=xml&pb=1&lh=60&play=click");
            string res = Regex.Match(dom, "<div id=\"res\">(.*?)</div>", RegexOptions.Singleline).Value;
            // The expected sequence: hidden at start, then visible at opacity 1 with the contents
            // inside cbcvt, the slider shown, the content 60 px high and the list right under the
            // box, then scrolled down by the slider, then hidden again by the second click.
            Assert.Contains("start:hidden open:visible,1,true,slider:,60,under:true down:true again:hidden", res);
            // The over handler logs "ovr:d" before the item takes the over class. Then the click
            // logs "clk:d", shows Delta and fills both fields before the list closes.
            Assert.Contains("ovr:d over:p_Item p_ItemOver clk:d box:Delta,si:d,h:" + C + "_d,after:hidden", res);
            // After the postback the server saw the selection d and raised the click event for d.
            Assert.Contains("sel:d event:d", res);
            Assert.Contains("<span>Delta</span>", Box(dom));
        }

        [Fact]
        public void BrowserHoverOpensAndItemsRunTheirCodeOrNavigate()
        {
            string dom = Browser.Dom("ComboBoxPage.aspx", "src=xml&lh=60&play=hover");
            string res = Regex.Match(dom, "<div id=\"res\">(.*?)</div>", RegexOptions.Singleline).Value;
            // Item b runs its own own() code, so no "clk:b" is logged, and the box still shows
            // Beta.
            Assert.Contains("hover:visible left:hidden auto:true own box:Beta", res);
            // Item a runs the control's click code and then opens its href in its target; with the
            // box pushed near the window's bottom, the list opens above it.
            Assert.Contains("clk:a open:/Land.aspx,_blank above:true", res);
        }
    }
}
