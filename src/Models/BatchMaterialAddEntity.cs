/*
 * Holds data for batch timeline edits: an aggregate with one optional add request per material
 * kind, a paste request, per-kind add requests and a batch delete request. None of these classes
 * has behaviour, and none initialises its list properties, so lists stay null unless the sender
 * fills them.
 */
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using System;
using System.Collections.Generic;

namespace SelneTro.Bridge.Models
{
    public class BatchMaterialAddEntity
    {
        /// <summary>
        /// Each material kind has its own nullable property, so one batch can carry any subset of
        /// kinds; kinds that are not set stay null.
        /// </summary>
        public BatchMediaAddEntity Media { get; set; }

        public BatchAudioAddEntity Audio { get; set; }

        public BatchBatchEffectAddEntity Effect { get; set; }

        public BatchMotionAddEntity Motion { get; set; }

        public BatchAnimationAddEntity Animation { get; set; }

        public BatchTextAddEntity Text { get; set; }

        public BatchTransAddEntity Trans { get; set; }

        public BatchVisualEffectAddEntity VisualEffects { get; set; }

    }
    public class BatchPasteClipEntity
    {
        /// <summary>
        /// Video clips and audio clips are kept in separate lists of different types, and both are
        /// placed relative to the single StartTime.
        /// </summary>
        public List<AddClipContent> Clips { get; set; }

        public int StartTime { get; set; }

        public string TextAnimationTrackId { get; set; }

        public int IndexMedia { get; set; }

        public int IndexTitleCerdits { get; set; }
        public List<AudioClipContent> AudioClips { get; set; }

    }
    public class BatchMediaAddEntity
    {
        /// <summary>
        /// Several materials share one Index and one TitleIndex, so the whole list is positioned as
        /// a group.
        /// </summary>
        public List<MaterialModel> Materials { get; set; }

        public int Index { get; set; }

        public int TitleIndex { get; set; }
    }

    public class BatchAudioAddEntity
    {
        public List<MaterialModel> Materials { get; set; }

        public int Index { get; set; }

        public int StartTime { get; set; }
    }

    public class BatchBatchEffectAddEntity
    {

        /// <summary>
        /// Effect, motion, visual-effect and transition adds each carry exactly one material with
        /// an Index, not a list.
        /// </summary>
        public MaterialModel Material { get; set; }
        public int Index { get; set; }
    }

    public class BatchMotionAddEntity
    {
        public MaterialModel Material { get; set; }
        public int Index { get; set; }
    }

    public class BatchVisualEffectAddEntity
    {
        public MaterialModel Material { get; set; }
        public int Index { get; set; }
    }


    public class BatchAnimationAddEntity
    {

        /// <summary>
        /// Animation and text adds are placed by StartTime, TrackLevel and Duration instead of an
        /// Index.
        /// </summary>
        public MaterialModel Material { get; set; }

        public int StartTime { get; set; }

        public int TrackLevel { get; set; }

        public int Duration { get; set; }
    }

    /// <summary>
    /// 文字
    /// </summary>
    public class BatchTextAddEntity
    {
        public MaterialModel Material { get; set; }

        public int StartTime { get; set; }
        public int TrackLevel { get; set; }

        public int Duration { get; set; }
    }

    public class BatchTransAddEntity
    {
        public MaterialModel Material { get; set; }

        public int Index { get; set; }//音频不需要
    }
    /// <summary>
    /// Clips to delete are grouped by kind: video, text and animation use AddClipContent, audio
    /// uses AudioClipContent, and transitions use AddTransitionContent.
    /// </summary>
    public class MaterialBatchDeleteEntity
    {
        public List<AddClipContent> Medias { get; set; }

        public List<AddClipContent> Texts { get; set; }
        public List<AddClipContent> Animations { get; set; }

        public List<AudioClipContent> Audios { get; set; }

        public List<AddTransitionContent> Transitions { get; set; }
    }
}
