/*
 * A value type that groups the materials for one effect application (effect, motion and visual
 * effect) with its rotation and its horizontal and vertical flip settings.
 */
using SelneTro.Models;

namespace SelneTro.Bridge.SingleFlow.Project.Media.Apply
{
    internal struct EffectStruct
    {
        public MaterialModel EffectMaterial;   // 滤镜：FilterMaterial 效果器：EffectorMaterial
        public MaterialModel MotionMaterial;
        public MaterialModel VisualEffectModel;

        private int rotation;
        public int Rotation { get => rotation; set => rotation = value; }
        private bool flipH;
        public bool FlipH { get => flipH; set => flipH = value; }
        private bool flipV;
        public bool FlipV { get => flipV; set => flipV = value; }
    }
}
