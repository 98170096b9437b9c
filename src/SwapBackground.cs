/*
 * Plays a fixed intro state on this object's Animator when StartChaos is posted, and stops
 * listening when destroyed.
 */
using UnityEngine;

public class SwapBackground : MonoBehaviour {

	private Animator animatorRef;

	// Use this for initialization
	void Start () {

		animatorRef = GetComponent<Animator>();

		EventDispatcher<int>.AddReceiver(IntegerListener);
	}

	void OnDestroy()
	{
		EventDispatcher<int>.RemoveReceiver(IntegerListener);
	}
	
	void IntegerListener(int data, GameEvent gameEvent)
	{
		if(gameEvent == GameEvent.StartChaos)
		{
			animatorRef.Play("Intro-ShitsReal");	
		}
	}


}
