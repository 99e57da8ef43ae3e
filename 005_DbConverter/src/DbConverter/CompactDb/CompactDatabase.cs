/*
 * Writes converted tables into a SQL Server Compact database and reports progress and failures
 * through events. CreateDatabase makes the file named by the connection string. CreateTables then
 * walks the converter's table list, builds each column definition through Datatype and creates
 * missing tables with their primary keys. InsertData copies one table's rows with parameterised
 * INSERTs, cleaning every value through a per-type validator, and then runs a fixed SenPara
 * update. A SqlCeException caught in these steps is passed to an event rather than rethrown, and
 * later steps go on. The connection string must be set before any of this, and tables must exist
 * before their data is inserted.
 */
namespace DbConverter.CompactDb
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data;
    using System.Data.SqlServerCe;

    using DbConverter.AccessDb;
    using DbConverter.Databasetable;

    public class CompactDatabase : IDatabase
    {
        public event CreationErrorHandler CreationError;
        public event TableDataInsertedHandler TableDataInserted;
        public event InsertionErrorHandler InsertionError;
        public event RowInsertedHandler RowInserted;
        public event TableCreatedHandler TableCreated;
        public event DatabaseCreatedHandler DatabaseCreated;
        public event ErrorCreatingDatabaseHandler ErrorCreatingDatabase;
        public event SchemaReceivedHandler SchemaTableReceived;
        public event DataReceivedHandler TableDataReceived;
        public event ErrorReceivingDataHandler ErrorReceivingData;
        public event ErrorReceivingSchemaHandler ErrorReceivingSchema;
        public event ValueDisplacementHandler ValueDisplacement;

        /// <summary>
        /// Used only as a factory: each getDataType call on it returns a fresh type-specific
        /// validator.
        /// </summary>
        private Datatype m_Datatype = new Datatype();
        private String m_Connectionstring;
        /// <summary>
        /// Set by CreateTables to the converter whose tables are being built.
        /// </summary>
        private Dbconverter m_Converter;

        public CompactDatabase()
        {
            m_Datatype = new Datatype();
        }

        public void SetConnectionString(String ConnectionString)
        {
            m_Connectionstring = ConnectionString;
        }

        public String GetConnectionString()
        {
            return m_Connectionstring;
        }

        /// <summary>
        /// Returns a new, unopened connection each time; callers open and close it themselves.
        /// </summary>
        private SqlCeConnection getConnection()
        {
            return new SqlCeConnection(GetConnectionString());
        }

        public void CreateDatabase()
        {
            String connection = GetConnectionString();

            try
            {
                using (SqlCeEngine engine = new SqlCeEngine(connection))
                {
                    engine.CreateDatabase();
                }
                // Reached only if the engine call did not throw, so DatabaseCreated means the file
                // was made.
                if (DatabaseCreated != null)
                {
                    DatabaseCreated(this, connection);
                }
            }
            catch (SqlCeException e)
            {
                if (ErrorCreatingDatabase != null)
                {
                    ErrorCreatingDatabase(this, connection, e.Message);
                }
            }
        }

        /// <summary>
        /// Tables are created in list order. GetTables is asked again on every pass, so the list
        /// must not change while this runs.
        /// </summary>
        public void CreateTables(Dbconverter converter)
        {
            m_Converter = converter;

            for (int i = 0; i < converter.GetTables().Count; i++)
            {
                ITable row = converter.GetTables().ElementAt(i);
                string columnsString;
                string keysString;

                GenerateColumns(row, out columnsString, out keysString);
                CreateTable(row, columnsString, keysString);
            }
        }

        /// <summary>
        /// If the table already exists, nothing runs and TableCreated is not raised. Otherwise the
        /// key is added in a second statement, e.g. table Sensor with keys "PRIMARY KEY ([Id])"
        /// gets constraint [PK Sensor].
        /// </summary>
        public void CreateTable(ITable table, String ColumnsString, String KeysString)
        {
            SqlCeConnection conn = null;

            try
            {
                conn = getConnection();
                conn.Open();

                SqlCeCommand cmdCreateTable = conn.CreateCommand();
                // TableExist opens its own second connection while this one is still open.
                if (TableExist(table.GetName()) == false)
                {
                    cmdCreateTable.CommandText = "CREATE TABLE [" + table.GetName() + "] (" + ColumnsString + ")";
                    cmdCreateTable.ExecuteNonQuery();

                    if (KeysString.Equals(String.Empty) == false)
                    {
                        cmdCreateTable.CommandText = "ALTER TABLE [" + table.GetName() + "] ADD CONSTRAINT [PK " + table.GetName() + "] " + KeysString;
                        cmdCreateTable.ExecuteNonQuery();
                    }

                    if (TableCreated != null)
                    {
                        TableCreated(this, table.GetName());
                    }
                }
            }
            catch (SqlCeException e)
            {
                if (CreationError != null)
                {
                    CreationError(this, table.GetName(), " Whole table ", e.Message);
                }
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// ExecuteScalar gives null when no row matches, so a missing table gives false. A
        /// SqlCeException is swallowed and also gives false.
        /// </summary>
        private Boolean TableExist(String tablename) 
        {
            object val = null;
            try 
            {
                SqlCeConnection conn = getConnection();
                conn.Open();

                using (SqlCeCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT 1 FROM Information_Schema.Tables WHERE TABLE_NAME = @tableName";
                    cmd.Parameters.AddWithValue("tableName", tablename);
                    val = cmd.ExecuteScalar();
                    conn.Close();
                }
            }
            catch (SqlCeException)
            {
            }

            return val != null;
        }

        /// <summary>
        /// The DataTable's column order must match the schema order from GetRow, because values and
        /// parameter names are paired by index. A failing row is reported through InsertionError
        /// and the loop moves on to the next row.
        /// </summary>
        public void InsertData(ITable iTable)
        {
            DataTable dataTable = iTable.GetTableData();

            SqlCeConnection conn = getConnection();
            conn.Open();
            try
            {
            // IDENTITY_INSERT ON lets the source key values go into IDENTITY columns unchanged, so
            // they keep matching other tables; it is switched OFF after the rows.
            SetIdentityInsert(conn, true, dataTable.TableName);


            // For columns Id, Name and Val this gives "[Id], [Name], [Val]". The "@" call gives
            // "@p0, @p1, @p2", whose split pieces keep a leading space until Trim.
            String columns = ListColumns(iTable, "");
            String seq_values = ListColumns(iTable, "@");
            String[] paramNames = seq_values.Split(',');

            String InsertSQL = String.Empty;

            foreach (DataRow row in dataTable.Rows) // row i.e. the stuff in the rows.
            {
                Object[] values = ListValues(row, iTable);

                // The text is the same for every row; only the parameter values differ.
                InsertSQL = "INSERT INTO [" + dataTable.TableName + "] (" + columns + ")  VALUES(" + seq_values + ")";

                using (SqlCeCommand cmdInsert = new SqlCeCommand(InsertSQL, conn))
                {
                    try
                    {
                        for (int i = 0; i < paramNames.Length; i++)
                        {
                            // Parameter i takes value i, so the schema count must not exceed the
                            // number of items in the row.
                            cmdInsert.Parameters.AddWithValue(paramNames[i].Trim(), values[i]);
                        }
                        cmdInsert.ExecuteNonQuery();

                        if (RowInserted != null)
                        {
                            RowInserted(this, dataTable.TableName, "");
                        }
                    }
                    catch (SqlCeException e)
                    {
                        if (InsertionError != null)
                        {
                            InsertionError(this, dataTable.TableName, InsertSQL, "", e.Message + " " +e.InnerException);
                        }
                    }
                }
            }

            SetIdentityInsert(conn, false, dataTable.TableName);
            //Gets rid of any inconsistency in the database
            FixDatabaseInconsistency();
            if (TableDataInserted != null)
            {
                TableDataInserted(this, dataTable.TableName);
            }
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Any SqlCeException from the statement is dropped, so inserting goes on whether or not
        /// the setting took effect.
        /// </summary>
        private void SetIdentityInsert(SqlCeConnection conn, Boolean toggle, String table)
        {
            using (SqlCeCommand cmdInsert = new SqlCeCommand("SET IDENTITY_INSERT [" + table + "]" + (toggle ? " ON" : " OFF"), conn))
            {
                try
                {
                    cmdInsert.ExecuteNonQuery();
                }
                catch (SqlCeException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// A function to fix any inconsistancy in the database.
        /// Eg. like in the Senpara table if a sensor has genericType 1 then ElectrUnit should be mV/V and EngUnit should be µm/m.
        /// </summary>
        private void FixDatabaseInconsistency()
        {
            SqlCeConnection conn = getConnection();
            conn.Open();
            // Only rows that meet all three conditions change. If the SenPara table is absent, the
            // failure is reported through InsertionError with this query text.
            String convertquery = "UPDATE [SenPara] SET ElectrUnit = 'mV/V', EngUnit = 'µm/m' WHERE GenericType = 1 and ElectrUnit = 'µm/m' AND EngUnit = '%'";
            // The outer using disposes the connection opened above when the block ends, including
            // on the early return.
            using (conn)
            using(SqlCeCommand ConvertUpdate = new SqlCeCommand(convertquery,conn))
            {
                try
                {
                    ConvertUpdate.ExecuteNonQuery();
                    // Raised after every successful run, even when no row matched.
                    if(ValueDisplacement != null)
                    {
                        ValueDisplacement(this, "SenPAra"
                            , "ElectrUnit, EngUnit"
                            , "where the generictype of a sensor is one: ElectrUnit is set to mV/V and EngUnit is set to µm/m, where it used to be respectively µm/m and %"
                            , "µm/m, %"
                            , "mV/V, µm/m");
                    }
                }
                catch (SqlCeException e)
                {
                    if (InsertionError != null)
                    {
                        InsertionError(this, "SenPara", convertquery, "", e.Message + " " + e.InnerException);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// The schema holds one row per column, with the column description at position 0. For a
        /// key, unique, auto-increment Long column Id the text becomes "[Id] BIGINT  NOT NULL
        /// IDENTITY (1000, 1) ", with ", " between columns.
        /// </summary>
        private void GenerateColumns(ITable table, out String columnsString, out String keysString)
        {
            columnsString = String.Empty;
            keysString = String.Empty;
            String tempkeys = String.Empty;

            for (int index_col = 0; index_col < table.GetnumberOfRows(); index_col++)
            {
                IColumn column = table.GetRow(index_col).GetColumn(0);

                columnsString += "[" + column.ColumnName + "] ";
                columnsString += ConvertToSQLDataType(column) + " ";

                if (column.IsKey)
                {
                    columnsString += " NOT NULL ";
                }

                // An IDENTITY column starts at 1000 and steps by 1, and it needs both the unique
                // flag and the auto-increment flag.
                if (column.IsUnique && column.IsAutoIncrement)
                {
                    columnsString += " IDENTITY (1000, 1) ";
                }

                if (column.IsKey == true)
                {
                    tempkeys += "[" + column.ColumnName + "], ";
                }

                if (index_col != table.GetnumberOfRows() - 1)
                {
                    columnsString += ", ";
                }
            }

            if (tempkeys.Equals(String.Empty) == false)
            {
                // Cuts at the last comma to drop the trailing ", ", e.g. "[A], [B], " becomes
                // "PRIMARY KEY ([A], [B])".
                keysString = "PRIMARY KEY (" + tempkeys.Remove(tempkeys.LastIndexOf(",")) + ")";
            }
        }

        private String ConvertToSQLDataType(IColumn column)
        {
            return m_Datatype.getDataType(column.DataType.Name).ToSQLDatatype(column);
        }

        private String ListColumns(ITable iTable, String prefix)
        {
            String columns = String.Empty;

            for (int i = 0; i < iTable.GetnumberOfRows(); i++)
            {
                columns += prefix.Length == 0 ? "[" + iTable.GetRow(i).GetColumn(0).ColumnName + "]" : prefix + "p" + i;
                if (i != iTable.GetnumberOfRows() - 1)
                {
                    columns += ", ";
                }
            }
            return columns;
        }

        /// <summary>
        /// Turns one DataRow into parameter values, in item order, after type validation.
        /// </summary>
        private Object[] ListValues(DataRow row, ITable table)
        {
            Object[] returnValue = new Object[row.ItemArray.Length];

            for (int i = 0; i < row.ItemArray.Length; i++)
            {
               
                // With an empty schema no slot is filled, and every entry stays null.
                if (table.GetnumberOfRows() > 0)
                {
                    // A new validator is made for every value, so its Changed flag describes only
                    // this one value.
                    Datatype typevalidator = m_Datatype.getDataType(table.GetRow(i).GetColumn(0).DataType.Name);
                    Object value = typevalidator.Validate(row.ItemArray[i], table.GetRow(i).GetColumn(0));

                    // The Boolean validator yields 1 for true input. The integer 1 is sent as
                    // "true", and other results are sent as "false".
                    if (typevalidator.GetType().Name.Equals("Datatype_Boolean"))
                    {
                        if (value.Equals(1))
                        {
                            value = "true";
                        }
                        else
                        {
                            value = "false";
                        }
                    }
                    // Each substituted value is reported with its table, column, new value and old
                    // value.
                    if (typevalidator.Changed && ValueDisplacement != null)
                    {
                        ValueDisplacement
                           (this,
                           table.GetName(),
                           table.GetRow(i).GetColumn(0).ColumnName,
                           " ",
                           " new value is: %" + (value == null? "null" : value.ToString()),
                           "% replaced value is: %" + row.ItemArray[i].ToString() + "%");
                    }

                    // A null result becomes DBNull.Value, so the parameter is written as SQL NULL.
                    if (value == null)
                    {
                        returnValue[i] = DBNull.Value;
                    }
                    else
                    {
                        returnValue[i] = value;
                    }
                }
            }

            return returnValue;
        }

        /// Exposes Compact-database specific datatype-validater
        public Datatype GetDataTypeValidater()
        {
            return m_Datatype;
        }
    }
}
