using SelneTro.DependencyInjection;

namespace SelneTro.Bridge.SingleFlow.AppStart
{
    /// <summary>
    /// System checks asked for by the UI (OpenGL support of the render engine).
    /// </summary>
    internal class SystemController
    {
        public CheckOpenGlInfoResp CheckOpenGlVersion()
        {
            return new EnvironmentController().CheckOpenGLVersion(null);
        }
    }
}
