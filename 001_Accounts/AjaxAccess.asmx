<%@ WebService Language="C#" Class="Accounts.AjaxAccess" %>
