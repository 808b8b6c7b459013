// Stand-in for Android.Graphics.Color (Mono.Android): the colours the app names.
namespace Android.Graphics
{
    public readonly record struct Color(byte R, byte G, byte B, byte A)
    {
        public static Color Transparent => new(0, 0, 0, 0);

        public static Color LightBlue => new(0xAD, 0xD8, 0xE6, 0xFF);
    }
}
