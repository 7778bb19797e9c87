using System;
using System.Runtime.InteropServices;

namespace SensorDriverDemo
{
    /// <summary>
    /// Provides Rendalor power meter specific traits
    /// </summary>
    class RendalorTraits: ITraits
    {
        #region Imports and Constant Variable Declarations
        // Set Window to Foreground
        // Parameters : hWnd - Window Handler
        // Returns : Boolean value as to whether window moved to foreground
        [DllImport("User32.dll")]
        private static extern Boolean SetForegroundWindow(IntPtr hWnd);

        // Window constant to restore window
        private const int SW_RESTORE = 9;

        // Shows a Window
        // Parameters : handle - window to show, nCmdShow - command to show window
        // Returns : Boolean value as to whether window visible
        [DllImport("User32.dll")]
        private static extern Boolean ShowWindow(IntPtr handle, int nCmdShow);

        // Indicates whether the window is minimized
        // Parameters : handle - window to evaluate flag
        // Returns : Boolean value as to whether window is minimized
        [DllImport("User32.dll")]
        private static extern Boolean IsIconic(IntPtr handle);
        #endregion

        /// <summary>
        /// Traits specific to Rendalor power meter
        /// </summary>
        /// <returns>The power meter type</returns>
        public PowerMeterType GetPowerMeterType()
        {
            // Callers branch on this value to pick Rendalor-specific behaviour, so it must stay
            // distinct from every other ITraits implementation.
            return PowerMeterType.RendalorPowerMeter;
        }

        /// <summary>
        /// Indicates whether a Summary Window is supported or not
        /// </summary>
        /// <returns>The support flag for a Summary Window</returns>
        public bool IsSummaryWindowSupported()
        {
            // Always true for this family, so the summary window is offered for every Rendalor
            // sensor.
            return true;
        }

        /// <summary>
        /// Indicates if an arrow bar is supported or not
        /// </summary>
        /// <returns>The support flag for an arrow bar</returns>
        public bool IsArrowDisplaySupported()
        {
            // Always true as well; this family shows the arrow bar without checking the connected
            // model.
            return true;
        }

        /// <summary>
        /// Gets the list of supported sensor VIDs (vendor IDs)
        /// </summary>
        /// <returns>An array of supported vendor IDs</returns>
        public String[] GetSensorVIDList()
        {
            // Each call builds a new array, so a caller that edits the result never changes what
            // later calls return.
            return new String[] { "VID_0B5B" };
        }

        /// <summary>
        /// Get the list of supported PIDs (product IDs)
        /// </summary>
        /// <returns>An array of supported product IDs</returns>
        public String[] GetSensorPIDList()
        {
            // The PIDs are matched independently of the VID list; order carries no meaning, and a
            // new Rendalor sensor needs its PID added here.
            return new String[] { "PID_FFCB", "PID_FFCE", "PID_FFCF", "PID_FFC9", "PID_FFCC", "PID_FF80", "PID_FF81" };
        }

        /// <summary>
        /// Gets the list of supported sensor models
        /// </summary>
        /// <returns>An array of supported sensor models</returns>
        public String[] GetSensorModelList()
        {
            // Model strings are not tied by position to the PIDs above, so adding a model does not
            // need a matching PID entry at the same index.
            return new String[] { "MA24118A", "MA24108A", "MA24126A", "MA24106A", "MA24104A", "MA24105A", "MA24240A" };
        }
    }
}
