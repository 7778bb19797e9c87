using System;

namespace SensorDriverDemo
{
    /// <summary>
    /// Denotes the class of power meter being trated
    /// </summary>
    public enum PowerMeterType
    {
        /// <summary>
        /// Explicit values keep the numbers stable if members are reordered or code stores the type
        /// as an integer.
        /// </summary>
        NIPowerMeter = 0,
        /// <summary>
        /// A new meter family needs its own value here and an ITraits implementation that returns
        /// it.
        /// </summary>
        RendalorPowerMeter = 1
    }

    /// <summary>
    /// A collection of traits exposed for a specific power meter type.
    /// </summary>
    public interface ITraits
    {
        /// <summary>
        /// Returns the class of power meter
        /// </summary>
        /// <returns>the power meter type</returns>
        PowerMeterType GetPowerMeterType();

        /// <summary>
        /// Indicates whether a Summary Window is supported or not
        /// </summary>
        /// <returns>support flag for Summary Window</returns>
        bool IsSummaryWindowSupported();

        /// <summary>
        /// Indicates if an arrow bar is supported or not
        /// </summary>
        /// <returns>support flag for arrow bar</returns>
        bool IsArrowDisplaySupported();

        /// <summary>
        /// Gets the list of supported sensor VIDs (vendor IDs)
        /// </summary>
        /// <returns>array of supported vendor IDs</returns>
        String[] GetSensorVIDList();

        /// <summary>
        /// Get the list of supported PIDs (product IDs)
        /// </summary>
        /// <returns>array of supported product IDs</returns>
        String[] GetSensorPIDList();

        /// <summary>
        /// Gets the list of supporteds sensor models
        /// </summary>
        /// <returns>array of supported sensor models</returns>
        String[] GetSensorModelList();
    }
}
