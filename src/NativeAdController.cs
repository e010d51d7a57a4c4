/*
 * Holds the ad server address and loading texture that billboards read.
 */
using UnityEngine;

public class NativeAdController : QUARENEXBaseMonoBehaviour<NativeAdController> {

    public string ServerUrl = string.Empty;

    public Texture2D  billboardLoadingTexture;

}
