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

    // The DataGrid's rows live in the session, so inserts, updates and deletes last.
    System.Data.DataTable GridData()
    {
        System.Data.DataTable t = (System.Data.DataTable)Session["GridData"];
        if (t == null)
        {
            t = new System.Data.DataTable();
            t.Columns.Add("ID", typeof(int));
            t.Columns.Add("Name");
            t.Columns.Add("City");
            string[] names = { "Kim", "Ann", "Max", "Zoe", "Bob", "Eve", "Tom", "Lea", "Sam", "Ida", "Ben", "Joe" };
            string[] cities = { "Berlin", "Paris", "Rome", "Oslo" };
            for (int i = 0; i < names.Length; i++) t.Rows.Add(i + 1, names[i], cities[i % 4]);
            Session["GridData"] = t;
        }
        return t;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // The grid keeps no data between requests: bind it on every request, callbacks included.
        DataGrid1.DataSource = GridData();
        DataGrid1.EditForm.Path = "~/DataGridForm.ascx";
        DataGrid1.DataBind();
        DataGrid1.Columns["ID"].CellEditingEnabled = false;
    }

    protected void DataGrid1_Insert(object sender, DataGridEventArgs e)
    {
        System.Data.DataTable t = GridData();
        int id = t.Rows.Count == 0 ? 1 : (int)t.Compute("MAX(ID)", "") + 1;
        t.Rows.Add(id, e.EditFormFields["Name"], e.EditFormFields["City"]);
        e.GridRowKeyValue = id.ToString();
    }

    protected void DataGrid1_Update(object sender, DataGridEventArgs e)
    {
        System.Data.DataRow r = GridData().Rows.Find(int.Parse(e.GridRowKeyValue));
        r["Name"] = e.EditFormFields["Name"];
        r["City"] = e.EditFormFields["City"];
    }

    protected void DataGrid1_Delete(object sender, DataGridEventArgs e)
    {
        GridData().Rows.Find(int.Parse(e.GridRowKeyValue)).Delete();
        GridData().AcceptChanges();
    }

    protected void DataGrid1_CellChanged(object sender, DataGridEventArgs e)
    {
        GridData().Rows.Find(e.GridRow.Cells["ID"].Value)[e.GridColumn.ColumnName] = e.CellValue;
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

        <h2>DataGrid</h2>
        <p>Click a header to sort, click a row to select it and click a cell of the selected row to edit it.</p>
        <st:SyleToDataGrid ID="DataGrid1" runat="server" KeyFieldName="ID" PageSize="5" Width="360" Height="180"
            ConfirmTextDelete="Delete the selected row?" OnInsertCommand="DataGrid1_Insert" OnUpdateCommand="DataGrid1_Update"
            OnDeleteCommand="DataGrid1_Delete" OnCellValueChanged="DataGrid1_CellChanged" />
        <p>
            <input type="button" value="New row" onclick="dg.OpenFormForInsert('DataGrid1');" />
            <input type="button" value="Edit selected row" onclick="dg.OpenFormForUpdate('DataGrid1');" />
            <input type="button" value="Delete selected row" onclick="dg.DeleteRow('DataGrid1');" />
        </p>
    </form>
</body>
</html>
