/*
 * Merges the Groups and SenPara tables of a giving compact database into a copy of a receiving
 * one. Merge copies the receiving database next to itself with a "_merged" suffix and the giving
 * one into the temp folder. It then adds to the copy any column found only in the giving database,
 * and walks the giving groups, inserting each one and the sensors that belong to it. Because the
 * copy assigns new identity values, each new group index is pushed into the in-memory child groups
 * and into the inserted sensors. Failures are caught, reported through MergeError, and the merge
 * goes on, except that a giving database that cannot be loaded ends the merge.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DatabaseMerging
{
    using System.Data;
    using System.Data.SqlServerCe;

    class DatabaseMerger
    {
        private string m_DatabaseMain           = string.Empty;
        private string m_MergeDatabase          = string.Empty;

        public DatabaseMerger() { }

        /// <summary>
        /// Call this method to merge two databases
        /// </summary>
        /// <param name="DatabaseMain">The database that TAKES the merged information</param>
        /// <param name="MergeDatabase">The database that GIVES the merged information</param>
        public void Merge(string DatabaseMain, string MergeDatabase)
        {
            m_DatabaseMain = DatabaseMain;
            m_MergeDatabase = MergeDatabase;

            // Holds the identity value the receiving copy gives each inserted group; it stays -1
            // until the first group is inserted.
            int rowIndex = -1;

            // CopyMainDatabase returns the "_merged" path even when the copy failed, so from here
            // on every write goes to that path. For example, probes.sdf is merged into
            // probes_merged.sdf in the same folder.
            string copyMainDatabase = CopyMainDatabase(m_DatabaseMain);

            if (!string.IsNullOrEmpty(copyMainDatabase.Trim()))
            {
                m_DatabaseMain = copyMainDatabase;
            }
            // load main database, just to test if location is correct
            LoadDatabase(m_DatabaseMain);

            string copyMergeDatabase = CopyMergeDatabase(m_MergeDatabase);

            if (!string.IsNullOrEmpty(copyMergeDatabase.Trim()))
                m_MergeDatabase = copyMergeDatabase;

            // load merging database
            DataSet d = null;
            // The giving database is read fully into memory, with Groups ordered by ParentIndex.
            // All later lookups and ParentIndex rewrites work on this DataSet, not on the file.
            d = LoadDatabase(m_MergeDatabase);
            if (d.Tables["Groups"] == null || d.Tables["SenPara"] == null)
            {
                // The caller still gets its finished message, which also writes the log.
                if (MergeFinished != null)
                    MergeFinished(this, " Merging has finished ");
                return;
            }

            // Columns must exist in the receiving copy before any row is inserted, because
            // InsertRow names every column of the giving table.
            MergeNonExistingColumnsInTable(m_DatabaseMain, m_MergeDatabase, "Groups");
            MergeNonExistingColumnsInTable(m_DatabaseMain, m_MergeDatabase, "SenPara");

            // Worked example: a giving group with GroupIndex 5 is inserted and receives identity
            // 42. Every in-memory group whose ParentIndex is 5 is changed to 42, so it points at
            // the new parent when its own turn comes. Every sensor whose GroupIndex is 5 is
            // inserted and then updated to GroupIndex 42. A child group is remapped only if its
            // parent is processed before it.
            HashSet<DataRow> remappedGroups = new HashSet<DataRow>();
            foreach (DataRow groupsRow in d.Tables["Groups"].Rows)
            {
                // add group to main database
                rowIndex = InsertRow(groupsRow, m_DatabaseMain);

                foreach (DataRow groupRowObj in d.Tables["Groups"].Rows)
                {
                    if (!remappedGroups.Contains(groupRowObj) && groupRowObj["ParentIndex"].Equals(groupsRow["GroupIndex"]))
                    {
                        groupRowObj["ParentIndex"] = rowIndex;
                        remappedGroups.Add(groupRowObj);
                    }
                }
                foreach (DataRow sensorRow in d.Tables["SenPara"].Rows)
                {
                    if (sensorRow["GroupIndex"].Equals(groupsRow["GroupIndex"]))
                    {
                        // A sensor that could not be inserted leaves the receiving sensor with its TID alone.
                        if (InsertRow(sensorRow, m_DatabaseMain) == 0)
                            UpdateGroupIndex(sensorRow, rowIndex, m_DatabaseMain);
                    }
                }
            }
            // Only the temp copy of the giving database is removed; the "_merged" copy is the
            // result.
            if (!copyMergeDatabase.Equals(MergeDatabase))
                DeleteDb(copyMergeDatabase);

            // Raised even when some steps reported errors, so this event alone does not tell
            // success from partial failure.
            if (MergeFinished != null)
                MergeFinished(this, " Merging has finished ");
        }

        /// <summary>
        /// File.Delete throws on a read-only file, so the attribute is reset to Normal first. A
        /// missing file is ignored.
        /// </summary>
        private void DeleteDb(string database)
        {
            if (File.Exists(database))
                {
                if ((File.GetAttributes(database) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                    File.SetAttributes(database, FileAttributes.Normal);
                    }
                File.Delete(database);
                }
        }


        /// <summary>
        /// Builds the output path from the source's folder, name and extension, so probes.sdf
        /// becomes probes_merged.sdf. It deletes any earlier output and copies the source there. On
        /// a copy failure it raises MergeError, skips the success update and still returns the
        /// path.
        /// </summary>
        private string CopyMainDatabase(string mainDatabase)
        {
            bool trapError = false;

            string folder = Path.GetDirectoryName(mainDatabase);
            string mergedDatabaseName = Path.GetFileNameWithoutExtension(mainDatabase) + "_merged" + Path.GetExtension(mainDatabase);


            string outPath = Path.Combine(folder, mergedDatabaseName);
            try
            {
                DeleteDb(outPath);
                File.Copy(mainDatabase, outPath);
            }
            catch (Exception ex) 
            {
                trapError = true;
                if (MergeError != null)
                    MergeError(this, ex.Message);

            }
            if (MergeUpdate != null && !trapError)
                MergeUpdate(this, " Main database " + mainDatabase + " Copied to " + outPath);

            return outPath;

        }

        /// <summary>
        /// Copies the giving database into the system temp folder under its own file name. When the
        /// given path already is that temp path, nothing is copied and the path is returned
        /// unchanged.
        /// </summary>
        private string CopyMergeDatabase(string mergeDatabase)
        {
            bool trapError = false;

            string tempName = Path.Combine(Path.GetTempPath(), Path.GetFileName(mergeDatabase));

            if (mergeDatabase.Equals(tempName))
                return mergeDatabase;

            try
            {
                DeleteDb(tempName);
                File.Copy(mergeDatabase, tempName);
            }
            catch (Exception ex)
            {
                trapError = true;

                if (MergeError != null)
                    MergeError(this, ex.Message);
            }
            if (MergeUpdate != null && !trapError)
                MergeUpdate(this, " Merge database " + mergeDatabase + " Copied to " + tempName);

            return tempName;
        }

        /// <summary>
        /// Loads database
        /// </summary>
        /// <param name="database">database</param>
        /// <returns>dataset with database</returns>
        private DataSet LoadDatabase(string database)
        {
            // Set when any step fails, which suppresses the loaded update. On failure the partly
            // filled or empty DataSet is still returned.
            bool trapError = false;

            /********************************INITIALISE**************************/

            List<DataTable> dataTable = new List<DataTable>();

            SqlCeConnection connection          = null;
            SqlCeDataAdapter sqlDataAdapter     = new SqlCeDataAdapter();
            DataSet dataset                     = new DataSet();
            SqlCeCommand command;

            // Groups are read ordered by ParentIndex, the order in which Merge walks them.
            string selectGroupsQuery            = "Select * from Groups order by ParentIndex";
            string selectSenparQuery            = "Select * from SenPara";

            /*******************************************************************/
            try
            {

                // File.Copy keeps the source's attributes, so a read-only original yields a
                // read-only copy; the attribute is cleared before the database is opened.
                if ((File.GetAttributes(database) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    File.SetAttributes(database, FileAttributes.Normal);
                }

                connection = getSQLConnection(database);
                connection.Open();

                command                         = new SqlCeCommand(selectGroupsQuery, connection);
                // One adapter fills both tables: the first query creates Groups in the DataSet,
                // then only the command text changes to fill SenPara.
                sqlDataAdapter.SelectCommand    = command;
                sqlDataAdapter.Fill(dataset, "Groups");

                sqlDataAdapter.SelectCommand.CommandText = selectSenparQuery;
                sqlDataAdapter.Fill(dataset, "SenPara");
            }
            catch (Exception ex)
            {
                trapError = true;

                if (MergeError != null)
                    MergeError(this, ex.Message);
            }
            finally
            {
                // Closes the connection and disposes the adapter whether or not a query failed.
                if (connection != null)
                    connection.Close();
                sqlDataAdapter.Dispose();

                if (MergeUpdate != null && !trapError)
                    MergeUpdate(this, " Database " + database + " loaded ");
            }
            return dataset;
        }

        /// <summary>
        /// give back SqlCeConnection
        /// </summary>
        /// <returns>SqlCeConnection</returns>
        private SqlCeConnection getSQLConnection(string database)
        {
            // Load, insert and update connect with the path as given, as MergeNonExistingColumnsInTable does.
            SqlCeConnection conn = new SqlCeConnection("Data Source=" + database);
            return conn;
        }

        /// <summary>
        /// Returns the group name unchanged, so groups are inserted under their original names.
        /// </summary>
        private string DoUniqueNamingTest_Group(string groupName)
        {
            return groupName;
        }

        private string DoUniqueNamingTest_Sensor(string sensorName)
        {
            return sensorName;
        }

        /// <summary>
        /// Adds a new group row to the database
        /// </summary>
        /// <param name="row">row to be added</param>
        /// <param name="database">database location</param>
        /// <returns>GroupIndex int</returns>
        private int InsertRow(DataRow row, string database)
        {
            bool trapError              = false;
            // Groups inserts read back the new identity; other rows give 0 once inserted, else -1.
            int GroupIndex              = -1;

            string tablename            = row.Table.TableName;
                        
            SqlCeConnection connection  = getSQLConnection(database);
            connection.Open();
            // Column names and parameter placeholders come from the same ListColumns walk, and
            // values from ListValues. Both skip column 0 only for Groups, so the three line up by
            // position. Example: Groups columns (GroupIndex, Name, ParentIndex) give "Name,
            // ParentIndex" and "@Name, @ParentIndex". These split into "@Name" and "
            // @ParentIndex", are trimmed, and are paired with o[0] and o[1].
            string names                = ListColumns(row.Table, string.Empty);
            string values               = ListColumns(row.Table, "@");
            string[] array              = values.Split(',');

            string message              = string.Empty;

            /****************************************LOADING VALUES*****************************************/
            object[] o                  = ListValues(row);

            /************************************************************************************************/
            string command              = "INSERT INTO [" + tablename + "] (" + names + ")  VALUES(" + values + ")";
            // Only SqlCeException is caught here. It is reported, and the method still goes on to
            // read the identity and close the connection.
            using (SqlCeCommand InsertCommand = new SqlCeCommand(command, connection))
            {
                try
                {

                for (int i = 0; i < array.Length; i++)
                {
                    InsertCommand.Parameters.AddWithValue(array[i].Trim(), o[i]);
                }

                    InsertCommand.ExecuteNonQuery();
                }
                catch (SqlCeException ex) 
                {
                    trapError = true;

                    if (MergeError != null)
                        MergeError(this, ex.Message);

                }
            }

            if (row.Table.TableName.Equals("Groups"))
            {
                // @@IDENTITY is read on the same still-open connection that ran the insert, so it
                // returns the identity that insert generated; the connection is closed only
                // afterwards.
                GroupIndex = GetIdentity(connection, database);
            }
            else if (!trapError)
                GroupIndex = 0;

            // The update names a group by its Name column or a sensor by its Description column;
            // this table test ignores case.
            if (MergeUpdate != null && !trapError)
            {
                if (row.Table.TableName.ToLower().Equals("groups"))
                    MergeUpdate(this, " group with name " + row["Name"] + " inserted ");
                if (row.Table.TableName.ToLower().Equals("senpara"))
                    MergeUpdate(this, " sensor with name " + row["Description"] + " inserted ");
            }

            connection.Close();
            return GroupIndex;
        }

        /// <summary>
        /// Adds to the first database's table every column found only in the second database's
        /// table, mapping the .NET type to a SQL type. Boolean becomes BIT with default 0 unless
        /// the column has its own default, and Byte becomes TINYINT. Byte[] becomes IMAGE, and Char
        /// and String become NVARCHAR with the length when known. Decimal, Double and Single become
        /// FLOAT, other numeric types become INT, and
        /// DateTime and TimeSpan become DATETIME. Columns of other types are not altered. Blank
        /// arguments return an empty list; otherwise the list holds one line of text per new
        /// column.
        /// </summary>
        private List<string> MergeNonExistingColumnsInTable(string curDatabaseLocation, string newDatabaseLocation, string tableName)
        {
            if (string.IsNullOrWhiteSpace(curDatabaseLocation)) return new List<string>();
            if (string.IsNullOrWhiteSpace(newDatabaseLocation)) return new List<string>();
            if (string.IsNullOrWhiteSpace(tableName)) return new List<string>();

            List<string> addedColumns       = new List<string>();
            List<string> curColumnNames     = new List<string>();

            // Load Master Table
            SqlCeConnection curSqlConn = new SqlCeConnection("Data Source=" + curDatabaseLocation);
            // TOP 1 suffices because only the column set is read, not the data; the same query
            // runs against both databases.
            string curSql   = "SELECT TOP 1 * FROM " + tableName;
            DataTable curDT = new DataTable();
            SqlCeDataAdapter curMasterTableQuery = new SqlCeDataAdapter(curSql, curSqlConn);
            curMasterTableQuery.Fill(curDT);
            foreach (DataColumn tempCol in curDT.Columns)
            {
                curColumnNames.Add(tempCol.ColumnName);
            }

            // Load MainDatabase Table
            SqlCeConnection newSqlConn      = new SqlCeConnection("Data Source=" + newDatabaseLocation);
            DataTable newDT                 = new DataTable();
            SqlCeDataAdapter newMasterTableQuery = new SqlCeDataAdapter(curSql, newSqlConn);
            // AddWithKey and FillSchema bring in the auto-increment, length and default
            // information that the mapping below reads. The receiving table's columns are needed
            // by name only.
            newMasterTableQuery.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            newMasterTableQuery.Fill(newDT);
            newMasterTableQuery.FillSchema(newDT, SchemaType.Mapped);

            foreach (DataColumn AnalysisCol in newDT.Columns)
            {
                // Matching is by exact, case-sensitive column name, so a column differing only in
                // case counts as new.
                if (!curColumnNames.Contains(AnalysisCol.ColumnName))
                {
                    addedColumns.Add("Table '" + tableName + "': Added column '" + AnalysisCol.ColumnName + "'.");
                    string alterSql = "ALTER TABLE " + tableName + " ADD COLUMN " + AnalysisCol.ColumnName + " ";
                    // An auto-increment column gets only the AUTOINCREMENT keyword, with no type.
                    if (AnalysisCol.AutoIncrement)
                    {
                        alterSql += "AUTOINCREMENT";
                    }
                    else
                    {
                        switch (AnalysisCol.DataType.ToString())
                        {
                            case "System.Boolean":
                                alterSql += "BIT DEFAULT ";
                                if (!string.IsNullOrWhiteSpace(AnalysisCol.DefaultValue.ToString()))
                                {
                                    alterSql += AnalysisCol.DefaultValue.ToString();
                                }
                                else
                                {
                                    alterSql += "0 ";
                                }
                                break;
                            case "System.Byte":
                                alterSql += "TINYINT ";
                                break;
                            case "System.Byte[]":
                                alterSql += "IMAGE";
                                break;
                            case "System.Char":
                            case "System.String":
                                alterSql += "NVARCHAR ";

                                // MaxLength is -1 when the schema gives no length, and then
                                // NVARCHAR is written without a size.
                                if (AnalysisCol.MaxLength != -1)
                                {
                                    alterSql += "(" + AnalysisCol.MaxLength + ") ";
                                }
                                if (!string.IsNullOrWhiteSpace(AnalysisCol.DefaultValue.ToString()))
                                {
                                    alterSql += "DEFAULT " + AnalysisCol.DefaultValue.ToString();
                                }
                                break;
                            case "System.Decimal":
                            case "System.Double":
                            case "System.Single":
                                alterSql += "FLOAT ";

                                if (!string.IsNullOrWhiteSpace(AnalysisCol.DefaultValue.ToString()))
                                {
                                    alterSql += "DEFAULT " + AnalysisCol.DefaultValue.ToString();
                                }
                                break;
                            case "System.SByte":
                            case "System.Int16":
                            case "System.Int32":
                            case "System.Int64":
                            case "System.UInt16":
                            case "System.UInt32":
                            case "System.UInt64":
                                alterSql += "INT ";

                                if (!string.IsNullOrWhiteSpace(AnalysisCol.DefaultValue.ToString()))
                                {
                                    alterSql += "DEFAULT " + AnalysisCol.DefaultValue.ToString();
                                }
                                break;
                            case "System.DateTime":
                            case "System.TimeSpan":
                                alterSql += "DATETIME ";
                                if (!string.IsNullOrWhiteSpace(AnalysisCol.DefaultValue.ToString()))
                                {
                                    alterSql += "DEFAULT " + AnalysisCol.DefaultValue.ToString();
                                }
                                break;
                            default:
                                // Moves to the next column without running an ALTER statement.
                                continue;
                        }
                    }
                    using (SqlCeCommand newAlterCmd = new SqlCeCommand(alterSql, curSqlConn))
                    {
                        // The receiving connection opens the first time a column must be added and
                        // is closed after the loop.
                        if (curSqlConn.State == System.Data.ConnectionState.Closed) { curSqlConn.Open(); }
                        try
                        {
                            // A failed ALTER is reported and the remaining columns are still
                            // tried.
                            newAlterCmd.ExecuteScalar();

                            if (MergeUpdate != null)
                                MergeUpdate(this, "a column with name" + AnalysisCol.ColumnName + " has been added to table with name " + tableName);
                        }
                        catch (Exception ex)
                        {
                            if (MergeError != null)
                                MergeError(this, ex.Message);
                        }
                    }
                }
            }
            curSqlConn.Close();
            newSqlConn.Close();

            return addedColumns;
        }



        /// <summary>
        /// For Groups the first value is dropped to match the column list from ListColumns: a row
        /// of 3 items gives an array of 2 holding items 1 and 2. Other tables keep every value, TID
        /// included.
        /// </summary>
        private object[] ListValues(DataRow row)
        {
            object[] values;
            int idx;

            if (row.Table.TableName.Equals("Groups"))
            {
                idx = 1;
                values = new object[row.ItemArray.Length-1];
            }
            else
            {
                idx = 0;
                values = new object[row.ItemArray.Length];
            }

            for (int i = idx; i < row.ItemArray.Length; i++)
            {
                values[i - idx] = row.ItemArray[i];
            }
            return values;
        }

        /// <summary>
        /// list all column names of a data table
        /// </summary>
        /// <param name="table">table</param>
        /// <param name="prefix">prefix for command</param>
        /// <returns>column names</returns>
        private string ListColumns(DataTable table,string prefix)
        {
            // Skips column 0 of Groups and puts ", " after every column but the last; with prefix
            // "@" the same walk yields the parameter names.
            string s                        = string.Empty;
            int idx;

            if (table.TableName.Equals("Groups"))
                {
                idx = 1;
                }
            else
                {
                idx = 0;
                }


            for (int i = idx; i < table.Columns.Count; i++)
            {
               
                s += prefix + table.Columns[i].ColumnName;

                if (i != table.Columns.Count - 1)
                {
                    s += ", ";

                }

            }
            return s;
        }
        /// <summary>
        /// Gets the identity value of the latest inserted row
        /// </summary>
        /// <param name="conn">SqlCeConnection</param>
        /// <param name="Database">database</param>
        /// <returns>gived back int, the identity value</returns>
        private int GetIdentity(SqlCeConnection conn, string Database)
        {
            // Stays -1 when the query fails, and the error goes to MergeError.
            int respond                     = -1;
            string query                    = string.Empty;

            SqlCeCommand command            = null;

            try
            {                
                command                     = conn.CreateCommand();
                query                       = "SELECT @@IDENTITY";
                command.CommandText         = query;
                respond                     = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (Exception ex) 
            {
                if (MergeError != null)
                    MergeError(this, ex.Message);
            }
            finally 
            {
                command.Dispose();
            }
            return respond;
        }

        /// <summary>
        /// Sets the sensor's group index in the receiving copy to the new group identity, finding
        /// the row by the TID copied from the giving database. Each call opens and closes its own
        /// connection.
        /// </summary>
        private void UpdateGroupIndex(DataRow sensorrow, int GroupIndex, string database)
        {
            SqlCeConnection conn            = getSQLConnection(database);
            conn.Open();

            string query                    = string.Empty;

            SqlCeCommand command            = null;

            try
            {
                command                     = conn.CreateCommand();
                query                       = "UPDATE SenPara SET groupindex = @GroupIndex WHERE TID = @TID";
                command.CommandText         = query;
                command.Parameters.AddWithValue("@GroupIndex", GroupIndex);
                command.Parameters.AddWithValue("@TID", sensorrow["TID"]);
                command.ExecuteNonQuery();
            }
            catch (Exception ex) 
            {
                if (MergeError != null)
                    MergeError(this, ex.Message);
            }
            finally 
            {
                conn.Close();
                command.Dispose();
            }
        }

        /// <summary>
        /// MergeError carries exception messages and MergeUpdate carries progress text.
        /// MergeFinished is raised once at the end of Merge. All three are optional and checked for
        /// null before raising.
        /// </summary>
        public delegate void MergeErrorHandler(object sender, string message);
        public event MergeErrorHandler MergeError;

        public delegate void MergeUpdateHandler(object sender, string message);
        public event MergeUpdateHandler MergeUpdate;

        public delegate void MergeFinishedHandler(object sender, string message);
        public event MergeFinishedHandler MergeFinished;
    }
}
