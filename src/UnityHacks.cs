/*
 * Three Unity sample components. Two start looping iTween animations on their own GameObject when
 * Start runs. The third draws an information label and a button that opens a web page.
 */
using UnityEngine;

public class MoveSample : MonoBehaviour 
{		
	void Start()
	{
		// Moves 2 units along x after a 0.1 s delay, then ping-pongs back and forth indefinitely.
		iTween.MoveBy( gameObject, iTween.Hash( "x", 2, "easeType", "easeInOutExpo", "loopType", "pingPong", "delay", .1 ) );
	}
}

public class RotateSample : MonoBehaviour 
{		
	void Start()
	{
		iTween.RotateBy( gameObject, iTween.Hash( "x", .25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4 ) );
	}
}

public class SampleInfo : MonoBehaviour 
{		
	void OnGUI()
	{		
		GUILayout.Label( "iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code." );
	
		GUILayout.BeginHorizontal();
		GUILayout.Label ("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
		// GUILayout.Button returns true only on the frame it is clicked, so the page opens once
		// per click.
		if (GUILayout.Button ("http://itween.pixelplacement.com"))
			Application.OpenURL("http://itween.pixelplacement.com");
		GUILayout.EndHorizontal();
	}	
}
