/// <summary>
/// Hash of the app package's signing certificate for the server's lock check. This build runs
/// from no signed package, so there is no certificate and the hash is empty.
/// </summary>
public static class SignatureVerify
{
    public static string GetHash()
    {
        return "";
    }
}
