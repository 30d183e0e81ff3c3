/*
 * Holds brightness, saturation and contrast as three float fields.
 */
namespace SelneTro.Bridge.SingleFlow.Project.Media.Apply
{
    internal struct RotationStruct
    {
        public float Brightness;
        public float Saturation;
        public float Contrast;
    }
}
