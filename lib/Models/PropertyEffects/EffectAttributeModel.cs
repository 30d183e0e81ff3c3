/*
 * Effect attributes of a clip: colour values, flips, a LUT name and a rotate filter.
 */
using System;
using System.Collections.Generic;

namespace SelneTro.Models.PropertyEffects
{
    public class EffectAttributeModel
    {
        public float Brightness { get; set; }
        public float Contrast { get; set; }
        public float Saturation { get; set; }
        public bool FlipH { get; set; }
        public bool FlipV { get; set; }
        public string LUT3D { get; set; }
        public EffectFilterModel FilterRotate { get; set; }

        public string GetLUTByName() => throw new NotImplementedException();
    }

    public class EffectFilterModel
    {
        /// <summary>
        /// Values are untyped objects, so readers cast them; Property starts null.
        /// </summary>
        public Dictionary<string, object> Property { get; set; }
    }
}
