/*
 * Builds the game's objects in code and plays them from text commands read from standard input,
 * one command per line. BuildScene empties the scene, sets the screen and camera, and makes
 * inactive ring, explosion and bracket templates that it hands to a new LogicScript, kept in the
 * static field logic. Play turns a command into Input values or a direct call and then advances
 * Scene.Frame. Main prints the state after each accepted line. BuildScene must run before Play or
 * PrintState, since both read logic.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the host's part: builds in code the scene that the Unity scene would hold, then plays it
/// from typed commands, one line each, printing the state after each.
/// </summary>
public static class Game
{
    /// <summary>
    /// Printed in place of a state for any line that Play rejects or that throws one of the
    /// exceptions Main catches.
    /// </summary>
    const string Commands = "commands: left X Y | right | middle X Y | scroll D | frames N | menu [N] ITEM";

    static LogicScript logic;

    /// <summary>Builds the scene afresh, replacing any scene built before, and returns its LogicScript.</summary>
    public static LogicScript BuildScene()
    {
        // Clearing also resets Input, so no press or scroll from an earlier build reaches the new
        // scene's first frame.
        Scene.Clear();
        // With orthographic size 5, the tests take the world half-height as 5 and the half-width
        // as 5 * 1920 / 1080 ≈ 8.89, so pixel (960, 540) is the world origin.
        Screen.width = 1920;
        Screen.height = 1080;
        new GameObject().AddComponent<Camera>().orthographicSize = 5;

        // Templates are inactive, so FindGameObjectsWithTag and Rings skip them, and Scene.Frame
        // never starts or updates their behaviours.
        var ring = Template("Ring");
        var ringLogic = ring.AddComponent<RingLogic>();
        // Instantiate points a copied component's fields at the copy's own components, so each
        // ring copy's hingeJoint2d and spriterender are its own.
        ringLogic.hingeJoint2d = ring.AddComponent<HingeJoint2D>();
        ringLogic.spriterender = ring.AddComponent<SpriteRenderer>();
        var explosion = Template("Explosion");
        explosion.AddComponent<ParticleSystem>();

        var timeBar = new GameObject();
        // A RectTransform replaces the default Transform, so timeBar.transform and its localScale
        // read this one.
        timeBar.AddComponent<RectTransform>();
        timeBar.AddComponent<Image>();

        // The object is active, so the next Scene.Frame calls the script's Start.
        logic = new GameObject().AddComponent<LogicScript>();
        logic.ring = ring;
        logic.bracket = Template("Bracket");
        logic.explosion = explosion;
        logic.title = new GameObject();
        logic.timeBar = timeBar;
        logic.text = new GameObject().AddComponent<Text>();
        logic.text.text = "0";
        return logic;
    }

    static GameObject Template(string tag)
    {
        var template = new GameObject { tag = tag };
        template.SetActive(false);
        return template;
    }

    /// <summary>Sets the input that one command gives and plays its frames; false for an unknown command.</summary>
    public static bool Play(string line)
    {
        // Removing empty entries lets words be split by several spaces; an empty line gives no
        // words, so FirstOrDefault is null and the default case rejects it.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each command plays one frame, except frames N, which plays N; zero or a negative N plays
        // none.
        int frames = 1;
        switch (words.FirstOrDefault())
        {
            case "left":
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]));
                // The press lasts for the frame played below, because Scene.Frame resets
                // buttonDown to -1 at its end.
                Input.buttonDown = 0;
                logic.clickedButton();
                break;
            case "right":
                Input.buttonDown = 1;
                break;
            case "middle":
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]));
                Input.buttonDown = 2;
                break;
            case "scroll":
                Input.scrollWheel = float.Parse(words[1]);
                break;
            case "frames":
                frames = int.Parse(words[1]);
                break;
            // A leading integer is a 1-based ring number: "menu 2 Ring Speed up" invokes "Ring
            // Speed up" on Rings()[1], while "menu Global Ringspeed up" invokes "Global Ringspeed
            // up" on logic. Ring 0 or a number past the count throws IndexOutOfRangeException.
            case "menu" when words.Length > 1:
                bool onRing = int.TryParse(words[1], out int number);
                object target = onRing ? Rings()[number - 1] : logic;
                string item = string.Join(" ", words.Skip(onRing ? 2 : 1));
                // GetMethods finds only public methods, and Invoke passes no arguments; if no
                // method carries the item, First throws InvalidOperationException.
                target.GetType().GetMethods()
                    .First(m => m.GetCustomAttribute<ContextMenuAttribute>()?.menuItem == item).Invoke(target, null);
                break;
            default:
                return false;
        }
        for (int i = 0; i < frames; i++)
        {
            Scene.Frame();
        }
        return true;
    }

    /// <summary>The rings in the scene, in the order that the listing numbers them.</summary>
    public static RingLogic[] Rings() =>
        GameObject.FindGameObjectsWithTag("Ring").Select(o => o.GetComponent<RingLogic>()).ToArray();

    /// <summary>
    /// Prints one summary line for logic, one line per ring numbered as in Rings, the bracket
    /// count, and each playing explosion.
    /// </summary>
    static void PrintState()
    {
        GameObject timeBar = logic.timeBar;
        Console.WriteLine($"score {logic.text.text}; title {(logic.title.activeSelf ? "shown" : "hidden")}; " +
            $"round {(logic.startGame ? "running" : "stopped")}; time {logic.playerTime} / {logic.playerMaxTime}; " +
            $"level {logic.playerLevel}; bar {timeBar.transform.localScale.x:F3} {timeBar.GetComponent<Image>().color}; " +
            $"wind ({logic.globalWindX}, {logic.globalWindY}); ringSpeed {logic.ringSpeed}");
        RingLogic[] rings = Rings();
        for (int i = 0; i < rings.Length; i++)
        {
            Console.WriteLine($"  ring {i + 1}: {rings[i].transform.position} ringColor {rings[i].ringColor} " +
                $"motor {rings[i].hingeJoint2d.motor.motorSpeed} sprite {rings[i].spriterender.color}");
        }
        Console.WriteLine($"  brackets {GameObject.FindGameObjectsWithTag("Bracket").Length}");
        // Destroy removes the explosion from the scene, so each burst is printed once; the array
        // is a copy, so removing during the loop is allowed.
        foreach (GameObject explosion in GameObject.FindGameObjectsWithTag("Explosion"))
        {
            var particles = explosion.GetComponent<ParticleSystem>();
            if (particles.isPlaying)
            {
                Console.WriteLine($"  explosion at {explosion.transform.position} {particles.startColor}");
                UnityEngine.Object.Destroy(explosion);
            }
        }
    }

    static void Main()
    {
        BuildScene();
        // One frame before the first print lets Start run.
        Scene.Frame();
        PrintState();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            bool known;
            try
            {
                known = Play(line);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is InvalidOperationException)
            {
                // A bad number, a missing word, a bad ring number or an unknown menu item lands
                // here, so the usage is printed and reading goes on.
                known = false;
            }
            if (known)
            {
                PrintState();
            }
            else
            {
                Console.WriteLine(Commands);
            }
        }
    }
}
