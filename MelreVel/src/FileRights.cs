/*
 * Declares one enumeration with three named values and no logic.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace MelreVel
{
   /// <summary>
   /// ReadAndExecute is 0, so it is the default value.
   /// </summary>
   public enum FileRights { ReadAndExecute, ChangePermission, FullControl };
}
