using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace SyleTo.WebControls.Tests
{
    /// <summary>
    /// A test page, served as "ClassName.aspx": a head, a server form and what Build puts in it.
    /// After rendering it captures what each control built behind the licence check
    /// ("out:ID", "script:ID") and, for the browser, puts the control's markup where its
    /// exterior box stands.
    /// </summary>
    public abstract class TestPage : Page
    {
        public static readonly Dictionary<string, string> Captured = new Dictionary<string, string>();

        protected HtmlForm ServerForm;

        protected static void Capture(string key, string value)
        {
            Captured[key] = value;
        }

        protected string Query(string name, string defaultValue = "")
        {
            return Request.QueryString[name] ?? defaultValue;
        }

        protected override void OnPreInit(System.EventArgs e)
        {
            base.OnPreInit(e);
            Controls.Add(new LiteralControl("<!DOCTYPE html>\n<html>\n"));
            HtmlHead head = new HtmlHead();
            head.Controls.Add(new HtmlTitle());
            Controls.Add(head);
            Controls.Add(new LiteralControl("\n<body>\n"));
            ServerForm = new HtmlForm();
            ServerForm.ID = "form1";
            Controls.Add(ServerForm);
            Build(ServerForm);
            Controls.Add(new LiteralControl("\n" + ClientScript_() + "</body>\n</html>\n"));
        }

        /// <summary>Puts the controls on the form.</summary>
        protected abstract void Build(HtmlForm form);

        /// <summary>Script that plays the user in the browser test, if any.</summary>
        protected virtual string ClientScript_()
        {
            return "";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            StringWriter sw = new StringWriter();
            base.Render(new HtmlTextWriter(sw));
            string html = sw.ToString();
            foreach (SyleToControl c in Find(this))
            {
                Capture("out:" + c.ID, c._OutputCode);
                Capture("script:" + c.ID, c._InstanceScript == null ? "" : c._InstanceScript.ToString());
                string box = c.GetComponentExterior();
                // Unlicensed controls of one kind show the same box: each takes the first one left.
                int at = c._OutputCode != "" && c._OutputCode != box ? html.IndexOf(box) : -1;
                if (at >= 0) html = html.Substring(0, at) + c._OutputCode + html.Substring(at + box.Length);
            }
            writer.Write(html);
        }

        private static IEnumerable<SyleToControl> Find(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is SyleToControl) yield return (SyleToControl)c;
                foreach (SyleToControl d in Find(c)) yield return d;
            }
        }
    }
}
