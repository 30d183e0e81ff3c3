/*
 * Holds the route name string for the OpenGL version check request.
 */
namespace SelneTro.Bridge.ApiRoutes
{
    public static class EnvironmentRoutes
    {
        public const string CheckOpenGLVersion = "AppStart.CheckOpenGLVersion";
    }
}
