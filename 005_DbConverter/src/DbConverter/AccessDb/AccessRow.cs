/*
 * Keeps an ordered list of column descriptions. AddColumn appends to the end, and GetColumn reads
 * by zero-based position; an index outside 0 to count minus one throws
 * ArgumentOutOfRangeException. In this document each row holds exactly one column.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DbConverter.AccessDb
{
    public class AccessRow : DbConverter.Databasetable.IRow
    {
        private List<DbConverter.Databasetable.IColumn> accessColumns = new
            List<DbConverter.Databasetable.IColumn>();
        public void AddColumn(DbConverter.Databasetable.IColumn column)
        {
            accessColumns.Add(column);
        }

        public int GetnumberOfColumns()
        {
            return accessColumns.Count();
        }

        public DbConverter.Databasetable.IColumn GetColumn(int index)
        {
            return accessColumns.ElementAt(index);
        }
    }
}
