// Stand-in for Harmony12, the Harmony 1.2 that UMM ships under that name: it hands on to Lib.Harmony.
using System;
using System.Reflection;

namespace Harmony12
{
    public class HarmonyInstance
    {
        private readonly HarmonyLib.Harmony harmony;

        private HarmonyInstance(string id)
        {
            harmony = new HarmonyLib.Harmony(id);
        }

        public static HarmonyInstance Create(string id)
        {
            return new HarmonyInstance(id);
        }

        public void PatchAll(Assembly assembly)
        {
            harmony.PatchAll(assembly);
        }
    }

    /// <summary>
    /// Derives from Lib.Harmony's HarmonyAttribute rather than Harmony 1.2's own, so HarmonyLib's
    /// PatchAll reads the target stored in info.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HarmonyPatch : HarmonyLib.HarmonyAttribute
    {
        public HarmonyPatch(Type declaringType, string methodName)
        {
            info.declaringType = declaringType;
            info.methodName = methodName;
        }
    }
}
