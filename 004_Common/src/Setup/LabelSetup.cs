namespace Setup
{
    /// <summary>
    /// Names of the label the program is shipped under.
    /// </summary>
    public static class LabelSetup
    {
        public const string LabelName = "Security Client";

        public const string LabelNameNoSpace = "SecurityClient";
    }
}
