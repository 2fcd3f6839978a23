/*
 * Serves the house-ad feed and its images from a local TCP listener that the test installs as
 * HttpClient's default proxy, so the game's proxied requests reach it instead of the network. The
 * listener answers the feed path with a three-game JSON, answers one image path with 404 and
 * answers every other path with one bundled PNG, counting image requests as it goes. The single
 * test checks the parsed lists, the image files cached under the data folder, the More Games list,
 * clicks on the featured ad, and how many images a restart asks for again.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>House ads from a listener of the test's own on 127.0.0.1, reached as HttpClient's proxy.</summary>
public class HouseAdTests : GameTest
{
    /// <summary>
    /// Port 0 lets the system choose a free port; the constructor reads the chosen one back from
    /// LocalEndpoint to build the proxy address.
    /// </summary>
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    /// <summary>
    /// Saved so Dispose can put back the process-wide default proxy; test parallelization is off,
    /// so no other test runs while this proxy is set.
    /// </summary>
    readonly IWebProxy proxy = HttpClient.DefaultProxy;
    /// <summary>
    /// Incremented on the listener thread with Interlocked and read by the test thread.
    /// </summary>
    int imageRequests;

    /// <summary>
    /// alpha is featured with both images, beta is not featured and has an empty featured image,
    /// and broken is featured but its plain image path gets a 404.
    /// </summary>
    const string JSON = @"{""success"":true,""games"":[
        {""buildId"":""alpha"",""ios"":""https://apps.example/ios/alpha"",""android"":""https://apps.example/android/alpha"",""image"":""http://mygames.example/alpha.png"",""featuredImage"":""http://mygames.example/alpha_featured.png"",""featured"":true,""updated"":3},
        {""buildId"":""beta"",""ios"":""https://apps.example/ios/beta"",""android"":""https://apps.example/android/beta"",""image"":""http://mygames.example/beta.png"",""featuredImage"":"""",""featured"":false,""updated"":2},
        {""buildId"":""broken"",""ios"":""x"",""android"":""x"",""image"":""http://mygames.example/missing.png"",""featuredImage"":""http://mygames.example/broken_featured.png"",""featured"":true,""updated"":1}]}";

    public HouseAdTests()
    {
        listener.Start();
        // For plain http URLs a proxied request line carries the absolute URL, which is what the
        // listener matches on.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        byte[] png = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "PreloadedFeaturedAd", "tower_stack.png"));
        // A background thread cannot keep the test process alive; it ends when Stop in Dispose
        // makes the blocked accept throw, which the catch clauses swallow.
        new Thread(() => {
            try {
                while (true) {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream()) {
                        StreamReader reader = new StreamReader(stream);
                        // The request line is method, target and version separated by spaces, so
                        // index 1 is the URL.
                        string url = reader.ReadLine().Split(' ')[1];
                        // Headers are skipped up to the blank line; no request body is read.
                        while (reader.ReadLine() != "") { }
                        byte[] body = url.Contains("/api?buildId=stairs") ? Encoding.UTF8.GetBytes(JSON) : url.EndsWith("missing.png") ? null : png;
                        // A 404 for missing.png still counts as an image request.
                        if (url.EndsWith(".png")) Interlocked.Increment(ref imageRequests);
                        string head = body == null ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n" : "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\n";
                        // Connection: close, together with disposing the client, gives each
                        // request its own connection.
                        stream.Write(Encoding.ASCII.GetBytes(head + "Connection: close\r\n\r\n"));
                        if (body != null) stream.Write(body);
                    }
                }
            } catch (SocketException) { } catch (ObjectDisposedException) { }
        }) { IsBackground = true }.Start();
    }

    public override void Dispose()
    {
        listener.Stop();
        HttpClient.DefaultProxy = proxy;
        base.Dispose();
    }

    [Fact]
    public void HouseAds_FetchedCachedAndShownInTheFeaturedAdAndMoreGames()
    {
        Do("wait 3.5");
        FramesUntil(() => HouseAd.isReady);
        // The total counts all three entries, broken included.
        Assert.Equal(3, HouseAd.totalHouseAd);
        // broken drops out here because its image 404s.
        Assert.Equal(new[] { "https://apps.example/android/alpha", "https://apps.example/android/beta" }, HouseAd.allPerfectHouseAd.Select(a => a.getUrlBasedOnPlatform));
        // beta drops out because it is not featured, while broken stays because its featured image
        // is served; broken's link is its literal "x".
        Assert.Equal(new[] { "https://apps.example/android/alpha", "x" }, HouseAd.allPerfectFeaturedAd.Select(a => a.getUrlBasedOnPlatform));
        string images = Path.Combine(dataPath, "HouseAd", HouseAd.HOUSE_AD_DIRECTORY);
        Assert.True(File.Exists(Path.Combine(images, "alpha.png")) && File.Exists(Path.Combine(images, "alpha_featured.png")));

        Do("click MoreGames", "wait 0.1");
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<MoreGameUiItem>().Length);
        // Seeds the saved last-shown featured ad before Play so the featured slot picks alpha.
        PlayerPrefs.SetInt(HouseAd.LAST_SHOWED_FEATURED_AD_STRING, 1);
        Do("click MoreGameItem(Clone)", "click Back", "click Play", "wait 1");
        // The first alpha link comes from clicking the More Games item; clicking the featured
        // image adds the second one counted below.
        Assert.Contains("[url] https://apps.example/android/alpha", Output);
        Assert.Equal(8, Find("FeaturedAdImage").GetComponent<UnityEngine.UI.RawImage>().texture.width);
        Do("click FeaturedAdImage", "wait 1");
        Assert.Equal(2, Output.Split("[url] https://apps.example/android/alpha").Length - 1);
        Assert.False(Find("FeaturedAd").activeSelf);

        int requested = imageRequests;
        Restart();
        Do("wait 3.5");
        FramesUntil(() => HouseAd.isReady);
        // After the restart only two more image requests go out, while the house-ad list reports
        // every entry loaded from the saved files.
        Assert.Equal(requested + 2, imageRequests);
        Assert.True(HouseAd.allPerfectHouseAd.All(a => a.loadedFromDisc));
    }
}
