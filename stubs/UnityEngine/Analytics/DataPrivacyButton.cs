// Stand-in for UnityEngine.Analytics.DataPrivacyButton: a Button; no data privacy page is fetched or opened.
namespace UnityEngine.Analytics
{
    public class DataPrivacyButton : UI.Button { }
}
