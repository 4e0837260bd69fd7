/*
 * Drives callbacks on utility objects through Unity coroutines, which callers start with
 * StartCoroutine. Tick coroutines call OnTick every frame. Interval coroutines call OnTickInterval
 * after each wait. Timer coroutines wait a given time and then call OnTimeExpired. Long timers
 * count down in timerInterval steps and skip the subtraction while this component's paused flag is
 * set, so PauseTimers stretches them. PausableYield does the same at 0.1-second steps but checks
 * Game.Instance().paused instead.
 */
using System.Collections;
using UnityEngine;

public class Timer : MonoBehaviour
{
    public static Timer theTimer;
    private bool paused;
    public float timerInterval = 0.5f;
    /// <summary>
    /// The component on the main camera is looked up lazily and cached. A destroyed cached
    /// component tests false, which triggers a fresh lookup.
    /// </summary>
    public static Timer Instance()
    {
        if (!theTimer)
            theTimer = (Timer) Camera.main.GetComponent(typeof(Timer));
        return theTimer;
    }

    public virtual void PauseTimers()
    {
        paused = true;
    }

    public virtual void UnPauseTimers()
    {
        paused = false;
    }

    public virtual IEnumerator RegisterTick(ScriptableUtilityObject utilityObject)
    {
        while (true)
        {
            // The loop stops when OnTick returns true or when the object has been destroyed or is
            // null.
            if (utilityObject && !utilityObject.OnTick(Time.deltaTime))
            {
                yield return null;
            }
            else
            {
                break;
            }
        }
    }

    public virtual IEnumerator RegisterTickInterval(ScriptableUtilityObject utilityObject, float interval)
    {
        while (utilityObject)
        {
            // The wait comes before each call, so the first OnTickInterval happens one interval
            // after the coroutine starts.
            yield return new WaitForSeconds(interval);
            utilityObject.OnTickInterval(interval);
        }
    }

    public virtual IEnumerator RegisterTick(UtilityObject utilityObject)
    {
        while (true)
        {
            if (!utilityObject.OnTick(Time.deltaTime))
            {
                yield return null;
            }
            else
            {
                break;
            }
        }
    }
    public virtual IEnumerator RegisterTimer(ScriptableUtilityObject utilityObject, float time, string reason)
    {
        var remainingWait = time;
        // Waits no longer than one interval are not checked for pause.
        if (time <= timerInterval)
        {
            yield return new WaitForSeconds(time);

            if (utilityObject)
                utilityObject.OnTimeExpired(reason);
        }
        else
        {

            // With time 1.2 and timerInterval 0.5, the loop waits 0.5 (0.7 left) and 0.5 (0.2
            // left), then waits the final 0.2. Each paused step adds 0.5 seconds.
            while (remainingWait > timerInterval)
            {
                yield return new WaitForSeconds(timerInterval);
                if (!paused)
                    remainingWait -= timerInterval;
            }

            yield return new WaitForSeconds(remainingWait);

            if (utilityObject)
                utilityObject.OnTimeExpired(reason);
        }
    }

    public virtual IEnumerator RegisterTimer(UtilityObject utilityObject, float time, string reason)
    {
        var remainingWait = time;
        if (time <= timerInterval)
        {
            yield return new WaitForSeconds(time);
            // UtilityObject is a plain C# class, so only a real null reference is tested here.
            if (utilityObject != null)
                utilityObject.OnTimeExpired(reason);
        }
        else
        {

            while (remainingWait > timerInterval)
            {
                yield return new WaitForSeconds(timerInterval);
                if (!paused)
                    remainingWait -= timerInterval;
            }

            yield return new WaitForSeconds(remainingWait);

            if (utilityObject != null)
                utilityObject.OnTimeExpired(reason);
        }
    }
    public virtual IEnumerator RegisterTimer(UtilityMonoBehaviour utilityObject, float time, string reason)
    {
        var remainingWait = time;
        if (time <= timerInterval)
        {
            yield return new WaitForSeconds(time);
            if (utilityObject)
                utilityObject.OnTimeExpired(reason);
        } 
        else
        {

            while (remainingWait > timerInterval)
            {
                yield return new WaitForSeconds(timerInterval);
                if (!paused)
                    remainingWait -= timerInterval;
            }

            yield return new WaitForSeconds(remainingWait);

            if (utilityObject)
                utilityObject.OnTimeExpired(reason);
        }
    }

    public virtual IEnumerator PausableYield(float time)
    {
        // The fixed 0.1-second step sets how finely a pause is noticed.
        float interval = 0.1f;
        var remainingWait = time;
        if (time <= interval)
        {
            yield return new WaitForSeconds(time);
        }
        else
        {
        
            while (remainingWait > interval)
            {
                yield return new WaitForSeconds(interval);
                if (!Game.Instance().paused)
                    remainingWait -= interval;
            }
            
            // After the loop the remainder lies between 0 and 0.1, and a zero remainder skips the
            // extra wait.
            if (remainingWait > 0)
            {
                yield return new WaitForSeconds(remainingWait);
            }
        }
    }

    public virtual void Main()
    {
    
    }
}
