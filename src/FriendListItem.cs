/*
 * Shows one friend row. Setup sets the name and asks the Graph API for a 150-pixel square profile
 * picture, which the callback turns into the row's sprite. A click stores the friend in GameSetup,
 * sets a challenge flag in PlayerPrefs and creates a private table.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;


public class FriendListItem : MonoBehaviour
{
    public Text message;
    public Text name;
    public Image image;
    private friends item;

    public void Setup(friends item)
    {
        this.item = item;
        name.text = item.name;
        FB.API("https://graph.facebook.com/v3.0/" + item.id + "/picture?type=square&height=150&width=150", HttpMethod.GET, DisplayProfilePic);

    }

    private void DisplayProfilePic(IGraphResult result)
    {
        Debug.Log(result);
        if (result.Texture != null)
        {
            // The rect assumes the 150 by 150 size requested in Setup.
            image.sprite = Sprite.Create(result.Texture, new Rect(0, 0, 150, 150), new Vector2());
        }
    }

    public void HandleClick()
    {
        GameSetup.friendfbID = item.id;
        GameSetup.friendfbname = item.name;
        Debug.Log("Friend FB ID = " + GameSetup.friendfbID);
        PlayerPrefs.SetInt("challange",1);
        GameSetup.instance.createPrivateTable();
    }



}
