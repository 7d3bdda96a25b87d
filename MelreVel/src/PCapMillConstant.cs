/*
 * Holds one folder name, led by a backslash for appending to paths.
 */
namespace MelreVel
{
    public static class PCapMillConstant
    {
        public const string extensionFolderPath = @"\PCapMill";
    }
}
