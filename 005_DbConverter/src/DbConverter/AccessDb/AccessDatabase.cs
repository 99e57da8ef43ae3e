/*
 * Reads table structure and contents from a database over OLE DB and exposes them as ITable
 * objects. GetDataBaseData and GetDataBaseSchema both go through GetTables, which lists the user
 * tables. For each table, GetTables builds the column descriptions with GetSchema and
 * PrintSchemaPlain, then attaches all rows from GetData. Every step opens a fresh connection from
 * the string given to SetConnectionString, so that call must come first. OLE DB failures are
 * reported through the ErrorReceivingSchema and ErrorReceivingData events and are not thrown to
 * the caller. The creation and insertion members have empty bodies.
 */
extern alias DataStandIns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using DataStandIns::System.Data.OleDb;
using DbConverter;
using DbConverter.Databasetable;




namespace DbConverter.AccessDb
{
    public class AccessDatabase : IDatabase
    {
        /// <summary>
        /// Set by SetConnectionString; GetConnection builds a new connection from it on each call.
        /// </summary>
        private string m_Connectionstring;
        /// <summary>
        /// Only SchemaTableReceived, TableDataReceived, ErrorReceivingData and ErrorReceivingSchema
        /// are raised in this class; the other events exist to satisfy IDatabase.
        /// </summary>
        public event SchemaReceivedHandler SchemaTableReceived;
        public event DataReceivedHandler TableDataReceived;
        public event ErrorReceivingDataHandler ErrorReceivingData;
        public event ErrorReceivingSchemaHandler ErrorReceivingSchema;
        public event CreationErrorHandler CreationError;
        public event TableDataInsertedHandler TableDataInserted;
        public event InsertionErrorHandler InsertionError;
        public event RowInsertedHandler RowInserted;
        public event TableCreatedHandler TableCreated;
        public event DatabaseCreatedHandler DatabaseCreated;
        public event ErrorCreatingDatabaseHandler ErrorCreatingDatabase;
        
           public event ValueDisplacementHandler ValueDisplacement;

        public void CreateTable(ITable table, string ColumnsString, string KeysString)
        {
        }

       public  void CreateTables(Dbconverter converter)
        {
        }

        public string GetConnectionString()
        {
            return string.Empty;
        }

        public void InsertData(ITable iTable)
        {
        }

        public void SetConnectionString(string connectionString)
        {
            m_Connectionstring = connectionString;
        }

        public void CreateDatabase()
        {
        }
        
        /// <summary>
        /// Returns the same list as GetDataBaseSchema, because GetTables already fetches both the
        /// column descriptions and the row data.
        /// </summary>
        public List<ITable> GetDataBaseData()
        {
            return GetDataBaseSchema(); 
        }

        public List<ITable> GetDataBaseSchema()
        {
            return GetTables();
        }
        
        /// <summary>
        /// Returns null, so callers must check for null before they use the result.
        /// </summary>
        public Datatype GetDataTypeValidater() {
            return null; 
        }

        /// <summary>
        /// If an OleDbException escapes, it fires ErrorReceivingSchema with a blank table name and
        /// still returns the list, holding the tables added before the failure.
        /// </summary>
        private List<ITable> GetTables()
        {
            List<ITable> tables = null; 
            try
            {
                tables = new List<ITable>();
                using (OleDbConnection conn = GetConnection())
                {
                    conn.Open();
                    string[] restrictions = new string[4];
                    restrictions[3] = "Table";
                    string result = string.Empty;

                    // The restriction array is catalog, schema, name and type; "TABLE" keeps only
                    // user tables and leaves out views and system tables.
                    DataTable schema = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });

                    // Invariant locale makes comparisons in this schema table independent of the
                    // current culture.
                    schema.Locale = System.Globalization.CultureInfo.InvariantCulture;


                    for (int i = 0; i < schema.Rows.Count; i++)
                    {
                        // Column 2 of the Tables schema rowset is TABLE_NAME.
                        ITable table = new DbConverter.AccessDb.AccessTable(schema.Rows[i][2].ToString());
                        GetSchema(ref table);
                        // The table is added before its data is loaded. GetData returns an empty
                        // DataTable on failure, so a table whose data fails still appears with its
                        // column descriptions.
                        tables.Add(table);
                        table.SetTableData(GetData(table)); 
                    }

                    conn.Close();
                }
            }
            catch (OleDbException e)
            {
                if (ErrorReceivingSchema != null)
                ErrorReceivingSchema(this, " ", e.Message + e.InnerException);
                
            }

