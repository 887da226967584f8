/*
 * Adds a mod around entry 2000 of the game's actor kung-fu tables through Unity Mod Manager. Load
 * applies the Harmony patches in this assembly, loads the saved Settings and registers an in-game
 * panel that grants or removes 2000 for the main actor. The patches fix the F-level of 2000,
 * optionally override its level at index 2, and add bonuses to other kung-fu base power. Those
 * bonuses come from the actor's social and life-date records and are computed by the helper
 * methods at the end. Main.settings is shared state and must be loaded before the GetGongFaLevel
 * postfix runs.
 */
using UnityEngine;
using UnityModManagerNet;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Harmony12;
using System.Reflection;

namespace PowerOfLove
{
    public class Settings : UnityModManager.ModSettings
    {
        /// <summary>
        /// Persisted flag read by the GetGongFaLevel postfix; when true, level index 2 of entry
        /// 2000 reads as 6.
        /// </summary>
        public bool loveless = false;
        public override void Save(UnityModManager.ModEntry modEntry)
        {
            UnityModManager.ModSettings.Save(this, modEntry);
        }
    }

    public static class Main
    {
        public static bool enabled;
        public static Settings settings;
        public static UnityModManager.ModEntry.ModLogger Logger;

        /// <summary>
        /// Patches run before settings are loaded, so Main.settings is null if the GetGongFaLevel
        /// postfix fires before this method finishes.
        /// </summary>
        public static bool Load(UnityModManager.ModEntry modEntry)
        {
            var harmony = HarmonyInstance.Create(modEntry.Info.Id);
            harmony.PatchAll(Assembly.GetExecutingAssembly());

            settings = Settings.Load<Settings>(modEntry);
            Logger = modEntry.Logger;

            modEntry.OnToggle = OnToggle;
            modEntry.OnGUI = OnGUI;
            modEntry.OnSaveGUI = OnSaveGUI;

            // Resources in the mod folder's "deta" subdirectory are handed to BaseResourceMod for
            // registration.
            string resPath = Path.Combine(modEntry.Path, "deta");
            BaseResourceMod.Main.registModResDir(modEntry, resPath);
            return true;
        }

        /// <summary>
        /// Returning false when value is false refuses to turn the mod off, and enabled can only
        /// ever become true.
        /// </summary>
        public static bool OnToggle(UnityModManager.ModEntry modEntry, bool value)
        {
            if (!value)
            {
                return false;
            }

            enabled = value;

            return true;
        }
        
        private static void OnGUI(UnityModManager.ModEntry modEntry)
        {
            // The panel needs a loaded save in which the main actor has an entry in actorsDate;
            // otherwise it only shows a notice.
            if (DateFile.instance == null || DateFile.instance.actorsDate == null ||
                !DateFile.instance.actorsDate.ContainsKey(DateFile.instance.mianActorId))
            {
                GUILayout.Label("存档未载入!");
                return;
            }

            GUILayout.BeginHorizontal();
            settings.loveless = GUILayout.Toggle(settings.loveless, "都说了不能逆练啦！");
            GUILayout.EndHorizontal();
            if (GUILayout.Button("生死契阔", GUILayout.Width(300)))
            {
                int id = DateFile.instance.MianActorID();
                // The grant button adds entry 2000 with the data {100, 0, 0} only when it is
                // missing, so repeated clicks change nothing.
                if (!DateFile.instance.actorGongFas[id].Keys.Contains(2000))
                {
                    DateFile.instance.actorGongFas[id].Add(2000, new int[] { 100, 0, 0 });
                }
            }

            if (GUILayout.Button("忘心弃剑", GUILayout.Width(300)))
            {
                int id = DateFile.instance.MianActorID();
                if (DateFile.instance.actorGongFas[id].Keys.Contains(2000))
                {
                    // Removal is skipped while 2000 is in the first list of the actor's equipped
                    // kung-fu, so an equipped entry is never removed.
                    if (!DateFile.instance.GetActorEquipGongFa(id)[0].Contains(2000))
                    {
                        DateFile.instance.actorGongFas[id].Remove(2000);
                    }
                }
            }
        }

        private static void OnSaveGUI(UnityModManager.ModEntry modEntry)
        {
            settings.Save(modEntry);
        }
    }

