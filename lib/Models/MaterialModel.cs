/*
 * Plain data types for library materials: a settable record for one material, a panel category, a
 * duration-to-frame conversion, the material kinds, and the category strings the media tests use.
 * Many MaterialType names share a value, so code that compares kinds cannot tell those names
 * apart.
 */
using System;
using SelneTro.Models.Interfaces;

namespace SelneTro.Models
{
    /// <summary>
    /// Every property is settable and unchecked. The tests fill in only what the call they make
    /// reads, such as FpsLength as the source's length in frames.
    /// </summary>
    public class MaterialModel
    {
        public string ID { get; set; }
        public MaterialType _Type { get; set; }
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public string SourceFileAddress { get; set; }
        public string PreviewPath { get; set; }
        public string ThumImagePath { get; set; }
        public string PlayUrl { get; set; }
        public string FullScreenUrl { get; set; }
        public string Category { get; set; }
        public string CategoryPathName { get; set; }
        public string TextType { get; set; }
        public DateTime CreatedDate { get; set; }
        public TimeSpan Duration { get; set; }
        public double Fps { get; set; }
        public int In { get; set; }
        public int FpsLength { get; set; }
        public int SortIndex { get; set; }
        public bool IsDownload { get; set; }
        public bool IsNotFound { get; set; }
        public bool IsSelected { get; set; }
        public bool IsSystem { get; set; }
        public bool NoneEffect { get; set; }
    }

    /// <summary>A category of a material panel; the Default one stands for all the panel's materials.</summary>
    public class MaterialCategory : ICategory
    {
        public MaterialCategory(string categoryName, bool isDefault)
        {
            CategoryName = categoryName;
            Default = isDefault;
        }

        public string CategoryName { get; }
        public bool Default { get; }
        /// <summary>
        /// The name and the Default flag are fixed at construction, but Count can be updated
        /// afterwards.
        /// </summary>
        public int Count { get; set; }
    }

    public static class MaterialModelExtensions
    {
        /// <summary>
        /// Rounds before the int cast, so nothing is truncated. For example, 2.5 s at 25 fps is
        /// 62.5, which rounds away from zero to 63; banker's rounding would give 62.
        /// </summary>
        public static int ConvertToFrame(this TimeSpan duration, double fps) => (int)Math.Round(duration.TotalSeconds * fps, MidpointRounding.AwayFromZero);
    }

    // The code names one kind in several spellings (older versions' names): those are one value.
    public enum MaterialType
    {
        /// <summary>
        /// These first names take the values 0 to 18 in order. The later names are aliases that
        /// chain through them: filter = Filter = Effect. So MaterialType.Filter ==
        /// MaterialType.Effect, and a switch on one also matches the other.
        /// </summary>
        Video, Media, Current, Pictures, Music, PCM,
        Text, Title, Font, BubbleText,
        Animation, Expression, element, document,
        Motion,
        Effect, VisualEffect, VisualFilter,
        Transition,
        video = Video, MT_Video = Video,
        TEXT = Text, text = Text, MT_Text = Text, TEXTANIMATE = Text, VideoTitle = Text, Text_Attachment = Text,
        Image = Animation, STICKER = Animation, ScrawlPicture = Animation, STAMPANIMATE = Animation, MT_Animation = Animation, StickerAnimation = Animation, subtitle = Animation,
        Move = Motion, Filter = Effect, EffectVideo = Effect,
        filter = Filter, transition = Transition, Trasition = Transition
    }

    // Values of MaterialModel.Category.
    public static class MediaType
    {
        /// <summary>
        /// Add in the media tests uses Videos unless it is told otherwise; Pictures marks still
        /// images.
        /// </summary>
        public const string Videos = "Videos";
        public const string Pictures = "Pictures";
    }
}
