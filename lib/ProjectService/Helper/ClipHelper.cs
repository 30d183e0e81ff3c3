using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.ProjectService.Helper
{
    /// <summary>Speed and reverse read from a clip's Resource string ("[-]speed:file" for a timewarp clip, the plain file otherwise), lengths after a speed change, and the engine commands of clip edits.</summary>
    public static class ClipHelper
    {
        private static readonly Regex SpeedPrefix = new Regex(@"^([+-]?)(\d+(?:\.\d+)?):");

        public static double GetSpeed(this string resource)
        {
            Match m = SpeedPrefix.Match(resource ?? "");
            return m.Success ? double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 1;
        }

        public static bool GetIsReverse(this string resource) => SpeedPrefix.Match(resource ?? "").Groups[1].Value == "-";

        /// <summary>The source file without the speed prefix.</summary>
        public static string GetFile(this string resource) => SpeedPrefix.Replace(resource ?? "", "");

        public static string BuildResource(string file, double speed, bool reverse) =>
            speed == 1 && !reverse ? file : (reverse ? "-" : "") + speed.ToString(CultureInfo.InvariantCulture) + ":" + file;

        /// <summary>The speed actually played once the length is rounded to whole frames.</summary>
        public static double CalculationActualSpeed(double fpsLength, double speed)
        {
            if (speed <= 0 || fpsLength <= 0)
                return 1;
            return fpsLength / Math.Max(1, Math.Round(fpsLength / speed, MidpointRounding.AwayFromZero));
        }

        /// <summary>The material's frame length played at the speed (0 = the clip's own speed); 300 frames at 1.5 give 200.</summary>
        public static int GetSpeedPropertyLength(AddClipContent clip, double speed, bool isAudio = false)
        {
            if (speed <= 0)
                speed = clip.Resource.GetSpeed();
            return (int)Math.Max(1, Math.Round(clip.RawModel.FpsLength / speed, MidpointRounding.AwayFromZero));
        }

        public static CommandModel Command(string name, object content)
        {
            var model = new CommandModel();
            model.Commands.Add(new CommandItem { Command = name, Content = content });
            return model;
        }

        /// <summary>What the engine is told of a clip.</summary>
        public static object Describe(AddClipContent c) => new { c.ID, c.TrackID, c.Index, c.BeginTime, c.EndTime, c.In, c.Out, c.Resource, c.MltService, c.PlaceholderMedia };

        /// <summary>Volume ("volume": Gain) and fades ("volumefadein"/"volumefadeout": Frames) kept in a clip's filters.</summary>
        public static void GetAudio(List<AddFilterContent> filters, out double gain, out int fadeIn, out int fadeOut)
        {
            gain = double.Parse(Value(filters, "volume", "Gain") ?? "1", CultureInfo.InvariantCulture);
            fadeIn = int.Parse(Value(filters, "volumefadein", "Frames") ?? "0");
            fadeOut = int.Parse(Value(filters, "volumefadeout", "Frames") ?? "0");
        }

        public static void SetAudio(List<AddFilterContent> filters, double gain, int fadeIn, int fadeOut)
        {
            Set(filters, "volume", "Gain", gain == 1 ? null : gain.ToString(CultureInfo.InvariantCulture));
            Set(filters, "volumefadein", "Frames", fadeIn > 0 ? fadeIn.ToString() : null);
            Set(filters, "volumefadeout", "Frames", fadeOut > 0 ? fadeOut.ToString() : null);
        }

        private static string Value(List<AddFilterContent> filters, string title, string key)
        {
            AddFilterContent f = filters?.Find(t => t.Title == title);
            return f != null && f.Property != null && f.Property.TryGetValue(key, out string v) ? v : null;
        }

        private static void Set(List<AddFilterContent> filters, string title, string key, string value)
        {
            filters.RemoveAll(t => t.Title == title);
            if (value != null)
                filters.Add(new AddFilterContent { Title = title, FilterType = "Audio", RawModel = new MaterialModel { _Type = MaterialType.PCM }, Property = new Dictionary<string, string> { [key] = value } });
        }
    }
}
