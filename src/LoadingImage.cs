using UnityEngine;

public class LoadingImage : MonoBehaviour
{
    public Transform Loading_Image;

	// Update is called once per frame
    void Update()
    {
        // The image turns 180 degrees per second, one full turn every two seconds at any frame
        // rate.
        Loading_Image.Rotate(Vector3.back * Time.deltaTime * 180);
    }
}
