/*
 * Tests that drive the DemoApp form through reflection. They call its private click handlers with
 * the form as sender and read its private status box, log box and device list, so each test takes
 * the path a button press takes. Sensors sets SERIAL_PORTS_FILE and starts one sensor process per
 * option string, and the device search finds those ports. That environment variable, the thread
 * culture and the static DemoApp.FSensor are shared by the whole process, which is why the
 * attribute turns off parallel test runs. Modal dialogs are answered by WhenShown, which must be
 * armed before the click that opens the dialog.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SensorDriverDemo.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// The Demo App's jobs, run through its own handlers as its buttons run them, and the
    /// driver's rules behind them
    /// </summary>
    public class DemoAppTests
    {
        /// <summary>
        /// Expected values below come from these options: serial 1001 appears in the list as "PS18
        /// , 1001", and the power -12.5 comes back from RequestBuffer as "-12.50".
        /// </summary>
        private const string Sensor1 = "--pid PID_FFCB --serial 1001 --power -12.5";
        /// <summary>
        /// The power 3.25 is what PWR returns in the log of the test that opens index 1.
        /// </summary>
        private const string Sensor2 = "--pid PID_FF80 --serial 1002 --power 3.25";

        /// <summary>
        /// Reads a private field of a form.
        /// </summary>
        static T Field<T>(object form, string name)
        {
            // If the field is renamed, GetField returns null and the test fails with a
            // NullReferenceException instead of a clear assertion.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Runs a handler of the Demo App as its button does.
        /// </summary>
        static void Click(DemoApp app, string handler)
        {
            // Exceptions thrown inside the handler reach the test wrapped in a
            // TargetInvocationException.
            typeof(DemoApp).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(app, new object[] { app, EventArgs.Empty });
        }

        static string Status(DemoApp app)
        {
            return Field<TextBox>(app, "StatusTextBox").Text;
        }

        /// <summary>
        /// readTextBox holds the "SENT  =&gt; " and "RECVD =&gt; " lines that the tests compare
        /// exactly, including each trailing "\r\n".
        /// </summary>
        static string Log(DemoApp app)
        {
            return Field<TextBox>(app, "readTextBox").Text;
        }

        /// <summary>
        /// Finds the devices, selects the one at the given index and opens it.
        /// </summary>
        static DemoApp Open(int index)
        {
            DemoApp app = new DemoApp();
            Click(app, "FindDevices_Click");
            // The index follows the list order, which matches the order of the options given to
            // Sensors: 0 is serial 1001 and 1 is 1002.
            Field<ListBox>(app, "DeviceListBox").SelectedIndex = index;
            Click(app, "OpenDeviceButton_Click");
            // The Open check runs here, so a failed open stops the test before any command is
            // sent.
            Assert.Equal("Open", Status(app));
            return app;
        }

        /// <summary>
        /// Acts on a modal form once it is open: a timer started before the click that opens it.
        /// </summary>
        static void WhenShown<T>(Action<T> act) where T : Form
        {
            // A Windows Forms timer ticks through the message loop, and ShowDialog runs its own
            // loop, so ticks still fire while the opening click is blocked.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (form != null)
                {
                    // Stopping before act means one armed call handles exactly one form; if no
                    // form of type T ever opens, the timer keeps polling.
                    timer.Stop();
                    act(form);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Enters the text in the frequency prompt and submits it.
        /// </summary>
        static void EnterFrequency(string text)
        {
            WhenShown<DemoApp.FrequencyPrompt>(prompt =>
            {
                Field<TextBox>(prompt, "tbFreq").Text = text;
                // The prompt's own submit logic decides the DialogResult, which closes the dialog
                // and lets the blocked click return.
                Field<Button>(prompt, "btnSubmit").PerformClick();
            });
        }

        [Fact]
        public void StartShowsHelpTextAndPromptIcon()
        {
            using (DemoApp app = new DemoApp())
            using (DemoApp.FrequencyPrompt prompt = new DemoApp.FrequencyPrompt())
            {
                Assert.Contains("Find Devices", Field<RichTextBox>(app, "richTextBox1").Text);
                // Only the icon's width is checked, 16 pixels.
                Assert.Equal(16, prompt.Icon.Width);
            }
        }

        [Fact]
        public void FindDevicesListsOnlyTheSupportedSensors()
        {
            using (Sensors sensors = new Sensors(Sensor1, Sensor2, "--pid PID_FFCB --serial 3001"))
            {
                // The third port answers like a sensor, but is registered under another vendor's VID.
                File.WriteAllText(sensors.PortsFile, File.ReadAllText(sensors.PortsFile).Replace("VID_0B5B&PID_FFCB\\3001", "VID_1A86&PID_FFCB\\3001"));
                // The ports file is edited before the search reads it, so the third sensor's
                // changed registration is what gets filtered out.
                DemoApp app = new DemoApp();
                Click(app, "FindDevices_Click");

                Assert.Equal(new[] { "PS18 , 1001", "PS18 , 1002" }, Field<ListBox>(app, "DeviceListBox").Items.Cast<string>());
                // Two sensors are counted because the third is excluded.
                Assert.Equal("2 Sensor found", Status(app));
            }
        }

        [Fact]
        public void OpenDeviceThenCommandsLogTheSensorsAnswers()
        {
            using (Sensors sensors = new Sensors(Sensor1, Sensor2))
            {
                // Index 1 is serial 1002, so IDN carries 1002 and PWR returns 3.25; FREQ? answers
                // 1 because no frequency has been set.
                DemoApp app = Open(1);
                Click(app, "GetIDN_Click");
                Click(app, "btnReadPower_Click");
                Click(app, "GetFrequency_Click");

                Assert.Equal("SENT  => IDN\r\nRECVD => Stand-in,PS18,1002,M1002,1.0\r\n" +
                    "SENT  => PWR\r\nRECVD => 3.25\r\n" +
                    "SENT  => FREQ?\r\nRECVD => 1\r\n", Log(app));

                // A sensor whose port is gone by the time it is opened is not shown as open.
                File.Delete(sensors.Port(0));
                Field<ListBox>(app, "DeviceListBox").SelectedIndex = 0;
                Click(app, "OpenDeviceButton_Click");
                Assert.Equal("Error", Status(app));
                Click(app, "GetIDN_Click");
                // After the failed open, the sensor opened before it is no longer used for
                // commands.
                Assert.Equal("Sensor not opened", Status(app));
            }
        }

        [Fact]
        public void SetFrequencySendsTheEnteredFrequency()
        {
            // The invariant culture makes the entered "2.5" read with a dot as the decimal
            // separator.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            using (new Sensors(Sensor1))
            {
                DemoApp app = Open(0);
                // Armed before btnSetFreq_Click, because that click opens the prompt and blocks
                // until it closes.
                EnterFrequency("2.5");
                Click(app, "btnSetFreq_Click");
                Click(app, "GetFrequency_Click");

                Assert.Equal("SENT  => FREQ 2.5\r\nRECVD => OK\r\nSENT  => FREQ?\r\nRECVD => 2.5\r\n", Log(app));
            }
        }

        [Fact]
        public void CloseDeviceClosesTheSensor()
        {
            using (new Sensors(Sensor1))
            {
                DemoApp app = Open(0);
                Click(app, "CloseDeviceButton_Click");
                Assert.Equal("closed", Status(app));
                // FSensor is static, so a closed sensor must leave it null for the next test in
                // the same process.
                Assert.Null(DemoApp.FSensor.commControl);
            }
        }

        [Fact]
        public void ClearLogEmptiesTheLog()
        {
            DemoApp app = new DemoApp();
            // The log is filled directly; clearing it needs no sensor.
            Field<TextBox>(app, "readTextBox").Text = "SENT  => PWR\r\n";
            Click(app, "clearButton_Click");
            Assert.Equal(string.Empty, Log(app));
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            DemoApp app = new DemoApp();
            string shown = null;
            WhenShown<About>(about =>
            {
                shown = string.Join("\n", about.Controls.OfType<Label>().Select(label => label.Text));
                about.AcceptButton.PerformClick();
            });
            Click(app, "aboutToolStripMenuItem_Click");

            // About_Load copies Owner.Text into a label, so this passes only if the handler shows
            // the About box with the app as its owner.
            Assert.Contains(app.Text, shown);
            Assert.Contains(DemoApp.SoftwareVersion, shown);
        }

        [Fact]
        public void CommandsBeforeOpenSaySensorNotOpened()
        {
            DemoApp app = new DemoApp();
            Click(app, "FindDevices_Click");
            // No Sensors object is active here, so SERIAL_PORTS_FILE is unset, File.Exists(null)
            // is false and GetInstances returns nothing.
            Assert.Equal("0 Sensor found", Status(app));
            Click(app, "OpenDeviceButton_Click");
            Assert.Equal("No sensor to open", Status(app));

            foreach (string handler in new[] { "GetIDN_Click", "btnReadPower_Click", "btnSetFreq_Click", "GetFrequency_Click" })
            {
                // The status is cleared on each pass, so each assertion sees only the message from
                // that handler.
                Field<TextBox>(app, "StatusTextBox").Text = string.Empty;
                Click(app, handler);
                Assert.Equal("Sensor not opened", Status(app));
            }
            Assert.Equal(string.Empty, Log(app));
        }

        [Fact]
        public void SetFrequencySendsNothingForAnEmptyOrInvalidEntry()
        {
            using (new Sensors(Sensor1))
            {
                DemoApp app = Open(0);
                DialogResult result = DialogResult.None;
                // The first prompt is submitted empty, and the DialogResult it gets is captured
                // for the check below.
                WhenShown<DemoApp.FrequencyPrompt>(prompt =>
                {
                    Field<Button>(prompt, "btnSubmit").PerformClick();
                    result = prompt.DialogResult;
                });
                Click(app, "btnSetFreq_Click");
                // Armed only after the first prompt has closed, so it answers the second prompt
                // with "abc".
                EnterFrequency("abc");
                Click(app, "btnSetFreq_Click");
                Click(app, "GetFrequency_Click");

                Assert.Equal(DialogResult.Abort, result);
                Assert.Equal("No frequency entered. FREQ command not sent.\r\n" +
                    "Invalid frequency entered. FREQ command not sent.\r\n" +
                    "SENT  => FREQ?\r\nRECVD => 1\r\n", Log(app));
            }
        }

        [Fact]
        public void SetFrequencySendsADotUnderADecimalCommaCulture()
        {
            using (Sensors sensors = new Sensors(Sensor1))
            {
                DemoApp.PowerSensor18 sensor = new DemoApp.PowerSensor18(sensors.Port(0));
                sensor.SerialConnectionOpen(1);
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                // de-DE formats 2.5 as "2,5", so this checks that SetFrequency still sends a dot,
                // which the sensor echoes back to FREQ?.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    Assert.Equal("OK", sensor.SetFrequency(2.5));
                }
                finally
                {
                    // Restored so later code on this thread does not format numbers with a comma.
                    Thread.CurrentThread.CurrentCulture = culture;
                }
                sensor.SendCommand("FREQ?");
                Assert.Equal("2.5", sensor.ReceiveReply());
                sensor.SerialConnectionClose();
            }
        }

        [Fact]
        public void RequestBufferReadsTheLevelAndStatusAndStopIsAnswered()
        {
            // Only the second sensor reports status 3; the first keeps status 0.
            using (Sensors sensors = new Sensors(Sensor1, Sensor2 + " --status 3"))
            {
                DemoApp.PowerSensor18 sensor = new DemoApp.PowerSensor18(sensors.Port(0));
                sensor.SerialConnectionOpen(1);
                Assert.Equal("-12.50", sensor.RequestBuffer());
                Assert.Equal(0, sensor.status);
                Assert.Equal("OK", sensor.SendStop());
                sensor.SerialConnectionClose();

                // A non-zero status marks the data with a leading 'e', which is stripped.
                sensor = new DemoApp.PowerSensor18(sensors.Port(1));
                sensor.SerialConnectionOpen(1);
                Assert.Equal("3.25", sensor.RequestBuffer());
                // The status comes from the --status option given to the second sensor.
                Assert.Equal(3, sensor.status);
                sensor.SerialConnectionClose();
            }
        }
    }
}
