/*
 * Reads one command per line from standard input and drives the game with it. Each accepted line
 * calls one ControlScript method or presses an input button, then runs one frame, or as many as a
 * wait asks for. Print then reports the state of the game.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The host: builds the scene, runs frames at 60 a second, takes one command a line from standard input
// for the buttons, and prints the screen as text after each.
const float Frame = 1 / 60f;
Scene scene = Scene.Build();
ControlScript cs = scene.Control;
Action[] clearSlot = { cs.clearItem1, cs.clearItem2, cs.clearItem3, cs.clearItem4, cs.clearItem5, cs.clearItem6, cs.clearItem7, cs.clearItem8 };
// This frame runs first so that the behaviours in the scene have had their Start before the first
// Print reads the HUD.
Engine.RunFrame(Frame);
Print();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string command = words.FirstOrDefault() ?? "";
    // argument is set only when the line has exactly two words, and alone only when it has one. So
    // "start now", or "clear" on its own, falls through to the error branch.
    string argument = words.Length == 2 ? words[1] : null;
    string alone = words.Length == 1 ? command : null;
    // Every accepted command runs one frame. A wait replaces this with its seconds × 60, rounded,
    // so "wait 0.5" runs 30 frames and the 3600 limit caps a wait at 216000 frames.
    int frames = 1;
    if (alone == "start") cs.startGame();
    else if (alone == "next") cs.Pelle.next();
    else if (alone == "flower") cs.AddFlower();
    else if (alone == "goat") cs.AddGoat();
    else if (alone == "virgin") cs.AddVirgin();
    else if (alone == "gold") cs.AddGold();
    else if (alone == "launch") cs.Launch();
    else if (alone == "godmode") Input.PressButton("GodMode");
    else if (command == "clear" && int.TryParse(argument, out int slot) && slot >= 1 && slot <= 8) clearSlot[slot - 1]();
    else if (command == "wait" && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0 && seconds <= 3600) frames = (int)Math.Round(seconds / Frame);
    else
    {
        Console.WriteLine(command == "clear" || command == "wait" ? $"Bad number: {line}" : $"Unknown command: {line}");
        continue;
    }
    for (int i = 0; i < frames; i++) Engine.RunFrame(Frame);
    Print();
}

void Print()
{
    string[] ingredients = { "-", "flower", "goat", "virgin", "gold" };
    string[] launch = { "too little spirit", "slots not full", "ready" };
    string where = cs.StartButton.active ? "title" : cs.introScreen.active ? "intro" : "island";
    Console.WriteLine($"=== Level {cs.level} ({where})");
    Console.WriteLine(cs.Info.text.Replace("\n", "  "));
    Console.WriteLine(cs.DeathCount.text);
    if (cs.Pelle.DialogueBox.active) Console.WriteLine("Dialogue: " + cs.Pelle.dialogue.text);
    // A slot is listed while its image is visible (alpha above 0). It is named by its sprite's
    // index in ingredientsImages, and index 0 prints as "-".
    var slots = cs.itemImages.Where(button => button.image.color.a > 0)
        .Select(button => ingredients[Array.IndexOf(cs.ingredientsImages, button.image.overrideSprite)]);
    Console.WriteLine("Slots: " + string.Join(" ", slots));
    Console.WriteLine("Launch: " + launch[Array.IndexOf(cs.launchButtonImages, cs.launchButton.image.overrideSprite)]);
    Console.WriteLine($"Boulders in flight: {scene.Manager.boulderNum}");
    // Material has no equality of its own, so it compares by reference. A building counts as
    // burning only while its renderer holds that building's own OnFire material.
    int burning = scene.Buildings.Count(b => b.isAlive && b.GetComponent<MeshRenderer>().material == b.OnFire);
    Console.WriteLine($"Buildings standing: {scene.Buildings.Count(b => b.isAlive)} of {scene.Buildings.Count}, {burning} burning");
}
