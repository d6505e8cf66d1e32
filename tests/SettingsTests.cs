/*
 * Drives the settings scene with host commands and checks that language, sliders and toggles
 * survive a restart in the same home and shape the next game. It also checks that a fresh machine
 * takes its language from LANG, that Arabic right-aligns the marked texts and mirrors the guide
 * panel, and that the music volume tracks its slider only while in Settings.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    static void OpenSettings()
    {
        // The scene change is asserted two frames after the press.
        Sim.Run("seconds 8", "press ButtonSettings", "frames 2");
        Assert.Equal("Settings", Sim.Scene);
    }

    [Fact]
    public void SettingsChosenThereChangeTheNextGameAndAreKeptAfterARestart()
    {
        Sim.Start();
        OpenSettings();
        // Index 1 is Spanish, as the later screen shows.
        Sim.Run("dropdown DropdownLanguage 1", "frames 3");
        Assert.Contains("toggle ButtonScores off: Puntuaciones", Sim.Run("show"));
        // Each toggle is pressed once, so the ones read back after the restart started with the
        // opposite state.
        Sim.Run("slider SliderLevel 2", "slider SliderVolumeFX 0.3", "press ToggleShowInstructions", "press ToggleFasterRender", "press ToggleAlignHelp", "quit");

        Sim.Start(keepHome: true);
        OpenSettings();
        string screen = Sim.Run("show");
        Assert.Contains("slider SliderLevel = 2", screen);
        Assert.Contains("slider SliderVolumeFX = 0.3", screen);
        Assert.Contains("toggle ToggleShowInstructions off", screen);
        Assert.Contains("toggle ToggleFasterRender on", screen);
        Assert.Contains("toggle ToggleAlignHelp on", screen);
        Assert.Contains("dropdown DropdownLanguage = 1 Spanish", screen);

        Sim.Run("press ToggleRelaxMode", "press ButtonGame", "seconds 1");
        screen = Sim.Run("show");
        Assert.DoesNotContain("TextInstruction", screen);
        Assert.DoesNotContain("TextScore", screen);
        string objects = Sim.Run("objects");
        Assert.Contains("CubeLP", objects);
        Assert.DoesNotContain("CubeHP", objects);
        Assert.False(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Bloom>().enabled);
        // Thirty active clones must be present one second after entering the game.
        Assert.Equal(30, PlayerLoop.Objects.Count(o => o.name.EndsWith("(Clone)") && o.activeSelf));
    }

    [Fact]
    public void ANewMachineStartsInTheSystemsLanguage()
    {
        // LANG is saved and restored in finally so other tests keep the host's language.
        string lang = Environment.GetEnvironmentVariable("LANG");
        try
        {
            Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
            Sim.Start();
            Sim.Run("seconds 8");
            Assert.Equal(3, UISettings.defaultLanguage);
            Assert.Contains("Punkte: 0", Sim.Run("show"));
        }
        finally { Environment.SetEnvironmentVariable("LANG", lang); }
    }

    [Fact]
    public void InArabicTheMarkedTextsAndTheGuideTurnToTheRight()
    {
        Sim.Start();
        PlayerPrefs.SetInt("Language", 10);
        Sim.Run("seconds 8");
        string screen = Sim.Run("show");
        Assert.Contains("text TextInstruction1 [MiddleRight]", screen);
        Assert.Contains("text TextGuideTitle [MiddleCenter]", screen);
        // A negative uvRect width draws the panel's image mirrored left to right.
        Assert.Equal(-1f, Sim.Find<UnityEngine.UI.RawImage>("PanelGuiGame").uvRect.width);
    }

    [Fact]
    public void TheMusicsVolumeFollowsItsSliderOnlyInSettings()
    {
        Sim.Start();
        OpenSettings();
        AudioSource music = Sim.Find<AudioSource>("RadioStation");
        Sim.Run("slider SliderVolumeBG 0.8", "frames 1");
        // The slider's 0.8 becomes a music volume of 0.4, half its value.
        Assert.Equal(0.4f, music.volume, 3);
        Sim.Run("press ButtonAbout", "frames 2");
        // Outside Settings, changing the stored value directly must leave the playing volume where
        // it was.
        UISettings.volumeBG = 0.2f;
        Sim.Run("frames 2");
        Assert.Equal(0.4f, music.volume, 3);
    }
}
