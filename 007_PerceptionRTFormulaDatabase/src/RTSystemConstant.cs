/*
 * Formula type for system constants: it builds names with the "System.Constants." prefix,
 * overrides StoreTextLineInMF to do nothing and reports CreateMonitor as false.
 */
namespace Perception.RTFormulaDatabase
{
    internal class RTSystemConstant : RTFormula
    {
        internal RTSystemConstant(RTFormulas Owner, int lineNumber, int nodeId)
            : base(Owner, lineNumber, PREFIX_RTSYSTEMCONSTANTS, nodeId)
        {  }

        public const string PREFIX_RTSYSTEMCONSTANTS = "System.Constants.";

        protected override void StoreTextLineInMF()
        {
            // Do not store in MF.
        }

        internal override bool CreateMonitor {  get { return false; } }
    }
}
