/*
 * Runs the example program end to end by feeding a script of typed commands through the console
 * and checking what it prints and the save file it writes. Play resets the engine, swaps standard
 * input, output and error, runs Program.Main on a data folder and hands back everything printed.
 * The tutorial test chains three runs over one folder, so settings saved by one run must show up
 * in the next. The hover test passes null so each run uses the fresh folder that Play's own reset
 * just created.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Kit;

// The start: the example program played from typed input, as the README runs it.
public class ExampleTests
{
    static string Play(string dir, string input)
    {
        // Fresh comes before the null fallback below is read, so a null dir resolves to the new
        // temporary folder from this call and not a previous one.
        Kit.Fresh();
        var output = new StringWriter();
        TextWriter stdout = Console.Out, stderr = Console.Error;
        TextReader stdin = Console.In;
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        // Error output is thrown away, so only standard output is returned and compared.
        Console.SetError(TextWriter.Null);
        // The finally block puts back the real console streams even when Main throws, so a failing
        // run does not leave later tests reading scripted input.
        try { Program.Main(new[] { dir ?? Application.persistentDataPath }); }
        finally { Console.SetIn(stdin); Console.SetOut(stdout); Console.SetError(stderr); }
        return output.ToString();
    }

    [Fact]
    public void TypedInputPlaysTheTutorialAndKeepsSettings()
    {
        Kit.Fresh();
        // The folder is captured once because every Play calls Fresh, which points
        // persistentDataPath somewhere new; passing this string keeps all three runs on the same
        // saveFile.json.
        string dir = Application.persistentDataPath;
        string run = Play(dir, string.Join("\n", "click Neon", "wait 30", "click Play", "wait 30", "click TUTORIAL",
            "wait 120", "hold RightArrow 55", "show", "hold RightArrow 30", "down RightArrow", "wait 10", "press Space",
            "wait 40", "up RightArrow", "press Escape", "show", "press Escape", "hold RightArrow 90", "wait 250", "show",
            "click To Menu", "wait 30", "click Neon", "wait 30", "click Play", "wait 30", "show"));
        Assert.Contains("player: (10.", run);
        Assert.Contains("Deaths: x 1", run);
        Assert.Contains("Recap Level: TUTORIAL COMPLETE", run);
        Assert.Contains("Recap Collectibles: 1/1", run);
        Assert.Contains("Lowest Deaths 0: x 1", run);

        string settings = Play(dir, string.Join("\n", "click Neon", "wait 30", "click Settings", "wait 30", "click Rebind Jump", "press K",
            "click Language Right", "wait 20", "click Apply Language", "slider General 0.5", "press Action2", "wait 30", "show"));
        Assert.Contains("selected: Play", settings);
        // The slider command has to end up written to disk, not just held in memory, because the
        // next run reads it back from this folder.
        Assert.Contains("\"generalVolume\":0.5", File.ReadAllText(Path.Combine(dir, "saveFile.json")));
        string after = Play(dir, string.Join("\n", "click Neon", "wait 30", "click Settings", "wait 30", "click Apply Language", "show",
            "click Back", "wait 30", "click Quit", "wait 30"));
        Assert.Contains("Key Jump: K", after);
        Assert.Contains("Language Label: LANGUE", after);
        // The output must end with the quit marker and a newline, so the trailing wait prints
        // nothing after quitting.
        Assert.EndsWith("[quit]" + Environment.NewLine, after);
    }

    [Fact]
    public void M7_HoverScalesAndSlidesAButtonThenRestoresIt()
    {
        // Hovering Quit for 15 frames should scale it to 1.2, slide its label from x 0 to 0.5 and
        // start the hover sound.
        Play(null, "click Neon\nwait 30\nhover Quit\nwait 15");
        Assert.Equal(new Vector3(1.2f, 1.2f, 1), Find<Transform>("Quit").localScale);
        Assert.Equal(new Vector3(0.5f, -1.5f, 0), Find<Transform>("Quit Label").position);
        Assert.True(Find<AudioSource>("UI Hover").isPlaying);
        // A second, separate run from a fresh state checks that moving the hover to Play returns
        // Quit to scale 1 and its label to x 0.
        Play(null, "click Neon\nwait 30\nhover Quit\nwait 15\nhover Play\nwait 15");
        Assert.Equal(new Vector3(1, 1, 1), Find<Transform>("Quit").localScale);
        Assert.Equal(new Vector3(0, -1.5f, 0), Find<Transform>("Quit Label").position);
    }
}
