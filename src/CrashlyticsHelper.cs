/// <summary>
/// Static key-value, log and user-identity calls; each method body is empty, so every call has no
/// effect.
/// </summary>
public static class CrashlyticsHelper
{
    public static void SetKeyValue<T>(string key, T value) { }

    public static void Log(params object[] messageParams) { }

    public static void SetUserIdentifier(string id) { }

    public static void SetUserName(string name) { }

}
