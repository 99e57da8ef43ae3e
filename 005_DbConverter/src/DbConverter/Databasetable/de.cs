/*
 * Defines the shape that the converters work with. A table has a name, a DataTable of contents and
 * a list of rows, and each row holds column descriptions. The Access classes in this document use
 * rows as containers for single column descriptions. They do not use them for data records.
 */
using System;

namespace DbConverter.Databasetable
{
    public interface IColumn
    {
        /// <summary>
        /// Scale and precision are 0 when the source column is not numeric.
        /// </summary>
        long Numeric_Scale { get; set; }
       
        long Numeric_Precision { get; set; }
       
        long AutoIncrementStep { get; set; }

        long AutoIncrementSeed { get; set; }

        bool HasDefault { get; set; }

        object DefaultValue { get; set; }

        bool IsLong { get; set; }

        bool AllowDBNull { get; set; }

        bool IsUnique { get; set; }

        bool IsKey { get; set; }

        bool IsAutoIncrement { get; set; }

        System.String ColumnName { get; set; }

        Type DataType { get; set; }

        int ColumnSize { get; set; }

    }

    public interface IRow
    {

        void AddColumn(IColumn column);

        int GetnumberOfColumns();

        IColumn GetColumn(int index); 


    }

    public interface ITable
    {
        /// <summary>
        /// The DataTable holds the actual records, kept apart from the descriptions reached through
        /// GetRow.
        /// </summary>
        void SetTableData(System.Data.DataTable table); 

        System.Data.DataTable GetTableData(); 
        void AddRow(IRow iRow);

        string GetName(); 

        int GetnumberOfRows();

        IRow GetRow(int index);

    }
   
}
