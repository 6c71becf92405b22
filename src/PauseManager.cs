using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Counted pause: time stops on the first distinct pauser and resumes only when all have unpaused.
/// </summary>
public class PauseManager
{
    public const string PAUSE_CALLER_UNIRATE = "unirate";
    public const string PAUSE_CALLER_ONEXIT = "exit";
    public const string PAUSE_CALLER_CB = "chartboost";

    private int numOfPauses = 0;

    private static PauseManager instance = new PauseManager();

    private event Action OnPauseAction;
    private event Action OnUnPauseAction;

    private List<string> pausers = new List<string>();

    public bool isPaused { get; private set; }

    public static PauseManager sharedManager()
    {
        return instance;
    }


    public event Action OnPause
    {
        // Synchronized accessors lock the instance, matching the lock(this) in Pause and UnPause.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            OnPauseAction = (Action)Delegate.Combine(this.OnPauseAction, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            OnPauseAction = (Action)Delegate.Remove(this.OnPauseAction, value);
        }
    }

    public event Action OnUnPause
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            OnUnPauseAction = (Action)Delegate.Combine(this.OnUnPauseAction, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            OnUnPauseAction = (Action)Delegate.Remove(this.OnUnPauseAction, value);
        }
    }


    public void Pause(string pauserID)
    {
        lock (this)
        {
            // The same id pausing twice counts once, and one UnPause from it releases it.
            if (!pausers.Contains(pauserID))
            {
                pausers.Add(pauserID);
                numOfPauses++;
                if (numOfPauses > 0)
                {
                    if (!isPaused)
                    {
                        Time.timeScale = 0.0f;

                        if (this.OnPauseAction != null)
                        {
                            OnPauseAction();
                        }
                        // isPaused is set after the handlers run, so handlers still see false.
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
                numOfPauses--;

                if (numOfPauses <= 0)
                {
                    if (isPaused)
                    {
                        // Resets the count in case it went negative.
                        numOfPauses = 0;
                        Time.timeScale = 1.0f;
                        if (this.OnUnPauseAction != null)
                        {
                            OnUnPauseAction();
                        }
                        isPaused = false;
                    }
                }
            }
        }
    }
}
