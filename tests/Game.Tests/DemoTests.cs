using System;
using StandIn;
using UnityEngine;
using Xunit;

// J29: the longbow demo: draw, loose, stick, pause, and the sliders that tune the bow.
public class LongbowTests : GameTest
{
    readonly LongbowShoot bow;

    public LongbowTests()
    {
        Engine.LoadScene(Scenes.Longbow);
        bow = Device.Find("Player").GetComponent<LongbowShoot>();
        Engine.Run(50);
    }

    static Rigidbody[] Arrows() => Array.FindAll(UnityEngine.Object.FindObjectsOfType<Rigidbody>(), r => r.name == "Arrow(Clone)");

    static Rigidbody Loose(int drawFrames)
    {
        int before = Arrows().Length;
        Device.Execute("hold Mouse0");
        Engine.Run(drawFrames);
        Device.Execute("release Mouse0");
        Engine.Run(2);
        Rigidbody[] now = Arrows();
        return now.Length > before ? now[now.Length - 1] : null;
    }

    [Fact]
    public void AFullDrawSticksAnArrowInTheTargetAndEscPausesTheBow()
    {
        Transform target = Device.Find("Target").transform;
        Rigidbody arrow = Loose(70);
        // Full power 5 pushes the 2 kg arrow with 5000 N for one 0.02 s step.
        Assert.Equal(50, arrow.velocity.magnitude, 0);
        Assert.True(arrow.velocity.z > 49);
        Engine.Run(30);
        Assert.Equal(target, arrow.transform.parent);
        Assert.False(arrow.GetComponent<ArrowStuck>().enabled);
        Assert.Equal(RigidbodyConstraints.FreezeAll, arrow.constraints);
        Assert.False(arrow.GetComponent<BoxCollider>().enabled);
        Assert.True(target.position.z > 20.1f, "the hit pushes the bale");
        Assert.InRange(arrow.transform.position.z, 19.4f, target.position.z);

        Assert.False(Cursor.visible);
        Escape(true);
        Assert.Null(Loose(70));
        Assert.True(Printed("[PausePanel] shown"));
        Escape(false);
        Assert.NotNull(Loose(70));
    }

    // Esc toggles the pause: the cursor, the bow script and the panel's alpha follow.
    void Escape(bool paused)
    {
        Device.Execute("key Escape");
        Engine.Run(2);
        Assert.Equal(paused, Cursor.visible);
        Assert.Equal(!paused, bow.enabled);
        Assert.Equal(paused ? 0.75f : 0f, Device.Find("PausePanel").GetComponent<UnityEngine.UI.Image>().color.a);
    }

    [Fact]
    public void PowerFollowsTheDrawAndADrawUnderTheMinimumLoosesNothing()
    {
        Device.Execute("set DrawSpeed 1");
        Assert.Equal(1f, bow.drawSpeed);
        Animation anim = bow.longbow.GetComponent<Animation>();

        // Half a second of a 2 s draw is a quarter: power 1.25, under half of maxPower 5.
        Assert.Null(Loose(15));
        Assert.True(anim.IsPlaying("Bow_draw"));
        Assert.Equal(-2f, anim["Bow_draw"].speed);
        Engine.Run(20);

        // 48 frames is 0.8 of the draw: power 4 gives the 2 kg arrow 40 m/s.
        Assert.Equal(40, Loose(48).velocity.magnitude, 0);
        Engine.Run(80);

        Device.Execute("set MinPower 0.2");
        Assert.Equal(0.2f, bow.minPower, 3);
        Assert.Equal(12.5f, Loose(15).velocity.magnitude, 1);
        Engine.Run(80);
        Device.Execute("set MaxPower 2");
        Assert.Equal(20, Loose(70).velocity.magnitude, 0);
    }
}
