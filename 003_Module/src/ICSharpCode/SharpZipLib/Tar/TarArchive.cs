namespace ICSharpCode.SharpZipLib.Tar
{
    /// <summary>
    /// Delegate invoked to transmit messages while processing a Tar archive.
    /// </summary>
    /// <param name = "archive">The archive where this message originated.</param>
    /// <param name = "entry">The entry this message refers to, or null
    /// if no entry is specifically relevant.</param>
    /// <param name = "message">The message text.</param>
    public delegate void ProgressMessageHandler(TarArchive archive, TarEntry entry, string message);
}
