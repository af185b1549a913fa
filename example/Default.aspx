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
    </form>
</body>
</html>
