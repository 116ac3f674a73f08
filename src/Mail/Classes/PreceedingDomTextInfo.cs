
namespace Zaltenor.Mail.Classes
{
    /// <summary>
    /// State carried from one DOM text node to the next while text is written.
    /// </summary>
    internal class PreceedingDomTextInfo
    {
        /// <summary>
        /// The field is readonly but its Value is mutable. Every holder of the same wrapper sees a
        /// flag that any of them sets.
        /// </summary>
        public readonly BoolWrapper IsFirstTextOfDocWritten;
        public PreceedingDomTextInfo(
            BoolWrapper isFirstTextOfDocWritten)
        {
            IsFirstTextOfDocWritten = isFirstTextOfDocWritten;
        }

        /// <summary>
        /// Whitespace is written the first time the current dom text element is encountered, but
        /// predecessor dom text elements need to know if it was written, so the last dom text element
        /// has to be revisited later
        /// </summary>
        public bool WritePrecedingWhiteSpace { get; set; }

        public bool LastCharWasSpace { get; set; }

        /// <summary>If dom text is then nest in list element, <see cref="MarkupWriter"/> class uses it
        /// to write item bullet in the list</summary>
        public int ListIndex { get; set; }
    }

    /// <summary>
    /// A bool held by reference so several objects can share it.
    /// </summary>
    internal class BoolWrapper
    {
        public BoolWrapper() { }
        public bool Value { get; set; }
        public static implicit operator bool(BoolWrapper boolWrapper)
        {
            // Converting a null wrapper to bool throws NullReferenceException.
            return boolWrapper.Value;
        }
        public static implicit operator BoolWrapper(bool boolWrapper)
        {
            // Each conversion from bool creates a new, unshared wrapper.
            return new BoolWrapper { Value = boolWrapper };
        }
    }
}
