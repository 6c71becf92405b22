// Stand-in for the UniRate rating-prompt plug-in: keeps its settings; no prompt is shown.
using System;

public class UniRate
{
    public static UniRate Instance { get; private set; }

    public int eventsUntilPrompt;
    public float daysUntilPrompt;
    public int usesUntilPrompt;
    public float usesPerWeekForPrompt;
    public float remindPeriod;
    public bool autoLocalization;
    public bool promptAtLaunch;
    public bool onlyPromptIfLatestVersion;
    public bool useCustomizedPromptView;

    /// <summary>
    /// No prompt runs in this stub, so neither event is ever raised.
    /// </summary>
    public event Action OnUserAttemptToRate;
    public event Action OnUserDeclinedToRate;

    public static UniRate Create()
    {
        if (Instance == null)
            Instance = new UniRate();
        return Instance;
    }

    public static void ResetForTest()
    {
        Instance = null;
    }
}
