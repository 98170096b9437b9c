/*
 * Shows the cleared-platform count posted with the Score event in this object's Text element;
 * other events are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour 
{
	Text textElement;


	void Awake()
	{
		textElement = GetComponent<Text>();
		EventDispatcher<int>.AddReceiver(IntegerListener);
	}

	void OnDestroy()
	{
		EventDispatcher<int>.RemoveReceiver(IntegerListener);
	}
	
	void IntegerListener (int data, GameEvent context)
	{
		if(context == GameEvent.Score)
		{
            Debug.Log("SCORE");
			textElement.text = "YOU CLEARED " + data + " PLATFORMS";
		}
	}
}
