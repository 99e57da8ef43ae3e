/*
 * Models one real-time formula (a name, an expression and display, storage, field-bus and range
 * settings) that belongs to an RTFormulas owner, and mirrors every change into the owner's
 * mainframe wrapper and into a stored text line at LineNumber. Setters wrap their work in
 * StartFormulaUpdate/EndFormulaUpdate. A per-instance counter makes those brackets nest, so only
 * the outermost End packs the pending requests (channel rebuild, scalar value, disposal, redeploy)
 * into a FormulaChanges and hands them to Owner.EndFormulaUpdate. PerformUpdateChannel,
 * DeployToMainframe and PerformSetScalarValue do the matching mainframe work on the formula's
 * RTFormulaChannel, which exists only while the formula is named. Static updater lists let other
 * code adjust the capability descriptions that GetCapabilities builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Globalization;
using Perception.ILO.Engine;
using Perception.EngineCommon;
using System.Drawing;
using Perception.ILO;
using Perception.Interfaces.RTFormulas;
using Perception.FormulaDatabase;
using Perception.FormulaDatabase.Support;
using Perception.FormulaDatabase.Exceptions;
using Perception.FormulaDatabase.Tokenizer;
using Perception.Win32;
using Perception.Serialization;

namespace Perception.RTFormulaDatabase
{
    /// <summary>
    /// Serialized through ISerializable. GetObjectData writes the keyed values below, and the
    /// private deserialization constructor reads them back through the public setters. The formula
    /// channel is never written.
    /// </summary>
    [Serializable]
    public class RTFormula : IDisposable, ISerializable, ICtrlEngineCommon, IFormula
    {
        /// <summary>
        /// Key names shared by GetObjectData and the deserialization constructor. Renaming one
        /// makes data written earlier unreadable under that key.
        /// </summary>
        private const string NAME = "Name";
        private const string FORMULA = "Formula";
        private const string UNITS = "Units";
        private const string RESULTTYPE = "ResultType";
        private const string DESCRIPTION = "Description";
        private const string PRIMARYCOLOR = "PrimaryColor";
        private const string PUBLISHTOFIELDBUS = "PublishToFieldBus";
        private const string FIELDBUSINDEX = "FieldBusIndex";
        private const string STORAGEENABLED = "StorageEnabled";
        private const string UPPERVALUE = "UpperValue";
        private const string LOWERVALUE = "LowerValue";

        /// <summary>
        /// Default prefix that GetEntryName puts in front of the name and that
        /// UpdateSourceProperties sends to the mainframe. For example, the name "Speed" gives the
        /// entry name "RTFormulas.Speed".
        /// </summary>
        public const string PREFIX_RTFORMULAS = "RTFormulas.";

        #region Statics

        /// <summary>
        /// Updaters registered for one capability. Each key holds a list that may contain the same
        /// updater more than once, because the register overload adds without checking.
        /// </summary>
        private static Dictionary<RTFormulaCapabilities, List<ICapabilitiesUpdater<RTFormulaCapabilities>>> s_dicUpdaters = new Dictionary<RTFormulaCapabilities, List<ICapabilitiesUpdater<RTFormulaCapabilities>>>();
        /// <summary>
        /// Updaters applied to every capability. The register overload refuses duplicates here.
        /// </summary>
        private static List<ICapabilitiesUpdater<RTFormulaCapabilities>> s_lstCapsUpdaters = new List<ICapabilitiesUpdater<RTFormulaCapabilities>>();

        #endregion // Statics
        #region Capabilities Updater Managment

        /// <summary>
        /// Creates the list for the capability on first use, otherwise appends to it. The
        /// collection-changed event fires on every call, even when the same updater was already
        /// present and is now listed twice.
        /// </summary>
        public static void RegisterCapabilitiesUpdater(RTFormulaCapabilities SettingItem,
                                                       ICapabilitiesUpdater<RTFormulaCapabilities> CapabilitiesUpdater)
        {
            if (!s_dicUpdaters.ContainsKey(SettingItem))
            {
                s_dicUpdaters.Add(SettingItem,
                                  new List<ICapabilitiesUpdater<RTFormulaCapabilities>> { CapabilitiesUpdater });
            }
            else
            {
                s_dicUpdaters[SettingItem].Add(CapabilitiesUpdater);
            }
            CtrlAcquisitionSystem.FireCapabilityUpdaterCollectionChanged();
        }

        /// <summary>
        /// List.Remove drops only the first occurrence of the updater. When the list becomes empty
        /// the key is removed too, and the event fires only if something was actually removed.
        /// </summary>
        public static void UnregisterCapabilitiesUpdater(RTFormulaCapabilities SettingItem,
                                                         ICapabilitiesUpdater<RTFormulaCapabilities> CapabilitiesUpdater)
        {
            if (s_dicUpdaters.ContainsKey(SettingItem))
            {
                bool bFireEvent = s_dicUpdaters[SettingItem].Remove(CapabilitiesUpdater);

                if (s_dicUpdaters[SettingItem].Count <= 0)
                    bFireEvent |= s_dicUpdaters.Remove(SettingItem);

                if (bFireEvent)
                {
                    CtrlAcquisitionSystem.FireCapabilityUpdaterCollectionChanged();
                }
            }
        }

        /// <summary>
        /// Adds only when the updater is not yet in the global list, and fires the event only in
        /// that case.
        /// </summary>
        public static void RegisterCapabilitiesUpdater(ICapabilitiesUpdater<RTFormulaCapabilities> CapabilitiesUpdater)
        {
            if (!s_lstCapsUpdaters.Contains(CapabilitiesUpdater))
            {
                s_lstCapsUpdaters.Add(CapabilitiesUpdater);
                CtrlAcquisitionSystem.FireCapabilityUpdaterCollectionChanged();
            }
        }

        public static void UnregisterCapabilitiesUpdater(ICapabilitiesUpdater<RTFormulaCapabilities> CapabilitiesUpdater)
        {
            // Fires only when the updater was found and removed.
            if (s_lstCapsUpdaters.Remove(CapabilitiesUpdater))
            {
                CtrlAcquisitionSystem.FireCapabilityUpdaterCollectionChanged();
            }
        }

        /// <summary>
        /// Applies the capability's own updaters first and the global ones second. Each updater
        /// receives the result of the previous one by ref, so the global list can override any
        /// per-capability adjustment.
        /// </summary>
        private Capabilities UpdateCapabilitiesUpdater(RTFormulaCapabilities Item, Capabilities args)
        {
            if (s_dicUpdaters.ContainsKey(Item))
            {
                List<ICapabilitiesUpdater<RTFormulaCapabilities>> dicSubItems = s_dicUpdaters[Item];
                args = UpdateCapabilitiesUpdater(Item, args, dicSubItems);
            }

            args = UpdateCapabilitiesUpdater(Item, args, s_lstCapsUpdaters);

            return args;
        }

        /// <summary>
        /// A null list leaves args untouched. Every updater also receives this formula, so it can
        /// base its change on the formula's current state.
        /// </summary>
        private Capabilities UpdateCapabilitiesUpdater(RTFormulaCapabilities Item,
                                                       Capabilities args,
                                                       List<ICapabilitiesUpdater<RTFormulaCapabilities>> list)
        {
            if (list == null)
            {
                return args;
            }
            foreach (ICapabilitiesUpdater<RTFormulaCapabilities> updater in list)
            {
                updater.Update(Item, this, ref args);
            }
            return args;
        }

        #endregion // Capabilities Updater Managment
        #region Private Members (Object)

        /// <summary>
        /// Prefix used for the entry name. It is set once from the constructor argument.
        /// </summary>
        private string m_strNamePrefix = String.Empty;
        private string m_strDescription = string.Empty;
        private string m_strName = string.Empty;
        private string m_strExpression = string.Empty;

        /// <summary>
        /// Created lazily by the ErrorInfos property. It is refreshed from the channel's errors
        /// whenever the channel re-parses or FireFormulaChanged runs.
        /// </summary>
        private ErrorInfos m_ErrorInfos;
        private string m_strError = string.Empty;
        /// <summary>
        /// Passed unchanged to the RTFormulaChannel constructor. -1 is the default when the caller
        /// gives no node id.
        /// </summary>
        private int m_NodeId = -1;
        private RTFormulas m_Owner;
        /// <summary>
        /// Exists only between PerformUpdateChannel creating it and DisposeChannel releasing it.
        /// ChannelID, LatencyPenalty and similar getters fall back to neutral values while it is
        /// null.
        /// </summary>
        private RTFormulaChannel m_FormulaChannel;
        /// <summary>
        /// Set by DeployToMainframe and cleared only after DeleteNodes. It decides whether
        /// renaming, clearing or an undeployable expression must remove nodes from the mainframe.
        /// </summary>
        private bool m_bIsDeployed;
        /// <summary>
        /// Index of the mainframe text line that stores this formula's storage text. -1 until a
        /// line number is assigned.
        /// </summary>
        private int m_LineNumber = -1;
        /// <summary>
        /// One rename watcher per variable token in the current expression. Null when none are
        /// hooked.
        /// </summary>
        private List<RTFSourceEntryRenameEvents> m_SourceEntryEvents;

        /// <summary>
        /// Guards only the nesting counter. The request fields below are recorded and reset without
        /// taking this lock.
        /// </summary>
        private object m_NrOfFormulaUpdatesBusyLock = new object();
        /// <summary>
        /// Pending requests gathered while a bracket is open. EndFormulaUpdate packs them into
        /// FormulaChanges (the deploy flag is passed on separately) and resets them at the
        /// outermost level.
        /// </summary>
        private bool m_bDeployNodes;
        private bool m_bUpdateChannel;
        private bool m_bDisposeFormula;
        private int m_NrOfFormulaUpdatesBusy;
        private double? m_dScalarValue;
        /// <summary>
        /// Set around Dispose(bool). UpdateChannel ignores requests while either flag is set.
        /// </summary>
        private bool m_bDisposing;
        private bool m_bDisposed;

        #endregion // Private Members (Object)
        #region Private Members (Properties)

        private string m_strUnits = string.Empty;
        /// <summary>
        /// m_clrPrimaryDefaultColor holds the color picked in the constructor, and Clear restores
        /// m_clrPrimaryColor to it.
        /// </summary>
        private Color m_clrPrimaryColor = DEFAULT_COLOR;
        private Color m_clrPrimaryDefaultColor = DEFAULT_COLOR;
        private bool m_PublishToFieldBus = DEFAULT_FIELDBUSPUBLISHTYPE;
        private CtrlRTFormulaDBResultType m_ResultType = CtrlRTFormulaDBResultType.CtrlRTFormulaDBResult_Invalid;
        /// <summary>
        /// Default input range of -10 to 10. It equals what IFormula.SetFormulaProperties produces
        /// for a span of 20.
        /// </summary>
        private double m_UpperValue = 10.0;
        private double m_LowerValue = -10.0;
        /// <summary>
        /// UpdateCommonProperties sends this value minus one, so the default 0 reaches the
        /// mainframe as -1.
        /// </summary>
        private int m_FieldBusIndex = 0;
        private bool m_StorageEnabled = DEFAULT_STORAGE_ENABLED;
        #endregion // Private Members (Properties)
        #region Internal Things

        /// <summary>
        /// Without an owner the formula keeps the field defaults: no color cycling, FormulaID stays
        /// 0 and Clear is not run. With an owner, the static counter picks a default color from a
        /// six-color cycle, so the seventh owned formula (counter 6) is Yellow again. The counter
        /// is shared by all owners and only grows. Clear runs last so the new formula starts empty
        /// and the owner sees one update bracket.
        /// </summary>
        internal RTFormula(RTFormulas Owner, int lineNumber, string prefix = PREFIX_RTFORMULAS, int nodeId = -1)
        {
            m_LineNumber = lineNumber;
            m_Owner = Owner;
            m_strNamePrefix = prefix;
            m_NodeId = nodeId;

            if (Owner != null)
            {
                switch (NUMBER_OF_FORMULAS % 6)
                {
                    case 0:
                        m_clrPrimaryDefaultColor = Color.Yellow;
                        break;

                    case 1:
                        m_clrPrimaryDefaultColor = Color.Red;
                        break;

                    case 2:
                        m_clrPrimaryDefaultColor = Color.LightGreen;
                        break;

                    case 3:
                        m_clrPrimaryDefaultColor = Color.Cyan;
                        break;

                    case 4:
                        m_clrPrimaryDefaultColor = Color.Violet;
                        break;

                    case 5:
                        m_clrPrimaryDefaultColor = Color.White;
                        break;

                    default:
                        m_clrPrimaryDefaultColor = Color.Red;
                        break;
                }
                m_clrPrimaryColor = m_clrPrimaryDefaultColor;
                ++NUMBER_OF_FORMULAS;
                FormulaID = Owner.GenerateFormulaID();
                Clear();
            }
        }

        /// <summary>
        /// Clear passes false for text-line storage, so this follow-up StoreTextLineInMF is what
        /// clears the mainframe line. That still only happens when the owner is idle.
        /// </summary>
        public void ClearAndStoreInMF()
        {
            Clear();
            StoreTextLineInMF();
        }

        /// <summary>
        /// Unlike StoreTextLineInMF, this clears the line even when the owner is not idle.
        /// </summary>
        internal void ClearTextLineInMainframe()
        {
            if (Owner == null || Owner.MainFrame == null)
            {
                return;
            }
            Owner.MainFrame.ClearTextLine(LineNumber);
        }

        /// <summary>
        /// Runs inside one bracket so the owner receives a single batch. Clearing a non-empty name
        /// disposes the channel and may request a redeploy. The range values, field-bus index and
        /// result type are left as they are.
        /// </summary>
        public void Clear()
        {
            StartFormulaUpdate();
            m_strError = "";
            m_strDescription = "";
            SetName("", false);
            SetFormula("", false);
            m_strUnits = "";

            m_PublishToFieldBus = DEFAULT_FIELDBUSPUBLISHTYPE;
            m_StorageEnabled = DEFAULT_STORAGE_ENABLED;

            m_clrPrimaryColor = m_clrPrimaryDefaultColor;

            EndFormulaUpdate();
        }

        #endregion // Internal Things

        #region Properties and Events

        /// <summary>
        /// A null value is stored as an empty string. No mainframe call or event follows a change,
        /// and the text line is not rewritten.
        /// </summary>
        public string Description
        {
            get
            {
                return m_strDescription;
            }
            set
            {
                if (value != null)
                {
                    m_strDescription = value;
                    return;
                }
                m_strDescription = "";
            }
        }
        /// <summary>
        /// Assigned once from Owner.GenerateFormulaID in the owning constructor. It is the key for
        /// every per-formula mainframe call, such as DeleteNodes and SetFormulaCommonProperties.
        /// </summary>
        public int FormulaID { get; private set; }
        public int LineNumber
        {
            get
            {
                return m_LineNumber;
            }
            // When the number changes and a mainframe is reachable, the storage text moves: the
            // old line is cleared and the text is written at the new one. The field is updated in
            // between, so the text is generated with the new number in place. Both steps are
            // skipped while name and expression are empty, and unlike StoreTextLineInMF they
            // ignore IsIdle.
            set
            {
                int nOldLineNumber = m_LineNumber;
                int nNewLineNumber = value;

                if (nNewLineNumber != nOldLineNumber && Owner != null && Owner.MainFrame != null)
                {
                    // Clear the old storage text line
                    if (!NameAndExpressionEmpty())
                    {
                        Owner.MainFrame.ClearTextLine(nOldLineNumber);
                    }

                    // Set the lin number to the new value
                    m_LineNumber = nNewLineNumber;

                    // Set the new storage text line
                    if (!NameAndExpressionEmpty())
                    {
                        String strStorageText = RTFormulaParser.GetFormulaStorageText(this);
                        Owner.MainFrame.SetTextLine(nNewLineNumber, strStorageText);
                    }
                }
                m_LineNumber = nNewLineNumber;
            }
        }
        /// <summary>
        /// Node id of the channel, or -1 while no channel exists. PerformSetScalarValue uses this
        /// to address the mainframe node.
        /// </summary>
        public int ChannelID
        {
            get
            {
                if (m_FormulaChannel != null)
                {
                    return m_FormulaChannel.NodeId;
                }
                return -1;
            }
        }

        internal RTFormulas Owner
        {
            get
            {
                return m_Owner;
            }
            set
            {
                m_Owner = value;
            }
        }

        /// <summary>
        /// An owner-less formula is never idle. As a result it never stores text lines and never
        /// deploys.
        /// </summary>
        private bool IsIdle
        {
            get
            {
                if (m_Owner == null)
                {
                    return false;
                }

                return m_Owner.IsIdle;
            }
        }

        public bool ContainsNode(int nodeId)
        {
            return (m_FormulaChannel != null && m_FormulaChannel.ContainsNode(nodeId));
        }

        #region Error Handling

        internal string ErrorString
        {
            get
            {
                return this.m_strError;
            }
        }

        /// <summary>
        /// Created on first access, so callers never receive null.
        /// </summary>
        public ErrorInfos ErrorInfos
        {
            get
            {
                if (m_ErrorInfos == null)
                {
                    m_ErrorInfos = new ErrorInfos();
                }
                return m_ErrorInfos;
            }
        }

        #endregion // Error Handling

        public string Name
        {
            get
            {
                return m_strName;
            }
            // The text line is stored only when the owner is idle at the moment of the change.
            set
            {
                StartFormulaUpdate();
                SetName(value, IsIdle);
                EndFormulaUpdate();
            }
        }

        /// <summary>
        /// Uses the owner's name indexer. A match that is this formula itself still counts as
        /// unique, so setting a formula to its own name is accepted.
        /// </summary>
        internal bool IsUniqueName(string Name)
        {
            if (m_Owner == null)
            {
                return true;
            }
            RTFormula formula = m_Owner[Name];

            return (formula == null || formula == this);
        }

        #region Name helpers

        /// <summary>
        /// Trims the value and lets the owner's sources validate it without auto-fixing. If another
        /// formula already holds the name, that formula is renamed to the next free name (for
        /// example "Speed" becomes "Speed_1"), and this one takes the original.
        /// DuplicateNameException is thrown only when no different name comes back. A first name
        /// requests a channel build; a rename only pushes the common properties. An empty name
        /// pushes the cleared name, disposes the channel and clears errors. FormulaChanged fires
        /// even when the name did not change.
        /// </summary>
        private void SetName(string value, bool storeInMF)
        {
            string newName = value;

            if (value == null)
            {
                newName = "";
            }
            newName = newName.Trim();
            if (newName.Length > 0)
            {
                this.MakeValidName(ref newName, RTFSourcesValidateName.DONT_TRY_TO_FIX_NAME);
            }

            string oldName = m_strName;

            if (newName != oldName)
            {
                if (newName.Length > 0)
                {
                    if (!IsUniqueName(newName))
                    {
                        RTFormula existingFormula = m_Owner[newName];
                        string existingFormulaNewName = GetUniqueName(Owner, newName);
                        if (String.Compare(newName, existingFormulaNewName) != 0)
                        {
                            existingFormula.Name = existingFormulaNewName;
                        }
                        else
                        {
                            throw new DuplicateNameException();
                        }
                    }
                    m_strName = newName;
                    // Create or update the channel
                    if (string.IsNullOrEmpty(oldName))
                    {
                        UpdateChannel();
                    }
                    else
                    {
                        UpdateCommonProperties();
                    }
                }
                else
                {
                    m_strName = String.Empty;
                    UpdateCommonProperties();
                    DisposeChannel(true);
                    ErrorInfos.ClearErrors();
                }

                if (storeInMF)
                {
                    StoreTextLineInMF();
                }
            }
            FireFormulaChanged();
        }

        /// <summary>
        /// Splits off trailing decimal digits. "Temp07" gives base "Temp", number 7 and 2 digits.
        /// An all-digit name such as "123" keeps the whole string as the base. A digit run too long
        /// for Int32 still counts its digits but leaves the number at 0.
        /// </summary>
        private static void GetNameAndNumber(string strFullName,
                                             out string strBaseName, out int nSeqNumber, out int nDigits)
        {
            nSeqNumber = 0;
            strBaseName = strFullName;
            nDigits = 0;

            String strDigits = String.Empty;
            for (int i = strFullName.Length - 1; i >= 0; --i)
            {
                if (Char.IsDigit(strFullName[i]))
                {
                    strDigits = strFullName[i] + strDigits;
                    nDigits++;
                }
                else
                {
                    strBaseName = strFullName.Substring(0, i + 1);
                    break;
                }
            }

            int nResult;
            if (Int32.TryParse(strDigits, out nResult))
            {
                nSeqNumber = nResult;
            }
        }

        /// <summary>
        /// Returns the name itself if it is free. Otherwise it adds "_" to the base if missing and
        /// counts up from the trailing number, keeping its zero padding. Examples: "Temp07" →
        /// "Temp_08", "Speed_3" → "Speed_4", "Speed" → "Speed_1", "123" → "123_124".
        /// </summary>
        private static string GetUniqueName(RTFormulas formulas, string strName)
        {
            string strResultName = strName;

            if (formulas[strResultName] == null)
            {
                return strResultName;
            }

            string strBaseName;
            int nSeqNumber;
            int nDigits;
            GetNameAndNumber(strResultName, out strBaseName, out nSeqNumber, out nDigits);
            if (!strBaseName.EndsWith("_"))
            {
                strBaseName += "_";
            }

            int nNextFreeNumber = nSeqNumber;
            string strFormatter = String.Empty;
            for (int i = 0; i < nDigits; i++)
            {
                strFormatter += "0";
            }

            while (formulas[strResultName] != null)
            {
                nNextFreeNumber++;
                strResultName = strBaseName + nNextFreeNumber.ToString(strFormatter);
            }

            return strResultName;
        }

        /// <summary>
        /// Does nothing without an owner or its sources, so names set on owner-less formulas are
        /// never adjusted.
        /// </summary>
        private void MakeValidName(ref string name, RTFSourcesValidateName flags)
        {
            if (Owner != null && Owner.Sources != null)
            {
                Owner.Sources.MakeValidName(ref name, flags);
            }
        }

        #endregion // Name helpers

        /// <summary>
        /// Virtual so derived formulas can change how they persist. It writes only with an owner, a
        /// mainframe and an idle owner. With neither a name nor an expression the line is cleared;
        /// otherwise the parser's storage text is written.
        /// </summary>
        protected virtual void StoreTextLineInMF()
        {
            if (Owner == null || Owner.MainFrame == null)
            {
                return;
            }

            if (!IsIdle)
            {
                return;
            }

            if ((NameAndExpressionEmpty()))
            {
                Owner.MainFrame.ClearTextLine(LineNumber);
            }
            else
            {
                string strLine = RTFormulaParser.GetFormulaStorageText(this);
                Owner.MainFrame.SetTextLine(LineNumber, strLine);
            }
        }

        private bool NameAndExpressionEmpty()
        {
            if (string.IsNullOrEmpty(m_strName) && string.IsNullOrEmpty(m_strExpression))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only records the value inside a bracket. The outermost EndFormulaUpdate passes it to the
        /// owner in FormulaChanges. Without an owner the value is dropped.
        /// </summary>
        public void SetScalarValue(double scalarValue)
        {
            StartFormulaUpdate();
            RequestSetScalarValue(scalarValue);
            EndFormulaUpdate();
        }

        /// <summary>
        /// Writes the value to the channel's node. Any non-OK result returns without touching the
        /// expression. On success the expression becomes the invariant-culture text of the value,
        /// for example 2.5 → "2.5", never "2,5". It is assigned directly, so no channel update is
        /// requested; then the text line is stored and both events fire.
        /// </summary>
        internal void PerformSetScalarValue(double scalarValue)
        {
            if (m_Owner == null)
            {
                return;
            }

            IRTFormulaDBWrapper mainframe = m_Owner.MainFrame;

            if (mainframe == null)
            {
                return;
            }

            CtrlRTFormulaDBResult result = mainframe.RTFDBSetScalarNodeValue(ChannelID, scalarValue);

            if (result != CtrlRTFormulaDBResult.CtrlRTFormulaDBResult_OK)
            {
                return;
            }
            m_strExpression = scalarValue.ToString(CultureInfo.InvariantCulture);
            StoreTextLineInMF();

            FireRTFormulaScalarValueChanged();
            FireFormulaChanged();
        }

        public string Expression
        {
            get
            {
                return m_strExpression;
            }
            // Same pattern as Name: bracketed, and the text line is stored only when the owner is
            // idle.
            set
            {
                StartFormulaUpdate();
                SetFormula(value, IsIdle);
                EndFormulaUpdate();
            }
        }

        /// <summary>
        /// Only trailing whitespace is trimmed, unlike names, which are trimmed on both sides. An
        /// unchanged expression does nothing and fires no event. An empty expression disposes the
        /// channel. Otherwise, either a delayed channel rebuild is requested, or (with
        /// updateChannel false, as VariableRenamed uses) the existing channel re-parses
        /// immediately. In that case it copies the result type without the ResultType setter's
        /// field-bus checks, reloads errors and rehooks rename watchers. If it can no longer
        /// deploy, its deployed nodes are deleted and a redeploy is requested.
        /// </summary>
        private void SetFormula(string value, bool storeInMF, bool updateChannel = true)
        {
            string newExpression = value;
            if (newExpression == null)
            {
                newExpression = "";
            }
            newExpression = newExpression.TrimEnd();

            if (newExpression != m_strExpression)
            {
                m_strExpression = newExpression;

                if (m_strExpression.Length == 0)
                {
                    DisposeChannel(true);
                    ErrorInfos.ClearErrors();
                }
                else if (updateChannel)
                {
                    UpdateChannel();
                }
                else
                {
                    // Store the expression
                    if (m_FormulaChannel != null)
                    {
                        m_FormulaChannel.SetExpression(m_strExpression, false);
                        m_ResultType = m_FormulaChannel.ResultType;

                        ErrorInfos.ClearErrors();
                        ErrorInfos.SetErrorsNoEvent(m_FormulaChannel.ErrorInfos);

                        HookRenameEvents();

                        if (!m_FormulaChannel.CanDeployToMainframe() && Owner != null && Owner.MainFrame != null && m_bIsDeployed)
                        {
                            Owner.MainFrame.DeleteNodes(FormulaID);
                            m_bIsDeployed = false;
                            SendDeployNodes();
                        }
                    }

                    UpdateCommonProperties();
                }

                if (storeInMF)
                {
                    StoreTextLineInMF();
                }
                FireFormulaChanged();
            }
        }

        /// <summary>
        /// Unhooks first so repeated calls never stack watchers. It hooks only while named and
        /// while the owner's sources exist. The expression is tokenized, and every variable-name
        /// token gets its own watcher, so a variable used twice gets two.
        /// </summary>
        private void HookRenameEvents()
        {
            UnhookRenameEvents();

            if (m_strName.Length > 0)
            {
                if (Owner == null || Owner.Sources == null)
                {
                    return;
                }
                TokenList tokens = new TokenList();
                tokens.SetFormula(m_strExpression);

                foreach (Token t in tokens)
                {
                    TokenVariableName tvn = t as TokenVariableName;
                    if (tvn != null)
                    {
                        if (m_SourceEntryEvents == null)
                        {
                            m_SourceEntryEvents = new List<RTFSourceEntryRenameEvents>();
                        }
                        RTFSourceEntryRenameEvents rteh = new RTFSourceEntryRenameEvents(Owner.Sources, tvn);
                        rteh.VariableRenamed += VariableRenamed;
                        m_SourceEntryEvents.Add(rteh);
                    }
                }
            }
        }

        #endregion // Properties and Events
        #region Internal update control

        /// <summary>
        /// Nesting counter. Only the first level notifies the owner, so nested setters such as
        /// CopyFrom calling Name and Units open a single owner-level update.
        /// </summary>
        private void StartFormulaUpdate()
        {
            if (Owner != null)
            {
                lock (m_NrOfFormulaUpdatesBusyLock)
                {
                    if (m_NrOfFormulaUpdatesBusy == 0)
                    {
                        Owner.StartFormulaUpdate();
                    }
                    m_NrOfFormulaUpdatesBusy++;
                }
            }
        }

        /// <summary>
        /// Inner levels just decrement. The outermost level, or a call made while the counter is
        /// already 0, snapshots the pending requests. It clears them before calling the owner, so
        /// any request raised while the owner handles this batch starts a new one instead of being
        /// lost.
        /// </summary>
        private void EndFormulaUpdate()
        {
            if (Owner != null)
            {
                lock (m_NrOfFormulaUpdatesBusyLock)
                {
                    if (m_NrOfFormulaUpdatesBusy > 0)
                    {
                        m_NrOfFormulaUpdatesBusy--;
                        if (m_NrOfFormulaUpdatesBusy > 0)
                        {
                            return;
                        }
                    }
                }
                FormulaChanges changes = new FormulaChanges(this, m_bUpdateChannel, m_dScalarValue, m_bDisposeFormula);
                bool bDeployNodes = m_bDeployNodes;

                m_bDeployNodes = false;
                m_bUpdateChannel = false;
                m_dScalarValue = null;
                m_bDisposeFormula = false;

                Owner.EndFormulaUpdate(bDeployNodes, changes);
            }
        }

        /// <summary>
        /// The request methods record only when an owner exists, because without one
        /// EndFormulaUpdate never hands requests on and flags would just linger.
        /// </summary>
        private void SendDeployNodes()
        {
            if (Owner != null)
            {
                m_bDeployNodes = true;
            }
        }

        private void RequestDelayedUpdateChannel()
        {
            if (Owner != null)
            {
                m_bUpdateChannel = true;
            }
        }

        private void RequestDelayedDispose()
        {
            if (Owner != null)
            {
                m_bDisposeFormula = true;
            }
        }

        private void RequestSetScalarValue(double scalarValue)
        {
            if (Owner != null)
            {
                m_dScalarValue = scalarValue;
            }
        }

        #endregion // Internal update control
        /// <summary>
        /// Releases the channel and detaches the rename watchers and both channel events, so a
        /// released channel cannot call back. If nodes were deployed and bDisconnect is false, they
        /// are deleted from the mainframe. With bEndOfUpdate, a redeploy is also requested so the
        /// owner's deployment catches up.
        /// </summary>
        private void DisposeChannel(bool bEndOfUpdate, bool bDisconnect = false)
        {
            if (m_FormulaChannel != null)
                ((IDisposable)m_FormulaChannel).Dispose();
            if (m_FormulaChannel != null)
            {
                UnhookRenameEvents();
                m_FormulaChannel.RTFormulaChannelErrorStatusChanged -= FireFormulaChanged;
                m_FormulaChannel.SourceChanged -= OnSourceChanged;
                m_FormulaChannel = null;

                if (!(bDisconnect || Owner == null || Owner.MainFrame == null) && m_bIsDeployed)
                {
                    Owner.MainFrame.DeleteNodes(FormulaID);
                    m_bIsDeployed = false;
                    if (bEndOfUpdate)
                    {
                        SendDeployNodes();
                    }
                }
            }
        }

        /// <summary>
        /// Starts from NotSupported and describes the requested setting. For string settings the
        /// bounds are lengths, 1 to 254. The field-bus entries stay NotSupported unless some
        /// mainframe reports an EtherCAT card. Any writable setting is downgraded to read-only
        /// while the acquisition group is not idle. Registered updaters get the final say.
        /// </summary>
        public Capabilities GetCapabilities(RTFormulaCapabilities capability)
        {
            Capabilities args = Capabilities.NotSupported;
            switch (capability)
            {
                case RTFormulaCapabilities.RTFormulaCapabilities_Name:
                    {
                        args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Write_Read;
                        args.SettingsType = CtrlSettingType.CtrlSettingType_String;
                        args.LowerBound = 1;    // length of string
                        args.UpperBound = 254;
                        break;
                    }
                case RTFormulaCapabilities.RTFormulaCapabilities_Expression:
                    {
                        args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Write_Read;
                        args.SettingsType = CtrlSettingType.CtrlSettingType_String;
                        args.LowerBound = 1;    // length of string
                        args.UpperBound = 254;
                        break;
                    }
                case RTFormulaCapabilities.RTFormulaCapabilities_Units:
                    {
                        args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Write_Read;
                        args.SettingsType = CtrlSettingType.CtrlSettingType_String;
                        args.LowerBound = 1;    // length of string
                        args.UpperBound = 254;
                        break;
                    }
                case RTFormulaCapabilities.RTFormulaCapabilities_FormulaResultType:
                    {
                        args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Read;
                        args.SettingsType = CtrlSettingType.CtrlSettingType_String;
                        args.LowerBound = 1;    // length of string
                        args.UpperBound = 254;
                        break;
                    }
                case RTFormulaCapabilities.RTFormulaCapabilities_PublishOnFieldBus:
                    {
                        if (EtherCATCardPresent())
                        {
                            args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Write_Read;
                            args.SettingsType = CtrlSettingType.CtrlSettingType_Combobox;
                            args.EntryType = CtrlEntryType.CtrlEntryType_NotSupported;
                            args.LowerBound = Int32.MinValue;
                            args.UpperBound = Int32.MaxValue;
                            args.StepSize = 1;
                            args.ValueListItems = new List<int> { 0, 1 }.ToArray();
                            args.ValueListItemsEnabled = new List<CtrlEntryEnabled> { CtrlEntryEnabled.CtrlEntryEnabled_Enabled, CtrlEntryEnabled.CtrlEntryEnabled_Enabled }.ToArray();
                        }
                        break;
                    }
                case RTFormulaCapabilities.RTFormulaCapabilities_StorageEnabled:
                    {
                        args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Write_Read;
                        args.SettingsType = CtrlSettingType.CtrlSettingType_Combobox;
                        args.EntryType = CtrlEntryType.CtrlEntryType_NotSupported;
                        args.LowerBound = 0; //min value
                        args.UpperBound = 1; //max value
                        args.StepSize = 1;
                        args.ValueListItems = new List<int> { 0, 1 }.ToArray();
                        args.ValueListItemsEnabled = new List<CtrlEntryEnabled> { CtrlEntryEnabled.CtrlEntryEnabled_Enabled, CtrlEntryEnabled.CtrlEntryEnabled_Enabled }.ToArray();
                        break;
                    }
                case RTFormulaCapabilities.RTFormulaCapabilities_PrimaryColor:
                    {
                        args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Write_Read;
                        args.SettingsType = CtrlSettingType.CtrlSettingType_Integer;
                        args.EntryType = CtrlEntryType.CtrlEntryType_TextBox;
                        args.LowerBound = Int32.MinValue;
                        args.UpperBound = Int32.MaxValue;
                        args.StepSize = 1;
                        break;
                    }
                case RTFormulaCapabilities.RTFormulaCapabilities_UpperValue:
                    {
                        args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Write_Read;
                        args.SettingsType = CtrlSettingType.CtrlSettingType_Double;
                        args.EntryType = CtrlEntryType.CtrlEntryType_TextBox;
                        args.LowerBound = Double.MinValue;
                        args.UpperBound = Double.MaxValue;
                        args.StepSize = 1;
                        break;
                    }
                case RTFormulaCapabilities.RTFormulaCapabilities_LowerValue:
                    {
                        args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Write_Read;
                        args.SettingsType = CtrlSettingType.CtrlSettingType_Double;
                        args.EntryType = CtrlEntryType.CtrlEntryType_TextBox;
                        args.LowerBound = Double.MinValue;
                        args.UpperBound = Double.MaxValue;
                        args.StepSize = 1;
                        break;
                    }
                case RTFormulaCapabilities.RTFormulaCapabilities_FieldBusIndex:
                    {
                        if (EtherCATCardPresent())
                        {
                            args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Read;
                            args.SettingsType = CtrlSettingType.CtrlSettingType_Integer;
                            args.LowerBound = 1;    //min value
                            args.UpperBound = 254;  //max value
                        }
                        break;
                    }
                case RTFormulaCapabilities.RTFormulaCapabilities_LatencyPenalty:
                    {
                        args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Read;
                        args.SettingsType = CtrlSettingType.CtrlSettingType_Double;
                        args.LowerBound = Double.MinValue;
                        args.UpperBound = Double.MaxValue;
                        break;
                    }
                case RTFormulaCapabilities.RTFormulaCapabilities_ResourceUsage:
                    {
                        args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Read;
                        args.SettingsType = CtrlSettingType.CtrlSettingType_String;
                        args.LowerBound = 1;    // length of string
                        args.UpperBound = 254;
                        break;
                    }
                case RTFormulaCapabilities.RTFormulaCapabilities_SyncStorageLoad:
                    {
                        args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Read;
                        args.SettingsType = CtrlSettingType.CtrlSettingType_Double;
                        args.LowerBound = Double.MinValue;
                        args.UpperBound = Double.MaxValue;
                        break;
                    }
            }

            // Runs for every capability after the switch. For example, Name becomes Read while
            // acquisition runs, even though the switch set Write_Read.
            if (EngineHelper.Groups.GroupAll != null && args.SettingUsage == CtrlSettingUsage.CtrlSettingUsage_Write_Read && !(EngineHelper.Groups.GroupAll.AcquisitionIdle))
            {
                args.SettingUsage = CtrlSettingUsage.CtrlSettingUsage_Read;
            }
            args = UpdateCapabilitiesUpdater(capability, args);
            return args;
        }

        /// <summary>
        /// Scans every mainframe for an EtherCAT card. An exception is reported through the assert
        /// helper and treated as no card present.
        /// </summary>
        private static bool EtherCATCardPresent()
        {
            try
            {
                List<CtrlMainFrame> mfList = EngineHelper.GetAllMainFrames(EngineHelper.MainFrames);
                foreach (CtrlMainFrame mf in mfList)
                {
                    if (mf.EtherCATCard != null)
                    {
                        return true;
                    }
                }
                mfList.Clear();
                mfList = null;
            }
            catch (Exception e)
            {
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(e);
            }
            return false;
        }

        /// <summary>
        /// Returns null without a mainframe. The two event subscriptions made here are the ones
        /// DisposeChannel removes.
        /// </summary>
        private RTFormulaChannel CreateChannel()
        {
            if (Owner == null || Owner.MainFrame == null)
            {
                return null;
            }
            m_FormulaChannel = new RTFormulaChannel(Owner.MainFrame, Owner.Sources, this, m_NodeId);
            m_FormulaChannel.RTFormulaChannelErrorStatusChanged += FireFormulaChanged;
            m_FormulaChannel.SourceChanged += OnSourceChanged;
            return m_FormulaChannel;
        }

        /// <summary>
        /// Ignored while disposing or disposed, or while unnamed. The result type is set to
        /// NotAvailable directly, without the setter, until the rebuild reports a real type.
        /// Because the request sits in its own bracket, a call made outside any other bracket
        /// reaches the owner at once.
        /// </summary>
        private void UpdateChannel()
        {
            if (Owner == null || Owner.MainFrame == null)
            {
                return;
            }

            if (m_bDisposing || m_bDisposed)
            {
                return;
            }

            if (!string.IsNullOrEmpty(Name))
            {
                StartFormulaUpdate();
                m_ResultType = CtrlRTFormulaDBResultType.CtrlRTFormulaDBResult_NotAvailable;
                RequestDelayedUpdateChannel();
                EndFormulaUpdate();
            }
        }

        /// <summary>
        /// Creates the channel on first use. Otherwise it re-parses only when the channel's parsed
        /// expression differs from the current one; if the new expression cannot deploy, deployed
        /// nodes are deleted. Then, when a channel and an expression exist, it deploys. Returns
        /// true when nodes were removed because of an undeployable expression or a deploy
        /// succeeded. Source and common properties are pushed last, for named formulas only.
        /// </summary>
        internal bool PerformUpdateChannel()
        {
            RTFormulaChannel channel = m_FormulaChannel;
            string name = Name;
            string expression = Expression;
            bool result = false;
            
            if (!string.IsNullOrEmpty(name))
            {
                if (channel == null)
                {
                    CreateChannel();
                    HookRenameEvents();
                    channel = m_FormulaChannel;
                    if (channel != null)
                    {
                        ErrorInfos.ClearErrors();
                        ErrorInfos.SetErrorsNoEvent(channel.ErrorInfos);
                    }
                }
                else if (!String.Equals(channel.ParsedExpression, expression))
                {
                    // Store the expression
                    channel.SetExpression(m_strExpression, false);

                    ErrorInfos.ClearErrors();
                    ErrorInfos.SetErrorsNoEvent(channel.ErrorInfos);
                    HookRenameEvents();

                    if (!channel.CanDeployToMainframe())
                    {
                        result = m_bIsDeployed;
                        if (Owner != null && Owner.MainFrame != null && m_bIsDeployed)
                        {
                            Owner.MainFrame.DeleteNodes(FormulaID);
                            m_bIsDeployed = false;
                        }
                        FireFormulaPropertiesChanged();
                    }
                }
            }

            if (channel != null && !string.IsNullOrEmpty(expression))
            {
                result |= DeployToMainframe();
            }

            if (!string.IsNullOrEmpty(name))
            {
                UpdateSourceProperties();
                UpdateCommonProperties();
            }

            return result;
        }

        /// <summary>
        /// Returns false without touching anything while the owner is busy. m_bIsDeployed is set
        /// after any attempt, so a later dispose or undeployable expression still issues
        /// DeleteNodes even if this call did not return OK.
        /// </summary>
        internal bool DeployToMainframe()
        {
            if (!IsIdle)
            {
                return false;
            }

            CtrlRTFormulaDBResult result = CtrlRTFormulaDBResult.CtrlRTFormulaDBResult_Failed;

            RTFormulaChannel channel = m_FormulaChannel;

            if (channel != null)
            {
                if (channel.CanDeployToMainframe())
                {
                    result = channel.DeployToMainframe();
                    m_bIsDeployed = true;
                }
            }

            return (result == CtrlRTFormulaDBResult.CtrlRTFormulaDBResult_OK);
        }

        /// <summary>
        /// Null while unnamed; otherwise the prefix followed by the name.
        /// </summary>
        public string ChannelEntryName
        {
            get
            {
                return GetEntryName(m_strName);
            }
        }

        private string GetEntryName(string strChannelName)
        {
            if (String.IsNullOrEmpty(strChannelName))
            {
                return null;
            }

            return String.Format("{0}{1}", m_strNamePrefix, strChannelName);
        }

        /// <summary>
        /// Detaches and disposes every watcher and drops the list, so HookRenameEvents can rebuild
        /// it from scratch.
        /// </summary>
        private void UnhookRenameEvents()
        {
            if (m_SourceEntryEvents == null)
            {
                return;
            }

            foreach (RTFSourceEntryRenameEvents rteh in m_SourceEntryEvents)
            {
                rteh.VariableRenamed -= VariableRenamed;
                rteh.Dispose();
            }
            m_SourceEntryEvents = null;
        }

        /// <summary>
        /// Replaces only whole identifiers, where letters, digits and '_' count as identifier
        /// characters. Renaming "a" to "x" in "a+ab*a_1" gives "x+ab*a_1", because "ab" and "a_1"
        /// are left alone. The search resumes after the inserted or skipped text, so a new name
        /// that contains the old one is not matched again.
        /// </summary>
        private void VariableRenamed(string oldName, string newName)
        {
            string strNewText = m_strExpression;

            // Replace all occurences
            int pos = 0;
            int idx = strNewText.IndexOf(oldName, pos);

            while (idx >= 0)
            {
                // Check before
                bool bInOldName = false;
                bool bInNewName = false;
                if (idx > 0)
                {
                    bInOldName = IsLetterOrDigit(strNewText[idx - 1]);
                }
                if (idx + oldName.Length < strNewText.Length)
                {
                    bInNewName = IsLetterOrDigit(strNewText[idx + oldName.Length]);
                }

                if (!(bInOldName || bInNewName))
                {
                    strNewText = strNewText.Remove(idx, oldName.Length);
                    strNewText = strNewText.Insert(idx, newName);
                    pos = idx + newName.Length;
                }
                else
                {
                    pos = idx + oldName.Length;
                }

                idx = strNewText.IndexOf(oldName, pos);
            }

            string updatedFormula = strNewText;

            StartFormulaUpdate();
            // updateChannel is false, so the existing channel re-parses immediately instead of
            // being rebuilt. The text line is rewritten if the owner is idle.
            SetFormula(updatedFormula, true, false);
            EndFormulaUpdate();
        }

        /// <summary>
        /// Treats '_' as part of an identifier, matching names such as "a_1".
        /// </summary>
        private static bool IsLetterOrDigit(char c)
        {
            return Char.IsLetterOrDigit(c) || c == '_';
        }

        /// <summary>
        /// Drops everything up to the first '.', for example "MF1.Speed.Avg" → "Speed.Avg". Names
        /// without a dot come back unchanged.
        /// </summary>
        private string RemoveMainframeName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            if (!name.Contains("."))
            {
                return name;
            }

            return name.Split(new[] { '.' }, 2)[1];
        }
        /// <summary>
        /// Forwards the node status to the channel and copies its result type through the
        /// ResultType setter, which may reset field-bus settings. When the channel's type changed,
        /// that setter normally has already raised FormulaPropertiesChanged, so the extra event is
        /// dropped.
        /// </summary>
        internal void SetNodeDeploymentStatus(int nodeId, CtrlRTFormulaDBResult status, double latencyPenalty, int deploymentLocation, double cpuLoad, double syncStorageLoad, CtrlRTFormulaDBResultType resultType)
        {
            bool bFire = false;

            if (m_FormulaChannel != null)
            {
                CtrlRTFormulaDBResultType before = m_FormulaChannel.ResultType;
                bFire = m_FormulaChannel.SetNodeDeploymentStatus(nodeId, status, latencyPenalty, deploymentLocation, cpuLoad, syncStorageLoad, resultType);
                CtrlRTFormulaDBResultType after = m_FormulaChannel.ResultType;

                // We don't fire the event when a name or expression cleanup
                // caused a change of the result type again.
                ResultType = after;
                if (after != before)
                {
                    bFire = false;
                }
            }
            if (bFire)
            {
                FireFormulaPropertiesChanged();
            }
        }

        /// <summary>
        /// Both forwarders do nothing while no channel exists.
        /// </summary>
        public void DeploymentFinished(CtrlRTFormulaDBDeploymentReason reason, CtrlRTFormulaDBResult status)
        {
            if (m_FormulaChannel != null)
            {
                m_FormulaChannel.DeploymentFinished(reason, status);
            }
        }

        internal void FunctionParametersChanged()
        {
            if (m_FormulaChannel != null)
            {
                m_FormulaChannel.FunctionParametersChanged();
            }
        }

        /// <summary>
        /// Fires first so listeners see the source change, then requests a channel rebuild, which
        /// is skipped if the formula is unnamed or being disposed.
        /// </summary>
        private void OnSourceChanged()
        {
            FireFormulaChanged();
            UpdateChannel();
        }

        #region IFormula

        /// <summary>
        /// Based on GetHashCode, which this class does not override, so it identifies the instance,
        /// not the name.
        /// </summary>
        public Int32 Identifier
        {
            get
            {
                return GetHashCode();
            }
        }
        public String StringID
        {
            get
            {
                return Name;
            }
        }
        public string Units
        {
            get
            {
                return m_strUnits;
            }
            // The comparison happens before null is turned into "", so setting null while units
            // are already empty still pushes to the mainframe and fires FormulaPropertiesChanged.
            set
            {
                if (value != m_strUnits)
                {
                    StartFormulaUpdate();
                    if (value != null)
                    {
                        m_strUnits = value;
                    }
                    else
                    {
                        m_strUnits = String.Empty;
                    }
                    UpdateUserScalingProperties();

                    if (!(NameAndExpressionEmpty()))
                    {
                        this.StoreTextLineInMF();
                    }

                    FireFormulaPropertiesChanged();

                    EndFormulaUpdate();
                }
            }
        }

        public bool PublishToFieldBus
        {
            get
            {
                return m_PublishToFieldBus;
            }
            // A change to true is rejected while the owner's internal check disallows field-bus
            // publishing. Since the value differs, the flag is false at that point, so the
            // rejection only raises FormulaPropertiesChanged and the flag stays false. Turning it
            // off resets the index to 0 and pushes the common properties. Every accepted change
            // also requests a redeploy.
            set
            {
                if (value != m_PublishToFieldBus)
                {
                    if (value && !ActualPublishToFieldBusAllowedByOwner)
                    {
                        if (PublishToFieldBus)
                        {
                            PublishToFieldBus = false;
                        }
                        else
                        {
                            FireFormulaPropertiesChanged();
                        }
                    }
                    else
                    {
                        StartFormulaUpdate();
                        m_PublishToFieldBus = value;

                        if (!(m_PublishToFieldBus))
                        {
                            m_FieldBusIndex = 0;
                            UpdateCommonProperties();
                        }
                        SendDeployNodes();

                        if (!(NameAndExpressionEmpty()))
                        {
                            this.StoreTextLineInMF();
                        }

                        FireFormulaPropertiesChanged();

                        EndFormulaUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Only the two push result types may publish on the field bus. Storage is allowed for
        /// every result type except Invalid.
        /// </summary>
        public bool PublishToFieldBusAllowedByResultType
        {
            get
            {
                return this.GetPublishToFieldBusAllowedByResultType(this.ResultType);
            }
        }

        public bool StorageAllowedByResultType
        {
            get
            {
                return GetStorageAllowedByResultType(ResultType);
            }
        }

        /// <summary>
        /// Two owner checks: this one reads the owner's PublishToFieldBusAllowed property, the next
        /// calls PublishToFieldBusAllowedInternal. The PublishToFieldBus setter uses the second and
        /// the ResultType setter uses the first. Both are true without an owner.
        /// </summary>
        public bool PublishToFieldBusAllowedByOwner
        {
            get
            {
                if (m_Owner == null)
                {
                    return true;
                }
                return m_Owner.PublishToFieldBusAllowed;
            }
        }

        public bool ActualPublishToFieldBusAllowedByOwner
        {
            get
            {
                if (m_Owner == null)
                {
                    return true;
                }
                return m_Owner.PublishToFieldBusAllowedInternal();
            }
        }

        private bool GetPublishToFieldBusAllowedByResultType(CtrlRTFormulaDBResultType resultType)
        {
            switch (resultType)
            {
                case CtrlRTFormulaDBResultType.CtrlRTFormulaDBResult_PushPerExecution:
                case CtrlRTFormulaDBResultType.CtrlRTFormulaDBResult_PushPerAggregation:
                    return true;
                default:
                    return false;
            }
        }

        private bool GetStorageAllowedByResultType(CtrlRTFormulaDBResultType resultType)
        {
            switch (resultType)
            {
                case CtrlRTFormulaDBResultType.CtrlRTFormulaDBResult_Invalid:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Both loads are 0 while no channel exists.
        /// </summary>
        public double LatencyPenalty
        {
            get
            {
                if (m_FormulaChannel != null)
                {
                    return m_FormulaChannel.LatencyPenalty;
                }
                return 0.0;
            }
        }

        public double SyncStorageLoad
        {
            get
            {
                if (m_FormulaChannel != null)
                {
                    return m_FormulaChannel.SyncStorageLoad;
                }
                return 0.0;
            }
        }

        public CtrlRTFormulaDBResultType ResultType
        {
            get
            {
                return m_ResultType;
            }
            // If the new type makes field-bus publishing possible but the owner does not allow it,
            // the flag is switched off. The index resets to 0 whenever the new type disallows
            // publishing or the allowance flips. Example: PushPerExecution → PushPerAggregation
            // keeps the index, while PushPerExecution → Invalid or Invalid → PushPerAggregation
            // reset it. The common properties are not pushed here.
            internal set
            {
                if (value != m_ResultType)
                {
                    StartFormulaUpdate();

                    bool bFieldBusAllowedBefore = this.PublishToFieldBusAllowedByResultType;

                    m_ResultType = value;


                    bool bFieldBusAllowedAfter = this.PublishToFieldBusAllowedByResultType;

                    if (bFieldBusAllowedAfter && !bFieldBusAllowedBefore && !PublishToFieldBusAllowedByOwner)
                    {
                        PublishToFieldBus = false;
                    }
                    if (!bFieldBusAllowedAfter || bFieldBusAllowedBefore != bFieldBusAllowedAfter)
                    {
                        m_FieldBusIndex = 0;
                    }

                    if (!(NameAndExpressionEmpty()))
                    {
                        this.StoreTextLineInMF();
                    }

                    FireFormulaPropertiesChanged();

                    EndFormulaUpdate();
                }
            }
        }

        /// <summary>
        /// Empty while no channel exists.
        /// </summary>
        public string TotalResourceUsage
        {
            get
            {
                if (m_FormulaChannel != null)
                {
                    return m_FormulaChannel.TotalResourceUsage;
                }
                return String.Empty;
            }
        }

        public int FieldBusIndex
        {
            get
            {
                return m_FieldBusIndex;
            }
            // No range check is done here, while GetCapabilities advertises 1 to 254. The
            // mainframe receives the value minus one and a redeploy is requested.
            set
            {
                if (value != m_FieldBusIndex)
                {
                    StartFormulaUpdate();
                    m_FieldBusIndex = value;

                    UpdateCommonProperties();
                    SendDeployNodes();

                    if (!(NameAndExpressionEmpty()))
                    {
                        this.StoreTextLineInMF();
                    }

                    FireFormulaPropertiesChanged();

                    EndFormulaUpdate();
                }
            }
        }

        public bool StorageEnabled
        {
            get
            {
                return m_StorageEnabled;
            }
            // Pushes the flag and requests a redeploy. GetCapabilities offers it as a 0/1
            // combobox.
            set
            {
                if (value != m_StorageEnabled)
                {
                    StartFormulaUpdate();
                    m_StorageEnabled = value;

                    UpdateCommonProperties();
                    SendDeployNodes();

                    if (!(NameAndExpressionEmpty()))
                    {
                        this.StoreTextLineInMF();
                    }

                    FireFormulaPropertiesChanged();

                    EndFormulaUpdate();
                }
            }
        }

        public Color PrimaryColor
        {
            get
            {
                return m_clrPrimaryColor;
            }
            // Pushed to the mainframe only while named, because UpdateCommonProperties also sends
            // the name. The text line and event still follow for an unnamed formula with an
            // expression.
            set
            {
                if (value != m_clrPrimaryColor)
                {
                    StartFormulaUpdate();
                    m_clrPrimaryColor = value;

                    if (!(String.IsNullOrEmpty(Name)))
                    {
                        UpdateCommonProperties();
                    }

                    if (!(NameAndExpressionEmpty()))
                    {
                        this.StoreTextLineInMF();
                    }

                    FireFormulaPropertiesChanged();

                    EndFormulaUpdate();
                }
            }
        }

        /// <summary>
        /// Upper and lower bounds are always pushed together, so each setter sends the other's
        /// current value as well.
        /// </summary>
        public double UpperValue
        {
            set
            {
                if (value != m_UpperValue)
                {
                    StartFormulaUpdate();
                    m_UpperValue = value;

                    UpdateInputRangeProperties();

                    if (!(NameAndExpressionEmpty()))
                    {
                        this.StoreTextLineInMF();
                    }

                    FireFormulaPropertiesChanged();

                    EndFormulaUpdate();
                }
            }
            get
            {
                return m_UpperValue;
            }
        }

        public double LowerValue
        {
            set
            {
                if (value != m_LowerValue)
                {
                    StartFormulaUpdate();
                    m_LowerValue = value;

                    UpdateInputRangeProperties();

                    if (!(NameAndExpressionEmpty()))
                    {
                        this.StoreTextLineInMF();
                    }

                    FireFormulaPropertiesChanged();

                    EndFormulaUpdate();
                }
            }
            get
            {
                return m_LowerValue;
            }
        }

        #endregion // IFormula

        #region Internal Formula Changes

        /// <summary>
        /// Reloads errors from the channel before raising the event, so handlers read current
        /// errors. Without a channel the previous errors stay.
        /// </summary>
        private void FireFormulaChanged()
        {
            if (m_FormulaChannel != null)
            {
                ErrorInfos.ClearErrors();
                ErrorInfos.SetErrors(m_FormulaChannel.ErrorInfos);
            }
            if (FormulaChanged != null)
            {
                FormulaChanged(this);
            }
        }

        internal void FireFormulaPropertiesChanged()
        {
            if (FormulaPropertiesChanged != null)
            {
                FormulaPropertiesChanged(this);
            }
        }

        private void FireRTFormulaScalarValueChanged()
        {
            if (RTFormulaScalarValueChanged != null)
            {
                RTFormulaScalarValueChanged(this);
            }
        }

        /// <summary>
        /// The field-bus flag is sent only when both the user flag and the result type allow it.
        /// The index is sent minus one, so 3 → 2 and 0 → -1. The color is forced opaque and
        /// converted to an OLE BGR value, so Red becomes 0x000000FF.
        /// </summary>
        private void UpdateCommonProperties()
        {
            if ((Owner != null) && (Owner.MainFrame != null))
            {
                Owner.MainFrame.SetFormulaCommonProperties(FormulaID, Name, Expression, m_StorageEnabled, (uint)ColorTranslator.ToOle(Color.FromArgb(255, PrimaryColor)), (m_PublishToFieldBus && PublishToFieldBusAllowedByResultType), m_FieldBusIndex - 1);
            }
        }

        private void UpdateUserScalingProperties()
        {
            if ((Owner != null) && (Owner.MainFrame != null))
            {
                Owner.MainFrame.SetFormulaUserScalingProperties(FormulaID, m_strUnits);
            }
        }

        private void UpdateInputRangeProperties()
        {
            if ((Owner != null) && (Owner.MainFrame != null))
            {
                Owner.MainFrame.SetFormulaInputRangeProperties(FormulaID, m_UpperValue, m_LowerValue);
            }
        }

        /// <summary>
        /// CreateMonitor is virtual, so derived formulas decide whether the mainframe creates a
        /// monitor for this formula's source.
        /// </summary>
        private void UpdateSourceProperties()
        {
            if ((Owner != null) && (Owner.MainFrame != null))
            {
                Owner.MainFrame.SetFormulaSourceProperties(FormulaID, m_strNamePrefix, CreateMonitor);
            }
        }

        #endregion // Internal Formula Changes

        #region Events

        /// <summary>
        /// FormulaChanged follows name, expression, scalar and channel changes;
        /// FormulaPropertiesChanged follows units, color, range, storage, field-bus and result-type
        /// changes.
        /// </summary>
        public event RTFormulaChangedEvent FormulaChanged;
        public event RTFormulaChangedEvent FormulaPropertiesChanged;

        internal event RTFormulaChangedEvent RTFormulaScalarValueChanged;

        #endregion // Events


        /// <summary>
        /// A null source clears this formula and its text line. Otherwise each differing value goes
        /// through its setter inside one outer bracket, so the owner receives one batch. The result
        /// type is copied straight into the field without the setter's checks. Description and
        /// FieldBusIndex are not copied.
        /// </summary>
        internal void CopyFrom(RTFormula formula)
        {
            if (formula == null)
            {
                ClearAndStoreInMF();
            }
            else
            {
                StartFormulaUpdate();

                if (String.Compare(Expression, formula.Expression) != 0)
                {
                    Expression = formula.Expression;
                }
                if (String.Compare(Name, formula.Name) != 0)
                {
                    Name = formula.Name;
                }
                if (String.Compare(Units, formula.Units) != 0)
                {
                    Units = formula.Units;
                }
                m_ResultType = formula.ResultType;

                if (formula.PublishToFieldBus != PublishToFieldBus)
                {
                    PublishToFieldBus = formula.PublishToFieldBus;
                }
                if (formula.StorageEnabled != StorageEnabled)
                {
                    StorageEnabled = formula.StorageEnabled;
                }
                if (formula.PrimaryColor != PrimaryColor)
                {
                    PrimaryColor = formula.PrimaryColor;
                }
                if (formula.UpperValue != UpperValue)
                {
                    UpperValue = formula.UpperValue;
                }
                if (formula.LowerValue != LowerValue)
                {
                    LowerValue = formula.LowerValue;
                }

                EndFormulaUpdate();
            }
        }

        /// <summary>
        /// Units, color and other settings are ignored; only description, name and expression
        /// count.
        /// </summary>
        public bool IsEmpty()
        {
            if (!string.IsNullOrEmpty(m_strDescription))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(m_strName))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(m_strExpression))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A formula counts as enabled exactly while it has a name, which is also the condition for
        /// having a channel.
        /// </summary>
        public bool IsEnabled()
        {
            if (string.IsNullOrEmpty(m_strName))
            {
                return false;
            }
            return true;
        }

        internal bool IsDisposedOrDisposing
        {
            get
            {
                return m_bDisposing || m_bDisposed;
            }
        }

        /// <summary>
        /// Only records a disposal request for the owner's batch. The teardown itself is in
        /// Dispose(bool). Without an owner nothing happens.
        /// </summary>
        public virtual void Dispose()
        {
            StartFormulaUpdate();
            RequestDelayedDispose();
            EndFormulaUpdate();
        }

        /// <summary>
        /// Sets m_bDisposing first so UpdateChannel calls triggered during teardown are ignored.
        /// The name is cleared directly, without SetName, so no rename or events fire, and the
        /// empty name is pushed to the mainframe. bDisconnect skips DeleteNodes, and the final
        /// flags mark the instance as disposed.
        /// </summary>
        internal void Dispose(bool bDisconnect)
        {
            m_bDisposing = true;
            UnhookRenameEvents();

            StartFormulaUpdate();
            if (!String.IsNullOrEmpty(m_strName))
            {
                m_strName = string.Empty;
                UpdateCommonProperties();
            }

            DisposeChannel(true, bDisconnect);

            EndFormulaUpdate();

            m_bDisposed = true;
            m_bDisposing = false;
        }


        // This constructor is called from the deserialization of the Formula
        private RTFormula(SerializationInfo info, StreamingContext context)
        {
            // Runs with no owner, so the setters open no brackets, skip uniqueness checks and make
            // no mainframe calls. FormulaID stays 0 and the field initializers supply the color
            // and LineNumber. ResultType is restored before PublishToFieldBus, so the owner-less
            // allowance applies when the flag is read back.
            Name = info.GetValue<string>(NAME, m_strName);
            Expression = info.GetValue<string>(FORMULA, m_strExpression);
            Units = info.GetValue<string>(UNITS, m_strUnits);
            ResultType = info.GetValue<CtrlRTFormulaDBResultType>(RESULTTYPE, m_ResultType);
            Description = info.GetValue<string>(DESCRIPTION, m_strDescription);
            PrimaryColor = info.GetValue(PRIMARYCOLOR, this.PrimaryColor);
            PublishToFieldBus = info.GetValue(PUBLISHTOFIELDBUS, this.PublishToFieldBus);
            StorageEnabled = info.GetValue(STORAGEENABLED, this.StorageEnabled);
            UpperValue = info.GetValue(UPPERVALUE, this.UpperValue);
            LowerValue = info.GetValue(LOWERVALUE, this.LowerValue);

            // We don't serialize and deserialize the FormulaChannel any more,
            // because it doesn't contain any relevant information to be serialized
            // that could not be restored from other sources, and the FormulaChannel
            // holds a lot of references to other objects, which may go missing during
            // deserialization.
            if (m_FormulaChannel != null)
            {
                FireFormulaChanged();
                FireFormulaPropertiesChanged();
                UpdateChannel();
            }
        }

        /// <summary>
        /// Null or empty strings are written as "", so every key is always present.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (!string.IsNullOrEmpty(m_strName))
            {
                info.AddValue(NAME, m_strName);
            }
            else
            {
                info.AddValue(NAME, "");
            }

            if (!string.IsNullOrEmpty(m_strExpression))
            {
                info.AddValue(FORMULA, m_strExpression);
            }
            else
            {
                info.AddValue(FORMULA, "");
            }

            if (!string.IsNullOrEmpty(m_strUnits))
            {
                info.AddValue(UNITS, m_strUnits);
            }
            else
            {
                info.AddValue(UNITS, "");
            }

            info.AddValue(RESULTTYPE, ResultType);

            if (!string.IsNullOrEmpty(m_strDescription))
            {
                info.AddValue(DESCRIPTION, m_strDescription);
            }
            else
            {
                info.AddValue(DESCRIPTION, "");
            }

            info.AddValue(PRIMARYCOLOR, PrimaryColor);
            info.AddValue(PUBLISHTOFIELDBUS, PublishToFieldBus);
            info.AddValue(FIELDBUSINDEX, FieldBusIndex);
            info.AddValue(STORAGEENABLED, StorageEnabled);
            info.AddValue(UPPERVALUE, UpperValue);
            info.AddValue(LOWERVALUE, LowerValue);

            // We don't serialize and deserialize the FormulaChannel any more,
            // because it doesn't contain any relevant information to be serialized
            // that could not be restored from other sources, and the FormulaChannel
            // holds a lot of references to other objects, which may go missing during
            // deserialization.
        }


        /// <summary>
        /// True here; derived formulas can override it to stop the mainframe creating a monitor.
        /// </summary>
        internal virtual bool CreateMonitor
        {
            get { return true; }
        }

        /// <summary>
        /// The explicit IFormula members all go through the public setters, so brackets,
        /// validation, text-line storage and events apply as usual.
        /// </summary>
        void IFormula.SetName(string name)
        {
            Name = name;
        }

        string IFormula.GetName()
        {
            return Name;
        }

        void IFormula.SetExpression(string expression)
        {
            Expression = expression;
        }

        string IFormula.GetExpression()
        {
            return Expression;
        }

        void IFormula.SetScalarValue(double value)
        {
            SetScalarValue(value);
        }

        /// <summary>
        /// A span is split symmetrically around zero, so a span of 20 gives 10 and -10. A null or
        /// NaN span leaves the range unchanged. Each setter runs its own bracket, so each value
        /// reaches the owner separately.
        /// </summary>
        void IFormula.SetFormulaProperties(string units, bool storage, System.Drawing.Color color, double? span)
        {
            Units = units;
            StorageEnabled = storage;
            PrimaryColor = color;
            if (span != null && !(double.IsNaN(span.Value)))
            {
                double spanVal = span.Value;
                UpperValue = spanVal / 2.0;
                LowerValue = -spanVal / 2.0;
            }
        }

        /// <summary>
        /// Each bound is set only when it is a real number; a null or NaN bound keeps its current
        /// value. The lower bound is applied before the upper one.
        /// </summary>
        void IFormula.SetFormulaProperties(string units, bool storage, System.Drawing.Color color, double? lowerValue, double? upperValue)
        {
            Units = units;
            StorageEnabled = storage;
            PrimaryColor = color;
            if (lowerValue != null && !(double.IsNaN(lowerValue.Value)))
            {
                LowerValue = lowerValue.Value;
            }
            if (upperValue != null && !(double.IsNaN(upperValue.Value)))
            {
                UpperValue = upperValue.Value;
            }
        }

        /// <summary>
        /// Snapshot of one formula's pending requests taken by EndFormulaUpdate. Its values are
        /// fixed at construction.
        /// </summary>
        internal class FormulaChanges : IComparable<FormulaChanges>
        {
            internal RTFormula Formula
            {
                get;
                private set;
            }
            internal bool UpdateChannel
            {
                get;
                private set;
            }
            internal double? ScalarValue
            {
                get;
                private set;
            }
            internal bool DisposeFormula
            {
                get;
                private set;
            }

            internal FormulaChanges(RTFormula formula, bool updateChannel, double? scalarValue, bool disposeFormula)
            {
                Formula = formula;
                UpdateChannel = updateChannel;
                ScalarValue = scalarValue;
                DisposeFormula = disposeFormula;
            }

            /// <summary>
            /// Only tells apart "same formula" (0) from anything else (-1, including null). It
            /// never returns a positive value.
            /// </summary>
            public int CompareTo(FormulaChanges other)
            {
                if (other == null)
                {
                    return -1;
                }
                if (Formula == other.Formula)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }

        private static readonly Color DEFAULT_COLOR = Color.Red;
        private static readonly bool DEFAULT_FIELDBUSPUBLISHTYPE = false;
        private static readonly bool DEFAULT_STORAGE_ENABLED = false;

        /// <summary>
        /// Shared by all instances and incremented only for owned formulas. Its value modulo 6
        /// picks each new formula's default color.
        /// </summary>
        private static int NUMBER_OF_FORMULAS = 0;
    }
}
