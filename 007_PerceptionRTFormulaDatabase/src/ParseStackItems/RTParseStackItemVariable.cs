/*
 * Binds a variable name in a formula to a source entry looked up by name, keeps an
 * undefined-argument error in step with whether that entry has a source, and deploys the variable
 * as a physical input, an alias of another formula, or a scalar. The constructor looks up and
 * hooks the entry, whose source changes re-run UpdateChannel and bubble up through
 * FireSourceChanged. AddNodesToMainframe reads source details through GetInputSourceInfo and
 * records any extra node ID in m_nVariableNode, which ContainsNode and ParseItemFromNode then
 * match.
 */
using System;
using System.Text;
using Perception.FormulaDatabase.Support;
using Perception.FormulaDatabase.Tokenizer;
using Perception.ILO.Engine;
using Perception.Interfaces.RTFormulas;
using Perception.RTFormulaDatabase.Properties;
using Perception.Win32;

namespace Perception.RTFormulaDatabase.ParseStackItems
{
    class RTParseStackItemVariable : RTParseStackItem
    {
        private TokenVariableName m_Token;
        private IRTFSourceEntryManaged m_SourceEntry;
        private IRTFSourcesManaged m_Sources;
        /// <summary>
        /// Second node ID this variable answers to: the generated physical-input ID for a
        /// top-of-stack equation source, the aliased formula's channel index, or 0; reset on every
        /// AddNodesToMainframe call.
        /// </summary>
        private int m_nVariableNode;

