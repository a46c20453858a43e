/*
 * Holds an account type's id, name and grid data as plain get/set properties, with a list subclass
 * to group them.
 */
using System.Collections.Generic;

namespace BO
{
    public class AccountTypesList : List<AccountTypes>
    {
    }

    public class AccountTypes
    {
        private string accType = string.Empty;
        /// <summary>
        /// A new instance reports -1 here until AccountTypeId is assigned; both strings start
        /// empty, not null.
        /// </summary>
        private int accTypeId = -1;
        private string gridData = string.Empty;

        public string GridData
        {
            get { return gridData; }
            set { gridData = value; }
        }
        public int AccountTypeId
        {
            get { return accTypeId; }
            set { accTypeId = value; }
        }
        public string AccountType
        {
            get { return accType; }
            set { accType = value; }
        }
    }
}
