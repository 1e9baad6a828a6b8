// Stands in for the update checker host. There is no update feed here, so asking for a check does nothing.
public static class WinSparkle
{
    public static void win_sparkle_check_update_with_ui() { }
}
