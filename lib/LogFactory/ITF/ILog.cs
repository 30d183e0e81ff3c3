/*
 * Logging contract: a level, a message and an optional exception.
 */
using System;

namespace SelneTro.LogFactory.ITF
{
    public interface ILog
    {
        void Log(LogType type, string message, Exception exception = null);
    }
}
