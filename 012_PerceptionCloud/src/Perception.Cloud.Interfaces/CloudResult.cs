namespace Perception.Cloud.Interfaces
{
    /// <summary>
    /// Outcome of a cloud storage request
    /// </summary>
    public enum CloudResult
    {
        SUCCESS,
        UNAUTHORIZED,
        BAD_SAS_TOKEN,
        BAD_REQUEST,
        FORBIDDEN,
        NOT_FOUND,
        UNKNOWN_SERVER_ERROR
    }
}
