using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time, each on a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>A fresh scene after its first frame, then the example's commands, ';' between them.</summary>
    public static Session start(string commands = "") => new Session(TextWriter.Null).then(commands);

    public static Session then(this Session session, string commands)
    {
        if (Time.frameCount == 0)
        {
            Player.RunFrame();
        }
        foreach (string command in commands.Split(';'))
        {
            session.run(command);
        }
        return session;
    }

    /// <summary>Runs the commands and answers what the engine printed meanwhile (Debug.Log, OpenURL).</summary>
    public static string printed(this Session session, string commands)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            session.then(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    /// <summary>The object of that name, shown or not.</summary>
    public static GameObject named(string name) => Player.objects.First(o => o.name == name);

    public static float round(float value) => (float)System.Math.Round(value, 3);

    /// <summary>An angle in degrees as -180..180, rounded.</summary>
    public static float angle(float degrees) => round(((degrees % 360) + 540) % 360 - 180);
}

public class StartTests
{
    [Fact]
    public void startsAtWebcamStepWithPanelsHidden()
    {
        Session session = Play.start("frames 2");
        Assert.Equal(ConfigState.GET_WEBCAM, session.scene.processManager.currentState);
        Assert.False(session.scene.instructionPanel.activeSelf);
        Assert.False(session.scene.controllerSelect.activeSelf);
        Assert.False(session.scene.configDisplay.activeSelf);
    }
}
