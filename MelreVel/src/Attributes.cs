using System.Diagnostics;
using System.Linq;

namespace MelreVel
{
    public static class Attributes
    {
        /// <summary>True when this assembly was built for debugging (its Debuggable attribute tracks the JIT).</summary>
        public static bool IsDebugMode =>
            typeof(Attributes).Assembly.GetCustomAttributes(typeof(DebuggableAttribute), false).Cast<DebuggableAttribute>().Any(a => a.IsJITTrackingEnabled);
    }
}
