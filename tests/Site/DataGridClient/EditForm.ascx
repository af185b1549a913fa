<%@ Control Language="C#" %>
<div>Name <asp:TextBox ID="Name" runat="server" /> City <asp:TextBox ID="City" runat="server" />
<input type="button" value="Save" onclick="dg.SaveForm();" /> <input type="button" value="Close" onclick="dg.CloseForm();" /></div>
