/*
 * Base converter whose virtual members do nothing or return null; Mdb2Sdf overrides them.
 * CreateConverter works as a factory, and since both branches build an Mdb2Sdf, every name yields
 * that converter.
 */
namespace DbConverter
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using DbConverter.AccessToSqlCompactConverter;
    using DbConverter.AccessDb;
    using DbConverter.CompactDb;
    using DbConverter.Databasetable;

    public class Dbconverter
    {
        public Dbconverter() { }

        public Dbconverter CreateConverter(String converterTo)
        {
            Dbconverter dbconverter = null;

            if (converterTo == "mdb2sdf")
            {
                dbconverter = new Mdb2Sdf();
            }
            else
                dbconverter = new Mdb2Sdf();
            
            return dbconverter;
        }

        /// <summary>
        /// Returns null in the base class, so CompactDatabase.CreateTables needs a subclass that
        /// fills in the table list.
        /// </summary>
        public virtual List<ITable> GetTables() { return null; }
        public virtual void Convert() { }
        public virtual IDatabase GetConvertToDatabase() {return null;}
        public virtual IDatabase GetConvertFromDatabase() { return null; }
        public virtual void SetConvertFromConnectionString(String path, String provider, String username, String password) { }
        public virtual void SetConvertToConnectionString(String path) { }
    }
}
