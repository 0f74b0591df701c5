/*
 * Wraps a BepInEx log source so every message is prefixed with the calling source file's name and
 * line, which the compiler fills in through caller-info attributes. Init must run before any
 * logging call, because every method dereferences the stored source.
 */
using System.IO;
using System.Runtime.CompilerServices;
using BepInEx.Logging;
using UnityEngine;

namespace RailgunnerTweaks
{
    internal static class Log
    {
        private static ManualLogSource _logSource;

        internal static void Init(ManualLogSource logSource)
        {
            _logSource = logSource;
        }

        /// <summary>
        /// Only the file name is kept from the caller's full path, so a message reads like
        /// "[Feature.cs:42] text".
        /// </summary>
        private static string Format(object data, string file, int line)
        {
            string filename = Path.GetFileName(file);
            return $"[{filename}:{line}] {data}";
        }

        internal static void Debug(object data,
            [CallerFilePath] string file = "",
            [CallerLineNumber] int line = 0) => _logSource.LogDebug(Format(data, file, line));

        internal static void Error(object data,
            [CallerFilePath] string file = "",
            [CallerLineNumber] int line = 0) => _logSource.LogError(Format(data, file, line));

        internal static void Fatal(object data,
            [CallerFilePath] string file = "",
            [CallerLineNumber] int line = 0) => _logSource.LogFatal(Format(data, file, line));

        internal static void Info(object data,
            [CallerFilePath] string file = "",
            [CallerLineNumber] int line = 0) => _logSource.LogInfo(Format(data, file, line));

        internal static void Message(object data,
            [CallerFilePath] string file = "",
            [CallerLineNumber] int line = 0) => _logSource.LogMessage(Format(data, file, line));

        internal static void Warning(object data,
            [CallerFilePath] string file = "",
            [CallerLineNumber] int line = 0) => _logSource.LogWarning(Format(data, file, line));
    }
}
