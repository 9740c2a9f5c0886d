using BaseFileSystem;

namespace Syncher
{
    /// <summary>
    /// How a synchronisation settles a difference: both ways by date, or one side is the master.
    /// The stored setting is the int value of this enum.
    /// </summary>
    public enum SynchTypes
    {
        RealsSynch, LocalMaster, RemoteMaster
    }

    public static class SynchCell
    {
        /// <summary>
        /// The stored setting back to the enum; an unknown value gives RealsSynch.
        /// </summary>
        public static SynchTypes IntToSynchtype(int i)
        {
            if (System.Enum.IsDefined(typeof(SynchTypes), i))
                return (SynchTypes)i;
            return SynchTypes.RealsSynch;
        }
    }

    /// <summary>
    /// An item of one side of a synchronisation with its path on the other side (destPath) and,
    /// for a pair that differs, the other side's item (obfi). DummyOp marks a folder that is only
    /// there to hold queued items.
    /// </summary>
    public class BFIContainer
    {
        public IBaseFolderItem bfi;
        public string destPath;
        public IBaseFolderItem obfi;

        public bool DummyOp { get; set; }

        public BFIContainer(IBaseFolderItem bfi, string destPath)
            : this(bfi, destPath, null)
        {
        }

        public BFIContainer(IBaseFolderItem bfi, string destPath, IBaseFolderItem obfi)
        {
            this.bfi = bfi;
            this.destPath = destPath;
            this.obfi = obfi;
        }
    }
}
