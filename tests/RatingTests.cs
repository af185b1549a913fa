/*
 * Builds rating r1 from query options and checks its markup, script settings, postbacks and
 * callbacks. The handlers for OnSegmentClick and CallTheServer capture what they see and append to
 * e.Parameter, so the callback answer shows which handlers ran and in what order. With browser=1 a
 * second, reversed rating r2 is added together with a hidden "log" field. A script then plays
 * hover and click over r1's callbacks and r2's postback, and after the postback writes the log
 * into div#res.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Xunit;

namespace SyleTo.WebControls.Tests
{
    public class RatingPage : TestPage
    {
        /// <summary>
        /// Added to the form last and filled by the click handler, so the server-side click shows
        /// up in the page as div#srv.
        /// </summary>
        private Literal _srv = new Literal();

        protected override void Build(HtmlForm form)
        {
            SyleToRating r = Rating("r1", form);
            if (Query("n") != "") r.SegmentsInTotal = int.Parse(Query("n"));
            r.Orientation = Query("v") == "1" ? SyleToRating.OrientationValues.Vertical : SyleToRating.OrientationValues.Horizontal;
            r.ReadOnly = Query("ro") == "1";
            r.Template = Query("tpl");
            r.AutoPostBackOnSegmentClick = Query("pb") == "1";
            r.AutoCallBackOnSegmentClick = Query("cb") == "1";
            LoadComplete += delegate
            {
                // InvariantCulture makes "2.5" parse the same under any server culture.
                if (Query("val") != "") r.SetValue(double.Parse(Query("val"), System.Globalization.CultureInfo.InvariantCulture));
                if (Query("sel") != "") r.Segments[Query("sel")].selected = true;
            };
            if (Query("browser") == "1")
            {
                // r1 shows SetValue(2) and calls back, r2 fills reversed and posts back; the
                // player's log travels in the field "log" and comes back in the div "res".
                r.AutoCallBackOnSegmentClick = true;
                r.ClientSideOnSegmentClick = "lg('clk '+rt.SegmentID+' '+rt.SegmentValue+' '+rt.SELSEGMENT_ID_LAST+' '+rt.SELSEGMENT_VALUE_LAST);";
                r.ClientSideAfterCallBack = "after();";
                SyleToRating r2 = Rating("r2", form);
                r2.Direction = SyleToRating.DirectionValues.Reversed;
                r2.AutoPostBackOnSegmentClick = true;
                // The log written in the browser is posted back and rendered again.
                // HtmlAttributeEncode keeps quotes in it from ending the attribute.
                form.Controls.Add(new LiteralControl("<input type=\"hidden\" name=\"log\" id=\"log\" value=\"" +
                    HttpUtility.HtmlAttributeEncode(Request.Form["log"] ?? "") + "\" />"));
            }
            form.Controls.Add(_srv);
        }

        private SyleToRating Rating(string id, HtmlForm form)
        {
            SyleToRating r = new SyleToRating();
            r.ID = id;
            r.OnSegmentClick += delegate(object s, RatingEventArgs e)
            {
                string what = "click " + e.ComponentID + " " + e.SegmentID + "=" + e.SegmentValue + " " + (e.RatingSegment != null && e.RatingSegment.id == e.SegmentID);
                Capture("click", what);
                _srv.Text = "<div id=\"srv\">" + what + "</div>";
                // OnSegmentClick runs before CallTheServer, so a callback's parameter ends "|click
                // <id>|call".
                e.Parameter += "|click " + e.SegmentID;
            };
            r.CallTheServer += delegate(object s, RatingEventArgs e)
            {
                Capture("call", e.SegmentID + "=" + e.SegmentValue + " " + e.Parameter);
                e.Parameter += "|call";
            };
            form.Controls.Add(r);
            return r;
        }

        protected override string ClientScript_()
        {
            // Every other page gets no script.
            if (Query("browser") != "1") return "";
            // Segment states: S filled, A filled hover, - empty, a empty hover.
            return @"<script type=""text/javascript"">
window.alert = function (m) { lg('alert ' + m.substring(0, 40)); rating2(); };
var names = { Segment: 'S', SegmentActive: 'A', SegmentDisabled: '-', SegmentDisabledActive: 'a' };
function imgs(id) { return document.getElementById(window['pxcry6Dgbs3dfTo' + id] + '_md').getElementsByTagName('img'); }
function st(id) { var s = '', a = imgs(id); for (var j = 0; j < a.length; j++) s += names[/FileName=(\w+)\.gif/.exec(a[j].src)[1]]; return s; }
function fire(e, name) { e.dispatchEvent(new MouseEvent(name, { bubbles: true })); }
function lg(t) { document.getElementById('log').value += t + ';'; }
var step = 0;
function after() {
	lg('after ' + rt.SELSEGMENT_ID_LAST + ' ' + rt.SELSEGMENT_ID + ' ' + rt.SELSEGMENT_VALUE + ' ' + rt.Parameter + ' ' + st('r1'));
	// Mono's WebForm_DoCallback hands the finished answer to a callback started inside its
	// handler as well, so the next call waits for the handler to end.
	var id = step++ == 0 ? '' : 'nope';
	setTimeout(function () { rt.CallTheServer('r1', id, 'p;q=1'); }, 0);
}
function rating2() {
	var b = imgs('r2');
	fire(b[1], 'mouseover'); lg('r2 over ' + st('r2'));
	fire(b[3], 'click');
}
if (document.getElementById('log').value == '') setTimeout(function () {
	var a = imgs('r1');
	lg('init ' + st('r1'));
	fire(a[3], 'mouseover'); lg('over ' + st('r1'));
	fire(a[3], 'mouseout'); lg('out ' + st('r1'));
	fire(a[2], 'click');
}, 300);
else setTimeout(function () {
	var d = document.createElement('div'); d.id = 'res';
	d.textContent = document.getElementById('log').value + 'r2 ' + st('r2');
	document.body.appendChild(d);
}, 300);
</script>
";
        }
    }

    public class RatingTests
    {
        /// <summary>
        /// Returns the part of each img id after "rt&lt;hex&gt;_" in document order, so segment
        /// order can be compared directly.
        /// </summary>
        private static string[] Ids(string html)
        {
            List<string> ids = new List<string>();
            foreach (Match m in Regex.Matches(html, "<img id=\"rt[0-9A-F]+_(\\w+)\"")) ids.Add(m.Groups[1].Value);
            return ids.ToArray();
        }

        [Fact]
        public void RendersTheSegmentsInOneRowWithHandlersAndStyle()
        {
            Response r = Site.Get("RatingPage.aspx", "n=3");
            string o = r["out:r1"];
            Assert.Equal(new[] { "sgm1", "sgm2", "sgm3" }, Ids(o));
            // A horizontal rating puts all segments in a single table row.
            Assert.Single(Regex.Matches(o, "<tr>"));
            Assert.Equal(3, Regex.Matches(o, "onmouseover=\"rt.v\\(this\\);\" onmouseout=\"rt.u\\(this\\);\" onclick=\"rt.cl\\(this\\);\"").Count);
            Assert.Contains("this.nids='<r><isgm1></isgm1><isgm2></isgm2><isgm3></isgm3></r>';", r["script:r1"]);
            // The embedded CSS keeps CRLF, so every class gets the prefix the markup uses.
            string p = Regex.Match(o, "class=\"(\\w*)RatingDIV\"").Groups[1].Value;
            foreach (string c in new[] { "RatingDIV", "RatingTABLE", "SegmentIMG" })
            {
                Assert.Contains("." + p + c, o);
                Assert.Contains("class=\"" + p + c + "\"", o);
            }
            Assert.Contains("WebResource.axd", Regex.Match(o, "src=\"([^\"]*SegmentDisabled.gif)\"").Value);
        }

        [Fact]
        public void VerticalPutsTheFirstSegmentAtTheBottomAndReadOnlyHasNoHandlers()
        {
            string o = Site.Get("RatingPage.aspx", "v=1&ro=1")["out:r1"];
            // Without n five segments are rendered, each in its own row, from sgm5 at the top to
            // sgm1 at the bottom.
            Assert.Equal(new[] { "sgm5", "sgm4", "sgm3", "sgm2", "sgm1" }, Ids(o));
            Assert.Equal(5, Regex.Matches(o, "<tr><td><img").Count);
            Assert.DoesNotContain("rt.v(", o);
            Assert.DoesNotContain("rt.cl(", o);
        }

        [Fact]
        public void TemplatePlacesSegmentsByIndexAndId()
        {
            string o = Site.Get("RatingPage.aspx", "n=3&tpl=~/Rating/Template.htm")["out:r1"];
            // The template's text A, B and C stays in place, with the segment images put after it
            // in index order.
            Assert.Matches("<div class=\"\\w*RatingDIV\" id=\"rt[0-9A-F]+_md\" onmouseout=\"rt.uM\\(this\\);\"><p>A<img id=\"rt[0-9A-F]+_sgm1\"[^>]*/>B<img id=\"rt[0-9A-F]+_sgm2\"[^>]*/>C<img id=\"rt[0-9A-F]+_sgm3\"[^>]*/></p>\\s*</div>", o);
        }

        [Fact]
        public void SetValueSendsTheValueAndASelectionReplacesIt()
        {
            Response v = Site.Get("RatingPage.aspx", "val=2.5");
            // A value alone is sent as DfVl. With a selection DfVl is dropped and the ssin_ hidden
            // field carries sgm3.
            Assert.Contains("this.DfVl='2.5';", v["script:r1"]);
            Response s = Site.Get("RatingPage.aspx", "val=2.5&sel=sgm3");
            Assert.DoesNotContain("DfVl", s["script:r1"]);
            Assert.Equal("sgm3", s.HiddenFields().First(f => f.Key.StartsWith("ssin_")).Value);
        }

        [Fact]
        public void ClickPostBackRaisesOnSegmentClickAndKeepsTheSelection()
        {
            Response g = Site.Get("RatingPage.aspx", "pb=1");
            Assert.Contains("this.AtPB='true';", g["script:r1"]);
            string ssin = g.HiddenFields().Keys.First(k => k.StartsWith("ssin_"));
            // The ssin_ field name is taken from the GET, and the postback sends sgm4 as both the
            // event argument and the field's value.
            Response r = Site.PostBack("RatingPage.aspx", "pb=1", "r1", "sgm4", new Dictionary<string, string> { { ssin, "sgm4" } });
            Assert.Equal("click r1 sgm4=4 True", r["click"]);
            Assert.Equal("sgm4", r.HiddenFields()[ssin]);
        }

        [Fact]
        public void CallSrvRaisesBothEventsAndAnswersWithTheEncodedParameter()
        {
            Response g = Site.Get("RatingPage.aspx", "cb=1");
            Assert.Contains("this.AtCB='true';", g["script:r1"]);
            string ssin = g.HiddenFields().Keys.First(k => k.StartsWith("ssin_"));
            Response c = Site.Callback("RatingPage.aspx", "cb=1", "r1", "AJX_CMD=CallSrv&SgID=sgm2&Prm=" + Uri.EscapeDataString("a%FA0b") + "&" + ssin + "=sgm1");
            Assert.Equal("click r1 sgm2=2 True", c["click"]);
            Assert.Equal("sgm2=2 a;b|click sgm2", c["call"]);
            Assert.EndsWith("&nbsp;#$RGJ795*sgm2,2,a%FA0b|click sgm2|call", c.Body);

            // rt.CallTheServer without a segment: no segment, value 0.
            Response t = Site.Callback("RatingPage.aspx", "cb=1", "r1", "AJX_CMD=CallSrv&SgID=&Prm=x");
            Assert.Equal("click r1 =0 False", t["click"]);
            Assert.EndsWith("#$RGJ795*,0,x|click |call", t.Body);

            // A segment id that does not exist makes the callback answer with the error text.
            Assert.Contains("Error! SyleTo Rating cannot process CallBack request.", Site.Callback("RatingPage.aspx", "cb=1", "r1", "AJX_CMD=CallSrv&SgID=nope").Body);
        }

        [Fact]
        public void BrowserHoverPaintsAndClicksCallBackAndPostBack()
        {
            // With val=2 the first two segments start filled, which gives "init SS---".
            string dom = Browser.Dom("RatingPage.aspx", "browser=1&val=2");
            string res = Regex.Match(dom, "<div id=\"res\">([^<]*)</div>").Groups[1].Value;
            // Hover fills the segments, and the click on sgm3 calls back. after() first calls with
            // no segment and then with "nope". The error raises an alert, which runs rating2.
            // Clicking r2's fourth image posts back, and r2 is reversed, so it fills from the
            // right as "---SS".
            Assert.Equal(
                "init SS---;over AAAAa;out SS---;clk sgm3 3  2;" +
                "after  sgm3 3 |click sgm3|call SSS--;" +
                "after sgm3 sgm3 3 p;q=1|click |call SSS--;alert Error! SyleTo Rating cannot process Call;" +
                "r2 over aAAAA;r2 ---SS", HttpUtility.HtmlDecode(res));
            Assert.Contains("<div id=\"srv\">click r2 sgm4=4 True</div>", dom);
        }
    }
}
