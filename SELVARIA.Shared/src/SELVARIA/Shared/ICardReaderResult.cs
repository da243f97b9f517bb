namespace SELVARIA.Shared
{
    /// <summary>
    /// Provides access to different formats of data coming from a card reader.
    /// </summary>
    public interface ICardReaderResult
    {
        /// <summary>
        /// Gets the raw result.
        /// </summary>
        string RawResult { get; }

        /// <summary>
        /// Turns the raw reader text into a Card.
        /// </summary>
        Card Parse();
    }

}