        public RTParseStackItemVariable(IRTFormulaDBWrapper mf, IRTFSourcesManaged sources, RTFormulaChannel channel, Token token)
            :base(mf, sources, channel, null)
        {
            m_Token = token as TokenVariableName;
            m_Sources = sources;
            // An empty name or a null sources collection leaves m_SourceEntry null; Hook then does
            // nothing and UpdateChannel records the undefined-argument error.
            string strVarName = m_Token?.VarName;
            if(!string.IsNullOrEmpty(strVarName))
            {
                m_SourceEntry = sources?[strVarName];
            }
            Hook(m_SourceEntry);
            UpdateChannel();
        }
        internal override string NodeName
        {
            get { return SourceEntryName; }
        }
        public override void Dispose()
        {
            // The field is cleared before unhooking, so SourceEntryName and CanDeployToMainframe
            // see no entry from here on.
            IRTFSourceEntryManaged currSource = m_SourceEntry;
            m_SourceEntry = null;

            if (currSource != null)
            {
                // remove the rename event
                Unhook(currSource);
            }

            base.Dispose();
        }
        private void UpdateChannel()
        {
            // Only the undefined-argument error is cleared, so other error kinds set on this item
            // survive.
            lock (m_Lock)
            {
                ErrorInfos.ClearErrors(ErrorStatus.FORMULA_SOURCE_ERROR, ErrorType.UNDEFINED_ARGUMENT);
                // Without an entry or a source the error is set and the method returns before the
                // explicit FireErrorInfosChanged; with a source, the cleared state is announced.
                if (m_SourceEntry == null || m_SourceEntry.Source == null)
                {
                    string msg = string.Format(Resources.IDS_ERR_UNDEFINED_ARGUMENT, m_Token.TokenText);
                    ErrorInfos.SetError(ErrorStatus.FORMULA_SOURCE_ERROR, ErrorType.UNDEFINED_ARGUMENT, msg);
                    return;
                }
                ErrorInfos.FireErrorInfosChanged();
            }
        }
        private void Hook(IRTFSourceEntryManaged sourceEntry)
        {
            // Exceptions from the entry's event accessors are reported through the assertion
            // helper instead of propagating.
            if (sourceEntry == null) return;
            try
            {
                sourceEntry.EntryRenamed += new EntryRenamedDelegate(SourceEntry_EntryRenamed);
                sourceEntry.SourceChanged += new Perception.Interfaces.RTFormulas.SourceChangedDelegate(SourceEntry_SourceChanged);
            }
            catch (Exception ex)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
            }
        }
        private void Unhook(IRTFSourceEntryManaged sourceEntry)
        {
            if (sourceEntry == null) return;
            try
            {
                sourceEntry.EntryRenamed -= new EntryRenamedDelegate(SourceEntry_EntryRenamed);
                sourceEntry.SourceChanged -= new Perception.Interfaces.RTFormulas.SourceChangedDelegate(SourceEntry_SourceChanged);
            }
            catch (Exception ex)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
            }
        }
        internal string SourceEntryName
        {
            get
            {
                // Empty when the variable never resolved or has been disposed.
                if (m_SourceEntry == null) return string.Empty;

                return m_SourceEntry.Name;
            }
        }
        private void SourceEntry_EntryRenamed(object sender, string newName)
        {
        }

        /// <summary>
        /// The undefined-argument error is re-evaluated before parents are notified, so listeners
        /// see the updated error state.
        /// </summary>
        private void SourceEntry_SourceChanged(object sender)
        {
            UpdateChannel();
            this.FireSourceChanged();
        }
        public override bool CanDeployToMainframe()
        {
            // Deployable when the entry has a source that is a constant, or of any other type with
            // a positive channel index; a missing entry or source blocks deployment.
            bool okToDeploy = false;
            if (m_SourceEntry != null)
            {
                IRTFSourceManaged source = m_SourceEntry.Source;
                if (source != null)
                {
                    // if constant then ok to deploy
                    if (source.Type == RTFSourceType.RTFSourceTypeConstant)
                        okToDeploy = true;
                    else if (source.ChannelIndex > 0)
                        okToDeploy = true;
                }
            }
            return okToDeploy;
        }
        public override CtrlRTFormulaDBResult AddNodesToMainframe(bool topOfStack)
        {
            CtrlRTFormulaDBResult result = CtrlRTFormulaDBResult.CTRL_RTFDB_RESULT_FAIL;
            int nFormulaId = FormulaID;
            int nNodeId = NodeId;
            CtrlRTFormulaDBSourceType SourceTypeIn;
            int RecorderIdIn;
            int ChannelIdIn;
            int BitIdIn;
            double ConstVal;
            // The result from GetInputSourceInfo is kept only for the not-specified case; every
            // other case overwrites it with the mainframe call's result.
            result = GetInputSourceInfo(out SourceTypeIn, out RecorderIdIn, out ChannelIdIn, out BitIdIn, out ConstVal);
            m_nVariableNode = 0;
            switch (SourceTypeIn)
            {
                case CtrlRTFormulaDBSourceType.CTRL_RTFDB_SOURCE_EQUATION:
                    // At the top of the stack the physical input gets a freshly generated node ID
                    // (-1 without a sources collection) and this item's NodeId becomes an alias of
                    // it, added only if the input succeeded; lower in the tree the input takes
                    // NodeId directly. Indexes are shifted down by one, e.g. recorder 2, channel
                    // 5, bit 1 become 1, 4, 0.
                    if (topOfStack)
                    {
                        m_nVariableNode = m_Sources?.GenerateID() ?? -1;
                        result = MainFrame.RTFDBAddPhysicalInputNode(nFormulaId, m_nVariableNode, RecorderIdIn - 1, ChannelIdIn - 1, BitIdIn - 1);
                        if (result == CtrlRTFormulaDBResult.CTRL_RTFDB_RESULT_OK)
                            result = MainFrame.RTFDBAddAliasNode(nFormulaId, nNodeId, m_nVariableNode);
                    }
                    else
                    {
                        result = MainFrame.RTFDBAddPhysicalInputNode(nFormulaId, nNodeId, RecorderIdIn - 1, ChannelIdIn - 1, BitIdIn - 1);
                    }
                    break;
                case CtrlRTFormulaDBSourceType.CTRL_RTFDB_SOURCE_FORMULA:
                    // A formula source's channel index is the node ID to alias, and it is recorded
                    // so ContainsNode also matches it.
                    m_nVariableNode = ChannelIdIn;
                    result = MainFrame.RTFDBAddAliasNode(nFormulaId, nNodeId, ChannelIdIn);
                    break;
                case CtrlRTFormulaDBSourceType.CTRL_RTFDB_SOURCE_CONSTANT:
                    result = MainFrame.RTFDBAddScalarNode(nFormulaId, nNodeId, ConstVal);
                    break;
                case CtrlRTFormulaDBSourceType.CTRL_RTFDB_SOURCE_NOTSPECIFIED:
                    break;
            }
            return result;
        }
        private CtrlRTFormulaDBResult GetAliasNodeId(out int nodeId)
        {
            // Yields the source's channel index as a node ID, succeeding only when it is positive;
            // -1 and failure when no entry or source exists.
            CtrlRTFormulaDBResult retValue = CtrlRTFormulaDBResult.CTRL_RTFDB_RESULT_FAIL;
            nodeId = -1;
            if (m_SourceEntry != null)
            {
                IRTFSourceManaged source = m_SourceEntry.Source;
                if (source != null)
                {
                    nodeId = source.ChannelIndex;
                    if (nodeId > 0)
                        retValue = CtrlRTFormulaDBResult.CTRL_RTFDB_RESULT_OK;
                }
            }

            return retValue;
        }

        public override bool ContainsNode(int nodeId)
        {
            // Matches the extra node from the last deployment, this item's own NodeId, or whatever
            // the base class reports.
            if (this.m_nVariableNode == nodeId)
                return true;
            if (NodeId == nodeId)
                return true;
            return base.ContainsNode(nodeId);
        }
        internal override RTParseStackItem ParseItemFromNode(int nodeId)
        {
            // A variable has no children, so any ContainsNode match resolves to this item itself.
            if (ContainsNode(nodeId))
                return this;
            return null;
        }
        public override CtrlRTFormulaDBResult GetInputSourceInfo(out CtrlRTFormulaDBSourceType sourceTypeIn, out int recorderIdIn, out int channelIdIn, out int bitIdIn, out double constVal)
        {
            CtrlRTFormulaDBResult result = CtrlRTFormulaDBResult.CTRL_RTFDB_RESULT_FAIL;
            // Outputs get defaults first, so callers see defined values even when the entry or its
            // source is missing.
            sourceTypeIn = CtrlRTFormulaDBSourceType.CTRL_RTFDB_SOURCE_NOTSPECIFIED;
            recorderIdIn = -1;
            channelIdIn = -1;
            bitIdIn = -1;
            constVal = double.NaN;
            if (m_SourceEntry != null)
            {
                IRTFSourceManaged sourceEntry = m_SourceEntry.Source;
                if (sourceEntry != null)
                {
                    sourceTypeIn = ConvertSourceTypeTypeToSourceType(sourceEntry.Type);
                    recorderIdIn = sourceEntry.RecorderIndex;
                    int nChannel = sourceEntry.ChannelIndex;
                    if (sourceTypeIn == CtrlRTFormulaDBSourceType.CTRL_RTFDB_SOURCE_EQUATION)
                    {
                        // For equation sources the 32-bit channel index holds two 16-bit halves
                        // split in machine byte order; on a little-endian machine 0x00030005 gives
                        // channel 5 and bit 3, and a half above 0x7FFF comes out negative.
                        channelIdIn = BitConverter.ToInt16(BitConverter.GetBytes(nChannel), 0);
                        bitIdIn = BitConverter.ToInt16(BitConverter.GetBytes(nChannel), 2);
                    }
                    else
                    {
                        channelIdIn = nChannel;
                    }
                    // Success needs a positive channel; for equation sources that is the low half
                    // alone, so a zero channel half fails even with a bit set.
                    if (channelIdIn > 0)
                        result = CtrlRTFormulaDBResult.CTRL_RTFDB_RESULT_OK;
                }
            }
            return result;
        }
        /// <summary>
        /// Static, so every variable item shares this one lock in UpdateChannel.
        /// </summary>
        private static object m_Lock = new object();
    }
}
