-- The Accounts database, in PostgreSQL's dialect (the SQL Server stand-in in stubs/ hands every
-- statement and procedure call on to PostgreSQL). Safe to load again over an existing database.

CREATE TABLE IF NOT EXISTS ACCOUNTTYPES (
	AccountTypeId serial PRIMARY KEY,
	AccountType varchar(50)
);

-- Saves an account type: a null id inserts a new row, any other id updates that row; returns the id.
CREATE OR REPLACE FUNCTION spSaveUpdateAccountType(accountTypeId integer, accountType text) RETURNS integer AS $$
BEGIN
	IF $1 IS NULL THEN
		INSERT INTO ACCOUNTTYPES (AccountType) VALUES ($2) RETURNING ACCOUNTTYPES.AccountTypeId INTO $1;
	ELSE
		UPDATE ACCOUNTTYPES SET AccountType = $2 WHERE ACCOUNTTYPES.AccountTypeId = $1;
	END IF;
	RETURN $1;
END
$$ LANGUAGE plpgsql;
