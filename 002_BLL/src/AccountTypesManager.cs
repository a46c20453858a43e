/*
 * Offers static account type operations that pass straight through to the data layer, with
 * validation only on save. Saving rejects an empty account type name, then stores the returned id
 * on the caller's object.
 */
using System;
using BO;
using DAL;

namespace BLL
{
    public class AccountTypesManager
    {
        public static BO.AccountTypes GetAccountType(int accountTypeId)
        {
            return DAL.AccountTypesDB.GetAccountType(accountTypeId);
        }

        public static BO.AccountTypes GetGridData(String SQL)
        {
            return DAL.AccountTypesDB.GetGridData(SQL);
        }

        public static BO.AccountTypesList GetAccountTypeList()
        {
            return DAL.AccountTypesDB.GetAccountTypeList();
        }

        public static int SaveAccountType(BO.AccountTypes accounts)
        {
            //Validte all the business rules
            ValidateSaveAccountType(accounts); 

            // The id from the data layer is written back onto the passed object, so the caller
            // also sees it.
            accounts.AccountTypeId = DAL.AccountTypesDB.SaveAccountType(accounts);
            return accounts.AccountTypeId;
        }

        public static void ValidateSaveAccountType(BO.AccountTypes Accounts)
        {
            if (string.IsNullOrEmpty(Accounts.AccountType))
            {
                throw new Exception("Cannot save an Account Type without a valid property.");
            }
        }

        /// <summary>
        /// Same check, but when throwError is false a null or empty AccountType returns false
        /// instead of throwing.
        /// </summary>
        public static Boolean ValidateSaveAccountType(BO.AccountTypes Accounts, Boolean throwError)
        {
            Boolean retVal = true;

            if (string.IsNullOrEmpty(Accounts.AccountType)) { retVal = false; }
            if (retVal == false && throwError == true) { throw new Exception("Cannot save an Account Type without a valid property."); }

            return retVal;
        }
    }
}
