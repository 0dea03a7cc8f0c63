/*
 * Shows a profile picture in an Image, either a bundled avatar sprite or a texture downloaded over
 * HTTP with BestHTTP. Setting PhotoUrl picks the source: a value containing the avatar prefix
 * loads a sprite from Resources, anything else starts a download that retries on timeout up to
 * retryDownloadPhotoCount times. Downloaded textures are destroyed when the sprite is replaced and
 * on disable or destroy as photoDestroyTime chooses, while avatar sprites are renamed so that step
 * leaves them alone.
 */
using BestHTTP;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Photo : MonoBehaviour {

	public const string DONT_DESTROY_PHOTO_NAME = "dontDestroy";
	public const string AVATAR_PREFIX = "Avatar";
	public enum PhotoDestoryTime
	{
		OnDisable,
		OnDestory
	}
	public PhotoDestoryTime photoDestroyTime;
	public Image photoRenderer;
    public int retryDownloadPhotoCount;
    private int retriedDownloadPhotoCount;
    HTTPRequest httpRequest;
    private string photoUrl;
    public string PhotoUrl
    {
        get
        {
            return photoUrl;
        }
        set
        {
            photoUrl = value;
            if (string.IsNullOrEmpty(value))
            {
                PhotoTexture = null;
                return;
            }
            PhotoTexture = null;
            if (value.Contains(AVATAR_PREFIX))
            {
                Sprite a = GetAvatar(value);
                // Marks the Resources sprite so DestroyTexture does not destroy its shared
                // texture.
                a.name = DONT_DESTROY_PHOTO_NAME;
                PhotoTexture = a;
            }
            else
            {
                retriedDownloadPhotoCount = 0;
                DownloadTexture();
            }
        }
    }

  
    public static Sprite[] GetAvatars()
    {
        return Resources.LoadAll<Sprite>("Avatars");
    }
    /// <summary>
    /// Takes the number after the prefix as an index into the loaded avatars, so Avatar3 gives
    /// sprites[3]; a value that fails to parse is logged and falls back to index 0.
    /// </summary>
    public static Sprite GetAvatar(string path)
    {
        var sprites = GetAvatars();
        int index = 0;
        try
        {
            index = Convert.ToInt32(path.Replace(AVATAR_PREFIX, String.Empty));
        }catch(Exception e)
        {
            Debug.LogException(e);
        }
        return sprites[index];
        
    }
    public Sprite PhotoTexture
    {
        // overrideSprite is used, so the Image's own sprite stays underneath when this is cleared.
        get { return photoRenderer.overrideSprite; }
        set
        {
            // The previous downloaded texture is destroyed before the new sprite goes in.
            DestroyTexture();
            photoRenderer.overrideSprite = value;
        }
    }
	protected virtual void OnDisable()
	{
		if (photoDestroyTime == PhotoDestoryTime.OnDisable)
			DestroyTexture ();
	}

	protected void OnDestroy()
	{
		if (httpRequest != null) {
			// Callback is cleared first so an aborted request cannot call back into a destroyed
			// object.
			httpRequest.Callback = null;
			if (httpRequest.State == HTTPRequestStates.Processing) {
				httpRequest.Abort ();
			}
			httpRequest.Dispose ();
		}
		if (photoDestroyTime == PhotoDestoryTime.OnDestory) {
			DestroyTexture ();
		}
	}

	private void DownloadTexture()
	{
        // A download still running is for an older URL, so it is dropped for the new one.
        if (httpRequest != null && httpRequest.State == HTTPRequestStates.Processing)
        {
            httpRequest.Callback = null;
            httpRequest.Abort();
        }
        httpRequest = new HTTPRequest (new Uri (photoUrl));
		httpRequest.Callback = OnDownloadComplete;
		httpRequest.Timeout = TimeSpan.FromMilliseconds (20000);
		httpRequest.Send (); 
	}

	private void DestroyTexture()
	{
        if(PhotoTexture != null && PhotoTexture.texture != null && PhotoTexture.name != DONT_DESTROY_PHOTO_NAME)
		    Destroy(PhotoTexture.texture);
	}

	private void OnDownloadComplete(HTTPRequest req, HTTPResponse resp  )
	{
        switch (req.State)
        {
            // Only timeouts retry; errors and aborts leave the image empty.
            case HTTPRequestStates.Finished:
                Texture2D originalT = resp.DataAsTexture2D;
                Rect rec = new Rect(0, 0, originalT.width, originalT.height);
                // Pivot at the centre, 100 pixels per unit.
                PhotoTexture = Sprite.Create(originalT, rec, new Vector2(0.5f, 0.5f), 100f);
                break;
            case HTTPRequestStates.TimedOut:
                if (retriedDownloadPhotoCount < retryDownloadPhotoCount)
                {
                    retriedDownloadPhotoCount++;
                    DownloadTexture();
                }
                break;
            default:
                break;
        }
	}
}
