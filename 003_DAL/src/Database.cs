/*
 * Builds a SQL Server connection string from four appSettings entries, a server, a database, a
 * user id and a password, and runs SQL through it. GetDBReader keeps its connection and command in
 * instance fields, so DisposeDBReader must be called on the same instance to release them. Each
 * instance serves one open reader at a time. ExecuteQuery uses a separate connection that it opens
 * and disposes itself.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

using BO;

namespace DAL
{
	class Database
	{
		private string ConnectionString = string.Empty;
		/// <summary>
		/// Set by GetDBReader and released by DisposeDBReader. A second GetDBReader call before
		/// disposal replaces these references.
		/// </summary>
		private SqlConnection oConnection = null;
		private SqlCommand oCommand = null;

		public Database()
		{
			ConnectionString = GetDbConnectionString();
		}

		public static string GetDbConnectionString()
		{
			string sDbServer = ConfigurationSettings.AppSettings["DatabaseServer"].ToString();
			string Database = ConfigurationSettings.AppSettings["Database"].ToString();
			string dbUserId = ConfigurationSettings.AppSettings["DbUserId"].ToString();
			string dbPassword = ConfigurationSettings.AppSettings["DbPassword"].ToString();

			string sConnectionString = "Data Source=" + sDbServer + ";" +
					"Initial Catalog=" + Database + ";User ID=" + dbUserId + ";Password=" + dbPassword;

			return sConnectionString;
		}

		/// <summary>
		/// Executes a sql and returns a data reader
		/// </summary>
		/// <param name="SQL">sql</param>
		/// <returns>true if the reader has rows</returns>
		public bool GetDBReader(string SQL, out SqlDataReader SqlDataReader)
		{
			SqlDataReader = null;

			if (SQL == null || SQL == "")
				return false;
			
			oConnection = new SqlConnection(ConnectionString);
			oCommand = new SqlCommand(SQL, oConnection);
			oConnection.Open();

			SqlDataReader = oCommand.ExecuteReader(CommandBehavior.CloseConnection);


			return (SqlDataReader.HasRows);
		}

		/// <summary>
		/// Every step is null-checked, so this can be called even when GetDBReader opened nothing.
		/// </summary>
		public void DisposeDBReader(SqlDataReader oReader)
		{
			if (oReader != null)
				if (!oReader.IsClosed)
					oReader.Close();

			if (oCommand != null)
			{
				oCommand.Dispose();
			}
			if (oConnection != null)
			{
				if (oConnection.State != System.Data.ConnectionState.Closed)
					oConnection.Close();

				oConnection.Dispose();
			}
		}

		/// <summary>
		/// Returns the affected-row count from ExecuteNonQuery. The finally block disposes the
		/// command and the connection whether execution succeeds or throws.
		/// </summary>
		public int ExecuteQuery(string sSQL)
		{
			SqlConnection connection = new SqlConnection(ConnectionString);
			SqlCommand cmd = new SqlCommand(sSQL, connection);
			int result = 0;

			try
			{
				connection.Open();
				result = cmd.ExecuteNonQuery();
				connection.Close();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (cmd != null)
				{
					cmd.Dispose();
				}
				if (connection != null)
				{
					if (connection.State != System.Data.ConnectionState.Closed)
						connection.Close();

					connection.Dispose();
				}
			}
			return result;
		}

	}
}
