/*
 * Checks the game end to end through the Play helpers and the engine's frame loop. Each test
 * builds or starts a scene, drives it with script calls, input presses and timed frames, then
 * asserts on the scripts' fields and the HUD. The expected numbers follow from the values
 * Scene.Build sets, so a change there means changing the matching figures here.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each thing the player and the game do.</summary>
public class GameTests
{
    [Fact]
    public void StartButtonHidesTheTitleAndPelleTypesSpeech0()
    {
        ControlScript cs = Play.Started().Control;
        Play.Seconds(0.5f);
        Assert.False(cs.StartButton.active);
        Assert.False(cs.title.active);
        Assert.True(cs.Pelle.DialogueBox.active);
        string typed = cs.Pelle.dialogue.text;
        // At 20 characters a second, 0.5 s types 10 characters; the range also accepts 9.
        Assert.InRange(typed.Length, 9, 10);
        Assert.StartsWith(typed, cs.Pelle.speech0[0]);
        // Pelle's x scale no longer being 1 shows the start button has changed him.
        Assert.NotEqual(1, cs.Pelle.Pelle.transform.localScale.x);
    }

    [Fact]
    public void NextStepsThroughSpeech0AndItsEndStartsTheGame()
    {
        Scene scene = Play.Started();
        ControlScript cs = scene.Control;
        Play.Seconds(3);
        cs.Pelle.next();
        Play.Frames(1);
        // One frame after next, the box is empty, ready for the next line to be typed.
        Assert.Equal("", cs.Pelle.dialogue.text);
        Play.Seconds(3);
        Assert.Equal(cs.Pelle.speech0[1], cs.Pelle.dialogue.text);
        Assert.Equal(cs.Pelle.talkingPosition.position.x, cs.Pelle.Pelle.transform.position.x);
        // The HUD stays hidden for as long as the intro speech runs.
        Assert.False(scene.Hud.active);
        cs.Pelle.next();
        Play.Seconds(1);
        Assert.True(scene.Hud.active);
        Assert.False(cs.introScreen.active);
        Assert.False(cs.Pelle.DialogueBox.active);
        Assert.Equal(cs.Pelle.outOfTheWay.position, cs.Pelle.Pelle.transform.position);
    }

    [Fact]
    public void SpiritWaitsForTheStartThenGrowsWithDeathsUpTo10000AndTheHudShowsIt()
    {
        Scene scene = Play.Started();
        GameManager gm = scene.Manager;
        ControlScript cs = scene.Control;
        Play.Seconds(1);
        Assert.Equal(0, gm.SpiritValue);
        // speech0 has two lines, so two calls to next end it and start the game.
        cs.Pelle.next();
        cs.Pelle.next();
        gm.numberDead = 40;
        Play.Seconds(1);
        // Basic power 3 and 40 deaths x 0.05.
        Assert.InRange(gm.SpiritValue, 4.99f, 5.01f);
        // The Info text reads: the cost, the spirit floored to a whole number, then the regen of 3
        // + 40 × 0.05 = 5.
        Assert.Equal($"Cost:10\nSpirit: {Mathf.FloorToInt(gm.SpiritValue)}\nRegen: 5/s", cs.Info.text);
        Assert.Equal("Deaths: 40", cs.DeathCount.text);
        // The bar shows spirit as a share of the level 0 cost of 10.
        Assert.Equal(gm.SpiritValue / 10, cs.sacrificeBar.fillAmount);
        gm.SpiritValue = 9999.99f;
        Play.Frames(1);
        Assert.Equal(10000, gm.SpiritValue);
    }

    [Fact]
    public void SlotsFillShiftAndShowTheirSprites()
    {
        ControlScript cs = Play.Playing().Control;
        // Flower, goat, flower, then clearing slot 1, leaves goat and flower shifted to the front.
        // All four visible slots stay white, empty ones too.
        Play.Press(cs, 1, 2, 1);
        cs.clearItem1();
        Play.Frames(1);
        Sprite[] sprites = cs.ingredientsImages;
        Assert.Equal(new[] { sprites[2], sprites[1], sprites[0], sprites[0] }, cs.itemImages.Take(4).Select(b => b.image.overrideSprite));
        Assert.Equal(4, cs.itemImages.Count(b => b.image.color.Equals(Color.white)));
    }

    [Fact]
    public void ALaunchPaysSquashesTheVolcanoAndFiresMirroredPairs()
    {
        Scene scene = Play.Playing();
        ControlScript cs = scene.Control;
        scene.Manager.SpiritValue = 15;
        Play.Press(cs, 1, 2, 1, 2);
        cs.Launch();
        // The cost is taken at once, before any frame runs: 15 − 10 = 5.
        Assert.Equal(5, scene.Manager.SpiritValue);
        Play.Seconds(0.75f);
        // Halfway through the 1.5 s launch time, the volcano is squashed to an x scale of 0.9 and
        // sunk from y 3 to 2.5.
        Assert.Equal(0.9, cs.volcano.localScale.x, 0.001);
        Assert.Equal(2.5, cs.volcano.position.y, 0.001);
        Play.Frames(44);
        Assert.InRange(cs.volcano.localScale.x, 0.8f, 0.83f);
        Assert.InRange(cs.volcano.position.y, 2.85f, 3);
        BoulderScript[] boulders = Play.Fire();
        Assert.Empty(cs.ingredients);
        // After firing, the volcano is back at y 3, with its scale at (0.8, 1, 0.5).
        Assert.Equal(new Vector3(0.8f, 1, 0.5f), cs.volcano.localScale);
        Assert.Equal(new Vector3(0, 3, 0), cs.volcano.position);
        Assert.True(cs.volcanoExplosionSFX.isPlaying);
        // Two and one for each goat, in pairs, at power 10 + 2 x 1 towards (1 + 2 x 0.5, 2 + 2 x 0.5).
        Assert.Equal(4, boulders.Count(b => b.myRBody.velocity.x < 0));
        Assert.Equal(4, boulders.Count(b => b.myRBody.velocity.x > 0));
        foreach (BoulderScript boulder in boulders)
        {
            Vector2 velocity = boulder.myRBody.velocity;
            Assert.InRange(velocity.magnitude, 11.7f, 12.3f);
            // atan2(3, 2) ≈ 56.3°. The ±5.8° margin and the ±0.3 on speed allow for the random
            // spread.
            Assert.InRange(Math.Atan2(velocity.y, Math.Abs(velocity.x)) * 180 / Math.PI, 56.3 - 5.8, 56.3 + 5.8);
            Assert.Equal(4, boulder.clusterVelocity);
        }
    }

    [Fact]
    public void GoldAndAVirginBringACometStormAndEightGoldLightning()
    {
        Scene scene = Play.Playing(2);
        scene.Manager.SpiritValue = 100;
        // One gold, one virgin, one goat and five flowers fill the eight slots of level 2.
        Play.Press(scene.Control, 4, 3, 2, 1, 1, 1, 1, 1);
        scene.Control.Launch();
        BoulderScript[] comets = Play.Fire();
        // Level 2: 3 x 2 and 3 for the goat, twice over, at power 30 + 5 x 3 give or take 2.
        Assert.Equal(18, comets.Length);
        Assert.All(comets, comet => Assert.Equal(40, comet.transform.position.y));
        Assert.All(comets, comet => Assert.InRange(comet.myRBody.velocity.magnitude, 43, 47));
        Assert.All(comets, comet => Assert.Equal(15, comet.clusterVelocity));

        scene = Play.Playing(2);
        // Five buildings are destroyed first, so every strike must land on the five still
        // standing.
        foreach (Destroyable house in scene.Buildings.Take(5)) house.takeDamage(10);
        Play.Frames(1);
        scene.Manager.SpiritValue = 100;
        Play.Press(scene.Control, 4, 4, 4, 4, 4, 4, 4, 4);
        scene.Control.Launch();
        Play.Seconds(1.6f);
        // An all-gold launch throws no boulders; the screen cover's red reaching 1 marks the
        // lightning.
        Assert.Empty(Play.Boulders());
        Assert.Equal(1, scene.Control.screenCover.color.r);
        // Ten strikes of 50 on the buildings still standing.
        Assert.Equal(10 * 50, scene.Buildings.Skip(5).Sum(b => b.maxHP - b.HP));
    }

    [Fact]
    public void ABoulderDamagesWhatItPassesBySpeedAndIsCountedWhileItFlies()
    {
        Scene scene = Play.Playing();
        Destroyable house = scene.Buildings[5];
        // Placed just above building 5 at x 6, one frame moves the boulder by −12.16 / 60 ≈ −0.2,
        // to y ≈ 2.9. That is inside the trigger box (|2.9 − 1.5| ≤ 1.5), so it hits on the first
        // frame.
        Play.Throw(scene, 6, 3.1f, new Vector2(0, -12));
        Play.Frames(1);
        Assert.Equal(1, scene.Manager.boulderNum);
        // Damage 1 at speed 12: ceil(1 + 12 / 6).
        Assert.Equal(7, house.HP);
        Play.Frames(30);
        Assert.Equal(0, scene.Manager.boulderNum);
        Assert.Empty(Play.Boulders());
    }

    [Fact]
    public void DamageKillsPeopleSetsFireAndAtZeroTheBuildingDies()
    {
        Scene scene = Play.Playing();
        GameManager gm = scene.Manager;
        Destroyable house = scene.Buildings[0];
        MeshRenderer renderer = house.GetComponent<MeshRenderer>();
        // Population 40, maxHP 10: ceil(20 x 3 / 10).
        house.takeDamage(3);
        Assert.Equal(6, gm.numberDead);
        Play.Frames(2);
        Assert.Same(house.OnFire, renderer.material);
        // The flames emit at the 3 damage taken so far.
        Assert.Equal(3, house.flames.emissionRate);
        // Only the 7 HP left count.
        house.takeDamage(20);
        Assert.Equal(20, gm.numberDead);
        Play.Frames(2);
        Assert.False(house.isAlive);
        // Once the building dies, the rest of its population of 40 is counted.
        Assert.Equal(40, gm.numberDead);
        Assert.Same(house.Dead, renderer.material);
        Assert.Equal(0.4f, house.smoke.emissionRate);
        Assert.Equal(0, house.flames.emissionRate);
    }

    [Fact]
    public void DeathGoalsRaiseTheLevelsAndBringVictoryOnce()
    {
        Scene scene = Play.Playing();
        ControlScript cs = scene.Control;
        PelleManagerScript2 pelle = cs.Pelle;
        string[][] speeches = { pelle.speech1, pelle.speech2, pelle.speech3 };
        // These match the death goals Scene.Build sets.
        int[] goals = { 50, 200, 330 };
        for (int level = 1; level <= 3; level++)
        {
            scene.Manager.numberDead = goals[level - 1];
            Play.Seconds(1);
            // The level stops at 2; the third goal brings victory instead.
            Assert.Equal(Math.Min(level, 2), cs.level);
            Assert.Equal(4 + 2 * cs.level, cs.IngredientFullNum);
            Assert.Same(cs.levelMap[level - 1], cs.levelMapRenderer.material);
            Assert.Same(cs.volcanoStages[cs.level], cs.volcanoMRender.material);
            Assert.Equal(cs.cameraPoints[cs.level].position, cs.mainCam.transform.position);
            Assert.True(pelle.DialogueBox.active);
            Assert.Equal(speeches[level - 1][0], pelle.currentWords);
            pelle.next();
            Play.Frames(1);
            Assert.False(pelle.DialogueBox.active);
        }
        Assert.True(cs.victory);
        // Victory tilts the camera from the 30° set in Scene.Build to between 40° and 50°.
        Assert.InRange(cs.mainCam.transform.eulerAngles.x, 40, 50);
        cs.mainCam.transform.eulerAngles = new Vector3(359.99f, 0, 0);
        Play.Frames(1);
        Assert.Equal(0, cs.mainCam.transform.eulerAngles.x);
    }

    [Fact]
    public void TheGodModeButtonMakesLaunchesFree()
    {
        Scene scene = Play.Playing();
        ControlScript cs = scene.Control;
        // A press is seen as down only on the next frame, so one frame must run before godModeOn
        // changes.
        Input.PressButton("GodMode");
        Play.Frames(1);
        Assert.True(scene.Manager.godModeOn);
        Play.Press(cs, 1, 1, 1, 1);
        float spirit = scene.Manager.SpiritValue;
        cs.Launch();
        Assert.Equal(spirit, scene.Manager.SpiritValue);
        Play.Seconds(1);
        Assert.Empty(Play.Boulders());
        // Four flowers and no goats fire the 2 starting pairs, so 4 boulders.
        Assert.Equal(4, Play.Fire().Length);
        Assert.True(scene.Manager.godModeOn);
        Input.PressButton("GodMode");
        Play.Frames(1);
        Assert.False(scene.Manager.godModeOn);
    }

    [Fact]
    public void WavesBobAndTheIslandTakesOneMaterial()
    {
        Scene scene = Scene.Build();
        Play.Seconds(1);
        Transform[] waves = scene.Environment.waveParts;
        for (int i = 0; i < waves.Length; i++)
        {
            // After 1 s, wave i sits at −1 + sin(1 + 0.2·i) / π × 0.4.
            Assert.Equal(-1 + Math.Sin(1 + 0.2 * i) / Math.PI * 0.4, waves[i].position.y, 0.001);
        }
        MeshRenderer[] renderers = scene.Island.GetComponentsInChildren<MeshRenderer>();
        Assert.Equal(3, renderers.Length);
        Assert.All(renderers, renderer => Assert.Same(scene.Island.materialToApply, renderer.material));
    }

    [Fact]
    public void TheWindowIsSetTo800By500()
    {
        Scene.Build();
        // The window keeps its first size until a frame has run the scripts' Start.
        Assert.NotEqual(800, Screen.width);
        Play.Frames(1);
        Assert.Equal((800, 500), (Screen.width, Screen.height));
    }
}
