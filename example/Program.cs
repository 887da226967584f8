// Does the host's part: the game reads a save, UMM loads the mod and switches it on, the player clicks
// in its window, and the game asks the patched look-ups.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityModManagerNet;

var json = new JsonSerializerOptions { IncludeFields = true };
DateFile.instance = args.Length > 0 ? JsonSerializer.Deserialize<DateFile>(File.ReadAllText(args[0]), json) : new DateFile();

var entry = new UnityModManager.ModEntry { Path = AppContext.BaseDirectory };
entry.Info = JsonSerializer.Deserialize<UnityModManager.ModInfo>(File.ReadAllText(Path.Combine(entry.Path, "Info.json")), json);
var assembly = Assembly.LoadFrom(Path.Combine(entry.Path, entry.Info.AssemblyName));
var dot = entry.Info.EntryMethod.LastIndexOf('.');
var load = assembly.GetType(entry.Info.EntryMethod.Substring(0, dot)).GetMethod(entry.Info.EntryMethod.Substring(dot + 1));
load.Invoke(null, new object[] { entry });
entry.OnToggle(entry, true);

GUILayout.Clicks.AddRange(args.Skip(1));
entry.OnGUI(entry);
entry.OnSaveGUI(entry);

var game = DateFile.instance;
if (game.actorsDate.ContainsKey(game.mianActorId))
{
    var id = game.MianActorID();
    foreach (var gongFaId in game.actorGongFas[id].Keys)
    {
        Console.WriteLine($"{gongFaId} {game.gongFaDate[gongFaId][0]}: level {game.GetGongFaLevel(id, gongFaId, 0)}, " +
            $"F level {game.GetGongFaFLevel(id, gongFaId, false)}, F type {game.GetGongFaFTyp(id, gongFaId)}, " +
            $"power {game.GetGongFaBasePower(id, gongFaId)}");
    }
}
