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

    // A click on a menu item posts back (AutoPostBackOnItemClick) and raises OnItemClick; Home
    // turns the flag off in Menu.xml and navigates to its href instead.
    protected void Menu1_ItemClick(object sender, SyleTo.WebControls.MenuEventArgs e)
    {
        MenuClicked.Text = "You clicked " + e.MenuElement.title + " (" + e.ItemID + ").";
    }

    protected void TreeView1_ItemClick(object sender, TreeViewEventArgs e)
    {
        // A click on an item posts back (AutoPostBackOnItemClick): show it and the checked items.
        System.Collections.Generic.List<string> titles = new System.Collections.Generic.List<string>();
        foreach (TreeViewElement item in TreeView1.GetCheckedItems())
        {
            titles.Add(item.title);
        }
        TreeView1Info.Text = "Clicked: " + Server.HtmlEncode(e.TreeViewElement.title) +
            "; checked: " + Server.HtmlEncode(string.Join(", ", titles.ToArray()));
    }

    // Raised by the postback of a ComboBox item (AutoPostBackOnItemClick="true").
    protected void ComboBox1_ItemClick(object sender, ComboBoxEventArgs e)
    {
        ComboBoxResult.Text = "You chose " + e.ComboBoxElement.title + " (" + e.ItemID + ").";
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

        <h2>Menu</h2>
        <st:SyleToMenu ID="Menu1" runat="server" StructureFileURL="~/Menu.xml" AutoPostBackOnItemClick="true" OnOnItemClick="Menu1_ItemClick" />
        <p><asp:Label ID="MenuClicked" runat="server" /></p>

        <h2>TreeView</h2>
        <st:SyleToTreeView ID="TreeView1" runat="server" CheckBoxes="true" AutoPostBackOnItemClick="true"
            OnOnItemClick="TreeView1_ItemClick" />
        <p><asp:Label ID="TreeView1Info" runat="server" /></p>

        <h2>ComboBox</h2>
        <st:SyleToComboBox ID="ComboBox1" runat="server" AutoPostBackOnItemClick="true" OnOnItemClick="ComboBox1_ItemClick" />
        <p><asp:Label ID="ComboBoxResult" runat="server" /></p>

        <h2>Rating</h2>
        <st:SyleToRating ID="Rating1" runat="server" AutoPostBackOnSegmentClick="true" OnOnSegmentClick="Rating1_SegmentClick" />
        <asp:Label ID="RatingLabel" runat="server" />
    </form>
</body>
</html>
