using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelneTro.Bridge.Models;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.Media;

namespace SelneTro.Bridge.SingleFlow.Edit
{
    /// <summary>
    /// The simple track's edit view: hands the view the items to edit and, as its background, the frame of the
    /// main-track clip under the playhead with the clip's crop, flips and rotation applied (ImageFilter).
    /// </summary>
    internal class EditController
    {
        private Func<EditBackgroundEntity, string> _frameToImage;
        private EditRegisterRequestEntity _register;
        private int _request;

        public EditController(Func<EditBackgroundEntity, string> frameToImage)
        {
            _frameToImage = frameToImage;
        }

        /// <summary>The view's callbacks; registering again replaces them.</summary>
        public void RegisterUpdateEditEvent(EditRegisterRequestEntity entity)
        {
            _register = entity;
        }

        /// <summary>
        /// Makes the background on a worker thread, gives its file to the view (null when no clip lies under the
        /// position or no frame came) and then runs afterGetBackground. Of overlapping requests only the latest one
        /// reaches the view.
        /// </summary>
        public void UpdateBackground(int position, Action afterGetBackground)
        {
            int request = Interlocked.Increment(ref _request);
            Task.Run(() =>
            {
                string image = null;
                try
                {
                    image = GetBackground(position, request);
                }
                catch (Exception ex)
                {
                    Host.Current?.GetService<ILog>()?.Log(LogType.WRN, "edit background at " + position + " failed.", ex);
                }
                if (request != Volatile.Read(ref _request))
                    return;
                _register?.UpdateEditBackgroundAction?.Invoke(image);
                afterGetBackground?.Invoke();
            });
        }

        public void UpdatePreviewEditData(EditRequestEntity entity)
        {
            _register?.UpdateEditAction?.Invoke(entity.EditElementList, entity.SelectionElementList);
        }

        private string GetBackground(int position, int request)
        {
            AddClipContent clip = TrackUtil.Timeline._videos.FirstOrDefault(c => c.BeginTime <= position && position <= c.EndTime);
            if (clip?.RawModel == null)
                return null;
            // The clip plays its source from SourceStart at its speed; a reversed one reads the material from its end.
            double speed = _register?.GetSpeedValueFunc?.Invoke(clip.ID) ?? clip.Resource.GetSpeed();
            bool reverse = _register?.GetRevertFunc?.Invoke(clip.ID) ?? clip.Resource.GetIsReverse();
            int frame = clip.SourceStart + (int)Math.Round((position - clip.BeginTime) * speed);
            string folder = PathUtils.TempFilesCachPath;
            var entity = new EditBackgroundEntity
            {
                Position = Math.Max(0, reverse ? clip.RawModel.FpsLength - 1 - frame : frame),
                ImageOutPath = Path.Combine(folder, "EditFrame" + request + ".png"),
                MaterialModel = clip.RawModel
            };
            _frameToImage(entity);
            if (!File.Exists(entity.ImageOutPath))
                return null;

            Bitmap image;
            using (var source = new Bitmap(entity.ImageOutPath))
                image = Edit(source, clip);
            File.Delete(entity.ImageOutPath);
            string background = Path.Combine(folder, "EditBackground" + request + ".png");
            using (image)
                image.Save(background, ImageFormat.Png);
            return background;
        }

        /// <summary>The crop edges are fractions of the frame (Left 0.1 ... Right 0.9); then the flips, then the rotation in degrees.</summary>
        private static Bitmap Edit(Bitmap source, AddClipContent clip)
        {
            var crop = clip.EffectIds?.FirstOrDefault(t => t.FilterType == FilterType.Crop.ToString())?.Property;
            double Edge(string name, double none) => crop != null && crop.TryGetValue(name, out string value) ? double.Parse(value, CultureInfo.InvariantCulture) : none;
            int left = (int)Math.Round(Edge("Left", 0) * source.Width), top = (int)Math.Round(Edge("Top", 0) * source.Height);
            int right = (int)Math.Round(Edge("Right", 1) * source.Width), bottom = (int)Math.Round(Edge("Bottom", 1) * source.Height);
            Bitmap image = ImageFilter.Crop(source, new Rectangle(left, top, Math.Max(1, right - left), Math.Max(1, bottom - top)));
            if (clip.AttributeInfo == null)
                return image;
            if (clip.AttributeInfo.FlipH)
                ImageFilter.FlipH(image);
            if (clip.AttributeInfo.FlipV)
                ImageFilter.FlipV(image);
            object rotation = null;
            if (clip.AttributeInfo.FilterRotate?.Property?.TryGetValue("transition.fix_rotate_x", out rotation) != true || Convert.ToSingle(rotation) == 0)
                return image;
            using (image)
                return ImageFilter.Rotate(image, Convert.ToSingle(rotation));
        }
    }
}
