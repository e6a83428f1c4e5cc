// The start: builds the scene, then reads one command a line and prints the status after each.
using System;
using System.Globalization;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

// Unknown commands, empty lines and bad arguments all print this text. They then skip the frame
// and the status line.
const string Help = "commands: shot | reload | aim | next | replay | move H V | touch DX DY | goto X Z | wait S";
var scene = Scene.Build();
// One frame runs before the first status line, so every behaviour has had its Start and first
// Update.
Engine.Frame();
Console.WriteLine(scene.Status());
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Parses word i with the invariant culture, so "0.5" reads the same on any locale. A missing
    // word throws IndexOutOfRangeException and a non-number throws FormatException; the catch
    // below turns both into the help text.
    float Arg(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
    try
    {
        switch (words.Length > 0 ? words[0] : "")
        {
            case "shot": scene.weapons.OnShotUpClick(); break;
            case "reload": scene.weapons.OnReloadUPClick(); break;
            case "aim": scene.weapons.OnAimClick(); break;
            case "next": scene.weapons.NextWeapon(); break;
            case "replay": scene.menu.OnReplayClick(); break;
            case "move":
                // The axes keep their values after this frame, so the player keeps moving until
                // another move sets them, e.g. "move 0 0".
                CrossPlatformInputManager.SetAxis("Horizontal", Arg(1));
                CrossPlatformInputManager.SetAxis("Vertical", Arg(2));
                break;
            case "touch":
                Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(Arg(1), Arg(2)) } };
                break;
            case "goto": scene.player.transform.position = new Vector3(Arg(1), 1, Arg(2)); break;
            // Runs round(S / 0.02) frames, e.g. "wait 1" gives 50, then the single frame below
            // adds one more.
            case "wait": Engine.Run(Arg(1)); break;
            default: Console.WriteLine(Help); continue;
        }
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
    {
        Console.WriteLine(Help);
        continue;
    }
    Engine.Frame();
    // Touches are cleared after the one frame that follows the command, so each touch drag acts on
    // exactly one frame.
    Input.touches = new Touch[0];
    Console.WriteLine(scene.Status());
}
