<%@ Page Language="C#" Inherits="Accounts._Default" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
	<title>Account Types</title>
	<script type="text/javascript">
		function SaveAccountType()
		{
			PostXmlHttp('AjaxAccess.asmx/WsSaveAccountType', 'SaveAccountTypeCallBack', 'AccountType=' + encodeURIComponent(Trim(document.getElementById('txtAccountType').value)));
		}

		function ReadAnswer()
		{
			document.getElementById('HiddenDiv').style.display = 'none';
			ParseXml(xmlHttp.responseText);
			var answer = returnParseXml.textContent;
			if (answer.indexOf('Failed: ') == 0)
			{
				alert(answer);
				return null;
			}
			return answer;
		}

		function SaveAccountTypeCallBack()
		{
			if (xmlHttp.readyState == 4 && ReadAnswer() == 'Success')
			{
				document.getElementById('txtAccountType').value = '';
				PostXmlHttp('AjaxAccess.asmx/WsBindGrid', 'BindGridCallBack', 'SQL=' + encodeURIComponent('SELECT ACCOUNTTYPEID, ACCOUNTTYPE FROM ACCOUNTTYPES ORDER BY ACCOUNTTYPEID'));
			}
		}

		function BindGridCallBack()
		{
			var answer;
			if (xmlHttp.readyState != 4 || (answer = ReadAnswer()) == null)
				return;
			var grid = document.getElementById('gvAccountTypes');
			while (grid.rows.length > 0)
				grid.deleteRow(0);
			var rows = [['AccountTypeId', 'AccountType']].concat(answer == '' ? [] : JSON.parse(answer));
			for (var i = 0; i < rows.length; i++)
			{
				var row = grid.insertRow(-1);
				for (var j = 0; j < rows[i].length; j++)
					row.insertCell(-1).textContent = rows[i][j];
			}
		}
	</script>
</head>
<body>
	<form id="form1" runat="server">
		<input type="text" id="txtAccountType" />
		<input type="button" value="Save" onclick="SaveAccountType()" />
		<asp:GridView ID="gvAccountTypes" runat="server" AutoGenerateColumns="false" EmptyDataText="No account types saved yet.">
			<Columns>
				<asp:BoundField DataField="AccountTypeId" HeaderText="AccountTypeId" />
				<asp:BoundField DataField="AccountType" HeaderText="AccountType" />
			</Columns>
		</asp:GridView>
	</form>
</body>
</html>
