/*
 * Holds the named output variables of formula blocks under internal names built as block.variable,
 * and hands out per-block name lists. VariableStoreVariables is a snapshot of such names; the
 * UpdateOutputs and ClearOutputs overloads take one so they touch only that block's variables.
 * Every access goes through one static lock shared by all stores.
 */
using System;
using System.Collections.Generic;

namespace Perception.RTFormulaDatabase.Synchronizer
{
    public class VariableStoreVariables : IEnumerable<VariableStoreVariables.Variable>
    {
        /// <summary>
        /// Maps internal name to plain variable name; Add throws on a duplicate internal name.
        /// </summary>
        private Dictionary<string, string> m_Variables = new Dictionary<string, string>();
        internal void Add(string internalName, string name)
        {
            m_Variables.Add(internalName, name);
        }
        /// <summary>
        /// Yields a new Variable object per entry on each pass, so changing a yielded object does
        /// not change the collection.
        /// </summary>
        public IEnumerator<Variable> GetEnumerator()
        {
            foreach (var variable in m_Variables)
            {
                yield return new Variable() { InternalName = variable.Key, Name = variable.Value };
            }
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        public class Variable
        {
            public string InternalName { get; set; }
            public string Name { get; set; }
        }
    }
    public class VariableStore : IVariableStore, IDisposable
    {
        /// <summary>
        /// Static, so all VariableStore instances serialize on the same object.
        /// </summary>
        internal static object VariableLockObject = new object();
        private Dictionary<string, OutputVariableBase> m_Variables = new Dictionary<string, OutputVariableBase>();

        public VariableStore()
        {
        }

        ~VariableStore()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Each variable is disposed only on an explicit Dispose; the finalizer path does nothing.
        /// The table itself is not emptied.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var variable in m_Variables.Values)
                {
                    variable.Dispose();
                }
            }
        }

        /// <summary>
        /// Example: block Block1 and variable Speed give Block1.Speed. Parts that contain a dot can
        /// collide, since A.B with C and A with B.C both give A.B.C.
        /// </summary>
        public string GetInternalName(string blockName, string variableName)
        {
            return string.Format("{0}.{1}", blockName, variableName);
        }
        /// <summary>
        /// Throws VariableExistsException when the internal name is taken; otherwise stores and
        /// returns a new numerical variable.
        /// </summary>
        public NumericalOutputVariable CreateNumericalVariable(string blockName, string variableName)
        {
            lock (VariableLockObject)
            {
                string name = GetInternalName(blockName, variableName);
                if (m_Variables.ContainsKey(name))
                    throw new VariableExistsException(name);

                var variable = new NumericalOutputVariable(blockName, variableName);
                m_Variables[name] = variable;
                return variable;
            }
        }

        /// <summary>
        /// Throws InputNotAvailableException when the name is missing or maps to null, and
        /// VariableTypeMismatchException, with double as the expected type, when it holds another
        /// kind of variable.
        /// </summary>
        public NumericalOutputVariable GetNumericalVariable(string blockName, string variableName)
        {
            lock (VariableLockObject)
            {
                string name = GetInternalName(blockName, variableName);
                if (!m_Variables.ContainsKey(name))
                    throw new InputNotAvailableException(name);

                var variable = m_Variables[name];
                if (variable == null)
                    throw new InputNotAvailableException(name);

                if (!(variable is NumericalOutputVariable))
                    throw new VariableTypeMismatchException(name, typeof(double), variable.ValueType);

                return variable as NumericalOutputVariable;
            }
        }

        /// <summary>
        /// Searches by reference. When no entry holds this instance the name stays empty, and
        /// nothing is removed or disposed; a found variable is disposed right after removal.
        /// </summary>
        public void Remove(OutputVariableBase variable)
        {
            lock (VariableLockObject)
            {
                string name = string.Empty;
                foreach (var keyValue in m_Variables)
                {
                    if (keyValue.Value == variable)
                    {
                        name = keyValue.Key;
                    }
                }

                if (!string.IsNullOrEmpty(name))
                {
                    m_Variables.Remove(name);
                    variable.Dispose();
                }
            }
        }

        /// <summary>
        /// Matches BlockName with string.Compare, which is case-sensitive and culture-aware; the
        /// result is a copy taken under the lock.
        /// </summary>
        public VariableStoreVariables Get(string blockName)
        {
            VariableStoreVariables ret = new VariableStoreVariables();
            lock (VariableLockObject)
            {
                foreach (var keyValue in m_Variables)
                {
                    if (string.Compare(blockName, keyValue.Value.BlockName) == 0)
                    {
                        ret.Add(keyValue.Key, keyValue.Value.Name);
                    }
                }
            }
            return ret;
        }


        public bool Contains(string blockName, string variableName)
        {
            lock (VariableLockObject)
            {
                return m_Variables.ContainsKey(GetInternalName(blockName, variableName));
            }
        }

        /// <summary>
        /// The list is built under the lock, so callers can enumerate it while the store changes.
        /// </summary>
        public IEnumerable<OutputVariableBase> GetInstances(string blockName)
        {
            List<OutputVariableBase> ret = new List<OutputVariableBase>();
            lock (VariableLockObject)
            {
                foreach (var keyValue in m_Variables)
                {
                    if (string.Compare(blockName, keyValue.Value.BlockName) == 0)
                    {
                        ret.Add(keyValue.Value);
                    }
                }
            }
            return ret;
        }

        internal void UpdateOutputs()
        {
            lock (VariableLockObject)
            {
                foreach (var param in m_Variables)
                {
                    param.Value.Update();
                }
            }
        }

        /// <summary>
        /// Updates only listed names still in the store; names removed since the list was built are
        /// skipped.
        /// </summary>
        internal void UpdateOutputs(VariableStoreVariables variables)
        {
            lock (VariableLockObject)
            {
                foreach (var variable in variables)
                {
                    if ((variable != null) && m_Variables.ContainsKey(variable.InternalName))
                    {
                        m_Variables[variable.InternalName].Update();
                    }
                }
            }
        }
        /// <summary>
        /// Each Clear is followed by Update so the cleared value is published at once.
        /// </summary>
        internal void ClearOutputs()
        {
            lock (VariableLockObject)
            {
                foreach (var param in m_Variables)
                {
                    param.Value.Clear();
                    param.Value.Update();
                }
            }
        }

        internal void ClearOutputs(VariableStoreVariables variables)
        {
            lock (VariableLockObject)
            {
                foreach (var variable in variables)
                {
                    if ((variable != null) && m_Variables.ContainsKey(variable.InternalName))
                    {
                        m_Variables[variable.InternalName].Clear();
                        m_Variables[variable.InternalName].Update();
                    }
                }
            }
        }
    }
}
