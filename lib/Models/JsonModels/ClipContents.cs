/*
 * JSON models of timeline content: clips with timing, source range, effects and keyframes; filters
 * as string property bags; tracks as a level with its clips; transitions linking two clips by id
 * and index; audio clips paired with their effects; and snapshot requests.
 */
using System;
using System.Collections.Generic;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.PropertyEffects;

namespace SelneTro.Models.JsonModels
{
    public class AddClipContent
    {
        public string ID { get; set; }
        public string TrackID { get; set; }
        public int Index { get; set; }
        public int BeginTime { get; set; }
        public int EndTime { get; set; }
        public int Duration { get; set; }
        public string BlankLength { get; set; }
        public string In { get; set; }
        public string Out { get; set; }
        public string Type { get; set; }
        public string Resource { get; set; }
        public string MltService { get; set; }
        public int SourceStart { get; set; }
        public int SourceDuration { get; set; }
        public bool PlaceholderMedia { get; set; }
        public MaterialModel RawModel { get; set; }
        public EffectAttributeModel AttributeInfo { get; set; }
        /// <summary>
        /// EffectIds has no initializer and stays null until assigned, unlike
        /// AddFilterContent.Property.
        /// </summary>
        public List<AddFilterContent> EffectIds { get; set; }
        /// <summary>Position and size of an animation clip.</summary>
        public SelneTro.Models.Model.PropertyEditModel.ResizeEditPropertiesModel Resize { get; set; }
        /// <summary>Keyframes of position and size, by frame of the clip's source (In + frames from its start).</summary>
        public SortedDictionary<int, SelneTro.Models.Model.PropertyEditModel.ResizeEditPropertiesModel> KeyFrames { get; set; }

        /// <summary>
        /// The level is not stored: each call derives it from TrackID through TrackUtil.GetLevel,
        /// so it follows any change of TrackID.
        /// </summary>
        public int GetTrackLevel() => SelneTro.ProjectService.TrackOper.TrackUtil.GetLevel(TrackID);
    }

    public class AddFilterContent
    {
        public string Title { get; set; }
        public string FilterType { get; set; }
        public MaterialModel RawModel { get; set; }
        /// <summary>The filter's values (e.g. "Frames" of a volume fade, "Gain" of the volume, the crop edges).</summary>
        public Dictionary<string, string> Property { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// Segments also starts null; OperationLog.Tracks only creates the list of tracks, not their
    /// segments.
    /// </summary>
    public class AddTrackContent
    {
        public int Level { get; set; }
        public List<AddClipContent> Segments { get; set; }
    }

    /// <summary>
    /// A transition names both clips twice, by id (ClipAID, ClipBID) and by position (Index_A,
    /// Index_B), and its Duration is a double while clip times are ints.
    /// </summary>
    public class AddTransitionContent
    {
        public string ID { get; set; }
        public string ClipAID { get; set; }
        public string ClipBID { get; set; }
        public int Index_A { get; set; }
        public int Index_B { get; set; }
        public string In { get; set; }
        public string Out { get; set; }
        public double Duration { get; set; }
        public TransitionType TransitionType { get; set; }
        public SelneTro.ProjectService.TrackOper.Logic.Transition.TransitionCategory TrackType { get; set; }
        public MaterialModel RawModel { get; set; }
    }

    /// <summary>
    /// OperationLog.UpdateAudioSort orders these by ClipData.BeginTime, so ClipData must be set on
    /// every entry before sorting.
    /// </summary>
    public class AudioClipContent
    {
        public AddClipContent ClipData { get; set; }
        public List<AddFilterContent> Effects { get; set; }
    }

    public class SnapPicContent
    {
        public string FileName { get; set; }
        public string OutFile { get; set; }
        public int Position { get; set; }
        public string Profile { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
    }
}
