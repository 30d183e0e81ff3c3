namespace SelneTro.LogFactory
{
    /// <summary>The code uses several spellings of the same level; each maps to one log4net level.</summary>
    public enum LogType
    {
        DBG,
        DEBUG,
        INF,
        INFO,
        Info,
        Step,
        UserAction,
        WRN,
        WARN,
        ERROR,
        Error
    }
}
