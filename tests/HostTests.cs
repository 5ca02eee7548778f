using System;
using System.IO;
using UnityEngine;
using Xunit;

public class HostTests
{
    // The host takes its settings and typed lines as the README tells, and shows the screen.
    [Fact]
    public void HostStartsTheSceneAndShowsTheScreen()
    {
        Play.Start();
        EngineHost.Reset();
        TextReader input = Console.In;
        TextWriter output = Console.Out;
        StringWriter screen = new StringWriter();
        try
        {
            Console.SetIn(new StringReader("click Flip\nshow\nquit\nshow\n"));
            Console.SetOut(screen);
            Assert.Equal(0, Program.Main(new[] { "--data", Play.Data, "--content", Play.Content, "--cloud", Play.Cloud, "--facebook", "Ann", "--scene", "CardTest" }));
        }
        finally
        {
            Console.SetIn(input);
            Console.SetOut(output);
        }
        Assert.Equal(new Uri(Play.Content).AbsoluteUri, PlatformConstants.S3_BASE);
        Assert.Equal(new[] { Play.Cloud, Play.Cloud, "Ann" }, new[] { Parse.ParseObject.ServerFolder, FB.ServerFolder, FB.AccountName });
        Assert.Equal(1, screen.ToString().Split("[CardTest]").Length - 1);
        Assert.Contains("Card", screen.ToString());
        Assert.Equal(2, Program.Main(new string[0]));
    }
}
