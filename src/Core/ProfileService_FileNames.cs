/*
 * The file-name rule of profile names: a profile is saved as <name>.dat, so its name may hold no
 * character that a file name may not hold.
 */
using System.IO;

namespace _Project._Scripts.Core
{
    public partial class ProfileService
    {
        private static bool IsValidFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
    }
}
