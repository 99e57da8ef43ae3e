/*
 * Converts an Access database into a new SQL Server Compact file. Both connection strings must be
 * set first. Convert then reads every Access table and stops with ConversionFinished(false) if the
 * target file already exists. Otherwise it creates the database, its tables and their rows through
 * CompactDatabase and raises ConversionFinished(true). CompactDatabase reads the table list back
 * through GetTables, so the list has to be kept in a field.
 */
namespace DbConverter.AccessToSqlCompactConverter
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using DbConverter.AccessDb;
    using DbConverter.CompactDb;
    using DbConverter.Databasetable;

    public class Mdb2Sdf : Dbconverter
    {
        public event ConversionFinishedHandler ConversionFinished;

        private AccessDatabase accessdb;
        private CompactDatabase compactdb;
        private List<ITable> m_AccessTables;
        private String m_Path;

        public Mdb2Sdf()
        {
            accessdb = new AccessDatabase();
            compactdb = new CompactDatabase();
        }

        public override List<ITable> GetTables() { return m_AccessTables; }

        public override void Convert()
        {
            // The source is read before the existence check, so GetTables returns the Access
            // tables even when nothing gets written.
            m_AccessTables = accessdb.GetDataBaseData();
                 
            if (File.Exists(m_Path))
            {
                if (ConversionFinished != null)
                {
                    ConversionFinished(this, false);
                }
                return;
            }

            compactdb.CreateDatabase();
            // Needs m_AccessTables to be filled already, because CreateTables calls back into
            // GetTables on this converter.
            compactdb.CreateTables(this);

            foreach (ITable row in m_AccessTables)
            {
                compactdb.InsertData(row);
            }

            if (ConversionFinished != null)
            {
                ConversionFinished(this, true);
            }
        }

        public override IDatabase GetConvertToDatabase()
        {
            return compactdb;
        }

        public override IDatabase GetConvertFromDatabase()
        {
            return accessdb;
        }

        public override void SetConvertFromConnectionString(String path, String provider, String username, String password)
        {
            // A non-empty password adds the Jet database password clause to the OLE DB string; an
            // empty one leaves it out.
            if(!password.Equals(String.Empty))
                accessdb.SetConnectionString("Provider="+provider+";Data Source="+path+";Jet OLEDB:Database Password="+password);
            else
                accessdb.SetConnectionString("Provider="+provider+";Data Source="+path);
        }

        public override void SetConvertToConnectionString(String path) 
        {
            // Kept for the file-existence check in Convert.
            m_Path = path;
            compactdb.SetConnectionString("Data Source=" + path);
        }
    }
}
