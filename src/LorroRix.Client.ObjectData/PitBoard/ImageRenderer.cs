// Atom.IO.PitBoard (pit board device library, not among the sources): the picture a pit board
// shows. Each added item is painted at once over what is already there.
using System.Drawing;

namespace Atom.IO.PitBoard;

public class ImageRenderer
{
    public ImageRenderer(int width, int height)
    {
        Bitmap = new Bitmap(Math.Max(width, 1), Math.Max(height, 1));
    }

    public Bitmap Bitmap { get; }

    public void AddImage(Guid id, int x, int y, int width, int height, Image image)
    {
        using var g = Graphics.FromImage(Bitmap);
        g.DrawImage(image, x, y, width, height);
    }

    public void AddText(Guid id, int x, int y, int width, int height, string text, Font font, Color backColor, Color foreColor, ContentAlignment align)
    {
        using var g = Graphics.FromImage(Bitmap);
        using var back = new SolidBrush(backColor);
        using var fore = new SolidBrush(foreColor);
        var rect = new Rectangle(x, y, width, height);
        int a = (int)align;
        // ContentAlignment holds one bit per cell of a 3 x 3 grid: columns repeat every 4 bits,
        // rows every 16.
        using var format = new StringFormat
        {
            Alignment = (a & 0x111) != 0 ? StringAlignment.Near : (a & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far,
            LineAlignment = a < 0x10 ? StringAlignment.Near : a < 0x100 ? StringAlignment.Center : StringAlignment.Far,
        };
        g.FillRectangle(back, rect);
        g.DrawString(text, font, fore, rect, format);
    }
}
