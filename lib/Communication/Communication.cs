using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelneTro.Communication
{
    /// <summary>The engine endpoints; Unknown, MainServerPort and GetPlayerMainPreview (the main player of the simple timeline) are served by the CutMain engine.</summary>
    public enum EPort
    {
        Unknown = 0,
        CutMain = 1,
        Preview = 2,
        CutOfRender = 3,
        ProfessionalBatchProcessor = 4,
        MainServerPort = 5,
        ResourcePort = 6,
        GetPlayerMainPreview = 7
    }

    /// <summary>Command names sent to the engine (the name is what goes on the wire).</summary>
    public enum MovieCommand
    {
        GetOpenGLInfo,
        GetHardwareInfo,
        CM_EFFECTS_GET_BACKGROUND_BY_FRAME,
        CM_EXPORT_START,
        CM_EXPORT_GET_PROGRESS,
        CM_EXPORT_CANCEL,
        CM_CONSUMER_START,
        CM_CONSUMER_STOP,
        CM_FFMPEG_FRAME_TO_IMAGE,
        Quit
    }

    public class CommandItem
    {
        public string Command { get; set; }
        public object Content { get; set; }
        public bool NeedResult { get; set; }
    }

    /// <summary>A batch of engine commands; sent as one JSON line, answered by one line.</summary>
    public class CommandModel
    {
        public List<CommandItem> Commands { get; set; } = new List<CommandItem>();

        public void Combine(CommandModel other)
        {
            if (other != null)
                Commands.AddRange(other.Commands);
        }

        public string ToLine() => JsonConvert.SerializeObject(Commands, Formatting.None);
    }

    public static class CommandResultExtensions
    {
        /// <summary>An engine answer read as a flag: "true" or a non-zero number.</summary>
        public static bool ToBoolean(this string result)
        {
            if (bool.TryParse(result?.Trim(), out bool flag))
                return flag;
            return long.TryParse(result?.Trim(), out long number) && number != 0;
        }
    }
}
