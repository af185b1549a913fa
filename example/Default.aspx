<%@ Page Language="C#" %>
<%@ Register Assembly="SyleTo.WebControls" Namespace="SyleTo.WebControls" TagPrefix="st" %>
<script runat="server">
    protected void Page_Init(object sender, EventArgs e)
    {
        // The DataBinding event may change what the Include inserts.
        Include1.DataBinding += delegate(object s, IncludeEventArgs args)
        {
            args.Contents = args.Contents.Replace("$Time$", DateTime.Now.ToString("HH:mm:ss"));
        };
    }

    // Raised by the postback of a ComboBox item (AutoPostBackOnItemClick="true").
    protected void ComboBox1_ItemClick(object sender, ComboBoxEventArgs e)
    {
        ComboBoxResult.Text = "You chose " + e.ComboBoxElement.title + " (" + e.ItemID + ").";
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SyleTo.WebControls example</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>SyleTo.WebControls</h1>

        <h2>Include</h2>
        <st:SyleToInclude ID="Include1" runat="server" IncludeFileURL="~/Welcome.htm" />

        <h2>ComboBox</h2>
        <st:SyleToComboBox ID="ComboBox1" runat="server" AutoPostBackOnItemClick="true" OnOnItemClick="ComboBox1_ItemClick" />
        <p><asp:Label ID="ComboBoxResult" runat="server" /></p>
    </form>
</body>
</html>
