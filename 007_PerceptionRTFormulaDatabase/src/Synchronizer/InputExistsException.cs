namespace Perception.RTFormulaDatabase.Synchronizer
{
    /// <summary>Exception to be thrown when an input is defined more than once in the formula.</summary>
    public class InputExistsException : System.Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public InputExistsException() { }

        /// <summary>
        /// Constructor
        /// </summary>
        public InputExistsException(string text)
            : base(text)
        { }
    }
}
