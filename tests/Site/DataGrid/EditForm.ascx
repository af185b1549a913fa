<%@ Control Language="C#" %>
<%@ Import Namespace="SyleTo.WebControls" %>
<script runat="server">
protected void Page_Load(object sender, System.EventArgs e)
{
	if (SyleToDataGrid.EditFormMethod == SyleToDataGrid.EditFormMethodValues.Update && SyleToDataGrid.EditFormRow != null)
	{
		Name.Text = SyleToDataGrid.EditFormRow.Cells["Name"].Value.ToString();
		City.Text = SyleToDataGrid.EditFormRow.Cells["City"].Value.ToString();
	}
}
</script>
<asp:TextBox ID="Name" runat="server" /><asp:TextBox ID="City" runat="server" /><asp:Label ID="lbl" runat="server" Text="Person" />
