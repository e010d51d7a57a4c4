/*
 * Tests that BillboardAd loads its image from the NativeAdController's server URL joined with its
 * AdId. The download goes through the WWW stub to a local ImageServer that serves a folder of
 * files. Each billboard starts with an original texture. A found image replaces it with a new
 * texture sized from the PNG, a missing one brings the original back, and with no controller
 * nothing loads. WaitFor pumps frames against the real clock, because the download runs as a real
 * HTTP task.
 */
using System;
using System.IO;
using System.Threading;
using Servers;
using UnityEngine;
using Xunit;

public class BillboardAdTests : GameTest
{
    // A 2x3 red PNG.
    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAADCAIAAAA2iEnWAAAAEElEQVR42mP4z8AARAwoFABE0AX7TM5xDwAAAABJRU5ErkJggg==");
    private readonly string folder;
    private readonly Texture2D original = new Texture2D(8, 8, TextureFormat.DXT1, false);
    private readonly Texture2D loading = new Texture2D(1, 1, TextureFormat.DXT1, false);

    public BillboardAdTests()
    {
        // Inside the prefs folder, which GameTest deletes.
        folder = Directory.CreateDirectory(Path.Combine(PrefsFolder, "ads")).FullName;
        // This is the only file, so the "winter" ad's download fails.
        File.WriteAllBytes(Path.Combine(folder, "summer.PNG"), Png);
    }

    private void AdServer(string serverUrl)
    {
        var controller = new GameObject("NativeAds").AddComponent<NativeAdController>();
        controller.ServerUrl = serverUrl;
        controller.billboardLoadingTexture = loading;
    }

    // A billboard as the scene holds it: its renderer showing the original texture, then the ad.
    private BillboardAd Billboard(string adId)
    {
        var board = new GameObject("Billboard");
        // Inactive during setup, so BillboardAd starts only after its renderer texture and AdId
        // are in place.
        board.SetActive(false);
        board.AddComponent<Renderer>().material.mainTexture = original;
        var ad = board.AddComponent<BillboardAd>();
        ad.AdId = adId;
        board.SetActive(true);
        return ad;
    }

    private static void WaitFor(Func<bool> condition)
    {
        // A real-time deadline, because the download completes on its own task; the sleep gives
        // that task time between frames.
        var end = DateTime.UtcNow.AddSeconds(5);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out waiting for the download");
            Host.RunFrames(1);
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void ExistingImageEndsOnTheRendererAndMissingOneRestoresTheOriginal()
    {
        using (var server = new ImageServer(folder))
        {
            AdServer(server.Url);
            var found = Billboard("summer");
            var missing = Billboard("winter");
            WaitFor(() => found.isDone && missing.isDone);

            var texture = found.GetComponent<Renderer>().material.mainTexture;
            Assert.IsType<Texture2D>(texture);
            Assert.NotSame(original, texture);
            Assert.NotSame(loading, texture);
            // 2 by 3 is the PNG's own size, read from its header, so this is the downloaded image
            // and not the 8 by 8 original.
            Assert.Equal(2, texture.width);
            Assert.Equal(3, texture.height);
            Assert.Same(original, missing.GetComponent<Renderer>().material.mainTexture);
        }
    }

    [Fact]
    public void NothingLoadsWithoutControllerAndSlashesBetweenServerAndIdAreTrimmed()
    {
        var alone = Billboard("summer");
        // Thirty frames with no controller leave the ad unfinished and the original texture in
        // place.
        Host.RunFrames(30);
        Assert.False(alone.isDone);
        Assert.Same(original, alone.GetComponent<Renderer>().material.mainTexture);

        using (var server = new ImageServer(folder))
        {
            // The server serves only "/summer.PNG", not "//summer.PNG".
            AdServer(" " + server.Url + "/ ");
            var ad = Billboard("/summer");
            WaitFor(() => ad.isDone);
            // Width 2 shows the image arrived, so the spaces and slash around the URL and the
            // slash before the id were all trimmed.
            Assert.Equal(2, ad.GetComponent<Renderer>().material.mainTexture.width);
        }
    }
}