    [HarmonyPatch(typeof(DateFile), "GetGongFaFLevel")]
    public static class DateFile_GetGongFaFLevel_Patch
    {
        /// <summary>
        /// Returning false skips the original method for 2000: getSkillAdd true yields 0, false
        /// yields 10. Other ids return true and run the original method.
        /// </summary>
        private static bool Prefix(ref int __result, ref int gongFaId, ref bool getSkillAdd)
        {
            if (gongFaId == 2000)
            {
                if (getSkillAdd)
                {
                    __result = 0;
                }
                else
                {
                    __result = 10;
                }

                return false;
            }

            return true;
        }
    }
    [HarmonyPatch(typeof(DateFile), "GetGongFaLevel")]
    public static class DateFile_GetGongFaLevel_Patch
    {
        /// <summary>
        /// Runs after the original method and only replaces its result for 2000 at index 2 while
        /// the loveless setting is on.
        /// </summary>
        private static void Postfix(ref int __result, ref int gongFaId, ref int index)
        {
            if (Main.settings.loveless && gongFaId == 2000 && index == 2)
            {
                __result = 6;
            }
        }
    }
    [HarmonyPatch(typeof(DateFile), "GetGongFaBasePower")]
    public static class DateFile_GetGongFaBasePower_Patch
    {
        private static void Postfix(ref int __result,ref int actorId, ref int gongFaId)
        {
            // Actor id 0 or kung-fu id 0 leaves the original result untouched, as does field 61 of
            // the kung-fu data being "101" or "0".
            if (actorId == 0 || gongFaId == 0)
            {
                return;
            }

            string type = DateFile.instance.gongFaDate[gongFaId][61];
            if(type == "101" || type == "0")
            {
                return;
            }
            if (DateFile.instance.GetActorEquipGongFa(actorId)[0].Contains(2000))
            {
                // The F-type of 2000 picks the bonus: type 1 counts unattached ties and type 0
                // rewards the 309 partner. Both checks use fTyp, so at most one branch applies per
                // call.
                int fTyp = DateFile.instance.GetGongFaFTyp(actorId, 2000);

                //大魔
                if (fTyp == 1)
                {
                    // Example: the actor has no 309 entry and two 801 entries, one of whom has no
                    // 309, 306 or 312 links. Then blow is 2 and the result rises by 14.
                    int blow = 0;
                    if (!DateFile.instance.HaveLifeDate(actorId, 309))
                    {
                        blow++;
                    }

                    if (DateFile.instance.HaveLifeDate(actorId, 801))
                    {
                        //所有恋人
                        var lovers = DateFile.instance.GetLifeDateList(actorId, 801, true);
                        foreach (int loverId in lovers)
                        {
                            // blow rises by one for each lover entry that has no 309, 306 or 312
                            // links of its own.
                            var links = DateFile.instance.GetActorSocial(loverId, 309, true, false);
                            links.AddRange(DateFile.instance.GetActorSocial(loverId, 306, true, false));
                            links.AddRange(DateFile.instance.GetActorSocial(loverId, 312, true, false));
                            if(links.Count == 0)
                            {
                                blow++;
                            }
                        }
                    }

                    __result += blow * 7;
                }

                if (DateFile.instance.HaveLifeDate(actorId, 309) && fTyp == 0)
                {
                    //道侣
                    int jiyou = DateFile.instance.GetActorSocial(actorId, 309, true, false)[0];

                    // Each shared tie counted by TheLoverOverHavean adds 7. If the actor and
                    // partner ids match, or either is not positive, the method returns -1, which
                    // takes 7 away.
                    int fenzhi = TheLoverOverHavean(actorId, jiyou,true);
                    __result += (fenzhi * 7);

                    //双修
                    bool pure = PureLove(actorId, jiyou);

                    if (pure)
                    {
                        __result += 7;
                    }
                }
            }
        }
        /// <summary>
        /// Gathers the 309 life-date entries of every 801 entry of each actor and keeps the ids
        /// that occur in both sets. It counts all of them, or when purelove is true, only those
        /// whose actorSocialDate record holds exactly two actors for whom PureLove is true.
        /// </summary>
        public static int TheLoverOverHavean(int taiwu, int jiyou, bool purelove)
        {
            int pureNum = 0;
            var loverSocial = new List<int>();

            if (taiwu == jiyou || taiwu <= 0 || jiyou <= 0)
            {
                return -1;
            }

            //两人都有恋人
            if (DateFile.instance.HaveLifeDate(taiwu, 801) &&
                DateFile.instance.HaveLifeDate(jiyou, 801))
            {
                var taiwu_lover_social = new List<int>();
                var jiyou_lover_social = new List<int>();
                //太吾网恋道侣集合
                var taiwu_lovers = DateFile.instance.GetLifeDateList(taiwu, 801, true);
                foreach (int taiwu_lover in taiwu_lovers)
                {
                    var social = DateFile.instance.GetLifeDateList(taiwu_lover, 309, false);
                    taiwu_lover_social.AddRange(social);
                }
                //游侠网恋道侣集合
                var jiyou_lovers = DateFile.instance.GetLifeDateList(jiyou, 801, true);
                foreach (int jiyou_lover in jiyou_lovers)
                {
                    var social = DateFile.instance.GetLifeDateList(jiyou_lover, 309, false);
                    jiyou_lover_social.AddRange(social);
                }
                //两方道侣集合不为空
                if (taiwu_lover_social.Count !=0 && jiyou_lover_social.Count != 0)
                {
                    //筛选出相同者
                    foreach (int loversocial in taiwu_lover_social)
                    {
                        // Duplicates in the first list are kept, so an id listed twice on that
                        // side is counted twice.
                        if (jiyou_lover_social.Contains(loversocial))
                        {
                            loverSocial.Add(loversocial);
                        }
                    }

                    //共同恋人不为空
                    if (loverSocial.Count != 0)
                    {
                        foreach (int soId in loverSocial)
                        {
                            if (DateFile.instance.actorSocialDate.ContainsKey(soId))
                            {
                                List<int> actors = new List<int>(DateFile.instance.actorSocialDate[soId]);
                                if (actors.Count == 2)
                                {
                                    if (PureLove(actors[0], actors[1]))
                                    {
                                        pureNum += 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (!purelove)
            {
                return loverSocial.Count;
            }
            else
            {
                return pureNum;
            }
        }
        /// <summary>
        /// The pair counts when each side has exactly one 309 social and neither Greenhats list has
        /// entries. It also counts when both have one 309 social and every leftover Greenhats entry
        /// matches one of the other actor's 801 entries.
        /// </summary>
        public static bool PureLove(int taiwu, int jiyou)
        {
            // The names are crossed: taiwu_greenhat holds Greenhats of the second argument and
            // jiyou_greenhat that of the first. The checks below pair each list with the other
            // actor's 801 list.
            var taiwu_greenhat = Greenhats(jiyou, true);
            var jiyou_greenhat = Greenhats(taiwu, true);

            var taiwu_dao = DateFile.instance.GetActorSocial(taiwu, 309, true, false);
            var jiyou_dao = DateFile.instance.GetActorSocial(jiyou, 309, true, false);

            bool DaoLv = taiwu_dao.Count == 1 && jiyou_dao.Count == 1;
            //没有绿帽子那自然最好不过了
            bool noGreenHat = (taiwu_greenhat.Count == 0 && jiyou_greenhat.Count == 0);
            if (DaoLv && noGreenHat)
            {
                return true;
            }

            //有恋人
            bool taiwuwanglianyouliren = false;
            bool jiyouwanglianyouliren = false;
            bool zhiyou;
            if (DateFile.instance.HaveLifeDate(taiwu, 801))
            {
                var lovers = DateFile.instance.GetLifeDateList(taiwu, 801, true);
                // True only when the list from the second actor has exactly one id and that id is
                // among the first actor's 801 entries.
                taiwuwanglianyouliren = (taiwu_greenhat.Count==1 && lovers.Contains(taiwu_greenhat[0]));
            }
            if (DateFile.instance.HaveLifeDate(jiyou, 801))
            {
                var lovers = DateFile.instance.GetLifeDateList(jiyou, 801, true);
                jiyouwanglianyouliren = (jiyou_greenhat.Count == 1 && lovers.Contains(jiyou_greenhat[0]));
            }

            // One matched side is enough if the other list is empty; when both lists have an
            // entry, both must match.
            zhiyou = (taiwuwanglianyouliren && jiyou_greenhat.Count == 0)||
                (jiyouwanglianyouliren && taiwu_greenhat.Count == 0) || (taiwuwanglianyouliren && jiyouwanglianyouliren);
            if (DaoLv && zhiyou)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Returns the ids from the actor's 306 and 312 socials that are not also 309 socials,
        /// without duplicates and in order of first appearance. An actor with no such socials gives
        /// an empty list.
        /// </summary>
        public static List<int> Greenhats(int actorId, bool getdieactor)
        {
            var dao = new List<int>();
            var partners = new List<int>();
            var greenhats = new List<int>();

            dao.AddRange(DateFile.instance.GetActorSocial(actorId, 309, getdieactor, false));
            partners.AddRange(DateFile.instance.GetActorSocial(actorId, 306, getdieactor, false));
            partners.AddRange(DateFile.instance.GetActorSocial(actorId, 312, getdieactor, false));

            foreach (int nid in partners)
            {
                if (!dao.Contains(nid) && !greenhats.Contains(nid))
                {
                    greenhats.Add(nid);
                }
            }

            return greenhats;
        }
    }
}
