/*
 * Exercises the account-type manager's save, lookup, list and validation calls against a live
 * database, with each saving test writing its own row that has a GUID in its name.
 */
using System;
using BLL;
using BO;
using Xunit;

namespace Tests
{
	// BLL.AccountTypesManager as the program calls it, against the database behind the stand-in
	public class AccountTypesManagerTests
	{
		static AccountTypes Saved(string name)
		{
			// The GUID suffix keeps each saved name distinct, so the list check matches this row
			// and no row left by an earlier run.
			AccountTypes record = new AccountTypes { AccountType = name + " " + Guid.NewGuid().ToString("N") };
			int id = AccountTypesManager.SaveAccountType(record);
			// SaveAccountType must both return the new id and write it back into the record, and
			// the update test relies on that id.
			Assert.True(id > 0);
			Assert.Equal(id, record.AccountTypeId);
			return record;
		}

		[Fact]
		public void GetAccountTypeGivesTheSavedRecordAndNullForAnUnknownId()
		{
			AccountTypes record = Saved("Savings");
			AccountTypes found = AccountTypesManager.GetAccountType(record.AccountTypeId);
			Assert.Equal(record.AccountTypeId, found.AccountTypeId);
			Assert.Equal(record.AccountType, found.AccountType);
			// int.MaxValue is an id no saved row is expected to have, so lookup must give null
			// rather than throw.
			Assert.Null(AccountTypesManager.GetAccountType(int.MaxValue));
		}

		[Fact]
		public void GetAccountTypeListHoldsTheSavedRecord()
		{
			AccountTypes record = Saved("Checking");
			Assert.Contains(AccountTypesManager.GetAccountTypeList(), a => a.AccountTypeId == record.AccountTypeId && a.AccountType == record.AccountType);
		}

		[Fact]
		public void SaveAccountTypeWithAnIdUpdatesThatRow()
		{
			AccountTypes record = Saved("Loan");
			int id = record.AccountTypeId;
			record.AccountType = "Mortgage";
			Assert.Equal(id, AccountTypesManager.SaveAccountType(record));
			Assert.Equal(id, record.AccountTypeId);
			Assert.Equal("Mortgage", AccountTypesManager.GetAccountType(id).AccountType);
		}

		[Fact]
		public void ValidateSaveAccountTypeRefusesARecordWithoutName()
		{
			// Without the flag, validation throws just as it does with true, while false turns the
			// same failure into a false return.
			Assert.Throws<Exception>(() => AccountTypesManager.ValidateSaveAccountType(new AccountTypes()));
			Assert.False(AccountTypesManager.ValidateSaveAccountType(new AccountTypes(), false));
			Assert.Throws<Exception>(() => AccountTypesManager.ValidateSaveAccountType(new AccountTypes(), true));
			Assert.True(AccountTypesManager.ValidateSaveAccountType(new AccountTypes { AccountType = "Savings" }, true));
		}
	}
}
