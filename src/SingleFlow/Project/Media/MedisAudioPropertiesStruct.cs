namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    internal struct MedisAudioPropertiesStruct
    {
        //音频音量
        public double Gain;
        /// <summary>
        /// 0：渐入渐出关闭，-1，-2为渐入渐出都打开，
        ///  0:可以都关闭  
        ///  1：渐入打开 ，渐出关闭
        ///  2：渐入关闭，渐出打开
        ///  其他：默认为渐入渐出都打开
        /// </summary>
        public int FadeIn;
        /// <summary>
        /// Uses the same value codes as described for FadeIn above.
        /// </summary>
        public int FadeOut;
    }
}
