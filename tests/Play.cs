using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scene as the program does: button calls and frames at 60 a second.</summary>
static class Play
{
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.RunFrame(1 / 60f);
    }

    public static void Seconds(float seconds) => Frames((int)Math.Round(seconds * 60));

    /// <summary>The start button pressed on the first frame's title screen.</summary>
    public static Scene Started()
    {
        Scene scene = Scene.Build();
        Frames(1);
        Assert.False(scene.Control.Pelle.DialogueBox.active);
        scene.Control.startGame();
        return scene;
    }

    /// <summary>Past the title and speech 0, with the death goals of the levels below met.</summary>
    public static Scene Playing(int level = 0)
    {
        Scene scene = Started();
        scene.Control.Pelle.next();
        scene.Control.Pelle.next();
        int[] goals = { scene.Manager.level0DeathGoal, scene.Manager.level1DeathGoal };
        for (int i = 0; i < level; i++)
        {
            scene.Manager.numberDead = goals[i];
            Frames(1);
        }
        return scene;
    }

    /// <summary>The ingredient buttons, by ingredient code: 1 flower, 2 goat, 3 virgin, 4 gold.</summary>
    public static void Press(ControlScript cs, params int[] codes)
    {
        Action[] buttons = { null, cs.AddFlower, cs.AddGoat, cs.AddVirgin, cs.AddGold };
        foreach (int code in codes) buttons[code]();
    }

    public static BoulderScript[] Boulders() =>
        GameObject.FindGameObjectsWithTag("Boulder").Select(b => b.GetComponent<BoulderScript>()).ToArray();

    /// <summary>Runs frames up to the one that fires the boulders, and returns them.</summary>
    public static BoulderScript[] Fire()
    {
        for (int i = 0; i < 200 && Boulders().Length == 0; i++) Frames(1);
        return Boulders();
    }

    /// <summary>A copy of the boulder prefab, with no gravity, as a launch would make it.</summary>
    public static BoulderScript Throw(Scene scene, float x, float y, Vector2 velocity)
    {
        GameObject copy = UnityEngine.Object.Instantiate(scene.Control.boulderPrefabRef, new Vector3(x, y, 0), Quaternion.identity);
        BoulderScript boulder = copy.GetComponent<BoulderScript>();
        boulder.myRBody.velocity = velocity;
        boulder.myRBody.gravityScale = 0;
        return boulder;
    }
}
