/*
 * Runs the built example program as a separate process in a fresh temporary folder with a chosen
 * config file. It then parses the stage card lists the program prints, to check that with the
 * option off no tick card is made while other basic monsters remain.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Runs the start (the example) in its own process, in a folder with its own config file.</summary>
public class StartTests
{
    static string RunExample(string config)
    {
        // Each run gets a new folder named from a GUID, so runs don't share a config file.
        string folder = Path.Combine(Path.GetTempPath(), "ticktest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
        File.WriteAllText(Path.Combine(folder, "BepInEx", "config", "com.welreren.EnemiesExpanded.cfg"), config);
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
        {
            WorkingDirectory = folder,
            RedirectStandardOutput = true,
        };
        using Process example = Process.Start(start);
        // All output is read before WaitForExit, so a full output pipe cannot stall the child
        // process.
        string output = example.StandardOutput.ReadToEnd();
        example.WaitForExit();
        Assert.Equal(0, example.ExitCode);
        return output;
    }

    /// <summary>
    /// Finds the line that starts with the stage header and returns the trimmed two-space-indented
    /// lines under it, stopping at the first unindented line. An absent stage yields an empty
    /// array.
    /// </summary>
    static string[] StageCards(string output, string stage) =>
        output.Split('\n').SkipWhile(l => !l.StartsWith($"Stage {stage} ")).Skip(1).TakeWhile(l => l.StartsWith("  ")).Select(l => l.Trim()).ToArray();

    [Fact]
    public void WithTheOptionOffNoTickCardIsMadeButTheWispStaysRemoved()
    {
        string output = RunExample("[Enemies]\nEnable Thqwarp = false\n");
        // The example prints the bound value, so the lowercase false from the file comes back as
        // False.
        Assert.Contains("Enable Thqwarp = False", output);
        Assert.Empty(StageCards(output, "lakes"));
        Assert.Empty(StageCards(output, "village"));
        Assert.Equal(new[] { "BasicMonsters: cscLesserWisp cost 10 weight 1" }, StageCards(output, "meridian"));
    }
}
