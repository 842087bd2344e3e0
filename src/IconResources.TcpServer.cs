using System.Drawing;

/// <summary>
/// The providers' images (blank placeholders).
/// </summary>
internal static partial class IconResources
{
    public static Image GetTCPServerImage()
    {
        return new Bitmap(16, 16);
    }
}
