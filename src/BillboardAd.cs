/*
 * Shows a billboard ad image on this object's renderer. The Start coroutine looks up
 * NativeAdController.Instance, shows its loading texture, downloads the image, and then applies it
 * or puts back the original texture on error. isDone turns true once the download finishes, so
 * other code can poll it. When no controller exists, nothing loads and isDone stays false.
 */
using UnityEngine;
using System.Collections;

public class BillboardAd : QUARENEXBaseMonoBehaviour<BillboardAd> {

    public ImageType imageType = ImageType.PNG;
    public string AdId = string.Empty;
    public bool isDone { get; private set; }

    // Use this for initialization
    IEnumerator Start()
    {
		isDone = false;
		NativeAdController controller = NativeAdController.Instance;
		if(controller != null)
		{
            Renderer renderer = GetComponent<Renderer>();
            // Kept so that a failed download can restore the texture the object had before.
            var defaultTexture = renderer.material.mainTexture;

            if (controller.billboardLoadingTexture != null)
            {
                renderer.material.mainTexture = controller.billboardLoadingTexture;
            }

            string url = string.Format("{0}/{1}.{2}", controller.ServerUrl.Trim().TrimEnd('/'), AdId.Trim().TrimStart('/'), imageType.ToString());
			Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);
			tex.Compress(false);
			using (WWW www = new WWW(url))
			{
				yield return www;
				if(string.IsNullOrEmpty(www.error))
				{
					www.LoadImageIntoTexture(tex);
					renderer.material.mainTexture = tex;
				}
				else
				{
					renderer.material.mainTexture = defaultTexture;
				}
				isDone = true;
			}
		}
    }

	public enum ImageType
	{
		PNG, JPG, GIF
	}
}
