// Stand-in for the host program's API (database access): checks that a table has the columns a
// caller needs, from the connection's schema.
using BosMon.Exceptions;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace BosMon.DBManagement
{
    public static class DBManager
    {
        public enum VerifyTableMode
        {
            /// <summary>Missing columns are left as they are.</summary>
            Ignore,
            /// <summary>Missing columns throw.</summary>
            Require
        }

        public static void VerifyTableStructure(IBosMonDbConnection connection, string table, string[] columns, VerifyTableMode mode)
        {
            DataTable schema = ((DbConnection)connection).GetSchema("Columns");
            var present = schema.Rows.Cast<DataRow>()
                .Where(row => string.Equals(row["TABLE_NAME"] as string, table, StringComparison.OrdinalIgnoreCase))
                .Select(row => row["COLUMN_NAME"] as string)
                .ToList();
            if (present.Count == 0)
                throw new BosMonException("table " + table + " not found");
            string missing = columns.FirstOrDefault(c => !present.Contains(c, StringComparer.OrdinalIgnoreCase));
            if (missing != null && mode == VerifyTableMode.Require)
                throw new BosMonException("table " + table + " has no column " + missing);
        }
    }
}
