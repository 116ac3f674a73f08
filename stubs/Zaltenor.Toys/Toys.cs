// Stand-in for the maker's Zaltenor.Toys toolkit, which can't be had. It holds only the members
// that Zaltenor.Mail calls, each doing its work with the framework's own classes.

using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Zaltenor.Toys
{
    /// <summary>
    /// The toolkit's own captions.
    /// </summary>
    public static class Localizer
    {
        /// <summary>The word after a byte count.</summary>
        public static string Bytes = "bytes";
    }

    /// <summary>
    /// Tells every listener that the language has changed, so it can read its captions again.
    /// </summary>
    public static class LocalizerContext
    {
        public static event EventHandler EventUpdate;

        /// <summary>
        /// Called by the program after it has replaced the captions.
        /// </summary>
        public static void Update()
        {
            EventUpdate?.Invoke(null, EventArgs.Empty);
        }
    }

    public static class TempFolder
    {
        /// <summary>
        /// Creates a new, empty folder under the system temp folder and returns its path.
        /// </summary>
        public static string CreateFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "Zaltenor." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class Folders
    {
        /// <summary>
        /// The path itself when nothing stands there, else "name (N).ext" with the first free N.
        /// </summary>
        public static string GetUniquePathWithIndex(string path)
        {
            string folder = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string ext = Path.GetExtension(path);
            string result = path;
            for (int index = 1; File.Exists(result) || Directory.Exists(result); index++)
                result = Path.Combine(folder, name + " (" + index + ")" + ext);
            return result;
        }
    }

    /// <summary>An error to be shown to the user, with its cause.</summary>
    public class ErrorException : Exception
    {
        public ErrorException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>A warning to be shown to the user; the action was not carried out.</summary>
    public class WarningException : Exception
    {
        public WarningException(string message)
            : base(message)
        {
        }
    }

    public static class NotifyBox
    {
        /// <summary>
        /// Asks the user with a message box and returns the button chosen.
        /// </summary>
        public static DialogResult ShowQuestion(string caption, string text, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, caption, buttons, MessageBoxIcon.Question);
        }
    }

    /// <summary>A value held by reference.</summary>
    public class Ref<T>
    {
        public T Value { get; set; }
    }

    public static class FieldReplacer
    {
        /// <summary>
        /// Replaces each "{key}" of the template, a word in braces, with the value of that key, or
        /// with nothing when no value was given for it, so that a row left out leaves no trace.
        /// Values put in are not searched again.
        /// </summary>
        public static string Process(string template, NameValueCollection values)
        {
            return Regex.Replace(template, @"\{(\w+)\}", match => values[match.Groups[1].Value] ?? string.Empty);
        }
    }

    public static class ExtractIcons
    {
        /// <summary>
        /// Writes the icon of the extension as a PNG file. These machines have no shell icon
        /// association, so the default icon given is the one written.
        /// </summary>
        public static void Save(string extension, string outputPath, Bitmap defaultIcon)
        {
            defaultIcon.Save(outputPath, ImageFormat.Png);
        }
    }

    public static class Context
    {
        /// <summary>True only while a designer hosts the component.</summary>
        public static bool DesignMode
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }
    }
}
