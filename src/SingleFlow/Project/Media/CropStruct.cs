namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    internal struct CropStruct
    {
        /// <summary>
        /// All crop fields are kept as strings, so callers must parse and format the numbers
        /// themselves.
        /// </summary>
        public string RatioMode;//比例模式
        public string Left;
        public string Top;
        public string Right;
        public string Bottom;
        /// <summary>
        /// 保存画面调节区域参数
        /// 若有多个区域，需要以分号；分开
        /// 格式为：高亮扣除_高亮扣除比例_遮罩反色_遮罩中心点坐标_遮罩宽度_遮罩高度_遮罩高度放大比例_遮罩旋转角度_遮罩羽化值_色调间距_干扰颜色1~n
        /// |文字帮助：区域左上角 低亮扣除_低亮扣除比例
        ///           |   文字区域           文字高度_字间距_行间距_识别区域中识别到的文字_文字旋转角度
        ///           |   遮盖紧急整句  
        ///           区域右上角
        ///           |   高斯模糊       模糊半径 
        ///           区域左下角区域右下角
        ///           |   蒙太奇   抠图遮罩半径_抠图遮罩羽化值_背景遮罩模糊度_边缘模糊度_反色_色调调节开关
        ///           |   干扰色中心点 干扰色中心点（x,y）_色调覆盖范围_遮罩覆盖范围_遮罩与比例_遮罩高度放大比例 
        ///           |   轮廓遮罩  掉转开关1_干扰色开关2_轮廓遮罩厚度3_干扰色中心点(X,Y)__干扰色色调覆盖范围__黄色中心点（x,y）_
        ///           |   干扰色设置  区域干扰色开关_增加干扰色开关_干扰色中心点（x,y）_在区域中取色X_在区域中取色Y_色调调节开关_色调覆盖范围_亮度调节开关_亮度上下限
        ///           |   亮度调节开关_饱和度调节开关_饱和度上下限_亮度调节颜色值_亮度调节覆盖范围_亮度调节扩散_亮度遮罩上下限_调整客地亮度_调饱和度
        ///亮度调节  亮度调节开关_亮度动态适应上限_动态反色_亮度调节扩散值_亮度（放大、缩小aa_bb_X,Y_加号1_减号2）_亮度动态适应下限
        ///色相调节  变红开关__变红宽度_变红值_变绿开关_变绿宽度_变绿值_变蓝开关_变蓝宽度_变蓝值红增益,绿增益加.蓝增益
        /// </summary>
        public string CropMaxInfo;
    }
}
