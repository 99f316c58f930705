/*
 * Base for coin states: caches the parent Coin and ignores player contact by default.
 */
using UnityEngine;

public class CoinState : State
{
    protected Coin coin;

    public virtual void Awake()
    {
        coin = GetComponentInParent<Coin>();
    }

    public virtual void OnPlayerTriggerEnter(Collider other)
    {
    }
}
