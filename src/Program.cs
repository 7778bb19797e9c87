namespace SensorDriverDemo
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Starts the Demo App
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new DemoApp());
        }
    }
}
