using System.Text;

namespace Lycoris.Logging;

/// <summary>
/// Writes messages for one source to standard error. Templates use "{}" placeholders, filled with
/// the arguments in order.
/// </summary>
public class Logger(string name)
{
    public string Name { get; } = name;

    public void Warn(string template, params object[] args) => Write("WARN", Format(template, args));

    public void Error(System.Exception e) => Write("ERROR", e.ToString());

    private void Write(string level, string message) => Console.Error.WriteLine($"[{level}] {Name}: {message}");

    internal static string Format(string template, object[] args)
    {
        var result = new StringBuilder();
        int argument = 0, start = 0, index;
        while ((index = template.IndexOf("{}", start, StringComparison.Ordinal)) >= 0)
        {
            result.Append(template, start, index - start);
            // Placeholders past the last argument stay as written.
            result.Append(argument < args.Length ? args[argument++] : "{}");
            start = index + 2;
        }
        return result.Append(template, start, template.Length - start).ToString();
    }
}
