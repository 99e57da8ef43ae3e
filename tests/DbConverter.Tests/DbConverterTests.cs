/*
 * Tests the converter end to end by invoking its assembly entry point with val1= to val6=
 * arguments while the test holds the server end of the named pipe that the converter writes its
 * progress to, then checks the pipe text, the log file and the SQLite databases it produces. Input
 * databases are built with SQL through Mono.Data.Sqlite and read back as rows of '|'-joined
 * values. Each test instance has a temp folder of its own, deleted on Dispose. One test checks the
 * Datatype mapping directly, without the pipe.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Mono.Data.Sqlite;
using Xunit;

using DbConverter;
using DbConverter.AccessDb;

namespace DbConverter.Tests
{
    /// <summary>
    /// Runs the converter's Main as its caller does (six valN= values on one command line, split at spaces), holding the server end of its pipe. The
    /// databases are SQLite files, which the SQL Compact and Access stand-ins open.
    /// </summary>
    public class DbConverterTests : IDisposable
    {
        /// <summary>
        /// Passed as the third value in every run.
        /// </summary>
        private const string Provider = "Microsoft.Jet.OLEDB.4.0";
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "dbconverter-" + Guid.NewGuid().ToString("N"));

        public DbConverterTests()
        {
            Directory.CreateDirectory(m_Dir);
            // Invariant culture for threads started later as well as this one, so numbers and
            // dates turn into the same text on every machine.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        [Fact]
        public void ConvertsAccessDatabaseToCompact()
        {
            string mdb = PathOf("access.mdb"), sdf = PathOf("out.sdf"), log = PathOf("conv.txt");
            Sql(mdb, @"CREATE TABLE Groups (GroupIndex INTEGER PRIMARY KEY AUTOINCREMENT, Name VARCHAR(50) NOT NULL, ParentIndex INT NOT NULL DEFAULT 0, Visible BIT NOT NULL DEFAULT 1, Comment MEMO);
                CREATE TABLE SenPara (TID VARCHAR(32) NOT NULL PRIMARY KEY, GroupIndex INT NOT NULL, Description VARCHAR(100), GenericType SMALLINT, ElectrUnit VARCHAR(10), EngUnit VARCHAR(10), Sensitivity DOUBLE, Offset DECIMAL(10, 3), Calibrated DATETIME, Active BIT NOT NULL);
                INSERT INTO Groups VALUES (1, 'Rig', 0, 1, NULL), (2, 'Left wing', 1, 0, 'outer');
                INSERT INTO SenPara VALUES ('T1', 1, 'Strain A', 1, 'µm/m', '%', 2.05, 1.25, '2024-03-01 10:30:00', 1), ('T2', 2, 'Temp B', 3, 'V', 'degC', 0.5, NULL, NULL, 0);");

            // Values are source, target, provider, log, "false" and an empty sixth value; the pipe
            // is read up to the ConversionFinished line.
            string pipe = Run("ConversionFinished", mdb, sdf, Provider, log, "false", "");

            // Each line must have appeared on the pipe before the ConversionFinished line.
            foreach (string line in new[] { "Schema of table with name 'Groups' received", "Data of table with name 'SenPara' received",
                "Database created with connectionstring", "Table created with name 'SenPara'", "Table data inserted in table 'Groups'", "number of rows inserted 2" })
                Assert.Contains(line, pipe);
            Assert.EndsWith("ConversionFinished The conversion is finished", WaitForLog(log, "ConversionFinished"));
            Assert.Equal(new[] { "GroupIndex" }, Rows(sdf, "SELECT name FROM pragma_table_info('Groups') WHERE pk > 0"));
            Assert.Equal(new[] { "TID" }, Rows(sdf, "SELECT name FROM pragma_table_info('SenPara') WHERE pk > 0"));
            // BIT columns read back as True/False, and a NULL Comment turns into an empty field.
            Assert.Equal(new[] { "1|Rig|0|True|", "2|Left wing|1|False|outer" }, Rows(sdf, "SELECT * FROM Groups ORDER BY GroupIndex"));
            // The sensor of generic type 1 gets its units mended on the way (FixDatabaseInconsistency).
            Assert.Equal(new[] { "T1|1|Strain A|1|mV/V|µm/m|2.05|1.25|03/01/2024 10:30:00|True", "T2|2|Temp B|3|V|degC|0.5|||False" },
                Rows(sdf, "SELECT * FROM SenPara ORDER BY TID"));
        }

        [Fact]
        public void MergesProbesIntoCopyOfCompactDatabase()
        {
            // The merge copies the probes database into the temp folder under its own name: a name of this test's own.
            string main = PathOf("main.sdf"), probes = PathOf(Path.GetFileName(m_Dir) + ".sdf"), log = PathOf("merge.txt");
            // Both databases use the same Groups schema.
            const string groups = "CREATE TABLE [Groups] (GroupIndex INTEGER PRIMARY KEY AUTOINCREMENT, Name NVARCHAR (50), ParentIndex BIGINT);";
            Sql(main, groups + @"CREATE TABLE [SenPara] (TID NVARCHAR (32) NOT NULL PRIMARY KEY, GroupIndex BIGINT, Description NVARCHAR (100));
                INSERT INTO Groups VALUES (1000, 'Rig', 0), (1001, 'Wing', 1000); INSERT INTO SenPara VALUES ('T1', 1001, 'Strain A');");
            Sql(probes, groups + @"CREATE TABLE [SenPara] (TID NVARCHAR (32) NOT NULL PRIMARY KEY, GroupIndex BIGINT, Description NVARCHAR (100), Serial NVARCHAR (20));
                INSERT INTO Groups VALUES (2, 'Probe set', 1), (1, 'Probes', 0); INSERT INTO SenPara VALUES ('P1', 1, 'Probe 1', 'SN-1'), ('P2', 2, 'Probe 2', 'SN-2'), ('T1', 2, 'Probe T1', 'SN-3');");

            // A blank first value selects the merge.
            string pipe = Run("MergingFinished", "", main, Provider, log, "true", probes);

            // The probes' SenPara has a Serial column that main lacks, so the merge adds it.
            Assert.Contains("a column with nameSerial has been added to table with name SenPara", pipe);
            Assert.EndsWith("MergingFinished  Merging has finished", WaitForLog(log, "MergingFinished"));
            string merged = PathOf("main_merged.sdf");
            // The probe groups are numbered after main's highest index, 1001: probe group 1
            // becomes 1002 and group 2 becomes 1003, and ParentIndex 1 is mapped to 1002 in the
            // same way.
            Assert.Equal(new[] { "1000|Rig|0", "1001|Wing|1000", "1002|Probes|0", "1003|Probe set|1002" }, Rows(merged, "SELECT * FROM Groups ORDER BY GroupIndex"));
            // P1 and P2 follow the renumbered groups; T1 already exists in main, so main's row
            // stays and its Serial is empty.
            Assert.Equal(new[] { "P1|1002|Probe 1|SN-1", "P2|1003|Probe 2|SN-2", "T1|1001|Strain A|" }, Rows(merged, "SELECT * FROM SenPara ORDER BY TID"));
            // The merge writes main_merged.sdf and leaves main itself untouched.
            Assert.Equal(new[] { "T1|1001|Strain A" }, Rows(main, "SELECT * FROM SenPara"));
        }

        [Fact]
        public void MissingDatabasesEndInErrorLines()
        {
            string log = PathOf("conv.txt");
            // Fewer than six values leave the converter idle.
            typeof(convert.StartConvert).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "val1=" + PathOf("missing.mdb") } });

            // The path's space splits it over two arguments.
            string pipe = Run("ConversionFinished", PathOf("missing data.mdb"), PathOf("out.sdf"), Provider, log, "false", "");

            Assert.Contains("Error receiving schema from:", pipe);
            // The error text still names the whole path, even though the path was split into two
            // arguments.
            Assert.Contains("missing data.mdb", pipe);
            Assert.DoesNotContain("Table created", pipe);
            Assert.Contains("Error receiving schema from:", WaitForLog(log, "ConversionFinished"));

            log = PathOf("merge.txt");
            // A missing probes file ends in a merge error on the pipe and in the log.
            pipe = Run("MergingFinished", "", PathOf("main.sdf"), Provider, log, "true", PathOf("missing.sdf"));
            Assert.Contains(" Merge error :", pipe);
            Assert.Contains(" Merge error :", WaitForLog(log, "MergingFinished"));
        }

        [Fact]
        public void DatatypeMapsAccessColumnsToCompactTypesAndMendsValues()
        {
            Datatype types = new Datatype();
            AccessColumn column = new AccessColumn { ColumnName = "Name", ColumnSize = 50, Numeric_Precision = 10, Numeric_Scale = 3 };
            string[] names = { "Boolean", "String", "Double", "Single", "DateTime", "Int16", "Int32", "Byte[]", "Decimal" };
            // Int16 and Int32 both map to BIGINT, and Double and Single both map to FLOAT; Decimal
            // uses the column's precision and scale.
            Assert.Equal(new[] { "BIT", "NVARCHAR (50)", "FLOAT", "FLOAT", "DATETIME", "BIGINT", "BIGINT", "IMAGE", "NUMERIC (10, 3)" },
                names.Select(name => types.getDataType(name).ToSQLDatatype(column)));
            // A column named Comment gets 4000 characters whatever its size, and TID gets 32.
            Assert.Equal("NVARCHAR (4000)", types.getDataType("String").ToSQLDatatype(new AccessColumn { ColumnName = "Comment", ColumnSize = 255 }));
            Assert.Equal("NVARCHAR (32)", types.getDataType("String").ToSQLDatatype(new AccessColumn { ColumnName = "TID", ColumnSize = 50 }));
            // A size of 40000 is too large for NVARCHAR, so the column becomes NTEXT.
            Assert.Equal("NTEXT", types.getDataType("String").ToSQLDatatype(new AccessColumn { ColumnName = "Note", ColumnSize = 40000 }));

            Datatype boolean = types.getDataType("Boolean");
            // "Yes" and true give 1 and false gives 0; none of these sets Changed.
            Assert.Equal(new object[] { 1, 0, 1 }, new object[] { boolean.Validate("Yes", column), boolean.Validate(false, column), boolean.Validate(true, column) });
            Assert.False(boolean.Changed);
            Datatype text = types.getDataType("String");
            // The apostrophe is removed and the trailing space trimmed, and Changed records that
            // the value was altered.
            Assert.Equal("O Brien", text.Validate("O'Brien ", column));
            Assert.True(text.Changed);
            column.AllowDBNull = true;
            // A nullable column keeps DBNull as null, while a non-nullable column with a default
            // gets the default, 7.
            Assert.Null(types.getDataType("Int32").Validate(DBNull.Value, column));
            column.AllowDBNull = false;
            column.HasDefault = true;
            column.DefaultValue = 7;
            Assert.Equal(7, types.getDataType("Int32").Validate(DBNull.Value, column));
            Assert.Null(types.getDataType("DateTime").Validate(new DateTime(1899, 12, 30), column));
        }

        private string PathOf(string name)
        {
            return Path.Combine(m_Dir, name);
        }

        /// <summary>
        /// Starts Main with the values as val1= ... val6= and returns the pipe's text up to the line starting with last.
        /// </summary>
        private static string Run(string last, params string[] values)
        {
            // The pipe name must be the one the converter connects to.
            using (NamedPipeServerStream server = new NamedPipeServerStream("AccessToSql_Pipe", PipeDirection.InOut))
            {
                // The server is already listening when Main is invoked, and the 5 s wait fails the
                // test if the converter never connects.
                Task connected = server.WaitForConnectionAsync();
                // Joined with spaces and split again, as the caller's command line is, so a value
                // with a space becomes two arguments, while an empty value stays a single "val1=".
                string[] args = string.Join(" ", values.Select((value, i) => "val" + (i + 1) + "=" + value)).Split(' ');
                typeof(convert.StartConvert).Assembly.EntryPoint.Invoke(null, new object[] { args });
                Assert.True(connected.Wait(5000), "the converter did not connect to the pipe");

                StringBuilder text = new StringBuilder();
                StreamReader reader = new StreamReader(server);
                // Reads on a task so the 30 s limit applies; the line starting with last is not
                // included, and the end of the stream also stops the loop.
                Task read = Task.Run(() =>
                {
                    string line;
                    while ((line = reader.ReadLine()) != null && !line.StartsWith(last))
                        text.AppendLine(line);
                });
                Assert.True(read.Wait(30000), "no " + last + " line on the pipe");
                return text.ToString();
            }
        }

        /// <summary>
        /// The log reaches the disk just after the last line went to the pipe.
        /// </summary>
        private static string WaitForLog(string log, string last)
        {
            // Polls for up to 100 × 100 ms = 10 s until the log exists and holds the final line.
            for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains(last)); i++)
                Thread.Sleep(100);
            // TrimEnd drops the final newline, so EndsWith can check the last line.
            return File.ReadAllText(log).TrimEnd();
        }

        private static void Sql(string file, string sql)
        {
            // SQLite creates the file on Open if it does not exist; the whole script runs as one
            // command.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        private static List<string> Rows(string file, string sql)
        {
            List<string> rows = new List<string>();
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture))));
                }
            }
            return rows;
        }
    }
}
