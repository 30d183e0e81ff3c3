using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.Model.Export
{
    /// <summary>An export format (MP4, MP3, ...): its presets for the project's aspect ratio and its encoders.</summary>
    public class ExportConfigPlatformType
    {
        public string Name { get; set; }
        public string Extension { get; set; }
        public bool IsVideo { get; set; }
        public List<TypeItem> Items { get; set; } = new List<TypeItem>();
        public List<ExportConfigDecoderItem> VideoDecoders { get; set; } = new List<ExportConfigDecoderItem>();
        public List<ExportConfigAudioDecoder> AudioDecoders { get; set; } = new List<ExportConfigAudioDecoder>();
    }

    /// <summary>An export preset: resolution and bitrates (kbps); a FrameRate of 0 means the default one.</summary>
    public class TypeItem
    {
        public string Name { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int VideoBitrate { get; set; }
        public int AudioBitrate { get; set; }
        public double FrameRate { get; set; }
    }

    public class ExportConfigAudioDecoder
    {
        public string Name { get; set; }
        public string Codec { get; set; }
        public int SampleRate { get; set; }
        public int Channels { get; set; }
        public int Bitrate { get; set; }
    }

    public class ExportConfigDecoderItem
    {
        public string Name { get; set; }
        public string Codec { get; set; }
    }

    /// <summary>What the engine is sent to start an export (CM_EXPORT_START); Length in frames, 0 for the whole timeline.</summary>
    public class ExportContent
    {
        public string SavePath { get; set; }
        public string Format { get; set; }
        public bool IsVideo { get; set; }
        public bool IsTemplate { get; set; }
        public string Ratio { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public double FrameRate { get; set; }
        public int VideoBitrate { get; set; }
        public string VideoCodec { get; set; }
        public int AudioBitrate { get; set; }
        public string AudioCodec { get; set; }
        public int SampleRate { get; set; }
        public int Channels { get; set; }
        public int Length { get; set; }
    }

    /// <summary>The engine's answer to CM_EXPORT_GET_PROGRESS; State is Running, Done, Cancelled or Error.</summary>
    public class ExportProgress
    {
        public double Percent { get; set; }
        public string State { get; set; }
        public string Message { get; set; }
    }

    /// <summary>The export presets (Configs/ExportConfig.json): default frame rate, resolutions per aspect ratio, formats.</summary>
    public class ExportConfig
    {
        public double FrameRate { get; set; }
        public Dictionary<string, List<TypeItem>> Resolutions { get; set; }
        public List<ExportConfigPlatformType> Platforms { get; set; }

        public static ExportConfig Load(string configFolder) =>
            JsonConvert.DeserializeObject<ExportConfig>(File.ReadAllText(Path.Combine(configFolder, "ExportConfig.json")));

        /// <summary>The formats; a video format gets the resolutions of the ratio (16:9 for an unknown one) with its first audio bitrate.</summary>
        public List<ExportConfigPlatformType> GetPlatforms(string ratioName)
        {
            if (ratioName == null || !Resolutions.TryGetValue(ratioName, out List<TypeItem> resolutions))
                resolutions = Resolutions["16:9"];
            foreach (ExportConfigPlatformType platform in Platforms.Where(p => p.IsVideo))
                platform.Items = resolutions.Select(r => new TypeItem
                {
                    Name = r.Name, Width = r.Width, Height = r.Height, VideoBitrate = r.VideoBitrate, FrameRate = r.FrameRate,
                    AudioBitrate = platform.AudioDecoders.FirstOrDefault()?.Bitrate ?? 0
                }).ToList();
            return Platforms;
        }

        public List<ExportConfigDecoderItem> GetVideoDecoders(ExportConfigPlatformType platformType) =>
            Platforms.FirstOrDefault(p => p.Name == platformType?.Name)?.VideoDecoders ?? new List<ExportConfigDecoderItem>();

        /// <summary>Estimated size in MB of an export of the given length ("hh:mm:ss[.fff]") at the preset's bitrates.</summary>
        public static double CalcExportSize(TypeItem item, string exportDuration)
        {
            if (item == null || !TimeSpan.TryParse(exportDuration, out TimeSpan duration))
                return 0;
            return Math.Round((item.VideoBitrate + item.AudioBitrate) * 1000.0 / 8 * duration.TotalSeconds / 1024 / 1024, 2);
        }

        /// <summary>Audio can be cut at the end of the video when it runs past it; maxTime is the video's length in seconds.</summary>
        public static bool CanTrimAudio(IEnumerable<AddClipContent> videos, IEnumerable<AddClipContent> audios, double frameRate, out int maxTime)
        {
            int videoEnd = VideoEnd(videos);
            int audioEnd = audios.Select(a => a.EndTime).DefaultIfEmpty(0).Max();
            maxTime = (int)(videoEnd / frameRate);
            return videoEnd > 0 && audioEnd > videoEnd;
        }

        /// <summary>Where the last video clip ends (placeholders left out), in frames.</summary>
        public static int VideoEnd(IEnumerable<AddClipContent> videos) =>
            videos.Where(v => !v.PlaceholderMedia).Select(v => v.EndTime).DefaultIfEmpty(0).Max();
    }
}
