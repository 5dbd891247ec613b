// Does the host's part: makes the waves that a scene would hold, then runs one second of game
// time at 60 frames a second through the stand-in engine.
// Usage: dotnet run --project example -- [manager] X,DIRECTION,HEIGHT ...
using System;
using System.Linq;
using UnityEngine;

var engine = new Engine();
bool manager = args.FirstOrDefault() == "manager";
var waves = args.Skip(manager ? 1 : 0).Select(arg => {
    var value = arg.Split(',').Select(float.Parse).ToArray();
    var gameObject = new GameObject();
    gameObject.transform.position = new Vector3(value[0], 0, 0);
    gameObject.transform.localScale = new Vector3(1, value[2], 1);
    if (!manager) gameObject.AddComponent<BoxCollider2D>();
    var wave = gameObject.AddComponent<Wave>();
    wave.direction = (int)value[1];
    return wave;
}).ToList();
if (manager) new GameObject().AddComponent<WaveManager>().waves.AddRange(waves);

for (int frame = 1; frame <= 60; frame++) {
    engine.Frame(1f / 60);
    if (manager && (frame == 1 || frame == 60)) engine.DrawGizmos();
    if (frame % 5 == 0)
        Console.WriteLine($"{frame / 60f:0.000}s  " + string.Join("  ", waves.Select((w, i) =>
            w ? $"{i + 1}: x={w.transform.position.x:0.00} height={w.height:0.00} y={w.transform.localScale.y:0.00}" : $"{i + 1}: gone")));
}
