/*
 * Plays calm music from Start and switches to panic music when StartChaos is posted; the Play
 * methods fire one-shot effects on soundSource, so effects can overlap without stopping each other
 * or the music.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour 
{
    public AudioSource calmSource;
    public AudioSource soundSource;
    public AudioSource panicSource;

    public AudioClip throwSound;
    public AudioClip jumpSound;
    public AudioClip deathSound;
    public AudioClip impactSound;
    public AudioClip fireballLaunchSound;
	// Use this for initialization
	void Start () 
    {
        calmSource.Play();

        EventDispatcher<int>.AddReceiver(IntegerListener);
	}

    void OnDestroy()
    {
        EventDispatcher<int>.RemoveReceiver(IntegerListener);
    }
    
    void IntegerListener(int data, GameEvent context)
    {
        if(context == GameEvent.StartChaos)
        {
            calmSource.Stop();

            panicSource.Play();
        }
    }

    public void PlayJump()
    {
        // PlayerControls calls this on each jump impulse.
        soundSource.PlayOneShot(jumpSound);
    }

    public void PlayDeath()
    {
        soundSource.PlayOneShot(deathSound);
    }

    public void PlayThrow()
    {
        soundSource.PlayOneShot(throwSound);
    }

	public void PlayImpact()
	{
		soundSource.PlayOneShot(impactSound);
	}

	public void PlayFireball()
	{
		soundSource.PlayOneShot(fireballLaunchSound);
	}
}
