// Stands in for Prime31's Etcetera plugin for Android (EtceteraAndroid): the SMS composer has no phone
// here, so it prints the message it would open for sending.
public static class EtceteraAndroid
{
    public static void showSMSComposer(string message)
    {
        PluginOutput.Print("SMS composer: " + message);
    }
}
