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

    // A click on a segment posts back and raises OnSegmentClick with the segment's value.
    protected void Rating1_SegmentClick(object sender, RatingEventArgs e)
    {
        RatingLabel.Text = "You rated " + e.SegmentValue + " of 5.";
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

        <h2>Rating</h2>
        <st:SyleToRating ID="Rating1" runat="server" AutoPostBackOnSegmentClick="true" OnOnSegmentClick="Rating1_SegmentClick" />
        <asp:Label ID="RatingLabel" runat="server" />
    </form>
</body>
</html>
