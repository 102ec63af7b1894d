/*
 * Each test copies the built launcher into a fresh temporary folder together with a shell script
 * that writes its arguments to out.txt, then runs the launcher under mono. Mono's registry is
 * pointed into that folder, so registry keys appear as directories and values as values.xml. Tests
 * then check out.txt and values.xml, and Dispose deletes the whole folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Runs the built LaunchFramework.exe under mono, as a user does, with the registry in a temporary folder.
public class LauncherTests : IDisposable
{
    readonly string dir = Directory.CreateTempSubdirectory().FullName;
    string App => Path.Combine(dir, "app");
    /// <summary>
    /// The RunOnce key exists exactly when this directory exists, so Run creates it only when key
    /// is true.
    /// </summary>
    string RunOnce => Path.Combine(dir, "reg/LocalMachine/software/microsoft/windows/currentversion/runonce");
    string Value => Path.Combine(RunOnce, "values.xml");

    public void Dispose() => Directory.Delete(dir, true);

    int Run(bool key, params string[] args)
    {
        Directory.CreateDirectory(App);
        // The relative path climbs from the test output directory up to the launcher's build
        // output.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../../src/bin/Debug/net48/LaunchFramework.exe"), Path.Combine(App, "LaunchFramework.exe"));
        // Sleeps first, so a launcher that does not wait exits before out.txt is written.
        var child = Path.Combine(App, "child.sh");
        File.WriteAllText(child, "#!/bin/sh\nsleep 1\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/out.txt\"\n");
        // The bits give mode 0755, so the script is executable.
        File.SetUnixFileMode(child, (UnixFileMode)0b111_101_101);
        if (key) Directory.CreateDirectory(RunOnce);
        var psi = new ProcessStartInfo("mono", ["LaunchFramework.exe", .. args]) { WorkingDirectory = App };
        psi.Environment["MONO_IOMAP"] = "all";
        psi.Environment["MONO_REGISTRY_PATH"] = Path.Combine(dir, "reg");
        using var p = Process.Start(psi)!;
        p.WaitForExit();
        return p.ExitCode;
    }

    void AssertValueSet() =>
        Assert.Matches("name=\"NetFramework\"\\s+type=\"string\">reboot check<", File.ReadAllText(Value));

    [Fact]
    public void LaunchesProgramBesideItWithArgumentsAndWaits()
    {
        Assert.Equal(0, Run(false, "child.sh", "/q", "/norestart", @"My Dir\"));
        // The trailing backslash in "My Dir\" must reach the child as part of the argument.
        Assert.Equal("/q\n/norestart\nMy Dir\\\n", File.ReadAllText(Path.Combine(App, "out.txt")));
    }

    [Fact]
    public void SetsRunOnceValueOnlyWhenKeyExists()
    {
        Assert.Equal(0, Run(true, "child.sh"));
        AssertValueSet();
        // Deleting the folder resets the state, so the second run starts without the key; Run
        // recreates App.
        Directory.Delete(dir, true);
        Assert.Equal(0, Run(false, "child.sh"));
        Assert.False(Directory.Exists(RunOnce));
    }

    [Fact]
    public void MissingProgramStartsNothingButSetsValue()
    {
        Assert.Equal(0, Run(true, "missing.exe", "/q"));
        Assert.False(File.Exists(Path.Combine(App, "out.txt")));
        AssertValueSet();
    }

    [Fact]
    public void NoArgumentsLeavesRegistryUntouched()
    {
        Assert.Equal(0, Run(true));
        // With no arguments the launcher exits 0 without ever creating values.xml.
        Assert.False(File.Exists(Value));
    }
}
