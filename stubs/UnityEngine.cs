// Stand-in for UnityEngine's GUILayout: each control is drawn as one line on the console, and Clicks
// stands in for the player's mouse.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        // The texts of the controls that the player clicks.
        public static List<string> Clicks = new List<string>();

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Console.WriteLine(text);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            if (Clicks.Contains(text))
            {
                value = !value;
            }

            Console.WriteLine((value ? "[x] " : "[ ] ") + text);
            return value;
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Console.WriteLine("[" + text + "]");
            return Clicks.Contains(text);
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }
    }
}
