/*
 * Web methods for script callers that save an account type and return grid data through the BLL
 * manager, turning any exception into a string reply.
 */
namespace Accounts
{
	using System;
	using System.Web;
	using System.Web.Services;

	[WebService(Namespace="http://tempuri.org/")]
	[WebServiceBinding(ConformsTo=WsiProfiles.BasicProfile1_1)]
	[System.ComponentModel.ToolboxItem(false)]
	public class AjaxAccess : System.Web.Services.WebService
	{
		[WebMethod]
		public string WsSaveAccountType(string AccountType)
		{
			try
			{
				BO.AccountTypes oBO =new BO.AccountTypes();
				oBO.AccountType=AccountType;
				BLL.AccountTypesManager.SaveAccountType(oBO);
				return "Success";
			}
			catch(Exception ex)
			{
				// Callers tell a failure from "Success" by this "Failed: " prefix followed by the
				// exception message.
				return "Failed: " + ex.Message;
			}
		}

		[WebMethod]
		public string WsBindGrid(string SQL)
		{
			try
			{
				return BLL.AccountTypesManager.GetGridData(SQL).GridData;
			}
			catch(Exception ex)
			{
				return "Failed: " + ex.Message;
			}
		}

	}
}
