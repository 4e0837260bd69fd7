/*
 * Provides do-nothing default callbacks for a MonoBehaviour that Timer.RegisterTimer can notify
 * through OnTimeExpired.
 */
using System.Collections;
using UnityEngine;

public class UtilityMonoBehaviour : MonoBehaviour
{

    public virtual bool OnTick(float deltaTime)
    {
        return false;
    }

    public virtual void OnTickInterval(float deltaTime)
    {
    }
    
    public virtual IEnumerable OnTimeExpired(string reason)
    {
        return null;
    }
}
