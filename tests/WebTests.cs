/*
 * Drives the running site over HTTP by posting form values to AjaxAccess.asmx web methods and
 * reading the text of each XML answer. The tests then check that answer and the rendered page
 * against rows they save or queries they send.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
	// the site that `bash run.sh test` serves on 127.0.0.1:8080
	public class WebTests
	{
		const string Site = "http://127.0.0.1:8080/";

		static string Call(string method, string name, string value)
		{
			using (WebClient web = new WebClient())
			{
				// The single name and value pair is posted as a form, and the method's string
				// comes back inside one XML element, whose text Root.Value gives.
				byte[] answer = web.UploadValues(Site + "AjaxAccess.asmx/" + method, new NameValueCollection { { name, value } });
				return XDocument.Parse(Encoding.UTF8.GetString(answer)).Root.Value;
			}
		}

		[Fact]
		public void DefaultPageRendersTheScriptsThePreloaderAndTheSavedAccountTypes()
		{
			string name = "Page " + Guid.NewGuid().ToString("N");
			Assert.Equal("Success", Call("WsSaveAccountType", "AccountType", name));
			using (WebClient web = new WebClient())
			{
				string page = web.DownloadString(Site + "Default.aspx");
				Assert.Contains("function Trim(StringValue)", page);
				Assert.Contains("function PostXmlHttp(URL, CallBackFunction, Parameters)", page);
				Assert.Contains("<div id='HiddenDiv'", page);
				Assert.Contains("src='blank.gif'", page);
				Assert.Contains("id=\"gvAccountTypes\"", page);
				// Finding the GUID-named row saved above shows the grid holds rows saved just
				// before this request.
				Assert.Contains(name, page);
			}
		}

		[Fact]
		public void WsSaveAccountTypeSavesANameAndRefusesAnEmptyOne()
		{
			Assert.Equal("Success", Call("WsSaveAccountType", "AccountType", "Savings"));
			Assert.Equal("Failed: Cannot save an Account Type without a valid property.", Call("WsSaveAccountType", "AccountType", ""));
		}

		[Fact]
		public void WsBindGridGivesTheRowsAsAScriptArray()
		{
			// In this verbatim string, each row becomes an array of strings, with quotes and
			// backslashes escaped for script, so the value Say "hi" \ now comes back as "Say
			// \"hi\" \\ now".
			Assert.Equal(@"[[""1"", ""Say \""hi\"" \\ now""], [""2"", ""Checking""]]",
				Call("WsBindGrid", "SQL", @"SELECT 1 AS ID, 'Say ""hi"" \ now' AS NAME UNION ALL SELECT 2, 'Checking'"));
			// A query with no rows gives an empty string, not an empty array.
			Assert.Equal("", Call("WsBindGrid", "SQL", "SELECT * FROM ACCOUNTTYPES WHERE 1 = 0"));
		}

		[Fact]
		public void WsBindGridAnswersFailedWithTheDatabasesMessage()
		{
			// Mono's SqlException.Message repeats the error's text on a line of its own
			Assert.StartsWith("Failed: relation \"nosuchtable\" does not exist", Call("WsBindGrid", "SQL", "SELECT * FROM NOSUCHTABLE"));
		}
	}
}
