using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    [Fact]
    public void TheSplashAndTheGameTalkToTheWebStandIn()
    {
        Sim.Start(web: true);
        // A machine whose culture writes dates its own way: the date and time still go as MM/dd/yyyy and HH:mm:ss.
        CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
        // The culture is put back in finally, so a failed run cannot leave Korean formatting for
        // later tests.
        try { Sim.Run("seconds 5"); }
        finally { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }
        string log = WebStandIn.LogHaving("mayorversion.txt");
        Assert.Matches("/analytics/addevent.php .*&date=\\d\\d/\\d\\d/\\d{4}&time=\\d\\d:\\d\\d:\\d\\d&", log);
        Assert.Contains("POST www.studio.example /analytics/adddevice.php uniqueid=" + SystemInfo.deviceUniqueIdentifier, log);
        Assert.Contains("POST www.studio.example /analytics/addevent.php game=Perspectrip&platform=Linux&version=2.0.0.0", log);
        Assert.Contains("&scene=Splash&event=Start Game&run=0&session=1&", log);
        Assert.Contains("GET www.game-downloads.example /Perspectrip/downloads/version.txt", log);
        // Within the first five seconds the song list has not been asked for yet; the next four
        // seconds bring it and a song.
        Assert.DoesNotContain("tripsongs.txt", log);
        Sim.Run("seconds 4");
        log = WebStandIn.LogHaving(".ogg");
        Assert.Contains("GET www.radio-host.example /audio/tripurl.txt", log);
        Assert.Contains("GET www.radio-host.example /audio/tripsongs.txt", log);
        Assert.Matches("GET www.radio-host.example /audio/songs/\\w+\\.ogg", log);
    }

    [Fact]
    public void TheMusicKeepsEachSongInvertedPlaysItAtHalfVolumeAndPicksTheNextAfterItsLength()
    {
        Sim.Start(web: true);
        Sim.Run("seconds 8");
        // Single also asserts that exactly one song has been kept after eight seconds.
        string song = Directory.GetFiles(Sim.Documents("Songs"), "*.ogg").Single();
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir);
        byte[] served = File.ReadAllBytes(Path.Combine(dir, "stubs", "WebServers", "files", Path.GetFileName(song)));
        // The kept file must be the bitwise complement of every served byte, so it cannot be
        // played as it lies on disk.
        Assert.Equal(served.Select(b => (byte)~b), File.ReadAllBytes(song));
        AudioSource music = Sim.Find<AudioSource>("RadioStation");
        // The song is downloaded by eight seconds but does not play until somewhere before eleven
        // and a half.
        Assert.False(music.isPlaying);
        Sim.Run("seconds 3.5");
        Assert.True(music.isPlaying);
        Assert.Equal(Path.GetFileName(song), music.clip.name);
        Assert.Equal(0.25f, music.volume, 3);
        Sim.Run("seconds 45");
        Assert.Equal(2, Directory.GetFiles(Sim.Documents("Songs"), "*.ogg").Length);

        // Same home but no web: the cached list and songs are all the game has, and reachability
        // is then set to offline.
        Sim.Start(keepHome: true);
        Application.internetReachability = NetworkReachability.NotReachable;
        Sim.Run("seconds 14");
        music = Sim.Find<AudioSource>("RadioStation");
        Assert.True(music.isPlaying);
        Assert.Equal("Temp.ogg", music.clip.name);
        // The played clip is named Temp.ogg, yet no such file is left among the kept songs.
        Assert.False(File.Exists(Sim.Documents("Songs", "Temp.ogg")));
    }

    /// <summary>The distinct clips the music loads in the given seconds, and what the run printed.</summary>
    static (int clips, string output) Listen(int seconds)
    {
        var clips = new System.Collections.Generic.HashSet<AudioClip>();
        // The clip present before listening starts is not counted, so a machine with no music
        // reports zero.
        AudioClip blank = Sim.Find<AudioSource>("RadioStation").clip;
        string output = "";
        for (int i = 0; i < seconds; i++)
        {
            // Sampling once a second only catches clips that are current at a second's end, which
            // is why the asserts use lower bounds.
            output += Sim.Run("seconds 1");
            AudioClip clip = Sim.Find<AudioSource>("RadioStation").clip;
            if (clip != blank) clips.Add(clip);
        }
        return (clips.Count, output);
    }

    [Fact]
    public void TheMusicSkipsBlankListLinesAndPlaysTheCachedSongsWhenTheListCannotBeFetched()
    {
        // Offline on a new machine: no list is kept, so there is no music and no error.
        Sim.Start();
        Application.internetReachability = NetworkReachability.NotReachable;
        var heard = Listen(14);
        Assert.Equal(0, heard.clips);
        Assert.DoesNotContain("Exception", heard.output);

        // A list whose last line ends in a newline: the blank line after it is never played.
        Sim.Start();
        // The list ends in a newline, so splitting it leaves an empty last line; Song.ogg gets a
        // short text body and any other path gets a 404.
        Environment.SetEnvironmentVariable("WEB_STANDIN_URL", FakeServer.Serve(path =>
            path.EndsWith("tripurl.txt") ? "https://www.radio-host.example/audio/songs/" : path.EndsWith("tripsongs.txt") ? "Song,x,2\n" : path.EndsWith("Song.ogg") ? "ogg" : null));
        heard = Listen(30);
        // With only one listed song, at least three distinct clips means the same song comes round
        // as a new clip each time.
        Assert.True(heard.clips >= 3, heard.clips + " clips");
        Assert.DoesNotContain("Exception", heard.output);

        // The list can't be fetched on a network, and two of its three songs are kept: those two play in turn.
        Sim.Start();
        // Nothing should answer on loopback port 1, so every request fails while Sim.Start has
        // left reachability reporting a network.
        Environment.SetEnvironmentVariable("WEB_STANDIN_URL", "http://127.0.0.1:1");
        Directory.CreateDirectory(Sim.Documents("Songs"));
        File.WriteAllText(Sim.Documents("Songs", "songs.txt"), "A,x,2\nB,x,2\nC,x,2");
        File.WriteAllText(Sim.Documents("Songs", "A.ogg"), "a");
        File.WriteAllText(Sim.Documents("Songs", "B.ogg"), "b");
        heard = Listen(40);
        // Only A and B exist on disk, so four or more clips in forty seconds means they alternate
        // and C is skipped.
        Assert.True(heard.clips >= 4, heard.clips + " clips");
        Assert.DoesNotContain("Exception", heard.output);

        // A song that can't be downloaded ends the music without an error.
        Sim.Start();
        Environment.SetEnvironmentVariable("WEB_STANDIN_URL", FakeServer.Serve(path =>
            path.EndsWith("tripurl.txt") ? "https://www.radio-host.example/audio/songs/" : path.EndsWith("tripsongs.txt") ? "Gone,x,2" : null));
        heard = Listen(20);
        Assert.Equal(0, heard.clips);
        Assert.DoesNotContain("Exception", heard.output);
    }

    [Fact]
    public void AnalyticsReportsTheDeviceOnceAndQueuesEventsWhileTheServerIsAway()
    {
        Sim.Start();
        Sim.Run("seconds 8", "quit");
        string queue = Sim.Documents("Logs", "EventAnalytics.txt");
        // Splitting on newline would leave an empty last element if the file ended in one, and the
        // three-item compare would then fail.
        string[] queued = File.ReadAllText(queue).Split('\n');
        Assert.Equal(new[] { "Splash|Start Game|1|1|0", "Game|Load Scene|1|1|0", "Game|Quit Game|1|2|1" },
            queued.Select(l => string.Join("|", l.Split('|').Skip(6).Take(5))));
        Assert.Equal(0, PlayerPrefs.GetInt("AnalytiksDeviceReported"));

        // Keeping the home keeps the queue file, which the next start with the web reachable sends
        // as one batch and then deletes.
        Sim.Start(web: true, keepHome: true);
        Sim.Run("seconds 1");
        string log = WebStandIn.LogHaving("adddevice.php");
        Assert.Contains("POST www.studio.example /analytics/addbatch.php id=" + SystemInfo.deviceUniqueIdentifier + "&eventstext=Perspectrip|Linux|2.0.0.0|", log);
        Assert.Contains("|Game|Quit Game|1|2|1|", log);
        Assert.Contains("|Splash|Start Game|1|1|", log);
        Assert.False(File.Exists(queue));
        Assert.Equal(1, PlayerPrefs.GetInt("AnalytiksDeviceReported"));

        Sim.Run("quit");
        Sim.Start(web: true, keepHome: true);
        Sim.Run("seconds 1");
        // The first test shows run=0 on a fresh home; this is the third start here.
        Assert.Contains("event=Start Game&run=2", WebStandIn.LogHaving("run=2"));
        // Sim.Start with web cleared the log, so any device report here would be a second one.
        Assert.DoesNotContain("adddevice.php", WebStandIn.Log);
    }

    [Fact]
    public void ANewerMajorVersionShowsTheDownloadButtonWhichOpensTheLinkWithXdgOpen()
    {
        Sim.Start();
        // Without the web there is no version answer and so no download button.
        Assert.DoesNotContain("ButtonDownload", Sim.Run("seconds 3", "show"));

        Sim.Start(web: true);
        Assert.Contains("button ButtonDownload: Download New Version", Sim.Run("seconds 3", "show"));
        string opened = Path.Combine(Sim.Home, "opened.txt");
        string browser = Path.Combine(Sim.Home, "browser.sh");
        // The browser also writes more to its error stream than a pipe holds.
        File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" > " + opened + "\nyes warning | head -c 200000 >&2\n");
        File.SetUnixFileMode(browser, UnixFileMode.UserRead | UnixFileMode.UserExecute);
        Environment.SetEnvironmentVariable("BROWSER", browser);
        // Running the press on another task with a 20 second limit turns a hang on the child
        // process into a test failure instead of a stuck suite.
        try { Assert.True(System.Threading.Tasks.Task.Run(() => Sim.Run("press ButtonDownload")).Wait(TimeSpan.FromSeconds(20)), "the game waits on xdg-open"); }
        finally { Environment.SetEnvironmentVariable("BROWSER", null); }
        Assert.Equal("https://www.game-downloads.example/Perspectrip/downloads/Linux/Perspectrip.zip\n", File.ReadAllText(opened));
    }
}
