/*
 * Sets up the synchronization block for user formulas with fixed block and root names.
 */
namespace Perception.RTFormulaDatabase.Synchronizer
{
    class UserFormulasSynchronizationBlock : SynchronizationBlock
    {
        public UserFormulasSynchronizationBlock() : base("UserFormulas", "UserFormulasRootName")
        {}
    }
}
