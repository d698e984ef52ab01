using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time, each on a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    /// <summary>A fresh scene after its first frame, driven by the example's commands.</summary>
    public static Session start()
    {
        Session session = new Session(TextWriter.Null);
        Player.RunFrame();
        return session;
    }

    [Fact]
    public void startsAtWebcamStepWithPanelsHidden()
    {
        Session session = start();
        session.run("frames 2");
        Assert.Equal(ConfigState.GET_WEBCAM, session.scene.processManager.currentState);
        Assert.False(session.scene.instructionPanel.activeSelf);
        Assert.False(session.scene.controllerSelect.activeSelf);
        Assert.False(session.scene.configDisplay.activeSelf);
    }
}
