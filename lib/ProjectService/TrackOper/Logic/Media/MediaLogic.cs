using System;
using System.Collections.Generic;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.PropertyEffects;

namespace SelneTro.ProjectService.TrackOper.Logic.Media
{
    public enum FilterType
    {
        Crop
    }

    /// <summary>What MediaLogic.AddByMaterial needs to put a material on the main track.</summary>
    public class AddMediaEntity
    {
        public MaterialModel Material { get; set; }
        public int Index { get; set; }
        public int? In { get; set; }
        public int? Out { get; set; }
        public double Speed { get; set; }
        public bool Reverse { get; set; }
        public string Type { get; set; }
        public string LUT3D { get; set; }
        public float Brightness { get; set; }
        public float Contrast { get; set; }
        public float Saturation { get; set; }
        public EffectAttributeModel AttributeInfo { get; set; }
        public List<AddFilterContent> EffectIds { get; set; }
    }

    /// <summary>Media clips (and the placeholder) of the simple track's main track.</summary>
    public class MediaLogic : IDisposable
    {
        public Tuple<AddClipContent, CommandModel> AddByMaterial(AddMediaEntity media) => throw new NotImplementedException();
        public CommandModel InsertClip(AddClipContent clip, int index) => throw new NotImplementedException();
        public CommandModel DeleteClip(AddClipContent clip) => throw new NotImplementedException();
        public CommandModel MoveClip(int srcIndex, int toIndex) => throw new NotImplementedException();
        public CommandModel TrimClip(AddClipContent clip, int trimLeft, int trimRight, out int inFrame, out int outFrame) => throw new NotImplementedException();
        public bool CanTrim(AddClipContent clip, int trimLeft, int trimRight, out int leftChange, out int rightChange) => throw new NotImplementedException();
        public CommandModel SetClipReverse(AddClipContent clip, int materialLength) => throw new NotImplementedException();
        public bool CheckCanSetSpeed(AddClipContent clip, double speed, int length, int destLength, bool reverse) => throw new NotImplementedException();
        public Tuple<int, int, int, int, string, string> CalcMediaSpeedAndReverse(AddClipContent clip, double speed, int srcLength, int destLength, bool reverse) => throw new NotImplementedException();
        public CommandModel SetMediaSpeedAndReverse(AddClipContent clip, int a, int b, int c, string e, string f, bool reverse, ref int inFrame, ref int outFrame) => throw new NotImplementedException();
        public Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> CalcAudioFadeInOutBySetSpeed(AddClipContent clip, double speed, int srcLength, int destLength, bool reverse) => throw new NotImplementedException();
        public Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> CalcAudioFadeInOutBySetTrim(AddClipContent clip, int inFrame, int outFrame, bool fadeOut) => throw new NotImplementedException();
        public CommandModel ChangeAudioProperties(AddClipContent clip, double gain, int fadeIn, int fadeOut) => throw new NotImplementedException();
        public CommandModel ChangeCrop(AddClipContent clip, AddFilterContent crop) => throw new NotImplementedException();
        public CommandModel ChangeCrop(AddClipContent clip, string ratioMode, string left, string top, string right, string bottom, string cropMaxInfo) => throw new NotImplementedException();
        public CommandModel DeleteCrop(AddClipContent clip) => throw new NotImplementedException();
        public CommandModel ChangeEffect(AddClipContent clip, float brightness, float saturation, float contrast) => throw new NotImplementedException();
        public CommandModel ChangeFlipRotation(AddClipContent clip, bool flipH, bool flipV, int rotation) => throw new NotImplementedException();
        public CommandModel ChangeLutEffect(AddClipContent clip, string lutLabel, string lutSource) => throw new NotImplementedException();
        public void GetUpNextTransitionInOut(AddClipContent clip, ref int frontLength, ref int backLength) => throw new NotImplementedException();
        public CommandModel AddPlaceholder(int duration) => throw new NotImplementedException();
        public CommandModel AlterPlaceholder(int duration) => throw new NotImplementedException();
        public CommandModel DeletePlaceholder() => throw new NotImplementedException();
        public AddClipContent GetPlaceholder() => throw new NotImplementedException();
        public int CalcPlaceholderDuration() => throw new NotImplementedException();
        public int Count() => throw new NotImplementedException();
        public bool IsLastMedia(int index) => throw new NotImplementedException();
        public int ValidMediaIndex(int index) => throw new NotImplementedException();
        public AddClipContent FindByIndex(int index) => throw new NotImplementedException();
        public AddClipContent FindByClipID(string clipId) => throw new NotImplementedException();
        public AddClipContent FindByTimeContainPlaceholderMedia(int time) => throw new NotImplementedException();
        public Tuple<AddClipContent, AddClipContent> FindThisAndNextMedia(int index) => throw new NotImplementedException();
        public List<AddClipContent> GetAllClip() => throw new NotImplementedException();
        public List<AddClipContent> GetAllNotTextClip() => throw new NotImplementedException();
        public List<AddClipContent> FindAllMediaClip() => throw new NotImplementedException();
        public List<AddClipContent> FindAllPicClip() => throw new NotImplementedException();
        public void Dispose() => throw new NotImplementedException();
    }
}
