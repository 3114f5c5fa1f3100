// Stand-in for the ApplicationChrome Android helper: keeps the status and navigation bar settings; no system bar changes.
public static class ApplicationChrome
{
    public enum States { Unknown, Visible, VisibleOverContent, TranslucentOverContent, Hidden }

    public static bool dimmed { get; set; }
    public static States statusBarState { get; set; }
    public static States navigationBarState { get; set; }
    public static uint statusBarColor { get; set; }
    public static uint navigationBarColor { get; set; }
}
