namespace RC4Space
{
    /// <summary>
    /// Handed to Util.Ut.ReadManager by the readers of the split-download folders. The
    /// "splits.txt" state file is plain text, so it has nothing to decode there; no caller uses more
    /// than its constructor.
    /// </summary>
    public class ReadersDigest
    {
    }
}
