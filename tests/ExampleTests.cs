using System;
using System.IO;
using Xunit;

// The start: the example program played from typed input, as the README runs it.
public class ExampleTests
{
    static string Play(string dir, string input)
    {
        Kit.Fresh();
        var output = new StringWriter();
        TextWriter stdout = Console.Out, stderr = Console.Error;
        TextReader stdin = Console.In;
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        Console.SetError(TextWriter.Null);
        try { Program.Main(new[] { dir }); }
        finally { Console.SetIn(stdin); Console.SetOut(stdout); Console.SetError(stderr); }
        return output.ToString();
    }

    [Fact]
    public void TypedInputPlaysTheTutorialAndKeepsSettings()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        string run = Play(dir, string.Join("\n", "click Neon", "wait 30", "click Play", "wait 30", "click TUTORIAL",
            "wait 120", "hold RightArrow 55", "show", "hold RightArrow 30", "down RightArrow", "wait 10", "press Space",
            "wait 40", "up RightArrow", "press Escape", "show", "press Escape", "hold RightArrow 90", "wait 250", "show",
            "click To Menu", "wait 30", "click Neon", "wait 30", "click Play", "wait 30", "show"));
        Assert.Contains("player: (10.", run);
        Assert.Contains("Deaths: x 1", run);
        Assert.Contains("Recap Level: TUTORIAL COMPLETE", run);
        Assert.Contains("Recap Collectibles: 1/1", run);
        Assert.Contains("Lowest Deaths 0: x 1", run);

        Play(dir, string.Join("\n", "click Neon", "wait 30", "click Settings", "wait 30", "slider General 0.5",
            "click Rebind Jump", "press K", "click Language Right", "wait 20", "click Apply Language", "click Back", "wait 30"));
        string after = Play(dir, string.Join("\n", "click Neon", "wait 30", "click Settings", "wait 30", "show", "click Back", "wait 30", "click Quit", "wait 30"));
        Assert.Contains("Key Jump: K", after);
        Assert.Contains("Language Label: LANGUE", after);
        Assert.Contains("\"generalVolume\":0.5", File.ReadAllText(Path.Combine(dir, "saveFile.json")));
        Assert.EndsWith("[quit]" + Environment.NewLine, after);
    }
}
