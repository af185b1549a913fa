/*
 * Builds an include control from the query string (file, header, replace) on a test page, and
 * checks its rendered output under "out:inc" and the page body. The output is checked for the
 * included file, a replaced text, a missing file and a filled-in header.
 */
using System.Web.UI.HtmlControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyleTo.WebControls.Tests
{
    public class IncludePage : TestPage
    {
        protected override void Build(HtmlForm form)
        {
            SyleToInclude inc = new SyleToInclude();
            inc.ID = "inc";
            // Query("file") is used unchanged, so the tests can pass both a relative name and an
            // app-rooted "~/" path.
            inc.IncludeFileURL = Query("file");
            // The control's own OutputHeader is passed as the second argument to Query, so it is
            // kept when no header is given.
            inc.OutputHeader = Query("header", inc.OutputHeader);
            if (Query("replace") != "")
                inc.DataBinding += delegate(object s, IncludeEventArgs e) { e.Contents = Query("replace") + "(" + e.ComponentID + ")"; };
            form.Controls.Add(inc);
        }
    }

    public class IncludeTests
    {
        [Fact]
        public void LocalFileAndAppRootedPathComeThrough()
        {
            Assert.Equal("<p>Included text</p>\n", Site.Get("IncludePage.aspx", "file=Included.htm")["out:inc"]);
            // The relative path and the "~/" path must give byte-identical output.
            Assert.Equal("<p>Included text</p>\n", Site.Get("IncludePage.aspx", "file=~/Included.htm")["out:inc"]);
        }

        [Fact]
        public void DataBindingEventReplacesTheContents()
        {
            Assert.Equal("Other(inc)", Site.Get("IncludePage.aspx", "file=Included.htm&replace=Other")["out:inc"]);
        }

        [Fact]
        public void MissingFileShowsTheErrorBox()
        {
            Response r = Site.Get("IncludePage.aspx", "file=~/Missing.htm");
            // The error marker is in the control's output, but the file name is only checked
            // somewhere in the whole body.
            Assert.Contains("ER:CM0081", r["out:inc"]);
            Assert.Contains("Missing.htm", r.Body);
        }

        [Fact]
        public void OutputHeaderPlaceholdersAreFilled()
        {
            // The header is escaped because brackets, dollar signs and a space would otherwise
            // break the query string.
            Response r = Site.Get("IncludePage.aspx", "file=Included.htm&header=" + System.Uri.EscapeDataString("[$ProductName$ $AssemblyVersion$]"));
            Assert.Contains("[SyleTo Controls Suite 1.0", r.Body);
        }
    }
}
