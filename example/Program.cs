// The example plays the engine's part: it builds the scene, runs the frames and reads one command a
// line in place of the keyboard and the menu's buttons. Start: dotnet run --project example -- SEED
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

const string Usage = "usage: map | move H V SECONDS | wait SECONDS | dash | shoot DX DY | bomb X Y | button SCENE | quit";
var scene = new GameScene(args.Length > 0 ? int.Parse(args[0]) : null);
bool quit = false;
Application.quitting += () => quit = true;
Console.WriteLine(scene.Status());

for (string line; !quit && (line = Console.ReadLine()) != null;)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    var n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : float.NaN).ToArray();
    bool Numbers(int count) => n.Length >= count && n.Take(count).All(v => !float.IsNaN(v));

    switch (words[0])
    {
        case "map":
            foreach (var room in scene.Rooms()) Console.WriteLine($"{room.gridPos} {room.roomType}");
            break;
        case "move" when Numbers(3):
            scene.Hold(n[0], n[1], n[2]);
            break;
        case "wait" when Numbers(1):
            Engine.Run(n[0]);
            break;
        case "dash":
            scene.Player.GetComponent<AbilitySlot>().Use();
            Engine.Frame();
            break;
        case "shoot" when Numbers(2):
            scene.Shoot(new Vector2(n[0], n[1]));
            Engine.Frame();
            break;
        case "bomb" when Numbers(2):
            scene.ThrowBomb(new Vector2(n[0], n[1]));
            Engine.Frame();
            break;
        case "button" when words.Length > 1:
            scene.Menu.LoadScene(words[1]);
            Engine.Frame();
            break;
        case "quit":
            scene.Menu.QuitGame();
            break;
        default:
            Console.WriteLine(Usage);
            continue;
    }
    Console.WriteLine(scene.Status());
}
