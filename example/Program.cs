/*
 * Builds the scene, then runs one command per input line (spawn, join, class N, or frames keys mx
 * my) and prints the scene's status after each non-blank line.
 */
using System;
using System.Globalization;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scene scene = Scene.Build();
for (string line; (line = Console.ReadLine()) != null;) {
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0) continue;
    switch (w[0]) {
        case "spawn": scene.manager.SpawnPlayer(); break;
        case "join": scene.Join(); break;
        case "class": UserSettings.singleton.playerClass = int.Parse(w[1]); break;
        default: scene.Run(int.Parse(w[0]), w[1], float.Parse(w[2]), float.Parse(w[3])); break;
    }
    Console.WriteLine(scene.Status());
}
