/*
 * Holds a table's name, its column descriptions stored as IRow entries, and its row contents as a
 * DataTable. The descriptions and the contents are set separately: PrintSchemaPlain adds the rows,
 * and GetTables calls SetTableData.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DbConverter.AccessDb
{
    public class AccessTable : DbConverter.Databasetable.ITable
    {
        private string m_TableName;
        /// <summary>
        /// Stays null until SetTableData is called.
        /// </summary>
        System.Data.DataTable m_TableData;

        public AccessTable(string name)
        {
           m_TableName = name;  
        }
       
        public void SetTableData(System.Data.DataTable table)
        {
            m_TableData = table;
        }
        public System.Data.DataTable GetTableData()
        {
            return m_TableData;
        }
        /// <summary>
        /// Kept in the order added; GetRow reads by zero-based index.
        /// </summary>
        private List<DbConverter.Databasetable.IRow> accessRows = new List<DbConverter.Databasetable.IRow>(); 
        public void AddRow(DbConverter.Databasetable.IRow row)
        {
            accessRows.Add(row); 
        }

        public string GetName()
        {
            return m_TableName;
        }

        public int GetnumberOfRows()
        {
            return accessRows.Count(); 
        }

        public DbConverter.Databasetable.IRow GetRow(int index)
        {
            return accessRows.ElementAt(index); 
        }
    }
}
