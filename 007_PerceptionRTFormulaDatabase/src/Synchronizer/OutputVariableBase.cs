/*
 * Abstract base of output variables, each tied to a block name and a variable name, with its value
 * type recorded. Subclasses supply Update and Clear and can track through Cleared whether they
 * hold a value; Cleared starts true. Disposal follows the standard pattern, with the virtual
 * Dispose(bool) as the override hook, receiving false from the finalizer.
 */
using System;
using Perception.Win32;
using Perception.FormulaDatabase;

namespace Perception.RTFormulaDatabase.Synchronizer
{
    /// <summary>
    /// Variable base class that can hold any type of value.
    /// </summary>
    public abstract class OutputVariableBase : IDisposable
    {
        public string BlockName { get; private set; }
        public string Name { get; private set; }
        public Type ValueType { get; private set; }
        protected bool Cleared { get; set;}

        public OutputVariableBase(string blockName, string name, Type valueType)        
        {
            BlockName = blockName;
            Name = name;
            ValueType = valueType;
            Cleared = true;
        }

        abstract internal void Update();
        abstract internal void Clear();

        #region IDisposable

        ~OutputVariableBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        virtual protected void Dispose(bool disposing)
        { }

        #endregion
    }
}
