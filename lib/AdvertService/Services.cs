using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using SelneTro.AutoTaskService.Interfaces;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Clip;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Models;

namespace SelneTro.AdvertService
{
    public class UserOperateDataService : IUserOperateData
    {
        private readonly ILog _log;

        public UserOperateDataService(ILog log)
        {
            _log = log;
        }

        /// <summary>Writes the user's operation to the log.</summary>
        public void GeneralOperate(string operate, string content, bool flag = true) => _log.Log(LogType.UserAction, operate + ": " + content);
        public void MeterialOperate(UserOperateLogType logType, string name, OperateCommand command, string content) => _log.Log(LogType.UserAction, logType + " " + command + ": " + content);
    }

    /// <summary>Template files: the template as JSON.</summary>
    public class TemplateRepository : ITemplateRepository
    {
        private readonly ILog _log;

        public TemplateRepository(ILog log)
        {
            _log = log;
        }

        public bool Save(string path, TemplateModel template)
        {
            try
            {
                File.WriteAllText(path, JsonConvert.SerializeObject(template, Formatting.Indented), new UTF8Encoding(false));
                return true;
            }
            catch (Exception ex)
            {
                _log?.Log(LogType.ERROR, "template could not be saved to " + path + ".", ex);
                return false;
            }
        }

        /// <summary>The template in the file; null when the file is missing or unreadable or holds no template (an id and a timeline).</summary>
        public TemplateModel Load(string path)
        {
            TemplateModel template;
            try
            {
                template = JsonConvert.DeserializeObject<TemplateModel>(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                _log?.Log(LogType.ERROR, "template file " + path + " could not be read.", ex);
                return null;
            }
            if (string.IsNullOrEmpty(template?.Id) || template.Timeline?.Tracks == null)
            {
                _log?.Log(LogType.ERROR, "template file " + path + " holds no template.");
                return null;
            }
            return template;
        }
    }

    /// <summary>
    /// Templates of the professional track: made from a project, their segments (the clips of the media and text tracks) listed,
    /// a media segment's material replaced or trimmed. A segment keeps its place and length: the template's timing is fixed.
    /// </summary>
    public class VideoTemplateService
    {
        private readonly ILog _log;

        public VideoTemplateService(ILog log)
        {
            _log = log;
        }

        /// <summary>A template of the project: a copy of its timeline, with its aspect ratio.</summary>
        public TemplateModel Create(ProjectManagementModel project) => new TemplateModel
        {
            Id = Guid.NewGuid().ToString("N"), Version = project.Version, AspectRatio = project.AspectRatio,
            Timeline = JsonConvert.DeserializeObject<ProTimeline>(JsonConvert.SerializeObject(project.ProfessionalTimeline ?? new ProTimeline()))
        };

        public List<TemplateSegment> Segments(ProTimeline timeline) => timeline.Tracks
            .Where(t => t.Type == ProTrackType.Media || t.Type == ProTrackType.Text)
            .SelectMany(t => t.Clips.Select(c => new TemplateSegment
            {
                ClipId = c.ID, TrackId = t.ID, IsText = t.Type == ProTrackType.Text, BeginTime = c.BeginTime,
                Duration = ClipLogic.Length(c), In = int.Parse(c.In), Name = c.RawModel?.DisplayName ?? c.RawModel?.FileName
            }))
            .OrderBy(s => s.BeginTime).ToList();

        /// <summary>
        /// The media segment plays the material (a video or picture) from trimLeft, if what the trims leave of it (trimLeft frames
        /// cut at its start, trimRight at its end) is as long as the segment; a picture fills it whatever the trims. False when not.
        /// </summary>
        public bool Replace(ProTimeline timeline, string clipId, MaterialModel material, int trimLeft, int trimRight)
        {
            AddClipContent clip = MediaClip(timeline, clipId, null);
            if (clip == null || material == null || ClipLogic.TrackTypeOf(material) != ProTrackType.Media)
                return false;
            bool still = material.FpsLength <= 0;
            if (!still && (trimLeft < 0 || trimRight < 0 || material.FpsLength - trimLeft - trimRight < ClipLogic.Length(clip)))
                return false;
            AddClipContent fresh = ClipLogic.NewClip(material);
            clip.RawModel = material;
            clip.Type = fresh.Type;
            clip.Resource = fresh.Resource;
            clip.MltService = fresh.MltService;
            SetRange(clip, still ? 0 : trimLeft);
            return true;
        }

        /// <summary>The media segment on the track plays its material (at its speed) from inVal for the duration, which must be the segment's length and end within the material. False when not.</summary>
        public bool Trim(ProTimeline timeline, string clipId, string trackId, int inVal, int duration)
        {
            AddClipContent clip = MediaClip(timeline, clipId, trackId);
            if (clip == null || inVal < 0 || duration != ClipLogic.Length(clip) || clip.RawModel?.FpsLength > 0 && inVal + duration > ClipHelper.GetSpeedPropertyLength(clip, 0))
                return false;
            SetRange(clip, inVal);
            return true;
        }

        /// <summary>The clip, if it lies on an unlocked media track (the one named, if any).</summary>
        private static AddClipContent MediaClip(ProTimeline timeline, string clipId, string trackId)
        {
            ProTrack track = new TrackLogic(timeline).FindTrackOfClip(clipId);
            bool editable = track != null && !track.IsLocked && track.Type == ProTrackType.Media && (trackId == null || track.ID == trackId);
            return editable ? track.Clips.Find(c => c.ID == clipId) : null;
        }

        private static void SetRange(AddClipContent clip, int inFrame) => ClipLogic.SetRange(clip, inFrame, inFrame + ClipLogic.Length(clip) - 1);
    }

    public class UserConfig : IUserConfig
    {
    }
}
