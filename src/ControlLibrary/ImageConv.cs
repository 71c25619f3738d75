namespace ControlLibrary;

using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// 画像の変換
/// </summary>
public static class ImageConv
{
    /// <summary>
    /// 指定した大きさの新しい画像に描き直す
    /// </summary>
    public static Bitmap ResizeBitmap(Bitmap source, int width, int height, InterpolationMode mode)
    {
        var bitmap = new Bitmap(width, height);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            graphics.InterpolationMode = mode;
            graphics.DrawImage(source, 0, 0, width, height);
        }
        return bitmap;
    }
}
