/*
 * A collectible coin driven by a state machine of CoinState components. It idles until a collider
 * tagged PlayerCollider enters, which hands control to the grabbed state. Reset returns it to idle
 * at its starting position and reactivates it.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
	FiniteStateMachine<CoinState> stateMachine;
    Vector3 startingPosition;
    Collider coinCollider;
    AudioSource soundOnGrabbed;
    MovieClip movieClip;
	
	public Collider Collider { get { return coinCollider; } }
    public AudioSource SoundOnGrabbed { get { return soundOnGrabbed; } }
    public CoinState CurrentState { get { return (CoinState)stateMachine.CurrentState; } }
    public MovieClip MovieClip { get { return movieClip; } }

    public void SetState<T>()
    {
        stateMachine.SetState<T>();
    }

    private void Awake()
    {
        stateMachine = new FiniteStateMachine<CoinState>(gameObject);
        movieClip = GetComponentInChildren<MovieClip>();
        soundOnGrabbed = GetComponent<AudioSource>();
        coinCollider = GetComponent<Collider>();
        // Recorded once in Awake so that Reset can return the coin here.
        startingPosition = gameObject.transform.position;
    }

    void Start()
    {
        MovieClip.HideOutsideThisCamera(LevelController.Instance.GameCamera.NativeCamera);
        SetState<CoinStateIdle>();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Other colliders are ignored; the current state decides what a player contact does.
        if (other.CompareTag("PlayerCollider"))
        {
            CurrentState.OnPlayerTriggerEnter(other);
        }
    }

    public void Reset()
    {
        SetState<CoinStateIdle>();
        transform.position = startingPosition;
        gameObject.SetActive(true);
    }

}
