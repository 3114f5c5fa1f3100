// Stand-in for the UnityEngine.Assertions namespace that src names in its using lines; no assertion is called.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
