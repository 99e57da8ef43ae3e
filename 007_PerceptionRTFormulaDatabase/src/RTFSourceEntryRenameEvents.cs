/*
 * Relays renames of one source entry, chosen by a variable token's name, as old-name/new-name
 * events. The constructor subscribes only when sources, token, name and entry are all present;
 * otherwise VariableRenamed never fires. Dispose clears the stored entry before unsubscribing, so
 * later calls return early, and it reports any unsubscription failure through an assertion.
 */
using System;
using Perception.FormulaDatabase.Tokenizer;
using Perception.Interfaces.RTFormulas;
using Win32 = Perception.Win32;

namespace Perception.RTFormulaDatabase
{
    public class RTFSourceEntryRenameEvents : IDisposable
    {
        #region Members

        private IRTFSourceEntryManaged m_SourceEntry = null;

        #endregion

        #region Events

        public delegate void VariableRenamedEvent(string oldName, string newName);
        public event VariableRenamedEvent VariableRenamed;
        #endregion

        #region Constructor / Initializers

        internal RTFSourceEntryRenameEvents(IRTFSourcesManaged sources, TokenVariableName token)
        {
            if (sources == null) return;
            if (token == null) return;

            string sName = token.VarName;
            if (string.IsNullOrEmpty(sName)) return;

            this.m_SourceEntry = sources[sName];
            if (this.m_SourceEntry != null)
            { 
                this.m_SourceEntry.EntryRenamed += SourceEntry_EntryRenamed;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The old name is read from the entry at the moment the rename event is raised.
        /// </summary>
        private void SourceEntry_EntryRenamed(object sender, string newName)
        {
            this.VariableRenamed?.Invoke(this.m_SourceEntry.Name, newName);
        }

        public void Dispose()
        {
            IRTFSourceEntryManaged sourceEntry = this.m_SourceEntry;
            // Cleared before unsubscribing, so a repeated Dispose finds null and returns.
            this.m_SourceEntry = null;
            
            if (sourceEntry == null) return;
            try
            {
                sourceEntry.EntryRenamed -= SourceEntry_EntryRenamed;
            }
            catch (Exception ex)
            {
                Win32.percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
            }
        }
        #endregion
    }
}
