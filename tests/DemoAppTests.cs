namespace SensorDriverDemo.Tests
{
    using System.Reflection;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// The Demo App's jobs, run through its own handlers as its buttons run them
    /// </summary>
    public class DemoAppTests
    {
        /// <summary>
        /// Reads a designer field of the form.
        /// </summary>
        static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void StartShowsHelpTextAndPromptIcon()
        {
            using (DemoApp app = new DemoApp())
            using (DemoApp.FrequencyPrompt prompt = new DemoApp.FrequencyPrompt())
            {
                Assert.Contains("Find Devices", Field<RichTextBox>(app, "richTextBox1").Text);
                Assert.Equal(16, prompt.Icon.Width);
            }
        }
    }
}