            return tables;
        }


        /// <summary>
        /// Runs a query that returns no rows, only column metadata, and passes that metadata to
        /// PrintSchemaPlain. The table name is bracketed with each ] doubled: "a]b" becomes
        /// "[a]]b]", so names with spaces or brackets still parse.
        /// </summary>
        private void GetSchema(ref ITable table)
        {
            DataTable schemaTable = new DataTable();
            string comStr = string.Empty;
            try
            {
                using (OleDbConnection conn = GetConnection())
                {

                    conn.Open();
                    OleDbCommand command = conn.CreateCommand();
                    comStr = "select * from [" + table.GetName().Replace("]", "]]") + "] where 1 = 0";
                    OleDbDataAdapter adapter = new OleDbDataAdapter(comStr, conn);

                    command.CommandText = comStr;
                    command.CommandType = CommandType.Text;

                    schemaTable = command.ExecuteReader().GetSchemaTable();

                    // FillSchema with SchemaType.Source gives DataColumns that carry MaxLength,
                    // AutoIncrement, Unique and DataType. This result replaces the reader's schema
                    // table and is what PrintSchemaPlain reads.
                    schemaTable = adapter.FillSchema(new DataTable(), SchemaType.Source);
                    


                    conn.Close();
                }

                // This call is inside the try block. An OleDbException rethrown by GetKeys,
                // GetDefaults or GetNullables is therefore reported a second time here, together
                // with the query text.
                PrintSchemaPlain(ref table, schemaTable);
                if (SchemaTableReceived != null)
                SchemaTableReceived(this, table.GetName());
               
            }
            catch (OleDbException e) {
                if (ErrorReceivingSchema != null)
                ErrorReceivingSchema(this, table.GetName(), "Error receiving schema: Message is " + e.Message + " " + comStr); 
            }
        }

        /// <summary>
        /// For each DataColumn, in query order, it adds one AccessRow holding one AccessColumn, so
        /// the table's rows are its column descriptions. Keys, defaults and nullables are looked up
        /// once per table on a separate connection. That connection is closed in finally even if a
        /// lookup throws.
        /// </summary>
        private void PrintSchemaPlain(ref ITable accessTable, DataTable schemaTable)
        {
            string tableName = accessTable.GetName();

            OleDbConnection conn = GetConnection();
            try
            {
            conn.Open(); 
            List<object> keys = GetKeys(conn, tableName); 
            Dictionary<string, object> defaults = GetDefaults(conn, tableName);
            Dictionary<string, object> nullables = GetNullables(conn, tableName); 

            foreach (DataColumn column in schemaTable.Columns)
            {
                IRow newRow = new AccessRow();
                accessTable.AddRow(newRow);
                IColumn newColumn = new AccessColumn();
                newColumn.ColumnName = column.ColumnName;
                newColumn.ColumnSize = column.MaxLength;
                newColumn.DataType = column.DataType;

                // Names must match exactly, because the Dictionary uses the default case-sensitive
                // string comparison.
                if (nullables != null && nullables.ContainsKey(newColumn.ColumnName))
                {
                    newColumn.AllowDBNull = true; 
                }
                else
                    newColumn.AllowDBNull = false;

              
               if (column.AutoIncrement)
               {
                    newColumn.IsAutoIncrement = true; 
                    newColumn.AutoIncrementSeed = column.AutoIncrementSeed; 
                    newColumn.AutoIncrementStep = column.AutoIncrementStep;
               }

                newColumn.IsUnique = column.Unique; 
                // Types are matched by their CLR type name; any other type keeps 0 for scale and
                // precision.
                if (column.DataType.Name == "Decimal" || column.DataType.Name == "Single" || column.DataType.Name == "Double") {
                    long numeric_Scale = 0, numeric_Precision = 0; 
                    GetDecimalDetails(conn, tableName, newColumn.ColumnName,  out numeric_Scale, out numeric_Precision);
                    newColumn.Numeric_Scale = numeric_Scale;
                    newColumn.Numeric_Precision = numeric_Precision; 
                }

                // Key membership overrides the nullable lookup, so a key column never allows null.
                if (keys != null && keys.Contains(column.ColumnName))
                {
                    newColumn.IsKey = true;
                    newColumn.AllowDBNull = false;
                }


                if (defaults != null && defaults.ContainsKey(newColumn.ColumnName))
                {
                    newColumn.HasDefault = true; 
                    object defVal;
                    defaults.TryGetValue(newColumn.ColumnName, out defVal);

                    // Example: the default "Yes" is stored as "True", and two double quotes are
                    // stored as two single quotes.
                    newColumn.DefaultValue = Validate(defVal); 
                }
                newRow.AddColumn(newColumn);
            }
            }
            finally
            {
                conn.Close();
            }

           
           
             
        }

        /// <summary>
        /// Fetches the Columns rowset for the whole table on every call, once per numeric column,
        /// and scans it for the matching COLUMN_NAME. Unlike the other lookups it reports errors
        /// without rethrowing. On an error, or when no row matches, scale and precision stay 0.
        /// </summary>
        private void GetDecimalDetails(OleDbConnection conn, string tableName, string columnName, out long scale, out long precision)
        {
            DataTable table = null;
            scale = 0; 
            precision = 0;
            try
            {
                table = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, tableName, null });

            }
            catch (OleDbException e)
            {
                if (ErrorReceivingSchema != null)
                ErrorReceivingSchema(this, tableName, "Error receiving defaults: Message is " + e.Message);
            }



            if (table == null)
                return;

            for (int i = 0; i < table.Rows.Count; i++)
            {
                if (columnName.Equals(table.Rows[i]["COLUMN_NAME"].ToString()))
                {
                    // A DBNull field turns into an empty string through ToString, and that case
                    // becomes 0 rather than going into Convert.ToInt64.
                    scale = table.Rows[i]["NUMERIC_SCALE"].ToString() == string.Empty ? 0 : Convert.ToInt64(table.Rows[i]["NUMERIC_SCALE"]);
                    precision = table.Rows[i]["NUMERIC_PRECISION"].ToString() == string.Empty ? 0 : Convert.ToInt64(table.Rows[i]["NUMERIC_PRECISION"]);
                }
            }
        }

        /// <summary>
        /// Maps text defaults to the form stored in DefaultValue: "Yes" becomes "True", "No"
        /// becomes "False" and two double quotes become two single quotes. Any other value is
        /// returned unchanged.
        /// </summary>
        private object Validate(object value)
        {
            if (value.Equals("Yes"))
                return "True";
            if (value.Equals("No"))
                return "False";
            if (value.Equals("\"\"")) return "''"; 
            return value;
        }

        /// <summary>
        /// Reads the Primary_Keys rowset for one table; a composite key yields several names, and
        /// each of those columns is marked as a key. After reporting an error it rethrows, so
        /// GetSchema reports it again.
        /// </summary>
        private List<object> GetKeys(OleDbConnection conn, string tableName)
        {

            DataTable table = null;
            try
            {
                table = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, new object[] { null, null, tableName });

            }
            catch (OleDbException e)
            {
                if (ErrorReceivingSchema != null)
                ErrorReceivingSchema(this, tableName, "Error receiving keys: Message is " + e.Message);
                throw;
            }
            List<object> keys = new List<object>();

            if (table != null)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                { 
                    // Index 3 of a Primary_Keys row is COLUMN_NAME. Contains on List<object> uses
                    // Equals, so a string column name matches a string entry.
                    keys.Add(table.Rows[i].ItemArray[3]); 
                }
            }


            return keys; 

        }


        /// <summary>
        /// Maps each column name whose COLUMN_HASDEFAULT is true to its raw COLUMN_DEFAULT value.
        /// </summary>
        private Dictionary<string, object> GetDefaults(OleDbConnection conn, string tableName)
        {
            DataTable table;
            
            try
            {
                 table = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[]{null, null, tableName, null});
                
            }
            catch (OleDbException e)
            {
                if (ErrorReceivingSchema != null)
                ErrorReceivingSchema(this, tableName, "Error receiving defaults: Message is " + e.Message);
                throw;
            }



            Dictionary<string, object> defauls = new Dictionary<string, object>(); 
            for (int i = 0; i < table.Rows.Count; i++)
            {
                if ( Convert.ToBoolean( table.Rows[i]["COLUMN_HASDEFAULT"]))
                {
                    defauls.Add( table.Rows[i]["COLUMN_NAME"].ToString(),   table.Rows[i].Field<object>("COLUMN_DEFAULT")); 
                }
            }

            return defauls; 
        }


        /// <summary>
        /// Only columns whose IS_NULLABLE is true are added; callers check membership, and the
        /// stored value is just that flag.
        /// </summary>
        private Dictionary<string, object> GetNullables(OleDbConnection conn, string tableName)
        {
            DataTable table;

            try
            {
                table = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, tableName, null });

            }
            catch (OleDbException e)
            {
                if (ErrorReceivingSchema != null)
                ErrorReceivingSchema(this, tableName, "Error receiving defaults: Message is " + e.Message);
                throw;
            }



            Dictionary<string, object> dict = new Dictionary<string, object>();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                if (Convert.ToBoolean(table.Rows[i]["IS_NULLABLE"]))
                {
                    dict.Add(table.Rows[i]["COLUMN_NAME"].ToString(), table.Rows[i].Field<object>("IS_NULLABLE"));
                }
            }

            return dict;
        }


        /// <summary>
        /// Loads every row of the table into memory and names the DataTable after the source table.
        /// On an OleDbException it fires ErrorReceivingData and returns an empty DataTable with no
        /// columns.
        /// </summary>
        public DataTable GetData(ITable table)
        {
            string comStr = null;
            comStr = "SELECT * FROM [" + table.GetName().Replace("]", "]]") + "]";

            DataTable dataTable = new DataTable();
            try
            {
                using (OleDbConnection conn = GetConnection())
                {
                    conn.Open();
                    OleDbDataAdapter adapter = new OleDbDataAdapter(comStr, conn);
                   

                    adapter.Fill(dataTable);
                    dataTable.TableName = table.GetName();

                  
                    conn.Close(); 
                }

                // The message carries the row count, for example "nr of rows: 42".
                if (TableDataReceived != null)
                TableDataReceived(this, table.GetName(), "nr of rows: " + dataTable.Rows.Count); 
            }
            catch (OleDbException e) {
                if (ErrorReceivingData != null)
                ErrorReceivingData(this, table.GetName(), e.Message);
            }

            

            return dataTable;
            
        }

        /// <summary>
        /// Returns a new connection that is not yet open; the caller opens it and must close it.
        /// </summary>
        private OleDbConnection GetConnection() {

            return new OleDbConnection(m_Connectionstring); 
        }
    }
}
