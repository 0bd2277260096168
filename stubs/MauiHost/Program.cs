// Stand-in for the device: runs the app for SECONDS at WIDTH x HEIGHT and saves its last frame.
// Usage: MauiHost [SECONDS] [WIDTH] [HEIGHT] [PNG]
using System.Globalization;
using MauiHost;

double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 5;
double width = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 800;
double height = args.Length > 2 ? double.Parse(args[2], CultureInfo.InvariantCulture) : 600;
string path = Path.GetFullPath(args.Length > 3 ? args[3] : "frame.png");

var device = new DeviceHost(width, height);
device.Run(TimeSpan.FromSeconds(seconds));
device.SaveFrame(path);
Console.WriteLine($"Wrote the last frame to {path}");
