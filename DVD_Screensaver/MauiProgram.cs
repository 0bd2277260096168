using SkiaSharp.Views.Maui.Controls.Hosting;

namespace DVD_Screensaver;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseSkiaSharp()
            .ConfigureFonts(fonts => fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold"));

        return builder.Build();
    }
}
