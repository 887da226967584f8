// Stand-in for the BaseResourceMod mod: merges a mod's data files into the game's tables.
using System.Collections.Generic;
using System.IO;
using UnityModManagerNet;

namespace BaseResourceMod
{
    public static class Main
    {
        // Each file is named after a table of DateFile.instance; its first line holds the column
        // numbers, then one row a line, id first, comma-separated.
        public static void registModResDir(UnityModManager.ModEntry modEntry, string path)
        {
            foreach (var file in Directory.GetFiles(path))
            {
                var field = typeof(DateFile).GetField(Path.GetFileNameWithoutExtension(file));
                var table = (Dictionary<int, Dictionary<int, string>>)field.GetValue(DateFile.instance);
                var lines = File.ReadAllLines(file);
                var columns = lines[0].Split(',');
                for (int i = 1; i < lines.Length; i++)
                {
                    var cells = lines[i].Split(',');
                    var row = new Dictionary<int, string>();
                    for (int c = 1; c < cells.Length; c++)
                    {
                        row[int.Parse(columns[c])] = cells[c];
                    }

                    table[int.Parse(cells[0])] = row;
                }
            }
        }
    }
}
