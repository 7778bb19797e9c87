namespace SensorDriverDemo
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO.Ports;
    using System.Management;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Main Demo App Form
    /// </summary>
    public class DemoApp : Form
    {
        // Global values
        #region Class Attributes

        /// <summary>
        /// The current software version
        /// </summary>
        public static string SoftwareVersion = "1.0";

        /// <summary>
        /// Number of maximum Sensor(s)
        /// </summary>
        public const int MAX_SENSORS = 8;
        /// <summary>
        /// List of sensors connected
        /// </summary>
        public static List<PowerSensor> sensorList = new List<PowerSensor>();

        /// <summary>
        /// Serial Port object instance for testing the comm port availability
        /// </summary>
        public static SerialPort testSP = new SerialPort();

        /// <summary>
        /// The flag stating if the serial port is used
        /// </summary>
        public static bool SerialoverUSBinUse = false;

        #endregion //Class Attributes

        #region Initialization


        /// <summary>
        /// The flag stating if the device is opened
        /// </summary>
        public static bool DeviceOpened = false;
        /// <summary>
        /// The psensor
        /// </summary>
        public static PowerSensor18 FSensor = null;

        /// <summary>
        /// List of com ports
        /// </summary>
        public static List<string> ComPorts = new List<string>();

        /// <summary>
        /// List of connected device descriptions and serial numbers
        /// </summary>
        public static List<string> DetectedSensors = new List<string>();


        /// <summary>
        /// Sensor's PID list
        /// </summary>
        private static string[] SENSOR_PID;
        /// <summary>
        /// Sensor's VID list
        /// </summary>
        private static string[] SENSOR_VID;
        /// <summary>
        /// Sensor's Model List
        /// </summary>
        private static string[] SENSOR_MODEL;

        /// <summary>
        /// The number of com port sensors found
        /// </summary>
        public static int SerialoverUSBSensorCount;

        /// <summary>
        /// The index of the target sensor selected in list
        /// </summary>
        public static int selectedDeviceIndex;

        /// <summary>
        /// The current traits
        /// </summary>
        private static ITraits currentTraits;

        /// <summary>
        /// The list of ports
        /// </summary>
        public static SortedList<string, string> filteredComPortList = new SortedList<string, string>();

        /// <summary>
        /// The flag stating if device connected
        /// </summary>
        private static bool isADevice = false;

        /// <summary>
        /// Prompt user for custom frequency
        /// </summary>
        public class FrequencyPrompt : System.Windows.Forms.Form
        {
            private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
            private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
            private System.Windows.Forms.Label lblFreqPrompt;
            private System.Windows.Forms.TextBox tbFreq;
            private System.Windows.Forms.Label lblUnits;
            private System.Windows.Forms.Button btnSubmit;
            private string frequency;


            /// <summary>
            /// Clean up any resources being used.
            /// </summary>
            /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
            protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }

            #region Windows Form Designer generated code
            /// <summary>
            /// Required method for Designer support - do not modify
            /// the contents of this method with the code editor.
            /// </summary>
            private void InitializeFreqComponent()
            {
                // The icon comes from the DemoApp resources, so this prompt shares the main form's
                // icon.
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DemoApp));

                this.lblFreqPrompt = new System.Windows.Forms.Label();
                this.tbFreq = new System.Windows.Forms.TextBox();
                this.lblUnits = new System.Windows.Forms.Label();
                this.btnSubmit = new System.Windows.Forms.Button();
                this.SuspendLayout();
                // 
                // FrequencyPrompt
                // 
                this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
                // 
                // lblFreqPrompt
                // 
                this.lblFreqPrompt.AutoSize = true;
                this.lblFreqPrompt.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                this.lblFreqPrompt.Location = new System.Drawing.Point(18, 45);
                this.lblFreqPrompt.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
                this.lblFreqPrompt.Name = "lblFreqPrompt";
                this.lblFreqPrompt.Size = new System.Drawing.Size(206, 29);
                this.lblFreqPrompt.TabIndex = 0;
                this.lblFreqPrompt.Text = "Enter a frequency:";
                this.lblFreqPrompt.Click += new System.EventHandler(this.lblFreqPrompt_Click);
                // 
                // tbFreq
                // 
                this.tbFreq.Location = new System.Drawing.Point(236, 45);
                this.tbFreq.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
                this.tbFreq.Name = "tbFreq";
                this.tbFreq.Size = new System.Drawing.Size(148, 26);
                this.tbFreq.TabIndex = 1;
                // 
                // lblUnits
                // 
                this.lblUnits.AutoSize = true;
                this.lblUnits.Location = new System.Drawing.Point(394, 52);
                this.lblUnits.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
                this.lblUnits.Name = "lblUnits";
                this.lblUnits.Size = new System.Drawing.Size(42, 20);
                this.lblUnits.TabIndex = 2;
                this.lblUnits.Text = "GHz";
                // 
                // btnSubmit
                // 
                this.btnSubmit.Location = new System.Drawing.Point(168, 109);
                this.btnSubmit.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
                this.btnSubmit.Name = "btnSubmit";
                this.btnSubmit.Size = new System.Drawing.Size(112, 35);
                this.btnSubmit.TabIndex = 3;
                this.btnSubmit.Text = "Submit";
                this.btnSubmit.UseVisualStyleBackColor = true;
                this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
                // 
                // FrequencyPrompt
                // 
                this.AcceptButton = this.btnSubmit;
                this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(459, 163);
                this.Controls.Add(this.btnSubmit);
                this.Controls.Add(this.lblUnits);
                this.Controls.Add(this.tbFreq);
                this.Controls.Add(this.lblFreqPrompt);
                this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
                this.Name = "FrequencyPrompt";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "FrequencyPrompt";
                this.ResumeLayout(false);
                this.PerformLayout();
                this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            }

            #endregion

            /// <summary>
            /// Required designer variable.
            /// </summary>
            private System.ComponentModel.IContainer components = null;

            /// <summary>
            /// Initializes a new instance of the FrequencyPrompt class.
            /// </summary>
            public FrequencyPrompt()
            {
                InitializeFreqComponent();
                // Frequency stays empty until Submit is clicked, including when the dialog is
                // closed another way.
                frequency = string.Empty;
            }



            private void btnSubmit_Click(object sender, EventArgs e)
            {
                if (tbFreq.Text != string.Empty)
                {
                    // The text is passed on unparsed. The caller must validate it as a number.
                    frequency = tbFreq.Text;
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    DialogResult = DialogResult.Abort;
                    // An empty entry gives Abort, and this message replaces the value returned by
                    // Frequency.
                    frequency = "No frequency entered";
                }

                this.Close();
            }


            /// <summary>
            /// Gets the frequency.
            /// </summary>
            /// <value>The frequency.</value>
            public string Frequency
            {
                get
                {
                    return frequency;
                }
            }

            /// <summary>
            /// Handles the Click event of the lblFreqPrompt control.
            /// </summary>
            /// <param name="sender">The source of the event.</param>
            /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
            private void lblFreqPrompt_Click(object sender, EventArgs e)
            {

            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DemoApp"/> class.
        /// </summary>
        /// <param name="traits">The traits.</param>
        public DemoApp(ITraits traits)
        {
            // The traits are stored before the controls are built. They are static, so every form
            // instance shares the last traits given.
            this.InitializeMainForm(traits);
            InitializeComponent();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a device.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is a device; otherwise, <c>false</c>.
        /// </value>
        public static bool IsADeviceConnected
        {
            get
            {
                return isADevice;
            }
        }

        /// <summary>
        /// Initializes the state of the main form.
        /// </summary>
        /// <param name="traits">The traits.</param>
        public void InitializeMainForm(ITraits traits)
        {
            currentTraits = traits;
            // isADevice is static and is only ever set to true. Once set, it stays true for the
            // rest of the process.
            if (CurrentTraits.GetPowerMeterType() == PowerMeterType.RendalorPowerMeter)
                isADevice = true;
            InitializeApplicationInformation();
        }

        /// <summary>
        /// Initializes the application information.
        /// </summary>
        private void InitializeApplicationInformation()
        {
            // All three lists come from the same traits object. FindSensors reads the PID list and
            // the first VID entry.
            SENSOR_PID = CurrentTraits.GetSensorPIDList();
            SENSOR_MODEL = CurrentTraits.GetSensorModelList();
            SENSOR_VID = CurrentTraits.GetSensorVIDList();
        }

        /// <summary>
        /// Gets the current traits.
        /// </summary>
        /// <value>The current traits.</value>
        public static ITraits CurrentTraits
        {
            get
            {
                return currentTraits;
            }
        }

        /// <summary>
        /// Finds all sensors on system with last known string
        /// </summary>
        /// <returns>The list</returns>
        private static SortedList<string, string> FindSensors()
        {
            SortedList<string, string> portList = new SortedList<string, string>();
            ManagementClass mcPorts;
            ManagementObjectCollection mcCollection;
            EnumerationOptions myEnumerationOptions;

            // Any WMI failure, such as a missing PNPDeviceID property or a failed query, is
            // swallowed. The caller then sees an empty or partial list, never an exception.
            try
            {
                myEnumerationOptions = new EnumerationOptions();
                myEnumerationOptions.ReturnImmediately = false;
                myEnumerationOptions.Rewindable = true;
                myEnumerationOptions.Timeout = new TimeSpan(0, 0, 10);
                myEnumerationOptions.EnumerateDeep = true;
                mcPorts = new System.Management.ManagementClass("Win32_SerialPort");
                mcCollection = mcPorts.GetInstances();

                // Each WMI serial port is tested against every PID in the traits list, so the PID
                // order decides nothing; only a match counts.
                foreach (ManagementObject port in mcCollection)
                {
                    string pnpDeviceID = port["PNPDeviceID"].ToString();
                    foreach (string singlePID in SENSOR_PID)
                    {
                        // A port matches only when its PNP device ID contains the first VID entry
                        // and the current PID, both at an index above zero. Entries past index 0
                        // of the VID list play no part here.
                        if (pnpDeviceID.IndexOf(SENSOR_VID[0]) > 0 && pnpDeviceID.IndexOf(singlePID) > 0)
                        {
                            string deviceID = port["DeviceID"].ToString();
                            // The map is keyed by the COM port name (e.g. "COM5") and holds the
                            // PID that matched. If two PIDs match the same port, Add throws on the
                            // duplicate key, the outer catch ends the scan, and only the ports
                            // gathered so far are returned.
                            portList.Add(deviceID, singlePID);
                        }
                    }
                }
                //Cleanup
                mcPorts = null;
                mcCollection = null;
                myEnumerationOptions = null;
                GC.Collect();
            }
            catch (Exception)
            {
                //Cleanup
                mcPorts = null;
                mcCollection = null;
                myEnumerationOptions = null;
                GC.Collect();
            }
            return portList;
        }

        /// <summary>
        /// Filters the connected device based on port availability
        /// </summary>
        /// <param name="portList">The possible uncleaned port list</param>
        /// <returns>The clean list</returns>
        private static SortedList<string, string> FilterUnAvailablePorts(SortedList<string, string> portList)
        {
            SortedList<string, string> newPortList = new SortedList<string, string>();
            IList<string> testKeys = portList.Keys;

            try
            {
                foreach (string key in testKeys)
                {

                    try
                    {
                        // testSP is one shared static SerialPort reused for every probe. It must
                        // be closed before PortName is changed and before the next Open.
                        testSP.PortName = key;
                        try
                        {
                            // Close on a port that is not open may throw here. That is ignored so
                            // the probe can go on.
                            testSP.Close();
                        }
                        catch
                        {

                        }
                        // A port counts as available only if it can be opened right now. A port
                        // held by another program fails Open and is left out of the result
                        // silently.
                        testSP.Open();
                        testSP.Close();
                        // The PID found by FindSensors is carried over unchanged, so the caller
                        // can still branch on it.
                        newPortList.Add(key, portList[key]);
                    }
                    catch
                    { }
                }
                return newPortList;
            }
            catch
            {
                // Returns null rather than an empty list. CheckForNewSensors then throws on .Keys
                // inside its own try, and the scan ends with nothing added.
                return null;
            }

        }

        /// <summary>
        /// Checks for new sensors
        /// </summary>
        private static void CheckForNewSensors()
        {
            // CheckForNewSensors appends to DetectedSensors, ComPorts and SerialoverUSBSensorCount
            // without clearing them. The caller must reset all three first, as FindDevices_Click
            // does.
            SortedList<string, string> tempList = new SortedList<string, string>();
            try
            {

                tempList = FindSensors();

                // The filtered list is kept in a static field. OpenSerialOverUSBdevices later
                // looks up the PID by port name there, so it must not be replaced between a scan
                // and an open.
                filteredComPortList = FilterUnAvailablePorts(tempList);

                System.Collections.Generic.IList<string> testKeys = filteredComPortList.Keys;
                int count = 0;

                // SortedList keys come back in ordinal string order, e.g. "COM10" before "COM3".
                // ComPorts and DetectedSensors are filled in that order, and the list box index
                // relies on it.
                foreach (string key in testKeys)
                {
                    if (count >= MAX_SENSORS)
                        break;

                    // Every supported PID branch runs the same steps: open, reset, start, read
                    // identity, close. Only the PID string differs, so a new model needs a new
                    // branch here and a matching one in OpenSerialOverUSBdevices.
                    if (filteredComPortList[key] == "PID_738C")
                    {

                        // create a new sensor object
                        PowerSensor18 sensor = new PowerSensor18(key);
                        // One open attempt only. If it fails, the sensor's comm control is set to
                        // null and the calls that follow fall into their own catch blocks.
                        sensor.SerialConnectionOpen(1);

                        // An "ERROR" reply to the reset throws. That leaves the whole foreach, so
                        // later ports in the list are not probed in this scan.
                        if (sensor.SendReset() == "ERROR")
                            throw new Exception();

                        // Add the sensor to our list of serial sensors
                        if (IsADeviceConnected)
                            sensorList.Add(sensor);

                        // START follows the reset and comes before the identity query. The reply
                        // is read and discarded so it is not taken as the IDN answer.
                        sensor.SendStart();

                        string cResponse = sensor.ReadIDN();

                        // The port is closed after probing so OpenSerialOverUSBdevices can open it
                        // again with a new sensor object.
                        sensor.SerialConnectionClose();

                        // DetectedSensors[i] and ComPorts[i] are added together, so the same index
                        // always refers to the same sensor. The "error" string from a failed
                        // ReadIDN is listed like any other reply.
                        DetectedSensors.Add(cResponse);

                        ComPorts.Add(key);
                        ++SerialoverUSBSensorCount;
                    }


                    else if (filteredComPortList[key] == "PID_750C")
                    {
                        // create a new sensor object
                        PowerSensor18 sensor = new PowerSensor18(key);
                        sensor.SerialConnectionOpen(1);

                        if (sensor.SendReset() == "ERROR")
                            throw new Exception();

                        // Add the sensor to our list of serial sensors
                        if (IsADeviceConnected)
                            sensorList.Add(sensor);

                        sensor.SendStart();

                        string cResponse = sensor.ReadIDN();

                        sensor.SerialConnectionClose();

                        DetectedSensors.Add(cResponse);

                        ComPorts.Add(key);
                        ++SerialoverUSBSensorCount;


                    }

                    else if (filteredComPortList[key] == "PID_FFCB")
                    {
                        // create a new sensor object
                        PowerSensor18 sensor = new PowerSensor18(key);
                        sensor.SerialConnectionOpen(1);

                        if (sensor.SendReset() == "ERROR")
                            throw new Exception();

                        // Add the sensor to our list of serial sensors
                        if (IsADeviceConnected)
                            sensorList.Add(sensor);

                        sensor.SendStart();

                        string cResponse = sensor.ReadIDN();

                        sensor.SerialConnectionClose();

                        DetectedSensors.Add(cResponse);

                        ComPorts.Add(key);
                        ++SerialoverUSBSensorCount;


                    }

                    else if (filteredComPortList[key] == "PID_FFCE")
                    {
                        // create a new sensor object
                        PowerSensor18 sensor = new PowerSensor18(key);
                        sensor.SerialConnectionOpen(1);

                        if (sensor.SendReset() == "ERROR")
                            throw new Exception();

                        // Add the sensor to our list of serial sensors
                        if (IsADeviceConnected)
                            sensorList.Add(sensor);

                        sensor.SendStart();

                        string cResponse = sensor.ReadIDN();

                        sensor.SerialConnectionClose();

                        DetectedSensors.Add(cResponse);

                        ComPorts.Add(key);
                        ++SerialoverUSBSensorCount;


                    }

                    else if (filteredComPortList[key] == "PID_FFCF")
                    {
                        // create a new sensor object
                        PowerSensor18 sensor = new PowerSensor18(key);
                        sensor.SerialConnectionOpen(1);

                        if (sensor.SendReset() == "ERROR")
                            throw new Exception();

                        // Add the sensor to our list of serial sensors
                        if (IsADeviceConnected)
                            sensorList.Add(sensor);

                        sensor.SendStart();

                        string cResponse = sensor.ReadIDN();

                        sensor.SerialConnectionClose();

                        DetectedSensors.Add(cResponse);

                        ComPorts.Add(key);
                        ++SerialoverUSBSensorCount;


                    }

                    else if (filteredComPortList[key] == "PID_FFC9")
                    {
                        // create a new sensor object
                        PowerSensor18 sensor = new PowerSensor18(key);
                        sensor.SerialConnectionOpen(1);

                        if (sensor.SendReset() == "ERROR")
                            throw new Exception();

                        // Add the sensor to our list of serial sensors
                        if (IsADeviceConnected)
                            sensorList.Add(sensor);

                        sensor.SendStart();

                        string cResponse = sensor.ReadIDN();

                        sensor.SerialConnectionClose();

                        DetectedSensors.Add(cResponse);

                        ComPorts.Add(key);
                        ++SerialoverUSBSensorCount;


                    }

                    else if (filteredComPortList[key] == "PID_FFCC")
                    {
                        // create a new sensor object
                        PowerSensor18 sensor = new PowerSensor18(key);
                        sensor.SerialConnectionOpen(1);

                        if (sensor.SendReset() == "ERROR")
                            throw new Exception();

                        // Add the sensor to our list of serial sensors
                        if (IsADeviceConnected)
                            sensorList.Add(sensor);

                        sensor.SendStart();

                        string cResponse = sensor.ReadIDN();

                        sensor.SerialConnectionClose();

                        DetectedSensors.Add(cResponse);

                        ComPorts.Add(key);
                        ++SerialoverUSBSensorCount;


                    }

                    else if (filteredComPortList[key] == "PID_FF80")
                    {
                        // create a new sensor object
                        PowerSensor18 sensor = new PowerSensor18(key);
                        sensor.SerialConnectionOpen(1);

                        if (sensor.SendReset() == "ERROR")
                            throw new Exception();

                        // Add the sensor to our list of serial sensors
                        if (IsADeviceConnected)
                            sensorList.Add(sensor);

                        sensor.SendStart();

                        string cResponse = sensor.ReadIDN();

                        sensor.SerialConnectionClose();

                        DetectedSensors.Add(cResponse);

                        ComPorts.Add(key);
                        ++SerialoverUSBSensorCount;


                    }

                    else
                        throw new Exception();

                }
                //Cleanup
                tempList.Clear();
                tempList = null;
            }
            catch (Exception)
            {

            }
        }
        #endregion //Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="DemoApp"/> class.
        /// </summary>
        public DemoApp()
        {
            // The parameterless constructor always uses RendalorTraits.
            InitializeMainForm(new RendalorTraits());
            InitializeComponent();
        }


        /// <summary>
        /// Finds the devices.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void FindDevices_Click(object sender, EventArgs e)
        {
            // The scan resets every list, counter and flag first, because CheckForNewSensors only
            // ever appends.
            readTextBox.Text = string.Empty;
            DeviceOpened = false;
            StatusTextBox.Text = "Finding Sensor . . .";

            //Close currently opened sensors
            if (SerialoverUSBinUse)
            {
                // The link left open by an earlier Open Device is closed before any port is
                // probed, so the probe can open that port too.
                FSensor.SerialConnectionClose();

                SerialoverUSBinUse = false;
            }
            DeviceListBox.Items.Clear();
            Devices.Items.Clear();
            DetectedSensors.Clear();
            ComPorts.Clear();
            SerialoverUSBSensorCount = 0;

            //Handle com ports

            CheckForNewSensors();
            // SerialoverUSBSensorCount equals the number of entries in DetectedSensors, because
            // both grow in the same step.
            for (int i = 0; i < SerialoverUSBSensorCount; i++)
            {
                DeviceListBox.Items.Add(DetectedSensors[i]);
                Devices.Items.Add(DetectedSensors[i]);
            }

            // Pumps pending messages so the list box is redrawn before the first item is selected.
            System.Windows.Forms.Application.DoEvents();

            if (DeviceListBox.Items.Count > 0)
            {
                // Selecting index 0 lets Open Device work without the user clicking an item first.
                DeviceListBox.SelectedIndex = 0;
            }

            StatusTextBox.Text = DeviceListBox.Items.Count + " Sensor found";
        }

        /// <summary>
        /// Devices the list box_ selected index changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void DeviceListBox_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens the serial over USBdevices.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The value stating whether or not the serial over USB device connection is open</returns>
        private bool OpenSerialOverUSBdevices(int index)
        {
            // The index is the list box position. It maps to a port through ComPorts, which was
            // filled in the same order. The PID is then looked up by that port in
            // filteredComPortList.
            if (filteredComPortList[ComPorts[index]] == "PID_738C")
            {
                // FSensor is replaced on every open. The old instance's connection is closed by
                // the caller before this runs.
                FSensor = new PowerSensor18(ComPorts[index]);
                if (!FSensor.SerialConnectionOpen(1))
                    return false;

                // An "ERROR" reset reply throws out of this method to OpenDeviceButton_Click,
                // which has no catch around the call.
                if (FSensor.SendReset() == "ERROR")
                    throw new Exception();

                // Add the sensor to our list of serial sensors
                if (IsADeviceConnected)
                    sensorList.Add(FSensor);

                // START and the identity query run on the open link, as in the scan. A failed
                // identity read has closed the link, so the open fails.
                FSensor.SendStart();
                // The port stays open after a true return. Later button handlers talk through
                // FSensor until Close Device or a new scan closes it.
                return FSensor.ReadIDN() != "error";
            }
            else if (filteredComPortList[ComPorts[index]] == "PID_750C")
            {
                FSensor = new PowerSensor18(ComPorts[index]);
                if (!FSensor.SerialConnectionOpen(1))
                    return false;

                if (FSensor.SendReset() == "ERROR")
                    throw new Exception();

                // Add the sensor to our list of serial sensors
                if (IsADeviceConnected)
                    sensorList.Add(FSensor);

                FSensor.SendStart();
                return FSensor.ReadIDN() != "error";
            }

            else if (filteredComPortList[ComPorts[index]] == "PID_FFCB")
            {
                FSensor = new PowerSensor18(ComPorts[index]);
                if (!FSensor.SerialConnectionOpen(1))
                    return false;

                if (FSensor.SendReset() == "ERROR")
                    throw new Exception();

                // Add the sensor to our list of serial sensors
                if (IsADeviceConnected)
                    sensorList.Add(FSensor);

                FSensor.SendStart();
                return FSensor.ReadIDN() != "error";

            }
            else if (filteredComPortList[ComPorts[index]] == "PID_FFCE")
            {
                FSensor = new PowerSensor18(ComPorts[index]);
                if (!FSensor.SerialConnectionOpen(1))
                    return false;

                if (FSensor.SendReset() == "ERROR")
                    throw new Exception();

                // Add the sensor to our list of serial sensors
                if (IsADeviceConnected)
                    sensorList.Add(FSensor);

                FSensor.SendStart();
                return FSensor.ReadIDN() != "error";
            }

            else if (filteredComPortList[ComPorts[index]] == "PID_FFCF")
            {
                FSensor = new PowerSensor18(ComPorts[index]);
                if (!FSensor.SerialConnectionOpen(1))
                    return false;

                if (FSensor.SendReset() == "ERROR")
                    throw new Exception();

                // Add the sensor to our list of serial sensors
                if (IsADeviceConnected)
                    sensorList.Add(FSensor);

                FSensor.SendStart();
                return FSensor.ReadIDN() != "error";
            }

            else if (filteredComPortList[ComPorts[index]] == "PID_FFC9")
            {
                FSensor = new PowerSensor18(ComPorts[index]);
                if (!FSensor.SerialConnectionOpen(1))
                    return false;

                if (FSensor.SendReset() == "ERROR")
                    throw new Exception();

                // Add the sensor to our list of serial sensors
                if (IsADeviceConnected)
                    sensorList.Add(FSensor);

                FSensor.SendStart();
                return FSensor.ReadIDN() != "error";
            }

            else if (filteredComPortList[ComPorts[index]] == "PID_FFCC")
            {
                FSensor = new PowerSensor18(ComPorts[index]);
                if (!FSensor.SerialConnectionOpen(1))
                    return false;

                if (FSensor.SendReset() == "ERROR")
                    throw new Exception();

                // Add the sensor to our list of serial sensors
                if (IsADeviceConnected)
                    sensorList.Add(FSensor);

                FSensor.SendStart();
                return FSensor.ReadIDN() != "error";
            }
            else if (filteredComPortList[ComPorts[index]] == "PID_FF80")
            {
                FSensor = new PowerSensor18(ComPorts[index]);
                if (!FSensor.SerialConnectionOpen(1))
                    return false;

                if (FSensor.SendReset() == "ERROR")
                    throw new Exception();

                // Add the sensor to our list of serial sensors
                if (IsADeviceConnected)
                    sensorList.Add(FSensor);

                FSensor.SendStart();
                return FSensor.ReadIDN() != "error";
            }
            else
                return false;

        }


        /// <summary>
        /// Opens the device button_ click.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OpenDeviceButton_Click(object sender, EventArgs e)
        {

            // With no items the open is refused, since ComPorts would have nothing to index.
            if (DeviceListBox.Items.Count == 0)
            {
                StatusTextBox.Text = "No sensor to open";
            }
            else
            {

                string deviceDescription = "none";

                //Make sure we don't have any previous links openned with PowerSensorOverUSB first
                if (SerialoverUSBinUse)
                {
                    // The earlier link is closed before the new sensor object takes over the
                    // static FSensor.
                    FSensor.SerialConnectionClose();

                }

                selectedDeviceIndex = DeviceListBox.SelectedIndex;

                // Indices below SerialoverUSBSensorCount are serial-over-USB sensors. Only those
                // get a real connection here.
                if (selectedDeviceIndex < SerialoverUSBSensorCount)
                {
                    //Need to open com ports individually, given a index
                    bool didOpenComPort = OpenSerialOverUSBdevices(selectedDeviceIndex);
                    if (didOpenComPort)
                    {
                        StatusTextBox.Text = "Open";
                        SerialoverUSBinUse = true;
                        DeviceOpened = true;
                    }

                    else
                    {
                        // The earlier link is closed already, so no sensor stays open.
                        StatusTextBox.Text = "Error";
                        SerialoverUSBinUse = false;
                        DeviceOpened = false;
                    }



                }

                else
                {

                    // Indices past the serial sensors mark the device as opened without any port,
                    // so the command handlers do nothing while SerialoverUSBinUse is false.
                    if (selectedDeviceIndex >= SerialoverUSBSensorCount)
                    {
                        SerialoverUSBinUse = false;
                        DeviceOpened = true;

                        deviceDescription = Devices.Items[DeviceListBox.SelectedIndex].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Makes the sent log string.
        /// </summary>
        /// <param name="str">The STR.</param>
        /// <returns>Log app comms string</returns>
        private string makeSentLogString(string str)
        {
            // Appends CR LF so each log entry starts on its own line in the multiline text box.
            return "SENT  => " + str + "\r\n";
        }

        /// <summary>
        /// Makes the received log string.
        /// </summary>
        /// <param name="str">The STR.</param>
        /// <returns>Log app comms string</returns>
        private string makeRecvdLogString(string str)
        {
            return "RECVD => " + str + "\r\n";
        }

        /// <summary>
        /// Handles the Click event of the btnReadPower control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnReadPower_Click(object sender, EventArgs e)
        {
            if (DeviceOpened == false)
            {
                StatusTextBox.Text = "Sensor not opened";
            }
            else if (SerialoverUSBinUse)
            {
                // The reply is read straight after the command. If it does not arrive within the
                // read timeout, the log shows "TIMED_OUT".
                FSensor.SendCommand("PWR?");
                readTextBox.AppendText(makeSentLogString("PWR"));
                readTextBox.AppendText(makeRecvdLogString(FSensor.ReceiveReply()));
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the DemoApp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void DemoApp_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the Click event of the btnSetFreq control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnSetFreq_Click(object sender, EventArgs e)
        {
            if (DeviceOpened == false)
            {
                StatusTextBox.Text = "Sensor not opened";
            }
            else if (SerialoverUSBinUse)
            {
                string freq;

                // Stays 0 only when parsing fails, and that path returns before anything is sent.
                double dblFreqGHz = 0;
                FrequencyPrompt fp = new FrequencyPrompt();
                // OK is returned only when the prompt's text box was non-empty. An empty box gives
                // Abort, which is handled by the else branch.
                System.Windows.Forms.DialogResult dlgresult = fp.ShowDialog();
                // Frequency is kept in a field, so it can still be read once the prompt is disposed.
                fp.Dispose();
                if (dlgresult == System.Windows.Forms.DialogResult.OK)
                {
                    freq = fp.Frequency;
                    // Parsing uses the current culture. In a culture with a decimal comma, "2,5"
                    // is accepted as 2.5 GHz.
                    if (!double.TryParse(freq, out dblFreqGHz))
                    {
                        readTextBox.AppendText("Invalid frequency entered. FREQ command not sent.\r\n");
                        return;
                    }
                }
                else
                {               //No frequency was entered, inform and return
                    readTextBox.AppendText("No frequency entered. FREQ command not sent.\r\n");
                    return;
                }

                // The logged value is formatted in the current culture, while SetFrequency always
                // sends a "." decimal separator.
                readTextBox.AppendText(makeSentLogString("FREQ " + dblFreqGHz));
                // SetFrequency writes the FREQ line and reads the reply itself, so SendCommand is
                // not called here.
                readTextBox.AppendText(makeRecvdLogString(FSensor.SetFrequency(dblFreqGHz)));
            }
        }

        /// <summary>
        /// Handles the Click event of the GetFrequency control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void GetFrequency_Click(object sender, EventArgs e)
        {
            if (DeviceOpened == false)
            {
                StatusTextBox.Text = "Sensor not opened";
            }
            else if (SerialoverUSBinUse)
            {
                FSensor.SendCommand("FREQ?");
                readTextBox.AppendText(makeSentLogString("FREQ?"));
                readTextBox.AppendText(makeRecvdLogString(FSensor.ReceiveReply()));
            }
        }

        /// <summary>
        /// Handles the Click event of the CloseDeviceButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void CloseDeviceButton_Click(object sender, EventArgs e)
        {
            // Only a serial-over-USB link needs closing. The flags below are reset either way.
            if (SerialoverUSBinUse)
            {
                FSensor.SerialConnectionClose();
                StatusTextBox.Text = "closed";
            }
            else
                StatusTextBox.Text = "No devices to close";

            SerialoverUSBinUse = false;
            DeviceOpened = false;
        }

        /// <summary>
        /// Handles the Click event of the clearButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void clearButton_Click(object sender, EventArgs e)
        {
            readTextBox.Text = string.Empty;
        }

        /// <summary>
        /// Status the text box_ text changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void StatusTextBox_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the Click event of the GetIDN control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void GetIDN_Click(object sender, EventArgs e)
        {
            if (DeviceOpened == false)
            {
                StatusTextBox.Text = "Sensor not opened";
            }
            else if (SerialoverUSBinUse)
            {
                // The log line shows "IDN" while the command sent is "IDN?".
                FSensor.SendCommand("IDN?");
                readTextBox.AppendText(makeSentLogString("IDN"));
                readTextBox.AppendText(makeRecvdLogString(FSensor.ReceiveReply()));
            }
        }


        /// <summary>
        /// Handles the Load event of the DemoApp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void DemoApp_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the TextChanged event of the richTextBox1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void richTextBox1_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Handles the Click event of the aboutToolStripMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The About box is modal and owned by this form.
            About about = new About();
            about.ShowDialog(this);
            about.Dispose();
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button clearButton;
        private System.Windows.Forms.Label ErrorLabel;
        private System.Windows.Forms.Label stringToReadLabel;
        private System.Windows.Forms.TextBox readTextBox;
        private System.Windows.Forms.Button SetFrequency;
        private System.Windows.Forms.Button GetFrequency;
        private System.Windows.Forms.Button GetPower;
        private System.Windows.Forms.Button CloseDeviceButton;
        private System.Windows.Forms.TextBox StatusTextBox;
        private System.Windows.Forms.Button OpenDeviceButton;
        private System.Windows.Forms.Button FindDevices;
        private System.Windows.Forms.ListBox DeviceListBox;
        private System.Windows.Forms.ListBox Devices;
        private System.Windows.Forms.Button GetIDN;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DemoApp));
            this.label1 = new System.Windows.Forms.Label();
            this.clearButton = new System.Windows.Forms.Button();
            this.ErrorLabel = new System.Windows.Forms.Label();
            this.stringToReadLabel = new System.Windows.Forms.Label();
            this.readTextBox = new System.Windows.Forms.TextBox();
            this.SetFrequency = new System.Windows.Forms.Button();
            this.GetFrequency = new System.Windows.Forms.Button();
            this.GetPower = new System.Windows.Forms.Button();
            this.CloseDeviceButton = new System.Windows.Forms.Button();
            this.StatusTextBox = new System.Windows.Forms.TextBox();
            this.OpenDeviceButton = new System.Windows.Forms.Button();
            this.FindDevices = new System.Windows.Forms.Button();
            this.DeviceListBox = new System.Windows.Forms.ListBox();
            this.Devices = new System.Windows.Forms.ListBox();
            this.GetIDN = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(5, 173);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 20);
            this.label1.TabIndex = 44;
            this.label1.Text = "status:";
            // 
            // clearButton
            // 
            this.clearButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.clearButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.clearButton.Location = new System.Drawing.Point(405, 358);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(87, 26);
            this.clearButton.TabIndex = 7;
            this.clearButton.Text = "Clear Log";
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // ErrorLabel
            // 
            this.ErrorLabel.AutoSize = true;
            this.ErrorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ErrorLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ErrorLabel.Location = new System.Drawing.Point(3, 364);
            this.ErrorLabel.Name = "ErrorLabel";
            this.ErrorLabel.Size = new System.Drawing.Size(42, 20);
            this.ErrorLabel.TabIndex = 42;
            this.ErrorLabel.Text = "Log:";
            // 
            // stringToReadLabel
            // 
            this.stringToReadLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.stringToReadLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.stringToReadLabel.Location = new System.Drawing.Point(3, 213);
            this.stringToReadLabel.Name = "stringToReadLabel";
            this.stringToReadLabel.Size = new System.Drawing.Size(229, 24);
            this.stringToReadLabel.TabIndex = 41;
            this.stringToReadLabel.Text = "communication Log:";
            // 
            // readTextBox
            // 
            this.readTextBox.Font = new System.Drawing.Font("Courier New", 9.75F);
            this.readTextBox.Location = new System.Drawing.Point(7, 236);
            this.readTextBox.MinimumSize = new System.Drawing.Size(100, 100);
            this.readTextBox.Multiline = true;
            this.readTextBox.Name = "readTextBox";
            this.readTextBox.ReadOnly = true;
            this.readTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.readTextBox.Size = new System.Drawing.Size(484, 138);
            this.readTextBox.TabIndex = 38;
            this.readTextBox.TabStop = false;
            // 
            // SetFrequency
            // 
            this.SetFrequency.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SetFrequency.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.SetFrequency.Location = new System.Drawing.Point(252, 112);
            this.SetFrequency.Margin = new System.Windows.Forms.Padding(4);
            this.SetFrequency.Name = "SetFrequency";
            this.SetFrequency.Size = new System.Drawing.Size(117, 35);
            this.SetFrequency.TabIndex = 5;
            this.SetFrequency.Text = "Set Frequency";
            this.SetFrequency.UseVisualStyleBackColor = true;
            this.SetFrequency.Click += new System.EventHandler(this.btnSetFreq_Click);
            // 
            // GetFrequency
            // 
            this.GetFrequency.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.GetFrequency.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.GetFrequency.Location = new System.Drawing.Point(374, 112);
            this.GetFrequency.Margin = new System.Windows.Forms.Padding(4);
            this.GetFrequency.Name = "GetFrequency";
            this.GetFrequency.Size = new System.Drawing.Size(117, 35);
            this.GetFrequency.TabIndex = 6;
            this.GetFrequency.Text = "Get Frequency";
            this.GetFrequency.UseVisualStyleBackColor = true;
            this.GetFrequency.Click += new System.EventHandler(this.GetFrequency_Click);
            // 
            // GetPower
            // 
            this.GetPower.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.GetPower.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.GetPower.Location = new System.Drawing.Point(129, 112);
            this.GetPower.Margin = new System.Windows.Forms.Padding(4);
            this.GetPower.Name = "GetPower";
            this.GetPower.Size = new System.Drawing.Size(117, 35);
            this.GetPower.TabIndex = 4;
            this.GetPower.Text = "Get Power";
            this.GetPower.UseVisualStyleBackColor = true;
            this.GetPower.Click += new System.EventHandler(this.btnReadPower_Click);
            // 
            // CloseDeviceButton
            // 
            this.CloseDeviceButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CloseDeviceButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.CloseDeviceButton.Location = new System.Drawing.Point(7, 392);
            this.CloseDeviceButton.Name = "CloseDeviceButton";
            this.CloseDeviceButton.Size = new System.Drawing.Size(484, 32);
            this.CloseDeviceButton.TabIndex = 8;
            this.CloseDeviceButton.Text = "Close Device";
            this.CloseDeviceButton.UseVisualStyleBackColor = true;
            this.CloseDeviceButton.Click += new System.EventHandler(this.CloseDeviceButton_Click);
            // 
            // StatusTextBox
            // 
            this.StatusTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.StatusTextBox.Location = new System.Drawing.Point(67, 170);
            this.StatusTextBox.Margin = new System.Windows.Forms.Padding(4);
            this.StatusTextBox.Name = "StatusTextBox";
            this.StatusTextBox.ReadOnly = true;
            this.StatusTextBox.Size = new System.Drawing.Size(424, 26);
            this.StatusTextBox.TabIndex = 37;
            this.StatusTextBox.TabStop = false;
            this.StatusTextBox.TextChanged += new System.EventHandler(this.StatusTextBox_TextChanged);
            // 
            // OpenDeviceButton
            // 
            this.OpenDeviceButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OpenDeviceButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.OpenDeviceButton.Location = new System.Drawing.Point(8, 65);
            this.OpenDeviceButton.Margin = new System.Windows.Forms.Padding(4);
            this.OpenDeviceButton.Name = "OpenDeviceButton";
            this.OpenDeviceButton.Size = new System.Drawing.Size(115, 30);
            this.OpenDeviceButton.TabIndex = 2;
            this.OpenDeviceButton.Text = "Open Device";
            this.OpenDeviceButton.UseVisualStyleBackColor = true;
            this.OpenDeviceButton.Click += new System.EventHandler(this.OpenDeviceButton_Click);
            // 
            // FindDevices
            // 
            this.FindDevices.AutoSize = true;
            this.FindDevices.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FindDevices.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.FindDevices.Location = new System.Drawing.Point(8, 27);
            this.FindDevices.Margin = new System.Windows.Forms.Padding(4);
            this.FindDevices.Name = "FindDevices";
            this.FindDevices.Size = new System.Drawing.Size(115, 30);
            this.FindDevices.TabIndex = 1;
            this.FindDevices.Text = "Find Devices";
            this.FindDevices.UseVisualStyleBackColor = true;
            this.FindDevices.Click += new System.EventHandler(this.FindDevices_Click);
            // 
            // DeviceListBox
            // 
            this.DeviceListBox.AllowDrop = true;
            this.DeviceListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DeviceListBox.FormattingEnabled = true;
            this.DeviceListBox.ItemHeight = 16;
            this.DeviceListBox.Location = new System.Drawing.Point(129, 27);
            this.DeviceListBox.Margin = new System.Windows.Forms.Padding(4);
            this.DeviceListBox.Name = "DeviceListBox";
            this.DeviceListBox.Size = new System.Drawing.Size(362, 68);
            this.DeviceListBox.TabIndex = 32;
            this.DeviceListBox.TabStop = false;
            this.DeviceListBox.SelectedIndexChanged += new System.EventHandler(this.DeviceListBox_SelectedIndexChanged);
            // 
            // Devices
            // 
            this.Devices.ItemHeight = 16;
            this.Devices.Location = new System.Drawing.Point(4, 4);
            this.Devices.Name = "Devices";
            this.Devices.Size = new System.Drawing.Size(120, 84);
            this.Devices.TabIndex = 0;
            // 
            // GetIDN
            // 
            this.GetIDN.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.GetIDN.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.GetIDN.Location = new System.Drawing.Point(6, 112);
            this.GetIDN.Margin = new System.Windows.Forms.Padding(4);
            this.GetIDN.Name = "GetIDN";
            this.GetIDN.Size = new System.Drawing.Size(117, 35);
            this.GetIDN.TabIndex = 3;
            this.GetIDN.Text = "Get IDN";
            this.GetIDN.UseVisualStyleBackColor = true;
            this.GetIDN.Click += new System.EventHandler(this.GetIDN_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.SystemColors.MenuBar;
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.Location = new System.Drawing.Point(498, 29);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(279, 397);
            this.richTextBox1.TabIndex = 46;
            this.richTextBox1.TabStop = false;
            this.richTextBox1.Text = resources.GetString("richTextBox1.Text");
            this.richTextBox1.TextChanged += new System.EventHandler(this.richTextBox1_TextChanged);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(780, 28);
            this.menuStrip1.TabIndex = 47;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(62, 24);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // DemoApp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(780, 432);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.GetIDN);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.ErrorLabel);
            this.Controls.Add(this.stringToReadLabel);
            this.Controls.Add(this.readTextBox);
            this.Controls.Add(this.SetFrequency);
            this.Controls.Add(this.GetFrequency);
            this.Controls.Add(this.GetPower);
            this.Controls.Add(this.CloseDeviceButton);
            this.Controls.Add(this.StatusTextBox);
            this.Controls.Add(this.OpenDeviceButton);
            this.Controls.Add(this.DeviceListBox);
            this.Controls.Add(this.FindDevices);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DemoApp";
            this.Text = "MA24100A Demo Application - Serial";
            this.Load += new System.EventHandler(this.DemoApp_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// com control interface for usb serial and com
        /// </summary>
        public abstract class CommunicationControl
        {
            /// <summary>
            /// Gets or sets the read timeout.
            /// </summary>
            /// <value>The read timeout.</value>
            public abstract int ReadTimeout
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the baud rate.
            /// </summary>
            /// <value>The baud rate.</value>
            public abstract int BaudRate
            {
                get;
                set;
            }

            /// <summary>
            /// Gets the bytes to read.
            /// </summary>
            /// <value>The bytes to read.</value>
            public abstract int BytesToRead
            {
                get;
            }

            /// <summary>
            /// Opens this instance.
            /// </summary>
            public abstract void Open();

            /// <summary>
            /// Closes this instance.
            /// </summary>
            public abstract void Close();

            /// <summary>
            /// Reads the line.
            /// </summary>
            /// <returns>the line</returns>
            public abstract string ReadLine();

            /// <summary>
            /// Writes the line.
            /// </summary>
            /// <param name="str">The STR.</param>
            public abstract void WriteLine(string str);

            /// <summary>
            /// Discards the in buffer.
            /// </summary>
            public abstract void DiscardInBuffer();

            /// <summary>
            /// Discards the out buffer.
            /// </summary>
            public abstract void DiscardOutBuffer();

            /// <summary>
            /// Writes raw byte stream to the power sensor
            /// </summary>
            /// <param name="buffer">byte stream</param>
            /// <returns>true if write was successful</returns>
            public abstract bool Write(Byte[] buffer);
        }

        /// <summary>
        /// Supported command type
        /// </summary>
        public struct cmdParam
        {
            /// <summary>
            /// The CMD code
            /// </summary>
            public uint cmdCode;

            /// <summary>
            /// The integer param
            /// </summary>
            public int integerParam;

            /// <summary>
            /// The double param
            /// </summary>
            public double doubleParam;

            /// <summary>
            /// The string param
            /// </summary>
            public string stringParam;
        }
        /// <summary>
        /// base classe for power sensors
        /// </summary>
        public abstract class PowerSensor
        {
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int CHMOD = 1;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int CHOLD = 2;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int CHAPERT = 3;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int BUFFLEN = 4;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int AUTORNG = 5;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int SETRNG = 6;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TWKRNG = 7;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int CHRES = 8;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TSLTPARAMS = 9;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int SCOPEPARAMS = 10;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int AVGTYP = 11;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int AUTOAVGMOD = 12;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int AVGCNT = 13;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRCCNT = 14;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int AUTOAVG = 15;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int AUTOAVGSRC = 16;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int AUTOAVGRES = 17;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int AUTOAVGSNR = 18;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRGSRC = 19;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRGARMTYP = 20;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRGLVL = 21;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRGEDG = 22;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRGDLY = 23;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRGFLEV = 24;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRGFTIM = 25;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRGHLDOFF = 26;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRGSTLDLY = 27;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRGNOISE = 28;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRGNOISEALG = 29;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int CWDUTY = 30;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int CWREL = 31;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int FIXOFF = 32;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int FREQ = 33;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int CFCAL = 34;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int CHUNIT = 35;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int OFFTBL = 36;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int CFTBLNUM = 37;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TRGSWLVL = 38;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int SAVE = 39;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int RECALL = 40;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int EAVG = 41;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int PAGEREAD = 42;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int PAGEWRITE = 43;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int ZERO = 44;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int DATALOG = 45;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int ABORTTRG = 46;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int GENABLE = 47;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int GATEPARAMS = 48;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int STOP = 49;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int RST = 50;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int GETALLSETTINGS = 51;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int UPGRADE = 52;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int UNIT = 53;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int KILL = 54;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int TIMEOUT = 55;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int DELETE = 56;
            /// <summary>
            /// Command abreviations
            /// </summary>
            public const int LAT = 57;

            /// <summary>
            /// Command abreviations for GETOFFSET
            /// </summary>
            public const int GETOFFSET = 58;

            /// <summary>
            /// Command abreviations for SETOFFSET
            /// </summary>
            public const int SETOFFSET = 59;

            /// <summary>
            /// Command abreviations for CLEARTBL
            /// </summary>
            public const int CLEARTBL = 60;

            /// <summary>
            /// Command abreviations for FORWARD
            /// </summary>
            public const int FORWARD = 61;

            /// <summary>
            /// Command abreviations for REVERSE
            /// </summary>
            public const int REVERSE = 62;

            /// <summary>
            /// Command abreviations for PWRMODE commands
            /// </summary>
            public const int PWRMODE = 63;

            /// <summary>
            /// Command abreviations for powerall commands
            /// </summary>
            public const int PWRALL = 64;

            /// <summary>
            /// Command abreviations for CCDFPERIOD
            /// </summary>
            public const int CCDFPERIOD = 65;

            /// <summary>
            /// Command abreviations for CCDFTHRESH
            /// </summary>
            public const int CCDFTHRESH = 66;

            /// <summary>
            /// Command abreviations for PEPPERIOD
            /// </summary>
            public const int PEPPERIOD = 67;

            /// <summary>
            /// Command abreviations for BURSTWIDTH
            /// </summary>
            public const int BURSTWIDTH = 68;

            /// <summary>
            /// Command abreviations for BURSTPERIOD
            /// </summary>
            public const int BURSTPERIOD = 69;

            /// <summary>
            /// Command abreviations for VIDEOBW
            /// </summary>
            public const int VIDEOBW = 70;
            /// <summary>
            /// Command abreviations for Modulation Group
            /// </summary>
            public const int MODULATIONGROUP = 71;
            public const int TRGHYST = 72;

            public const int ENHMOD = 73;

            /// <summary>
            /// Gets the name of the model.
            /// </summary>
            /// <returns>the name of the model</returns>
            public abstract string GetModelName();

            /// <summary>
            /// Gets a value indicating whether this instance is alive.
            /// </summary>
            /// <value>
            /// 	<c>true</c> if this instance is alive; otherwise, <c>false</c>.
            /// </value>
            public bool IsAlive
            {
                get { return imAlive; }
                set { imAlive = value; }
            }

            /// <summary>
            /// value stating if dev still alive
            /// </summary>
            private bool imAlive = true;

            /// <summary>
            /// Initializes a new instance of the <see cref="PowerSensor"/> class.
            /// </summary>
            protected PowerSensor()
            {

            }
        }

        /// <summary>
        /// Provides high level code for access to sensor
        /// </summary>
        public class PowerSensor18 : PowerSensor
        {
            /// <summary>
            /// Add error log
            /// </summary>
            private const string APPLICATION_ERR = "A_ERR";

            /// <summary>
            /// store the logging info refresh interval
            /// </summary>
            public int iLoggingInterval;

            /// <summary>
            /// store the unit info (relative or not)
            /// </summary>
            public int iUnit;

            /// <summary>
            /// store the logging information
            /// </summary>
            public bool bLogging;

            /// <summary>
            /// flag to zero the sensor during the next MeasCW
            /// </summary>
            public bool bZero;

            /// <summary>
            /// If the Channel Hold value is changed by another application, RequestP will stop requesting new data
            /// </summary>
            public bool hold;

            /// <summary>
            /// status info
            /// </summary>
            public short status;

            /// <summary>
            /// Get the Type Number of this Model
            /// </summary>
            public string modelNo;

            /// <summary>
            /// Get the Serial Number of this Model
            /// </summary>
            public string serialNo;

            /// <summary>
            /// Get the Module Serial Number of this Model
            /// </summary>
            public string moduleSerialNo;

            /// <summary>
            /// Get the Firmware Version Number of this Model
            /// </summary>
            public string firmwareVersionNo;

            /// <summary>
            /// The COM control
            /// </summary>
            public CommunicationControl commControl = null;

            /// <summary>
            /// store mode information
            /// </summary>
            public int mode;

            /// <summary>
            /// store Slots used
            /// </summary>
            public int nSlots;

            /// <summary>
            /// store offset mode (relative or not)
            /// </summary>
            public bool bRelative;

            /// <summary>
            /// store acquisition time in milliseconds
            /// </summary>
            public double dblScopePeriod;

            /// <summary>
            /// store NoOfPoints 
            /// </summary>
            public int NoOfPoints;

            /// <summary>
            /// store gateEnabled
            /// </summary>
            public int iGateEnable;

            /// <summary>
            /// store triggerSource 
            /// </summary>
            public int trgsrc;

            /// <summary>
            /// store trigger delay 
            /// </summary>
            public double trgdly;

            /// <summary>
            /// store Averages value
            /// </summary>
            public int nAverages;

            /// <summary>
            /// store AverageTypes value
            /// </summary>
            public int iAutoAveragetype;

            /// <summary>
            /// store AverageTypes value
            /// </summary>
            public int iAveragetype;

            /// <summary>
            /// store ArmType value
            /// </summary>
            public int iArmtyp;

            /// <summary>
            /// host sotware FPGA version
            /// </summary>
            public string fpgaVersionNo;

            /// <summary>
            /// holds the command from to write to sensor
            /// </summary>
            double[] newCmd = new double[2];

            //----------------------------------------------------
            /// <summary>
            /// offset for frequency corrections
            /// </summary>
            public double dOffset = 0;

            /// <summary>
            /// the current frequency
            /// </summary>
            public double dFreq = 0.01;

            /// <summary>
            /// the port number of this serial connection
            /// </summary>
            public string comPort = null;


            /// <summary>
            /// the relative offset
            /// </summary>
            public double dRelativeOffset = 0.0;

            /// <summary>
            /// power lock resource synchronizer
            /// </summary>
            public object powerLock = new object();


            /// <summary>
            /// dal waiting time
            /// </summary>
            public int TimeOut = 10;

            /// <summary>
            /// True when m2 in free running mode and requestpower unblocked
            /// Expose these variables to service
            /// </summary>
            public bool requestPowerFlag = true;

            /// <summary>
            /// notifies blockdata buffer is full
            /// </summary>
            public int iFullBuffer = 0;

            /// <summary>
            /// stop state
            /// </summary>
            private bool ok = false;

            /// <summary>
            /// mod at enhanced mode
            /// </summary>
            public int enhMod = 0;


            /// <summary>
            /// intervals of power query
            /// </summary>
            DateTime lastpower = DateTime.Now;
            DateTime lastbuffer = DateTime.Now;

            /// <summary>
            /// Initializes a new instance of the <see cref="PowerSensor18"/> class.
            /// </summary>
            /// <param name="portName">Name of the port.</param>
            public PowerSensor18(string portName)
            {
                try
                {
                    commControl = new SerialCommControl(portName);
                    // The read timeout is 3000 ms when the traits report the device type checked
                    // in InitializeMainForm, and 500 ms otherwise. Every ReadLine on this port
                    // waits up to that long.
                    commControl.ReadTimeout = DemoApp.IsADeviceConnected ? 3000 : 500;
                    // The baud rate is set before Open, so it applies when the port opens.
                    commControl.BaudRate = 115000;
                    comPort = portName;
                    fpgaVersionNo = "";
                    IsAlive = true;
                }
                catch
                {
                    // A failed construction leaves commControl null and IsAlive false. Every later
                    // call on this instance then ends in its catch block.
                    commControl = null;
                    IsAlive = false;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="PowerSensor18"/> class.
            /// </summary>
            public PowerSensor18()
            {

            }

            /// <summary>
            /// Finalizes an instance of the <see cref="PowerSensor18"/> class.
            /// </summary>
            ~PowerSensor18()
            {
                // Dispose(false) still closes the port, because Dispose does not check the
                // disposing flag.
                Dispose(false);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Releases unmanaged and - optionally - managed resources
            /// </summary>
            /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
            public virtual void Dispose(bool disposing)
            {
                // Dispose clears the lock object and the comm control. After this the instance
                // cannot be used again.
                if (powerLock != null)
                {
                    powerLock = null;
                }
                if (commControl != null)
                {
                    commControl.Close();
                    commControl = null;
                }
                GC.Collect();
            }

            /// <summary>
            /// Gets the name of the model.
            /// </summary>
            /// <returns>the name of the model</returns>
            public override string GetModelName()
            {
                // The model name depends only on the global traits, not on anything read from the
                // sensor.
                if (DemoApp.CurrentTraits.GetPowerMeterType() == PowerMeterType.RendalorPowerMeter)
                    return "MA24118A";
                else
                    return "5681";
            }

            /// <summary>
            /// Opens the device object
            /// </summary>
            /// <param name="numberOfAttempts">Number of open attempts</param>
            /// <returns>True if Serial Connection Open</returns>
            public bool SerialConnectionOpen(int numberOfAttempts)
            {

                try
                {
                    // Recursion counts the attempts down. For example, 3 allows three Open calls,
                    // and at 0 the link is dropped and false returned.
                    if (numberOfAttempts <= 0)
                    {
                        commControl = null;
                        comPort = null;
                        IsAlive = false;
                        return false;
                    }
                    else
                    {
                        commControl.Open();
                        IsAlive = true;
                        return true;
                    }

                }
                catch
                {
                    // Each failed Open is retried at once with no delay, until the count reaches
                    // zero.
                    return SerialConnectionOpen(numberOfAttempts - 1);
                }
            }

            /// <summary>
            /// Close the device object
            /// </summary>
            /// <returns>success of operation</returns>
            public bool SerialConnectionClose()
            {
                try
                {
                    try
                    {
                        commControl.Close();
                        ok = true;
                    }
                    catch
                    {
                        // If Close throws, one more Close is tried on a separate thread. Join
                        // blocks the caller until it finishes.
                        Thread CloseComm = new System.Threading.Thread(new System.Threading.ThreadStart(CloseSerialOnExit));
                        CloseComm.Start();
                        CloseComm.Join();
                    }
                }
                finally
                {
                    // The finally block always drops the comm control, so the instance cannot be
                    // reopened. A new PowerSensor18 is needed for the same port.
                    commControl = null;
                    comPort = null;
                    IsAlive = false;
                }

                // ok is set by a direct close that succeeds, or else by the retry in
                // CloseSerialOnExit.
                return ok;
            }

            /// <summary>
            /// Closes the serial arbiter on task shutdown if not done so.
            /// </summary>
            private void CloseSerialOnExit()
            {

                try
                {
                    // Any exception here only sets ok to false. It is never passed to the thread
                    // that started this one.
                    commControl.Close();
                    ok = true;
                }
                catch (TimeoutException)
                {
                    ok = false;
                }
                catch (Exception)
                {
                    ok = false;
                }
            }

            /// <summary>
            /// Clean incoming data.
            /// </summary>
            public void CleanIncomingBuffer()
            {
                try
                {
                    commControl.DiscardInBuffer();
                }
                catch
                {

                }
            }

            /// <summary>
            /// Forces the serial device to flush its outgoing buffer
            /// </summary>
            public void CleanOutgoingBuffer()
            {
                try
                {
                    commControl.DiscardOutBuffer();
                }
                catch
                {

                }
            }

            /// <summary>
            /// Gets the factory setting.
            /// </summary>
            public void GetFactorySettings()
            {

            }

            /// <summary>
            /// Reads the required sensor device information.
            /// </summary>
            /// <returns>
            /// the model and serial number
            /// </returns>
            public string ReadIDN()
            {
                string[] strval;
                string str;
                try
                {
                    SendCommand("IDN?");
                    // The 150 ms pause gives the sensor time to answer before ReadLine starts
                    // waiting.
                    Thread.Sleep(150);
                    str = commControl.ReadLine();
                    // The reply must have at least five comma-separated fields. For example,
                    // "A,B,C,D,E" gives model "B", serial "C", module serial "D" and firmware "E",
                    // and the method returns "B , C".
                    strval = str.Split(',');
                    modelNo = strval[1];
                    serialNo = strval[2];
                    moduleSerialNo = strval[3];
                    firmwareVersionNo = strval[4];
                    return modelNo + " , " + serialNo;
                }
                catch
                {
                    // Too few fields or a read timeout closes the link, and "error" is returned.
                    // That string ends up in the device list like a real identity.
                    SerialConnectionClose();
                }
                return "error";
            }

            /// <summary>
            /// Request the contents of the sensor average block
            /// </summary>
            /// <returns>the buffer contents</returns>
            public string RequestBuffer()
            {
                string tempdata;
                string statusData;

                try
                {
                    // Stale input is discarded so the line read next belongs to RDBUF.
                    commControl.DiscardInBuffer();
                    SendCommand("RDBUF");
                    int i = 0;
                    // Eight 10 ms pauses, about 80 ms in all, with the UI pumped between them
                    // while the sensor prepares the buffer.
                    while (i < 8)
                    {

                        Application.DoEvents();
                        Thread.Sleep(10);
                        i++;
                    }

                    tempdata = commControl.ReadLine().TrimEnd('\n');

                    // A leading 'e' marks data sent with a status. STATUS? is queried and parsed,
                    // and the marker is removed from the data. An empty line throws here and gives
                    // "No Sensor".
                    if (tempdata[0] == 'e')
                    {
                        commControl.DiscardInBuffer();
                        SendCommand("STATUS?");
                        statusData = commControl.ReadLine().TrimEnd('\n');
                        // A status reply that is not a whole number in short range throws. The
                        // sensor is then marked not alive.
                        status = short.Parse(statusData);

                        tempdata = tempdata.TrimStart('e');

                    }
                    else
                    {
                        status = 0;
                    }
                    return tempdata;
                }
                catch
                {
                    IsAlive = false;
                    return "No Sensor";
                }
            }

            /// <summary>
            /// Sets the frequency of the sensor
            /// </summary>
            /// <param name="freq">The freq.</param>
            /// <returns>frequency of operation</returns>
            public String SetFrequency(Double freq)
            {
                try
                {
                    // The current culture's decimal separator is replaced with "." so the command
                    // is the same on every locale. For example, 2.5 formatted as "2,5" is sent as
                    // "FREQ 2.5".
                    commControl.WriteLine("FREQ " + freq.ToString().Replace
                        (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, "."));
                    return ReceiveReply();
                }
                catch
                {
                    // Any write or read failure gives "A_ERR" instead of an exception.
                    return APPLICATION_ERR;
                }
            }
            /// <summary>
            /// Sends to start taking the measurements
            /// </summary>
            /// <returns>response to start </returns>
            public string SendStart()
            {
                try
                {
                    SendCommand("START");
                    return ReceiveReply();
                }
                catch
                {
                    return "ERROR";
                }
            }
            /// <summary>
            /// Sends to stop taking the measurements
            /// </summary>
            /// <returns>response to stop </returns>
            public string SendStop()
            {
                try
                {
                    SendCommand("STOP");
                    Thread.Sleep(10);
                    return ReceiveReply();
                }
                catch
                {
                    return "ERROR";
                }
            }
            /// <summary>
            /// Sends to reset the device
            /// </summary>
            /// <returns>response to reset</returns>
            public string SendReset()
            {
                try
                {
                    SendCommand("RST");
                    // After RST the code waits one second before reading the reply, so the read
                    // timeout does not run out during the reset.
                    Thread.Sleep(1000);
                    return ReceiveReply();
                }
                catch
                {
                    return "ERROR";
                }
            }
            /// <summary>
            /// Sends to give command to sensor
            /// </summary>
            /// <param name="str">The str.</param>
            public void SendCommand(string str)
            {
                try
                {
                    // Write failures are swallowed, including a null comm control. A lost command
                    // then shows up only as a missing reply.
                    commControl.WriteLine(str);
                }
                catch
                {
                }
            }

            /// <summary>
            ///receives response to commands
            /// </summary>
            /// <returns>response form commands</returns>
            public string ReceiveReply()
            {
                try
                {
                    string tempdata = commControl.ReadLine();
                    // Blank lines are skipped. Each extra ReadLine waits up to the read timeout,
                    // and a timeout ends the loop through the catch.
                    while (tempdata == "")
                        tempdata = commControl.ReadLine();
                    // Leading NUL characters are removed. They can sit in front of the text on the
                    // line.
                    return tempdata.TrimStart('\0');
                }
                catch
                {
                    // Any failure, including a null comm control, is reported as "TIMED_OUT".
                    return "TIMED_OUT";
                }
            }

        }


        /// <summary>
        /// Class to serial communications
        /// </summary>
        public class Communication
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Communication"/> class.
            /// </summary>
            public Communication()
            {
            }

            /// <summary>
            /// Cleanups the underlying Serial arbiter
            /// </summary>
            public void Dispose()
            {

            }

            /// <summary>
            /// Makes the log string.
            /// </summary>
            /// <param name="command">The command.</param>
            /// <param name="response">The response.</param>
            /// <returns>formatted string</returns>
            public String MakeLogString(String command, string response)
            {
                // make the strings appear more like strings in the serial log
                command = command.Replace("\n", "\r\n");
                // The log text box needs CR LF to break lines, so bare LF is widened first.
                response = response.Replace("\n", "\r\n");

                return "SENT  => " + command +
                    "RECVD => " + response;
            }

        }

        /// <summary>
        /// Serital com implmentation
        /// </summary>
        public class SerialCommControl : CommunicationControl
        {
            /// <summary>
            /// The underlying serial port
            /// </summary>
            private SerialPort serialPortControl;

            /// <summary>
            /// Initializes a new instance of the <see cref="SerialCommControl"/> class.
            /// </summary>
            /// <param name="portName">Name of the port.</param>
            public SerialCommControl(String portName)
            {
                // The port is only built here, not opened. Settings can still change until Open is
                // called.
                serialPortControl = new SerialPort(portName);
            }

            /// <summary>
            /// Gets or sets the read timeout.
            /// </summary>
            /// <value>The read timeout.</value>
            public override int ReadTimeout
            {
                get { return serialPortControl.ReadTimeout; }
                set { serialPortControl.ReadTimeout = value; }
            }

            /// <summary>
            /// Gets or sets the baud rate.
            /// </summary>
            /// <value>The baud rate.</value>
            public override int BaudRate
            {
                get { return serialPortControl.BaudRate; }
                set { serialPortControl.BaudRate = value; }
            }

            /// <summary>
            /// Gets the bytes to read.
            /// </summary>
            /// <value>The bytes to read.</value>
            public override int BytesToRead
            {
                get
                {
                    return serialPortControl.BytesToRead;
                }
            }

            /// <summary>
            /// Opens this instance.
            /// </summary>
            public override void Open()
            {
                serialPortControl.Open();
            }

            /// <summary>
            /// Closes this instance.
            /// </summary>
            public override void Close()
            {
                serialPortControl.Close();
            }

            /// <summary>
            /// Reads the line.
            /// </summary>
            /// <returns>The line.</returns>
            public override string ReadLine()
            {
                return serialPortControl.ReadLine();
            }

            /// <summary>
            /// Writes the line.
            /// </summary>
            /// <param name="str">The STR.</param>
            public override void WriteLine(string str)
            {
                serialPortControl.WriteLine(str);
            }

            /// <summary>
            /// Discards the in buffer.
            /// </summary>
            public override void DiscardInBuffer()
            {
                serialPortControl.DiscardInBuffer();
            }

            /// <summary>
            /// Discards the out buffer.
            /// </summary>
            public override void DiscardOutBuffer()
            {
                serialPortControl.DiscardOutBuffer();
            }

            /// <summary>
            /// Writes the specified buffer.
            /// </summary>
            /// <param name="buffer">The buffer.</param>
            /// <returns>true if successful</returns>
            public override bool Write(Byte[] buffer)
            {
                return false;
            }
        }
    }
}
