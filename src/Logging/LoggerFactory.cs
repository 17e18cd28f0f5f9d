using System.Runtime.CompilerServices;

namespace Lycoris.Logging;

/// <summary>
/// Gives the logger of the calling source file, one per file.
/// </summary>
public static class LoggerFactory
{
    private static readonly Dictionary<string, Logger> Loggers = new();

    public static Logger GetLogger([CallerFilePath] string source = "")
    {
        var name = Path.GetFileNameWithoutExtension(source.Replace('\\', '/'));
        lock (Loggers)
        {
            if (!Loggers.TryGetValue(name, out var logger)) Loggers[name] = logger = new Logger(name);
            return logger;
        }
    }
}
