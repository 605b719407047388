-- SQL Server stand-in: the T-SQL functions and operators the service's queries use, for PostgreSQL.
CREATE SCHEMA IF NOT EXISTS dbo;
DO $$ BEGIN EXECUTE format('ALTER DATABASE %I SET search_path = dbo, public', current_database()); END $$;
SET search_path = dbo, public;
CREATE FUNCTION isnull(anycompatible, anycompatible) RETURNS anycompatible AS 'SELECT coalesce($1, $2)' LANGUAGE sql IMMUTABLE;
CREATE FUNCTION getdate() RETURNS timestamp AS 'SELECT localtimestamp' LANGUAGE sql STABLE;
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
CREATE FUNCTION bitnot(boolean) RETURNS boolean AS 'SELECT NOT $1' LANGUAGE sql IMMUTABLE;
CREATE OPERATOR ~ (RIGHTARG = boolean, FUNCTION = bitnot);
