/*
 * Appends a growing run of dots to baseText once every updateRate seconds, and starts over with no
 * dots after three.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LoadingText : MonoBehaviour {
    private int dotCount = 0;
    private float passedTime = 0;
    public float updateRate = 0.5f;
    public string baseText;
    private Text _textComponent;

    private Text TextComponent
    {
        get
        {
            if (_textComponent == null)
            {
                _textComponent = GetComponent<Text>();
            }
            return _textComponent;
        }
    }

	void Start ()
    {
		
	}
	
	void Update () {
        if (passedTime >= updateRate)
        {
            var str = new StringBuilder(baseText);
            dotCount++;
            // The count runs 1, 2, 3, 0, so at the default 0.5 rate one full cycle takes about two
            // seconds.
            if(dotCount > 3) dotCount = 0;

            for (int i = 0; i < dotCount; i++)
            {
                str.Append('.');
            }
            TextComponent.text = str.ToString();

            passedTime = 0;
        }
        else
        {
            // A frame that redraws resets the timer to zero without adding its own delta.
            passedTime += Time.deltaTime;
        }
	}
}
