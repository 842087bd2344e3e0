using System.Drawing;

internal static partial class IconResources
{
    public static Image GetWaveIcon()
    {
        return new Bitmap(16, 16);
    }
}
