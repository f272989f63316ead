namespace Syvetix.EFP
{
    #region References

    using System;
    using System.Globalization;
    #endregion

    /// <summary>
    /// Base of the creators that build an electronic file from XML commands.
    /// </summary>
    public abstract class EFileCreator : XmlExecutor
    {
        public abstract string CreatorType { get; }

        public abstract byte[] CreateEFile(byte[] spec, IDataProvider dataProvider, out byte[] friendlyFile, bool validateOnly = false);

        /// <summary>
        /// Formats a value for a file: a date as MM/dd/yyyy, anything else as invariant text.
        /// </summary>
        protected string FormatTypedValue(object value)
        {
            // Dates get a fixed month-first layout whatever the current culture is.
            if (value is DateTime date)
            {
                return date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            }

            // A null value, such as an unknown provider name, becomes empty text.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
