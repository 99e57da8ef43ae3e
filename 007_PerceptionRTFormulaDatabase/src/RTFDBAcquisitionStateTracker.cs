/*
 * Reports when the whole acquisition system becomes idle: no group is running, one-shot, stopping
 * or paused, storage is inactive, and the formula database wrapper reports idle. The constructor
 * subscribes to the all-groups acquisition and storage events and sets an initial state. Each
 * handler rechecks the other two conditions before switching to Idle. Once Idle is reached the
 * handlers are removed, so the state never returns to NotIdle.
 */
using Perception.ILO.Engine;

namespace Perception.RTFormulaDatabase
{
    public class RTFDBAcquisitionStateTracker : IAcquisitionState
    {
        private IRTFormulaDBWrapper m_wrapper;
        private CtrlGroup m_grpAll;
        private AcquisitionState m_acqState;
        public RTFDBAcquisitionStateTracker(IRTFormulaDBWrapper wrapper)
        {
            m_wrapper = wrapper;

            // If no acquisition system or group exists, no events are hooked and CurrentState
            // keeps the enum's default value.
            CtrlAcquisitionSystem acqSys = CtrlAcquisitionSystemFactory.Create();
            if (acqSys != null)
            {
                m_grpAll = acqSys.Groups.GroupAll;
            }

            if (m_grpAll != null)
            {
                m_grpAll.AcquisitionStateChanged += OnAcquisitionStateChanged;
                m_grpAll.StorageActiveChangedEx += OnStorageActiveChangedEx;
                if (m_grpAll.AcquisitionIdle && !m_grpAll.StorageActive && m_wrapper.Idle)
                {
                    CurrentState = AcquisitionState.Idle;
                }
                else
                {
                    CurrentState = AcquisitionState.NotIdle;
                }
            }
        }

        private void OnStorageActiveChangedEx(object sender, bool newVal)
        {
            if (newVal)
            {
                return;
            }
            CtrlGroup grp = m_grpAll;
            if (grp == null) { return; }
            if (!grp.AcquisitionIdle)
            {
                return;
            }
            if (!m_wrapper.Idle)
            {
                return;
            }
            CurrentState = AcquisitionState.Idle;
        }

        private void OnAcquisitionStateChanged(object sender, int Running, int OneShot, int Stopping, int Paused, int Idle)
        {
            // Any nonzero count other than Idle means some acquisition is still active.
            if ((Running + OneShot + Stopping + Paused) > 0)
            {
                return;
            }
            CtrlGroup grp = m_grpAll;
            if (grp == null) { return; }
            if (grp.StorageActive)
            {
                return;
            }
            if (!m_wrapper.Idle)
            {
                return;
            }
            CurrentState = AcquisitionState.Idle;
        }

        private void Unhook()
        {
            CtrlGroup grp = m_grpAll;
            if (grp != null)
            {
                grp.AcquisitionStateChanged -= OnAcquisitionStateChanged;
                grp.StorageActiveChangedEx -= OnStorageActiveChangedEx;
            }
        }
        public event AcquisitionStateChangedDelegate AcquisitionStateChanged;

        /// <summary>
        /// Setting Idle unhooks first; the event fires only on an actual change, so a repeated Idle
        /// raises nothing.
        /// </summary>
        public AcquisitionState CurrentState
        {
            get { return m_acqState; }
            private set
            {
                if (value == AcquisitionState.Idle)
                {
                    Unhook();
                }
                if (m_acqState != value)
                {
                    m_acqState = value;
                    AcquisitionStateChanged?.Invoke(m_acqState);
                }
            }
        }
    }
}
