// Stand-in for Android.Opengl.GLES20 (Mono.Android): the OpenGL ES 2.0 constants' names (the device draws nothing).
namespace Android.Opengl
{
    public static class GLES20
    {
        public const int GlMaxTextureSize = 0x0D33;
        public const int GlMaxRenderbufferSize = 0x84E8;
    }
}
