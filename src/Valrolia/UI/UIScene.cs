namespace Valrolia.UI
{
    /// <summary>
    /// The UI scenes UIController can switch to. Keep closes the current scene and opens none;
    /// Clear does the same.
    /// </summary>
    public enum UIScene
    {
        Main,
        Quiz,
        StartScreen,
        VirtualReality,
        TaskComplete,
        ScoreOverview,
        Credits,
        Keep,
        Clear = Keep
    }
}
