/*
 * Reads and saves account types through SQL Server. FillDataRecord maps one row to an AccountTypes
 * object for the single-row and list reads. GetGridData instead runs caller-supplied SQL and
 * flattens every column of every row into one string, stored in AccountTypes.GridData, with
 * EscapeGridValue escaping each cell. Single reads and grid reads go through a Database instance,
 * which must open and then dispose its own reader. Saves and list reads open their own connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;

using BO;

namespace DAL
{
    public class AccountTypesDB
    {

        #region Fill Methods

        //********************************************************************************//
        /// <summary>
        /// Fill 
        /// </summary>
        /// <param name="myDataRecord"></param>
        /// <returns></returns>
        //********************************************************************************//
        private static AccountTypes FillDataRecord(IDataRecord myDataRecord)
        {            
            AccountTypes AccountTypesPartial = new AccountTypes();

            AccountTypesPartial.AccountTypeId = myDataRecord.GetInt32(myDataRecord.GetOrdinal("AccountTypeId"));

            if (!myDataRecord.IsDBNull(myDataRecord.GetOrdinal("AccountType")))
            {
                AccountTypesPartial.AccountType = myDataRecord.GetString(myDataRecord.GetOrdinal("AccountType"));
            }

            return AccountTypesPartial;
        }

        //********************************************************************************//
        /// <summary>
        /// Fill 
        /// </summary>
        /// <param name="myDataReader"></param>
        /// <returns></returns>
        //********************************************************************************//
        private static AccountTypes FillGridData(SqlDataReader myDataReader)
        {
            AccountTypes AccountTypesPartial = new AccountTypes();

            while (myDataReader.Read())
            {
                // GridData is still empty only while the first row is handled, so that row opens
                // the outer bracket and later rows are joined with a leading comma.
                if (AccountTypesPartial.GridData == string.Empty ||
                    AccountTypesPartial.GridData.Length == 0)
                {

                    for (int i = 0; i < myDataReader.FieldCount; i++)
                    {

                        if (i == 0)
                            AccountTypesPartial.GridData = @"[[""" + EscapeGridValue(myDataReader[i].ToString()) + @"""";
                        else
                            AccountTypesPartial.GridData += @", """ + EscapeGridValue(myDataReader[i].ToString()) + @"""";
                    }

                    AccountTypesPartial.GridData += "]";
                }
                else
                {
                    for (int i = 0; i < myDataReader.FieldCount; i++)
                    {
                        if (i == 0)
                            AccountTypesPartial.GridData += @", [""" + EscapeGridValue(myDataReader[i].ToString()) + @"""";
                        else
                            AccountTypesPartial.GridData += @", """ + EscapeGridValue(myDataReader[i].ToString()) + @"""";
                    }

                    AccountTypesPartial.GridData += "]";
                }                
            }

            // The outer bracket is closed only if something was written. With no rows, GridData
            // keeps the value a new AccountTypes gave it.
            if (AccountTypesPartial.GridData != string.Empty || AccountTypesPartial.GridData.Length > 0)
                AccountTypesPartial.GridData += "]";

            return AccountTypesPartial;
        }

        private static string EscapeGridValue(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        #endregion

        #region Get methods

        //********************************************************************************//
        /// <summary>
        /// GetAccountType
        /// </summary>
        /// <param name="accountTypeId"></param>
        /// <returns></returns>
        //********************************************************************************//
        public static AccountTypes GetAccountType(int accountTypeId)
        {
            string SQL = string.Empty;
            AccountTypes account = null;

            Database oDataLayer = new Database();

            SQL = @"SELECT * FROM ACCOUNTTYPES WHERE ACCOUNTTYPEID = " + accountTypeId;

            SqlDataReader myDataReader = null;
            try
            {
                oDataLayer.GetDBReader(SQL, out myDataReader);

                if (myDataReader.Read())
                {
                    account = FillDataRecord(myDataReader);
                }
            }
            finally
            {
                // Closes the reader and releases the connection and command that GetDBReader
                // stored on this Database instance. It runs in finally, so they are released even
                // if reading a row throws.
                oDataLayer.DisposeDBReader(myDataReader);
            }
            myDataReader.Dispose();

            return account;
        }

		//********************************************************************************//
		/// <summary>
		/// GetGridData
		/// </summary>
		/// <param name="SQL"></param>
		/// <returns></returns>
		//********************************************************************************//
		public static AccountTypes GetGridData(string SQL)
		{
			AccountTypes account = null;

			Database oDataLayer = new Database();

			SqlDataReader myDataReader = null;
			try
			{
				oDataLayer.GetDBReader(SQL, out myDataReader);

				account = FillGridData(myDataReader);
			}
			finally
			{
				oDataLayer.DisposeDBReader(myDataReader);
			}
			myDataReader.Dispose();

			return account;
		}
        #endregion

        #region Save/Delete methods

        //********************************************************************************//
        /// <summary>
        /// SaveAccountType
        /// </summary>
        /// <param name="accounts"></param>
        /// <returns></returns>
        //********************************************************************************//
        public static int SaveAccountType(AccountTypes accounts)
        {
            int result = 0;

            using (SqlConnection connection = new SqlConnection(Database.GetDbConnectionString()))
            {
                SqlCommand command = new SqlCommand("spSaveUpdateAccountType", connection);
                command.CommandType = CommandType.StoredProcedure;

                if (accounts.AccountTypeId == -1)
                {
                    command.Parameters.AddWithValue("@accountTypeId", System.DBNull.Value);
                }
                else
                {
                    command.Parameters.AddWithValue("@accountTypeId", accounts.AccountTypeId);
                }
                
                command.Parameters.AddWithValue("@accountType", accounts.AccountType);

                // A parameter's ReturnValue is only populated once ExecuteNonQuery has finished,
                // so p.Value is read afterwards.
                SqlParameter p = command.CreateParameter();
                p.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(p);

                connection.Open();
                command.ExecuteNonQuery();

                result = Convert.ToInt32(p.Value);
                connection.Close();
            }

            return result;
        }
        #endregion


        #region List Retrieval methods

        //********************************************************************************//
        /// <summary>
        /// GetAccountTypeList
        /// </summary>
        /// <returns></returns>
        //********************************************************************************//
        public static AccountTypesList GetAccountTypeList()
        {
            AccountTypesList accountTypesList = null;

            using (SqlConnection connection = new SqlConnection(Database.GetDbConnectionString()))
            {
                SqlCommand command = new SqlCommand("SELECT * FROM ACCOUNTTYPES", connection);
                command.CommandType = CommandType.Text;
                connection.Open();

                using (SqlDataReader myDataReader = command.ExecuteReader())
                {
                    if (myDataReader.HasRows)
                    {
                        accountTypesList = new AccountTypesList();

                        while (myDataReader.Read())
                        {
                            accountTypesList.Add(FillDataRecord(myDataReader));
                        }
                    }

                    myDataReader.Close();
                }
            }

            return accountTypesList;
        }
        #endregion
    }
}
