// Stand-in for the UniRate rating-prompt plug-in: keeps its settings; a test answers the prompt.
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

    public event Action OnUserAttemptToRate;
    public event Action OnUserDeclinedToRate;

    public static UniRate Create()
    {
        if (Instance == null)
            Instance = new UniRate();
        return Instance;
    }

    public void AnswerPromptForTest(bool rate)
    {
        Action handler = rate ? OnUserAttemptToRate : OnUserDeclinedToRate;
        if (handler != null)
            handler();
    }

    public static void ResetForTest()
    {
        Instance = null;
    }
}
