/*
 * Highlights a token. TurnOn shows an image and starts a coroutine that repeatedly grows it from
 * 1.2 to 2 while shrinking GotiImage from 1.2 to 0.6, and TurnOff hides the image and stops the
 * coroutine. When EnableScaleEffect is off, Update also swings the image colour between lerpColor
 * and LerpToColor and back every two seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Highlighter : MonoBehaviour {
    public Image image;
    public Color lerpColor = Color.white;
    public Color LerpToColor = Color.black;
    public bool EnableScaleEffect;
    public float TimeScale;
    public Image GotiImage;
    private Coroutine ScaleCoroutine;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if(!EnableScaleEffect)
        {
		    image.color = Color.Lerp(lerpColor, LerpToColor, Mathf.PingPong(Time.time, 1));
        }
	}

    public void TurnOff()
    {
        image.enabled = false;
        if(ScaleCoroutine!=null)
        {
            StopCoroutine(ScaleCoroutine);
        }
    }

    public void TurnOn()
    {
        // Stopping first means repeated TurnOn calls do not stack scale coroutines.
        TurnOff();
        image.enabled = true;
        ScaleCoroutine = StartCoroutine(ScaleEffect(TimeScale));
    }

    IEnumerator ScaleEffect(float timeScale)
    {
        while(image.enabled)
        {
            float i = 0.0f;
            var imageFrom = new Vector3(1.2f,1.2f,1.2f);
            var imageTo = new Vector3(2f, 2f, 2f);
            var gotiFrom = new Vector3(1.2f, 1.2f, 1.2f);
            var gotiTo = new Vector3(0.6f, 0.6f, 0.6f);
            while (i <= 1.0f)
            {
                image.rectTransform.localScale = Vector3.Lerp(imageFrom, imageTo, i);
                GotiImage.rectTransform.localScale = Vector3.Lerp(gotiFrom, gotiTo, i);
                // Each pass lasts about 1/timeScale seconds. With TimeScale 0, i never grows and
                // both scales stay at their start values. TurnOff leaves both scales wherever the
                // animation stopped.
                i += Time.deltaTime * timeScale;
                yield return null;
            }
            image.rectTransform.localScale = imageTo;
        }
    }
}
