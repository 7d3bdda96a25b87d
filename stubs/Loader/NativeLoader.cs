// Stand-in for the obfuscator's loader that DnsLeakProtector's Protector calls for its hidden
// configuration strings. It decodes nothing: every string stays hidden and comes back as null,
// as LookupString's do.
namespace Loader.Native
{
    public static class NativeLoader
    {
        public static string DecryptConfigString(int index)
        {
            return null;
        }
    }
}
