namespace SensorDriverDemo.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// Sensor stand-ins (stubs/sensor.py) started for one test, registered in a temporary
    /// SERIAL_PORTS_FILE, and stopped when disposed
    /// </summary>
    sealed class Sensors : IDisposable
    {
        /// <summary>
        /// The folder that holds the ports file and the sensors' ports
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        private readonly List<Process> processes = new List<Process>();

        /// <summary>
        /// Starts one stand-in a set of options, at ports sensor1, sensor2, ...
        /// </summary>
        /// <param name="options">The options of each stand-in.</param>
        public Sensors(params string[] options)
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("SERIAL_PORTS_FILE", PortsFile);
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/sensor.py");
            for (int i = 0; i < options.Length; i++)
            {
                ProcessStartInfo start = new ProcessStartInfo("python3", script + " --port " + Port(i) + " " + options[i]);
                start.UseShellExecute = false;
                start.EnvironmentVariables["SERIAL_PORTS_FILE"] = PortsFile;
                processes.Add(Process.Start(start));
            }
            for (int wait = 0; wait < 100 && (!File.Exists(PortsFile) || File.ReadAllLines(PortsFile).Length < options.Length); wait++)
                Thread.Sleep(100);
        }

        /// <summary>
        /// Gets the ports file.
        /// </summary>
        public string PortsFile
        {
            get { return Path.Combine(Dir, "ports"); }
        }

        /// <summary>
        /// Gets the port of the stand-in at the given index.
        /// </summary>
        public string Port(int index)
        {
            return Path.Combine(Dir, "sensor" + (index + 1));
        }

        /// <summary>
        /// Stops the stand-ins and removes their files.
        /// </summary>
        public void Dispose()
        {
            foreach (Process process in processes)
            {
                process.Kill();
                process.WaitForExit();
            }
            Environment.SetEnvironmentVariable("SERIAL_PORTS_FILE", null);
            Directory.Delete(Dir, true);
        }
    }
}
