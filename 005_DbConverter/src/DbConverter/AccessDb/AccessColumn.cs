/*
 * A plain holder for one column's description, implementing IColumn. Each property reads and
 * writes its own backing field, with no checks or conversion. In this document
 * AccessDatabase.PrintSchemaPlain creates and fills these objects from the OLE DB schema, one per
 * source column. It then stores each one in its own AccessRow.
 */
using System;

namespace DbConverter.AccessDb
{
    public class AccessColumn : DbConverter.Databasetable.IColumn
    {
        private string m_ColumnName;

        public string ColumnName
        {
            get { return m_ColumnName; }
            set { m_ColumnName = value; }
        }
        /// <summary>
        /// Filled from DataColumn.MaxLength, which is -1 for types that have no maximum length.
        /// </summary>
        private int m_ColumnSize;

        public int ColumnSize
        {
            get { return m_ColumnSize; }
            set { m_ColumnSize = value; }
        }
        private Type m_DataType;

        public Type DataType
        {
            get { return m_DataType; }
            set { m_DataType = value; }
        }
        private bool m_IsLong;

        public bool IsLong
        {
            get { return m_IsLong; }
            set { m_IsLong = value; }
        }
        /// <summary>
        /// Set from the nullable lookup, then forced to false for primary-key columns.
        /// </summary>
        private bool m_AllowDBNull;

        public bool AllowDBNull
        {
            get { return m_AllowDBNull; }
            set { m_AllowDBNull = value; }
        }
        private bool m_IsUnique;

        public bool IsUnique
        {
            get { return m_IsUnique; }
            set { m_IsUnique = value; }
        }
        private bool m_IsKey;

        public bool IsKey
        {
            get { return m_IsKey; }
            set { m_IsKey = value; }
        }
        private bool m_IsAutoIncrement;

        public bool IsAutoIncrement
        {
            get { return m_IsAutoIncrement; }
            set { m_IsAutoIncrement = value; }
        }
        /// <summary>
        /// Seed and step are copied only for auto-increment columns; for other columns both stay 0.
        /// </summary>
        private long  m_AutoIncrementSeed;

        public long AutoIncrementSeed
        {
            get { return m_AutoIncrementSeed; }
            set { m_AutoIncrementSeed = value; }
        }
        private long m_AutoIncrementStep;

        public long AutoIncrementStep
        {
            get { return m_AutoIncrementStep; }
            set { m_AutoIncrementStep = value; }
        }
        /// <summary>
        /// Holds the default after Validate has mapped it, so a source default "Yes" is stored as
        /// "True"; it is meaningful only when HasDefault is true.
        /// </summary>
        private object m_DefaultValue;

        public object DefaultValue
        {
            get { return m_DefaultValue; }
            set { m_DefaultValue = value; }
        }
        private bool m_HasDefault;

        public bool HasDefault
        {
            get { return m_HasDefault; }
            set { m_HasDefault = value; }
        }
        /// <summary>
        /// Precision and scale are filled only for Decimal, Single and Double columns, and become 0
        /// when the schema leaves them empty.
        /// </summary>
        private long m_Numeric_Precision;

        public long Numeric_Precision
        {
            get { return m_Numeric_Precision; }
            set { m_Numeric_Precision = value; }
        }
        private long m_Numeric_Scale;

        public long Numeric_Scale
        {
            get { return m_Numeric_Scale; }
            set { m_Numeric_Scale = value; }
        }
    }
}
