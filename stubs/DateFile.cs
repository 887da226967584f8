// Stand-in for the game's DateFile: the tables and look-ups that the mod reads. Its public fields are
// a save, read with System.Text.Json. No actor dies here, so the flags for dead actors change nothing.
using System.Collections.Generic;

public class DateFile
{
    public static DateFile instance;

    public int mianActorId;
    public Dictionary<int, Dictionary<int, string>> actorsDate = new Dictionary<int, Dictionary<int, string>>();
    // Skill id -> column -> value.
    public Dictionary<int, Dictionary<int, string>> gongFaDate = new Dictionary<int, Dictionary<int, string>>();
    // Actor -> skill id -> practice level, pages read, reversed pages.
    public Dictionary<int, Dictionary<int, int[]>> actorGongFas = new Dictionary<int, Dictionary<int, int[]>>();
    // Actor -> equipped skill lists; list 0 holds the internal skills.
    public Dictionary<int, int[][]> actorEquipGongFa = new Dictionary<int, int[][]>();
    // Actor -> life type -> ids: social entry ids for 306, 309 (spouse) and 312, actor ids for 801 (lovers).
    public Dictionary<int, Dictionary<int, List<int>>> actorLifeDate = new Dictionary<int, Dictionary<int, List<int>>>();
    // Social entry id -> the actors in it.
    public Dictionary<int, List<int>> actorSocialDate = new Dictionary<int, List<int>>();

    public int MianActorID()
    {
        return mianActorId;
    }

    public int GetGongFaLevel(int actorId, int gongFaId, int index)
    {
        int[] levels;
        if (actorGongFas.ContainsKey(actorId) && actorGongFas[actorId].TryGetValue(gongFaId, out levels))
        {
            return levels[index];
        }

        return 0;
    }

    public int GetGongFaFLevel(int actorId, int gongFaId, bool getSkillAdd)
    {
        return GetGongFaLevel(actorId, gongFaId, 1);
    }

    // 1 when the skill is reversed, else 0.
    public int GetGongFaFTyp(int actorId, int gongFaId)
    {
        return GetGongFaLevel(actorId, gongFaId, 2) > 5 ? 1 : 0;
    }

    public int GetGongFaBasePower(int actorId, int gongFaId)
    {
        return GetGongFaLevel(actorId, gongFaId, 0);
    }

    public int[][] GetActorEquipGongFa(int actorId)
    {
        return actorEquipGongFa[actorId];
    }

    public bool HaveLifeDate(int actorId, int lifeType)
    {
        return actorLifeDate.ContainsKey(actorId) && actorLifeDate[actorId].ContainsKey(lifeType);
    }

    public List<int> GetLifeDateList(int actorId, int lifeType, bool getDieActor)
    {
        return HaveLifeDate(actorId, lifeType) ? new List<int>(actorLifeDate[actorId][lifeType]) : new List<int>();
    }

    // The other actors of the social entries in the actor's life data of that type.
    public List<int> GetActorSocial(int actorId, int socialTyp, bool getDieActor, bool getNpc)
    {
        var actors = new List<int>();
        foreach (int socialId in GetLifeDateList(actorId, socialTyp, getDieActor))
        {
            foreach (int id in actorSocialDate[socialId])
            {
                if (id != actorId)
                {
                    actors.Add(id);
                }
            }
        }

        return actors;
    }
}
