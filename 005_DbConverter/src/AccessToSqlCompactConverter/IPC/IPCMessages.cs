/*
 * Declares seven message codes: five name failures and two name finished conversion or merging.
 */
namespace AccessToSqlCompactConverter.IPC
{
    public enum IPCMessages
    {
        DatabaseCreationError,
        TableCreationError,
        TableInsertionError,
        ReceivingDataError,
        ReceivingSchemaError,
        ConversionFinished,
        MergingFinished
    }

   
}
