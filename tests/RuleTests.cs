/*
 * Tests for the game's rules, grouped by script, each driving a freshly built scene through the
 * Play helpers. A test sets public fields or presses buttons, advances frames at 60 a second, and
 * then asserts on slots, sprites, boulders, materials or text. Playing(level) meets the death
 * goals of the earlier levels first, so one test body can loop over levels 0 to 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules and branches that the game rests on, grouped by script.</summary>
public class ControlScriptRules
{
    [Fact]
    public void EachLevelGatesItsIngredientsSlotsAndButtons()
    {
        for (int level = 0; level <= 2; level++)
        {
            ControlScript cs = Play.Playing(level).Control;
            // Virgin and gold come first, then nine flowers, which is more than any level's slots
            // can hold.
            Play.Press(cs, 3, 4, 1, 1, 1, 1, 1, 1, 1, 1, 1);
            Play.Frames(1);
            int[] unlocked = new[] { 3, 4 }.Take(level).ToArray();
            // Level 1 gives [3] plus 5 flowers, six slots in all; level 2 gives [3, 4] plus 6
            // flowers, eight slots. At level 0 the virgin and gold presses are dropped and only 4
            // flowers stay, so the surplus presses are ignored.
            Assert.Equal(unlocked.Concat(Enumerable.Repeat(1, 4 + 2 * level - level)), cs.ingredients);
            // Each level shows 4 + 2 * level slot images in white: 4, 6 and then 8.
            Assert.Equal(4 + 2 * level, cs.itemImages.Count(b => b.image.color.Equals(Color.white)));
            Assert.Equal(level >= 1, cs.VirginButton.image.enabled);
            Assert.Equal(level == 2, cs.GoldButton.image.enabled);
        }
    }

    [Fact]
    public void ClearingSlotNShiftsTheLaterOnesAndNeedsNSlotsFilled()
    {
        Scene scene = Play.Playing();
        ControlScript cs = scene.Control;
        Action[] clear = { cs.clearItem1, cs.clearItem2, cs.clearItem3, cs.clearItem4, cs.clearItem5, cs.clearItem6, cs.clearItem7, cs.clearItem8 };
        for (int n = 1; n <= 8; n++)
        {
            var expected = new List<int> { 1, 2, 3, 4, 1, 2, 3, 4 };
            cs.ingredients = new List<int>(expected);
            clear[n - 1]();
            expected.RemoveAt(n - 1);
            // Clearing slot n removes index n - 1 and moves the later entries down. For example, n
            // = 3 turns {1,2,3,4,1,2,3,4} into {1,2,4,1,2,3,4}.
            Assert.Equal(expected, cs.ingredients);
            cs.ingredients = Enumerable.Repeat(1, n - 1).ToList();
            clear[n - 1]();
            // When only n - 1 slots are filled, clearing slot n removes nothing.
            Assert.Equal(n - 1, cs.ingredients.Count);
        }
        // A slot cleared during the charge: the launch fires what is left and ends.
        cs.ingredients = new List<int> { 1, 2, 1, 2 };
        // Exactly the level 0 cost, so the launch is allowed.
        scene.Manager.SpiritValue = 10;
        cs.Launch();
        cs.clearItem2();
        Assert.Equal(6, Play.Fire().Length);
        Assert.Empty(cs.ingredients);
    }

    [Fact]
    public void LaunchNeedsFullSlotsAndTheLevelsCostWhichTheButtonAndBarShow()
    {
        // Launch cost by level: 10, 20, 30.
        int[] costs = { 10, 20, 30 };
        for (int level = 0; level <= 2; level++)
        {
            Scene scene = Play.Playing(level);
            ControlScript cs = scene.Control;
            GameManager gm = scene.Manager;
            // One flower fewer than the 4 + 2 * level slots, so the slots are not full.
            Play.Press(cs, Enumerable.Repeat(1, 3 + 2 * level).ToArray());
            gm.SpiritValue = costs[level] + 1;
            Play.Frames(1);
            Assert.Same(cs.launchButtonImages[1], cs.launchButton.image.overrideSprite);
            // With spirit above the cost the bar stays at 1 and does not go higher.
            Assert.Equal(1, cs.sacrificeBar.fillAmount);
            Assert.StartsWith($"Cost:{costs[level]}\n", cs.Info.text);
            Assert.Equal($"Deaths: {gm.numberDead}", cs.DeathCount.text);
            cs.Launch();
            // A launch with an empty slot spends no spirit.
            Assert.True(gm.SpiritValue > costs[level]);

            cs.AddFlower();
            gm.SpiritValue = costs[level] - 1;
            Play.Frames(1);
            Assert.Same(cs.launchButtonImages[0], cs.launchButton.image.overrideSprite);
            // After the last slot is filled, the bar shows the fraction of the cost held. At level
            // 0 that is 9 / 10 = 0.9, and sprite 0 marks that spirit is short.
            Assert.Equal(gm.SpiritValue / costs[level], cs.sacrificeBar.fillAmount);
            cs.Launch();
            Assert.True(gm.SpiritValue > costs[level] - 1);

            gm.SpiritValue = costs[level] + 1;
            Play.Frames(1);
            Assert.Same(cs.launchButtonImages[2], cs.launchButton.image.overrideSprite);
            float spirit = gm.SpiritValue;
            cs.Launch();
            // Only sprite 2 means ready, and the launch takes off the exact cost. At level 1, 21
            // falls to 1.
            Assert.Equal(spirit - costs[level], gm.SpiritValue);
        }
    }

    [Fact]
    public void InBothEruptionsOneVirginMakesBouldersRollAndMoreMakeThemSplit()
    {
        foreach (int gold in new[] { 0, 1 })
        {
            for (int virgins = 1; virgins <= 2; virgins++)
            {
                Scene scene = Play.Playing(2);
                scene.Manager.SpiritValue = 100;
                // Two goats and a virgin; slot 4 is a second virgin or a flower, slot 5 is gold or
                // a flower, and flowers fill the rest of the eight slots.
                Play.Press(scene.Control, 2, 2, 3, virgins == 2 ? 3 : 1, gold == 1 ? 4 : 1, 1, 1, 1);
                scene.Control.Launch();
                BoulderScript[] boulders = Play.Fire();
                // Level 2: 3 x 2 and 3 for each goat, twice over, as pairs or as a comet storm.
                Assert.Equal(24, boulders.Length);
                // One virgin gives rolling boulders with no splits. Two virgins give one split and
                // no rolling. Three clusters is expected in every case.
                Assert.All(boulders, b => Assert.True(b.roll == (virgins == 1) && b.clusters == virgins - 1 && b.numberOfClusters == 3));
            }
        }
    }
}

public class BoulderRules
{
    [Fact]
    public void ABurstMakesChildrenWithOneSplitFewerUntilNoneAreLeft()
    {
        Scene scene = Play.Playing();
        // Just above the ground at x = 35, falling at 6 a second.
        BoulderScript boulder = Play.Throw(scene, 35, 0.05f, new Vector2(0, -6));
        boulder.myRBody.gravityScale = 1;
        boulder.clusters = 1;
        boulder.numberOfClusters = 3;
        // One split level, three children, which leave at speed 5.
        boulder.clusterVelocity = 5;
        // A second box at the ground's top: both are hit in the same step, and it bursts once.
        new GameObject().AddComponent<BoxCollider2D>().size = new Vector2(100, 0.2f);
        Play.Frames(1);
        BoulderScript[] children = Play.Boulders();
        Assert.Equal(3, children.Length);
        Assert.All(children, child => Assert.Equal(0, child.clusters));
        // Back up the way the parent came, at clusterVelocity.
        Assert.All(children, child => Assert.True(child.myRBody.velocity.y > 0));
        Assert.All(children, child => Assert.Equal(5, child.myRBody.velocity.magnitude, 0.001));
        Play.Frames(1);
        // After one more frame only the three children are counted, not the parent.
        Assert.Equal(3, scene.Manager.boulderNum);
        Play.Seconds(3);
        Assert.Empty(Play.Boulders());
        // The children are gone within three seconds, and the count returns to 0.
        Assert.Equal(0, scene.Manager.boulderNum);
    }

    [Fact]
    public void ARollingBoulderSurvivesAHitAndTurnsToSmokeAfterASecondStill()
    {
        Scene scene = Play.Playing();
        BoulderScript boulder = Play.Throw(scene, -35, 0.05f, new Vector2(0, -6));
        boulder.roll = true;
        // 0.9 s is 54 frames and 0.2 s is 12 more, so the rolling boulder must vanish between
        // frame 54 and frame 66.
        Play.Seconds(0.9f);
        Assert.Single(Play.Boulders());
        Play.Seconds(0.2f);
        Assert.Empty(Play.Boulders());
        Assert.Equal(0, scene.Manager.boulderNum);
    }

    [Fact]
    public void ABoulderBelowMinus40Goes()
    {
        Scene scene = Play.Playing();
        // With no gravity, one frame moves it 10 / 60 ≈ 0.17 down, to about -40.07.
        Play.Throw(scene, 70, -39.9f, new Vector2(0, -10));
        Play.Frames(1);
        // It is still counted on the frame it crosses -40; two frames later it is gone.
        Assert.Equal(1, scene.Manager.boulderNum);
        Play.Frames(2);
        Assert.Empty(Play.Boulders());
        Assert.Equal(0, scene.Manager.boulderNum);
    }
}

public class DestroyableRules
{
    [Fact]
    public void EveryHitKillsOneAtLeastFireStartsBelow99PercentAndDeathCountsOnce()
    {
        Scene scene = Play.Playing();
        Destroyable house = scene.Buildings[0];
        // HP and maxHP both 100, so damage reads directly as a percentage.
        house.maxHP = house.HP = 100;
        house.takeDamage(0);
        // Even a hit of 0 adds one death.
        Assert.Equal(1, scene.Manager.numberDead);
        house.takeDamage(1);
        Play.Frames(1);
        // After one point of damage the house is not yet on fire.
        Assert.NotSame(house.OnFire, house.GetComponent<MeshRenderer>().material);
        house.takeDamage(1);
        Play.Frames(1);
        // A second point brings it below 99 percent and sets the fire material.
        Assert.Same(house.OnFire, house.GetComponent<MeshRenderer>().material);
        house.takeDamage(200);
        Play.Seconds(1);
        float dead = scene.Manager.numberDead;
        house.takeDamage(5);
        Play.Seconds(1);
        // A hit on a destroyed house adds no further deaths.
        Assert.Equal(dead, scene.Manager.numberDead);
    }
}

public class GameManagerRules
{
    [Fact]
    public void BackgroundAndCloudsFadeTogetherAsTheShownDeathsGrow()
    {
        GameManager gm = Play.Playing().Manager;
        // The true count jumps to 30 but the shown count rises only gradually.
        gm.numberDead = 30;
        Play.Seconds(2);
        // The shown deaths catch up at 1 a second at level 0; what is left of the goal of 330 tints.
        float left = gm.BackgroundMaterial.color.g / gm.basicParchmentColor.g;
        Assert.InRange(left, 327.9f / 330, 328.1f / 330);
        // The background's blue scales by the same fraction as its green.
        Assert.Equal(gm.basicParchmentColor.b * left, gm.BackgroundMaterial.color.b, 0.001);
        Assert.All(gm.cloudMats, mat => Assert.Equal(gm.basicParchmentColor.r * left, mat.color.r, 0.001));
        // Clouds take the base red times the fraction, and 1.5 times the base blue times the
        // fraction.
        Assert.All(gm.cloudMats, mat => Assert.Equal(gm.basicParchmentColor.b * 1.5 * left, mat.color.b, 0.001));
    }
}

public class PelleRules
{
    [Fact]
    public void EachSpeechTypesToItsLineEndStepsOnAndOnlySpeech0StartsTheGame()
    {
        Scene scene = Scene.Build();
        Play.Frames(1);
        PelleManagerScript2 pelle = scene.Control.Pelle;
        // Each of speeches 1 to 3 is replaced with two known lines before it starts.
        string[][] speeches = { pelle.speech1 = new[] { "One.", "Uno." }, pelle.speech2 = new[] { "Two.", "Dos." }, pelle.speech3 = new[] { "Three.", "Tres." } };
        for (int speech = 1; speech <= 3; speech++)
        {
            pelle.startSpeech(speech);
            Play.Seconds(1);
            // One second is enough to type the four-letter first line in full.
            Assert.Equal(speeches[speech - 1][0], pelle.dialogue.text);
            Assert.Equal(new Vector3(1, 1, 1), pelle.Pelle.transform.localScale);
            pelle.next();
            // next moves on to the second line.
            Assert.Equal(speeches[speech - 1][1], pelle.currentWords);
            pelle.next();
            Play.Frames(1);
            // A next past the last line closes the box on the following frame.
            Assert.False(pelle.DialogueBox.active);
        }
        Assert.False(scene.Control.gameStarted);
        // None of speeches 1 to 3 starts the game or shows the HUD. Play.Playing starts it through
        // speech 0 instead.
        Assert.False(scene.Hud.active);
    }
}

public class EnvironmentRules
{
    [Fact]
    public void CloudsComeFromPoints1To3NeverTwiceRunning()
    {
        Scene scene = Scene.Build();
        scene.Environment.TimeBetweenCloudSpawns = 0.05f;
        var seen = new HashSet<GameObject>();
        var choices = new List<int>();
        for (int i = 0; i < 200; i++)
        {
            Play.Frames(1);
            // seen.Add is true only the first time a cloud is seen, so each cloud is recorded
            // once.
            foreach (GameObject cloud in GameObject.FindGameObjectsWithTag("Cloud").Where(seen.Add))
            {
                // IndexOf returns -1 for a material that is not in cloudMats, which the range
                // check below rejects.
                choices.Add(Array.IndexOf(scene.Manager.cloudMats, cloud.GetComponent<MeshRenderer>().material));
            }
        }
        // 200 frames at one cloud each 0.05 seconds.
        Assert.InRange(choices.Count, 60, 70);
        Assert.All(choices, choice => Assert.InRange(choice, 1, 3));
        Assert.Contains(3, choices);
        // Neighbouring picks always differ.
        Assert.DoesNotContain(choices.Zip(choices.Skip(1)), pair => pair.First == pair.Second);
    }

    [Fact]
    public void CloudsGoPastX30OrAfterTheirTime()
    {
        Scene scene = Scene.Build();
        GameObject Cloud(float x, float speed, float life)
        {
            // A copy of cloud 1 at height 20, with its speed and lifetime set.
            GameObject cloud = UnityEngine.Object.Instantiate(scene.Environment.clouds[1], new Vector3(x, 20, 0), Quaternion.identity);
            cloud.GetComponent<DriftAcrossScreen>().Speed = speed;
            cloud.GetComponent<KillMeAfter100Seconds>().timeTilDeath = life;
            return cloud;
        }
        // The first two start 0.1 from x = ±30 and move outward at 2 a second, so they cross
        // within about 0.05 s. The third lives 0.5 s, and the fourth stays.
        GameObject[] clouds = { Cloud(29.9f, 2, 100), Cloud(-29.9f, -2, 100), Cloud(0, 0, 0.5f), Cloud(0, 0, 100) };
        Play.Seconds(0.4f);
        // At 0.4 s only the still clouds remain.
        Assert.Equal(clouds.Skip(2), GameObject.FindGameObjectsWithTag("Cloud").Where(clouds.Contains));
        Play.Seconds(0.2f);
        // At 0.6 s the 0.5 s lifetime has ended and only the fourth cloud is left.
        Assert.Equal(clouds.Skip(3), GameObject.FindGameObjectsWithTag("Cloud").Where(clouds.Contains));
    }
}
