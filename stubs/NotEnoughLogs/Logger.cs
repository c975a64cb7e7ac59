// Stand-in for NotEnoughLogs: the Logger calls the code makes, written to the console.
namespace NotEnoughLogs;

/// <summary>
/// Writes level, category and the formatted message as one console line.
/// </summary>
public class Logger
{
    public void LogInfo(Enum category, string format, params object[] args) => Log("Info", category, format, args);

    public void LogCritical(Enum category, string format, params object[] args) => Log("Critical", category, format, args);

    private static void Log(string level, Enum category, string format, object[] args)
        => Console.WriteLine($"[{level}] [{category}] {(args.Length == 0 ? format : string.Format(format, args))}");
}
