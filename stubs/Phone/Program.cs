// Starts the app on the phone stand-in and reads the user's touches from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using Phone;

var host = PhoneHost.Start();
Console.WriteLine(host.Render());
Console.WriteLine("Órdenes: ver | menu | tocar TEXTO | elegir OPCIÓN | abrir MENÚ | atras | esperar SEGUNDOS | notificacion URL | fin");

var lines = new BlockingCollection<string>();
new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
var clock = Stopwatch.StartNew();
var waited = TimeSpan.Zero;
TimeSpan Lag() => clock.Elapsed + waited - host.Loop.Clock;
while (!host.Closed && !lines.IsCompleted)
{
    // Time goes by on the phone as it does here, and as "esperar" says.
    host.Loop.Advance(Lag());
    if (!lines.TryTake(out var line, 200))
        continue;
    var (command, argument) = line.IndexOf(' ') is var i && i > 0 ? (line[..i], line[(i + 1)..].Trim()) : (line.Trim(), "");
    try
    {
        switch (command)
        {
            case "ver": break;
            case "menu": Console.WriteLine(host.RenderFlyout()); continue;
            case "tocar": host.Tap(argument); break;
            case "elegir": host.Pick(argument); break;
            case "abrir": host.OpenFlyoutItem(argument); break;
            case "atras": host.Back(); break;
            case "esperar":
                waited += TimeSpan.FromSeconds(double.Parse(argument));
                host.Advance(Lag());
                break;
            case "notificacion": host.OpenNotification(argument); break;
            case "fin": return;
            default: Console.WriteLine("¿" + line + "?"); continue;
        }
    }
    catch (ArgumentException e)
    {
        Console.WriteLine(e.Message);
    }
    if (!host.Closed)
        Console.WriteLine(host.Render());
}
host.Dispose();
