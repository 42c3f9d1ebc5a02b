/*
 * Routes SDK messages to a platform-specific ILogger created once in the static constructor and
 * filters them by a shared threshold. Each level method checks the threshold before formatting, so
 * suppressed messages never reach string.Format, and every threshold change is pushed to the
 * logger and to _thresholdChanged.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace RalneVan
{
    /// <summary>
    ///     Логгер SDK.
    /// </summary>
    public static class Log
    {
        private static readonly ILogger _logger;
        /// <summary>
        /// Local copy of the logger's threshold, read by every level check without calling into the
        /// logger.
        /// </summary>
        private static LogLevel _threshold;

        /// <summary>
        /// Вызывается, когда меняется порог логгера
        /// </summary>
        private static Action<LogLevel> _thresholdChanged;

        static Log()
        {
            _logger = ResolveLogger();
            _threshold = _logger.GetThreshold();
        }

        /// <summary>
        ///     Минимальный уровень логгера
        /// </summary>
        public static LogLevel Threshold
        {
            get { return _threshold; }
            set
            {
                _threshold = value;
                // The logger is updated before subscribers run, so a handler sees the new level
                // already applied.
                _logger.SetThreshold(_threshold);
                if (_thresholdChanged != null) { _thresholdChanged(value); }
            }
        }

        [StringFormatMethod("message")]
        public static void V(string message, [NotNull] params object[] args)
        {
            if (_threshold <= LogLevel.Verbose) { _logger.Verbose(args.Length > 0 ? string.Format(message, args) : message); }
        }

        [StringFormatMethod("message")]
        public static void D(string message, [NotNull] params object[] args)
        {
            if (_threshold <= LogLevel.Debug) { _logger.Debug(args.Length > 0 ? string.Format(message, args) : message); }
        }

        [StringFormatMethod("message")]
        public static void I(string message, [NotNull] params object[] args)
        {
            if (_threshold <= LogLevel.Info) { _logger.Info(args.Length > 0 ? string.Format(message, args) : message); }
        }

        [StringFormatMethod("message")]
        public static void W(string message, [NotNull] params object[] args)
        {
            if (_threshold <= LogLevel.Warn) { _logger.Warning(args.Length > 0 ? string.Format(message, args) : message); }
        }

        [StringFormatMethod("message")]
        public static void E(string message, [NotNull] params object[] args)
        {
            if (_threshold <= LogLevel.Error) { _logger.Error(args.Length > 0 ? string.Format(message, args) : message); }
        }

        [StringFormatMethod("message")]
        public static void E(string message, [NotNull] Exception ex, [NotNull] params object[] args)
        {
            if (_threshold <= LogLevel.Error)
            {
                // The exception text follows the message on a new line.
                _logger.Error((args.Length > 0 ? string.Format(message, args) : message) + Environment.NewLine + ex);
            }
        }

        [NotNull]
        private static ILogger ResolveLogger()
        {
            ILogger instance = null;

            Type loggerType = Impl.Platform.ResolveClassForPlatform<ILogger>(Application.platform);

            // Writes through UnityEngine.Debug directly because Log itself is still being
            // initialized here.
            UnityEngine.Debug.Log("Logger type: " + (loggerType != null ? loggerType.FullName : "null"));

            if (loggerType == null)
            {
                UnityEngine.Debug.LogError("Can't resolve logger type");
                return null;
            }
            // Activator needs a parameterless constructor; the as cast yields null when the type
            // does not implement ILogger.
            instance = Activator.CreateInstance(loggerType) as ILogger;

            if (instance == null)
            {
                UnityEngine.Debug.LogError("Can't create instance of logger");
                return null;
            }
            return instance;
        }
    }
}
