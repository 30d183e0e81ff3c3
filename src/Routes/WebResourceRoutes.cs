namespace SelneTro.Bridge.Routes
{
    //http通讯协议路径
    public static class   WebResourceRoutes
    {
        //获取站点资源
        public const string GetMessage = "WebResource.GetMessage";
    }
}
