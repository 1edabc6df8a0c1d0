// Stands in for the in-game console plug-in's internals that src/LunarConsolePluginInternal/Log.cs names.
namespace LunarConsolePluginInternal
{
    public static class Constants
    {
        public const string PluginDisplayName = "Lunar Console";
    }

    public static class StringUtils
    {
        public static string TryFormat(string format, params object[] args)
        {
            if (format == null || args == null || args.Length == 0) return format;
            try
            {
                return string.Format(format, args);
            }
            catch (System.FormatException)
            {
                return format;
            }
        }
    }
}
