/*
 * Checks scene behaviours by starting a session from a semicolon-separated command script, reading
 * component state, then running more commands with then and reading again. Vectors and numbers are
 * compared as rounded strings so that float noise does not fail an assert.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>The scene's behaviours.</summary>
public class BehaviourTests
{
    /// <summary>
    /// Joins the three components after Play.round, so a vector reads like "1 0 0" and can be
    /// compared as text.
    /// </summary>
    static string round(Vector3 v) => string.Join(" ", new[] { v.x, v.y, v.z }.Select(Play.round));

    [Fact]
    public void facePlayerNamesTheDeviceAndReadsFromThePlayer()
    {
        Session session = start("connect 0 HMD H0;pose 0 0 1.5 0;connect 2 VIVE-C S2;click TrackedDeviceOne SetDeviceIndex 2;pose 2 0 1.5 2");
        Transform label = named("TrackedDeviceOne").transform.Find("Label");
        Assert.Equal("", label.GetComponent<TextMesh>().text);
        session.then("pose 2 2 1.5 0");
        Assert.Equal("Device2", label.GetComponent<TextMesh>().text);
        // The expected forward equals the unit direction from device 0's pose (0 1.5 0) to device
        // 2's new pose (2 1.5 0), reading the numbers after the index as x y z.
        Assert.Equal("1 0 0", round(label.forward));
    }

    [Fact]
    public void alphaFadeMakesTheBodyTransparentAndPulses()
    {
        start("connect 1 VIVE-C S1 left;frames 3");
        Material material = named("Controller (left)").transform.Find("Model/body").GetComponent<Renderer>().material;
        Assert.Equal("Sprites/Default", material.shader.name);
        Assert.Null(material.mainTexture);
        // Because sine stays within -1 to 1, the expected alpha swings between 0.05 and 0.55
        // around 0.3; it is compared to five decimals.
        Assert.Equal(0.3f + Mathf.Sin(Time.time * 2) / 4, material.color.a, 5);
    }

    [Fact]
    public void rectResetKeepsTheScreenSizeAtTheOrigin()
    {
        Session session = start();
        RectTransform background = (RectTransform)named("Background").transform;
        background.localPosition = new Vector3(5, 5, 0);
        session.then("screen 1280 720");
        Assert.Equal((1280f, 720f), (background.sizeDelta.x, background.sizeDelta.y));
        // The position moved to 5 5 0 returns to the origin on resize, while sizeDelta takes the
        // new 1280 by 720.
        Assert.Equal("0 0 0", round(background.localPosition));
    }

    [Fact]
    public void resizeWithParentCameraPlaysItsWebcamAtTheCameraWidth()
    {
        start("screen 2560 1080;frames 1");
        GameObject preview = named("WebcamPreview");
        WebCamTexture webcam = (WebCamTexture)preview.GetComponent<RawImage>().texture;
        Assert.Equal(("XSplitBroadcaster", 1920, 1080, true), (webcam.deviceName, webcam.requestedWidth, webcam.requestedHeight, webcam.isPlaying));
        // The aspect lock gives the camera 0.75 of a 2560 screen, which is 1920 pixels, the width
        // asked of the webcam; 480 is a quarter of that.
        Assert.Equal(480f, ((RectTransform)preview.transform).sizeDelta.x);
    }

    [Fact]
    public void testThrowHoldsThenThrowsWithTheControllersMotion()
    {
        Session session = start("click Thrower SetDeviceIndex 3;connect 3 VIVE-C S3;pose 3 1 1 0;touch 3 Trigger;frames 1");
        GameObject ball = Player.objects.Single(o => o.name == "ThrowBall(Clone)");
        Assert.Equal("1 1 0", round(ball.transform.position));
        Assert.Same(named("AttachPoint").GetComponent<Rigidbody>(), ball.GetComponent<FixedJoint>().connectedBody);

        session.scene.cameraRig.transform.localRotation = Quaternion.Euler(0, 90, 0);
        session.then("velocity 3 0 0 2 0 3 0;untouch 3 Trigger");
        Rigidbody body = ball.GetComponent<Rigidbody>();
        Assert.Null(ball.GetComponent<FixedJoint>());
        // With the rig turned 90 degrees about y, the given velocity 0 0 2 comes out as world 2 0
        // 0, while the spin 0 3 0 about that same axis is unchanged.
        Assert.Equal(("2 0 0", "0 3 0", 3f), (round(body.velocity), round(body.angularVelocity), Play.round(body.maxAngularVelocity)));
        session.then("wait 14.5");
        Assert.Contains(ball, Player.objects);
        session.then("wait 0.5");
        // The ball is still present 14.5 seconds after release and gone by 15, so its timed
        // destroy falls between the two.
        Assert.DoesNotContain(ball, Player.objects);
    }
}
