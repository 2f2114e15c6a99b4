using System.Drawing;
using System.Drawing.Text;

namespace TelneVo.Properties;

/// <summary>
/// The program's own resources that InfoForm shows.
/// </summary>
internal static class Resources
{
    private static Bitmap s_MaximLogo;

    /// <summary>
    /// The maker's logo: the company name drawn in the palette's blue on white.
    /// </summary>
    internal static Bitmap MAXIM_LOGO
    {
        get
        {
            if (s_MaximLogo == null)
            {
                var bitmap = new Bitmap(231, 75);

                using (var graphics = Graphics.FromImage(bitmap))
                using (var font = new Font(FontFamily.GenericSansSerif, 28, FontStyle.Bold))
                using (var brush = new SolidBrush(Library.GUI.MaximColors.ADIBlue))
                {
                    graphics.Clear(Color.White);
                    graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                    graphics.DrawString("Contoso", font, brush, new RectangleF(0, 0, 231, 75), new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                }

                s_MaximLogo = bitmap;
            }

            return s_MaximLogo;
        }
    }

    /// <summary>
    /// Version of the GUI components (LookAndFeel and TelneVo.Library.GUI, built into the program).
    /// </summary>
    internal static string MAXIMSTYLE_VERSION => typeof(LookAndFeel.CommonFont).Assembly.GetName().Version.ToString();

    /// <summary>
    /// Version of the USB data link library (MeldaVia).
    /// </summary>
    internal static string MINIQUSB_VERSION => typeof(MeldaVia.MeldaViaFT232HMPSSE).Assembly.GetName().Version.ToString();
}
