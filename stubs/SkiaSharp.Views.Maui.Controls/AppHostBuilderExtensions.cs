// Stand-in for the SkiaSharp.Views.Maui.Controls hosting extension, which the registry does not
// serve. The offscreen SKCanvasView needs no platform handler, so there is nothing to register.
namespace SkiaSharp.Views.Maui.Controls.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
}
