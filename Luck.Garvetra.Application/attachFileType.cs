using Luck.Garvetra.Core;

namespace Luck.Garvetra.Application
{
    /// <summary>The object-storage folder of an uploaded member avatar (EnumObjectFolder.MemPhoto).</summary>
    public enum attachFileType
    {
        upload = (int)EnumObjectFolder.MemPhoto
    }
}
