/*
 * Tags that classify log lines, plus a single log-state value.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;


namespace Tally {
    public enum LogTag { INFO, ERROR, WARNING, CRASH, Debug, KillVPN };

    public enum eLogState { eLogOnly };
}
