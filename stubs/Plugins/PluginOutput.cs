// Stand-in helper (no vendor counterpart): where the plugin stand-ins print what the device would show
// (Play Games notifications, the SMS composer). The player or a test may point it elsewhere.
using System;

public static class PluginOutput
{
    public static Action<string> Print = Console.WriteLine;
}
