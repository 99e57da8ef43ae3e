/*
 * Declares the callback signatures and the IDatabase contract shared by the source and target
 * databases. Each delegate takes the sender first, followed by the table, row or column names and
 * a message. A database implementation raises these events to report progress and errors and does
 * not throw. IDatabase combines those events with connection-string access and the steps that
 * write a database: create the database, create its tables and insert data. AccessDatabase
 * implements the contract for reading. Its writing members have empty bodies, and it reads through
 * its own GetDataBaseData and GetDataBaseSchema methods.
 */
using System;
using DbConverter.Databasetable;

namespace DbConverter
{
    public delegate void SchemaReceivedHandler(Object sender, string tablename);
    public delegate void DataReceivedHandler(Object sender, string tablename, string message);
    public delegate void ConversionFinishedHandler(Object sender, Boolean finished);
    public delegate void ErrorReceivingDataHandler(Object sender, string tablename, string error);
    public delegate void ErrorReceivingSchemaHandler(Object sender, string tablename, string error);
    public delegate void CreationErrorHandler(Object sender, string tablename, string columnname, string error);
    public delegate void TableDataInsertedHandler(Object sender, string tablename);
    public delegate void InsertionErrorHandler(Object sender, string tablename, string rowname, string columnname, string error);
    public delegate void RowInsertedHandler(Object sender, string tablename, string rowname);
    public delegate void TableCreatedHandler(object sender, string tablename);
    public delegate void DatabaseCreatedHandler(object sender, string connectionstring);
    public delegate void ErrorCreatingDatabaseHandler(object sender, string connectionstring, string error);
    /// <summary>
    /// Carries both the new value and the value it replaced, together with the table, the column
    /// and a message.
    /// </summary>
    public delegate void ValueDisplacementHandler(object sender, string tableName, string columnName, string message, object newvalue, object replacedvalue);

    
     public interface IDatabase
     {
         event SchemaReceivedHandler SchemaTableReceived;
         event DataReceivedHandler TableDataReceived;
         event ErrorReceivingDataHandler ErrorReceivingData;
         event ErrorReceivingSchemaHandler ErrorReceivingSchema;
         event CreationErrorHandler CreationError;
         event TableDataInsertedHandler TableDataInserted;
         event InsertionErrorHandler InsertionError;
         event RowInsertedHandler RowInserted;
         event TableCreatedHandler TableCreated;
         event DatabaseCreatedHandler DatabaseCreated;
                  event ErrorCreatingDatabaseHandler ErrorCreatingDatabase;
                  event ValueDisplacementHandler ValueDisplacement;
         /// <summary>
         /// Must be called before any operation that opens a connection.
         /// </summary>
         void SetConnectionString(string ConnectionString);
         string GetConnectionString();
         void CreateDatabase();
         void CreateTables(Dbconverter converter);
         /// <summary>
         /// Takes the column and key definitions as prepared strings alongside the table itself.
         /// </summary>
         void CreateTable(ITable table, string ColumnsString, string KeysString);
         void InsertData(ITable iTable);

         
     }
}
