/*
 * Holds one numerical output of a synchronization block. Value holds the latest written number,
 * and Update copies it into DisplayedValue. Clear resets both numbers to NaN and the unit to empty
 * and marks the variable cleared; any write to Value removes that mark again.
 */

namespace Perception.RTFormulaDatabase.Synchronizer
{
    public class NumericalOutputVariable : OutputVariableBase
    {
        public NumericalOutputVariable(string blockName, string name)
                :base(blockName, name, typeof(double))
        {
            Clear();
        }

        public double Value
        {
            get
            { 
                return m_Value; 
            }
            set
            {
                Cleared = false;
                m_Value = value;
            }
        }

        protected double DisplayedValue { get; set; }

        internal override void Clear()
        {
            m_Value = double.NaN;
            DisplayedValue = double.NaN;
            m_Unit = string.Empty;
            Cleared = true;
        }

        internal override void Update()
        {
            DisplayedValue = Value;
        }

        public string YUnit
        {
            get { return m_Unit; }
            set {m_Unit = value; }
        }

        private double m_Value;
        private string m_Unit;
    }
}
