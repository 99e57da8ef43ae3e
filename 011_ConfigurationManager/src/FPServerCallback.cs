/*
 * Receives callbacks from a COM front-panel server and forwards only the front-panel text change
 * to managed code through an event. The close, progress and status callbacks are accepted and
 * ignored.
 */
using percExeServers;

namespace ConfigurationManager
{
    /// <summary>
    /// Handles only the FrontPanelTextChanged notification
    /// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComVisible(true)]
	class FPServerCallback : IFPServerCallback
	{
        /// <summary>
        /// Because the class is COM-visible with no generated class interface, COM callers reach it
        /// only through IFPServerCallback.
        /// </summary>
        public delegate void FrontPanelTextChangedDelegate(string text, string ID);
		public event FrontPanelTextChangedDelegate FrontPanelTextChanged;

		#region IFPServerCallback Members

		/// <summary>
		/// Close, progress and status notifications are empty explicit implementations, so the
		/// interface is fully met.
		/// </summary>
		void IFPServerCallback.CloseProcessRequested()
		{
        }
        /// <summary>
        /// Raises the event with the text first and the ID second; with no subscribers the
        /// notification is dropped.
        /// </summary>
        void IFPServerCallback.FrontPanelTextChanged(string bstrText, string bstrID)
        {
            if (FrontPanelTextChanged != null)
                FrontPanelTextChanged(bstrText, bstrID);
        }
        void IFPServerCallback.ProgressChanged()
        {
        }
        void IFPServerCallback.StatusChanged(bool fStatus, string bstrText)
        {
        }
        #endregion
    }
}
