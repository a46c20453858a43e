/*
 * Page that registers the shared and Ajax client scripts on load, then binds the account type list
 * to the grid.
 */
namespace Accounts
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class _Default : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.GridView gvAccountTypes;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			Common.Script.RenderCommonScript(this.Page, "CommonScript");
			Common.Script.RenderAjaxScript(this.Page, "AjaxScript");
			// A null result from the manager is swapped for an empty list before binding.
			gvAccountTypes.DataSource = BLL.AccountTypesManager.GetAccountTypeList() ?? new BO.AccountTypesList();
			gvAccountTypes.DataBind();
		}

	}
}
