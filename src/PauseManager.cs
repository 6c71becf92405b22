/*
 * Reference-counts pause requests by caller id. The game pauses, setting Time.timeScale to 0 and
 * raising OnPause, when the first id asks. It resumes, raising OnUnPause, only when the last id is
 * released. The single instance is created eagerly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PauseManager
{
    public const string PAUSE_CALLER_UNIRATE = "unirate";
    public const string PAUSE_CALLER_ONEXIT = "exit";
    public const string PAUSE_CALLER_CB = "chartboost";

    private int numOfPauses = 0;

    private static PauseManager instance = new PauseManager();

    public event Action OnPause;
    public event Action OnUnPause;

    private List<string> pausers = new List<string>();

    public bool isPaused { get; private set; }

    public static PauseManager sharedManager()
    {
        return instance;
    }


    public void Pause(string pauserID)
    {
        lock (this)
        {
            // A repeated Pause from the same id is ignored, so one UnPause from that id always
            // balances it.
            if (!pausers.Contains(pauserID))
            {
                pausers.Add(pauserID);
                numOfPauses++;
                if (numOfPauses > 0)
                {
                    if (!isPaused)
                    {
                        Time.timeScale = 0.0f;

                        if (this.OnPause != null)
                        {
                            OnPause();
                        }
                        isPaused = true;
                    }
                }
            }
        }
    }


    public void UnPause(string pauserID)
    {
        lock (this)
        {
            if (pausers.Contains(pauserID))
            {
                pausers.Remove(pauserID);
                // Unknown ids are ignored, so numOfPauses matches the number of ids held. For
                // example, holding unirate and exit gives 2, and releasing only one keeps the game
                // paused.
                numOfPauses--;

                if (numOfPauses <= 0)
                {
                    if (isPaused)
                    {
                        numOfPauses = 0;
                        Time.timeScale = 1.0f;
                        if (this.OnUnPause != null)
                        {
                            OnUnPause();
                        }
                        isPaused = false;
                    }
                }
            }
        }
    }
}
