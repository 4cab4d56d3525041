namespace OpacityWindowWpf
{
    /// <summary>
    /// Punch hole of the guide's main screen. GuideDocuments copies these once, when its type is
    /// initialized, so the host sets them before the first GuideMainMenu is built.
    /// </summary>
    public static class GuideMain
    {
        public static int PunchHoleLocationX;
        public static int PunchHoleLocationY;
        public static int PunchHoleWidth;
        public static int PunchHoleHeight;
    }
}
