<%@ Page Language="C#" Inherits="_Default" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Фотоальбом</title></head>
<body>
<form id="MyForm" runat="server" enctype="multipart/form-data">
    <asp:FileUpload ID="FileUpload1" runat="server" />
    <asp:Button ID="Button1" runat="server" Text="Показать" OnClick="Button1_Click" />
    <asp:Button ID="Button2" runat="server" Text="Очистить" OnClick="Button2_Click" />
    <asp:Label ID="Label3" runat="server" Text="Столбцов:" />
    <asp:TextBox ID="TextBox3" runat="server" Columns="3" />
    <asp:TextBox ID="TextBox1" runat="server" style="display:none" />
    <asp:TextBox ID="TextBox2" runat="server" style="display:none" />
    <br /><asp:Label ID="Label1" runat="server" />
    <br /><asp:Label ID="Label2" runat="server" Text="Щёлкните по картинке, чтобы открыть файл" />
</form>
</body>
</html>
