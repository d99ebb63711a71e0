using StandIn;
using UnityEngine;
using Xunit;

// The intro splash, then the request for the main menu.
public class IntroTests : GameTest
{
    [Fact]
    public void AKeyPressSkipsToTheFadeAndTheMainMenuIsRequested()
    {
        Engine.LoadScene(Scenes.Intro);
        var fade = Device.Find("Fade").GetComponent<Fading>();
        Transform title = Device.Find("Title").transform;
        Device.Execute("key Space");
        Engine.Run(10);
        Assert.True(fade.FadeIn);
        Assert.False(fade.FadeOut);

        // Wait up to 60 frames for the fade-in to end.
        int fadeInDone = RunUntil(() => !fade.FadeIn, 60);
        Engine.Run(2);
        Assert.True(fade.FadeOut);
        Assert.True(title.position.y > -6);

        RunUntil(() => Engine.ActiveScene == Scenes.MainMenu, 90);
        Assert.True(Printed("Loading.. 1%"));
        Assert.True(Printed("Loading.. 100%"));
        // The skip should start the fade and the load well before the splash would have ended on
        // its own, so the whole run stays under 150 frames.
        Assert.True(Time.frameCount < 150, "the skip starts the load early: frame " + Time.frameCount);
    }
}
