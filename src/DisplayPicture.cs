using UnityEngine;
using UnityEngine.UI;
using System.IO;
using BusSimulator.BackendController;

/// <summary>
/// Shows the player's profile picture. It falls back to DefaultPhoto when a Facebook event arrives
/// with no picture.
/// </summary>
public class DisplayPicture : MonoBehaviour
{
    public Image DisplayPhoto;
    public Sprite DefaultPhoto;

    private void OnEnable()
    {
        EventManager.AddListener<UIEvent.SetProfilePictureFromFB>(SetDisplayPicture);
        EventManager.AddListener<UIEvent.LoadUI>(OnLoadUI);
        CheckProfilePicture();
    }
    
    private void OnDisable()
    {
        EventManager.RemoveListener<UIEvent.SetProfilePictureFromFB>(SetDisplayPicture);
        EventManager.RemoveListener<UIEvent.LoadUI>(OnLoadUI);

    }

    void OnLoadUI(UIEvent.LoadUI e)
    {
        CheckProfilePicture();
    }

    void SetDisplayPicture(Sprite sprite)
    {
        this.DisplayPhoto.sprite = sprite;
    }

    void SetDisplayPicture(UIEvent.SetProfilePictureFromFB e)
    {
        if (e.Picture != null)
            DisplayPhoto.sprite = Sprite.Create(e.Picture.texture, new Rect(0, 0, e.Picture.texture.width, e.Picture.texture.height), new Vector2(.5f, .5f));
        else
            DisplayPhoto.sprite = DefaultPhoto;
    }

    void CheckProfilePicture()
    {
        // Order of checks: the sprite cached on AccountController first (read from Facebook or from
        // the PNG before), then the PNG under persistentDataPath if the account is linked to
        // Facebook. If neither applies, the image is left as it is.
        if ((AccountController.Instance.FacebookUserInfo != null || AccountController.Instance.isConnectedWithFB()) && AccountController.Instance.ProfilePicture != null)
            SetDisplayPicture(AccountController.Instance.ProfilePicture);
        else if (AccountController.Instance.isConnectedWithFB())
        {
            string imagePath = Application.persistentDataPath + "/ProfilePicture.png";

            if (File.Exists(imagePath))
            {
                byte[] bytes = File.ReadAllBytes(imagePath);
                // The 2x2 size is only initial, because LoadImage resizes the texture to the
                // decoded image.
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);

                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                SetDisplayPicture(sprite);
                // Stored on AccountController, so later checks reuse it without a file read.
                AccountController.Instance.ProfilePicture = sprite;
            }
        }
    }
}
