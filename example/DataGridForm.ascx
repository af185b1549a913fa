<%@ Control Language="C#" %>
<script runat="server">
    // The grid's edit form: filled from the row when it opens for an update.
    protected void Page_Load(object sender, EventArgs e)
    {
        SyleTo.WebControls.GridRow row = SyleTo.WebControls.SyleToDataGrid.EditFormRow;
        if (SyleTo.WebControls.SyleToDataGrid.EditFormMethod == SyleTo.WebControls.SyleToDataGrid.EditFormMethodValues.Update && row != null)
        {
            Name.Text = row.Cells["Name"].Value.ToString();
            City.Text = row.Cells["City"].Value.ToString();
        }
    }
</script>
<div style="background:#ffffff;border:1px solid #7f9db9;padding:8px;">
    Name <asp:TextBox ID="Name" runat="server" /> City <asp:TextBox ID="City" runat="server" />
    <input type="button" value="Save" onclick="dg.SaveForm();" />
    <input type="button" value="Cancel" onclick="dg.CloseForm();" />
</div>
