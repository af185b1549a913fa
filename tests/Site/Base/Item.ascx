<%@ Control Language="C#" %>
<script runat="server">
    public SyleTo.WebControls.MenuElement MenuElement;

    protected void Page_Load(object sender, EventArgs e)
    {
        tb.Text = MenuElement.title;
    }
</script>
<asp:TextBox ID="tb" runat="server" /><asp:Button ID="go" runat="server" Text="Go" />
