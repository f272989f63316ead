namespace Syvetix.EFP
{
    /// <summary>
    /// Supplies the typed values that the XML commands refer to by name; handed in by the caller.
    /// </summary>
    public interface IDataProvider
    {
        /// <summary>
        /// The name is an attribute's text, and the result feeds object parameters of commands.
        /// </summary>
        object GetValue(string name);
    }
}
