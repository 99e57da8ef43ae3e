/*
 * Marks an omitted argument; RTParseStackItemArguments stores a null slot for it.
 */
namespace Perception.RTFormulaDatabase.ParseStackItems
{
    class RTParseStackItemEmptyArgument : RTParseStackItem
    {
        public RTParseStackItemEmptyArgument()
            :base(null, null, null,null)
        {
        }
    }
}
