/*
 * Abstract character card built on a ScriptableObject. Callers set a blackboard context with
 * Initialize and a PersonData with InitializeData, and every getter reads that data, returning a
 * fixed default while it is null. The profession string selects the portrait and voice pools from
 * PortraitCache and SoundCache, and the wealth level picks the rich-text colour for the profession
 * label. JSON persistence is left to subclasses through FromJSON and ToJSON.
 */
using UnityEngine;
using SimpleJSON;
using LORNEREX;
using SOLDANO;
using SOLDANO.Cards;
using GARROTIX;

public abstract class IPerson : ScriptableObject, IGameCard
{
    /// <summary>
    /// PersonData saves this value as its integer, so reordering or inserting members changes how
    /// existing saves load.
    /// </summary>
    public enum Gender
    {
        Male,
        Female,
        Neutral
    }

    /// <summary>
    /// Saved as an integer like Gender. The real levels run from poorest to richest, and Any and
    /// Invalid come after them.
    /// </summary>
    public enum Wealth
    {
        Beggar,
        Poor,
        Commoner,
        Decent,
        Wealthy,
        Royalty,

        Any,
        Invalid
    }

    /// <summary>
    /// Null until Initialize is called.
    /// </summary>
    protected IBBContext context;

    public PersonData data;

    protected IPerson() { }

    public virtual void Initialize(IBBContext context)
    {
        this.context = context;
    }

    public virtual void InitializeData(PersonData data)
    {
        this.data = data;
    }

    public virtual Gender GetGender()
    {
        // Each fallback here and in the getters below applies only while data is null, so an unset
        // person reads as a male, wealthy "Unknown" with profession "Mysterion".
        return data != null ? data.gender : Gender.Male;
    }

    public virtual string GetFullName()
    {
        return data != null ? data.firstName + " " + data.familyName : "Unknown";
    }

    public virtual string GetProfession()
    {
        return data != null ? data.profession : "Mysterion";
    }

    public virtual string GetProfessionColored()
    {
        // For example, a Commoner whose profession is "Smith" yields "<color=#00B233>- Smith
        // -</color>", which Unity rich text draws in green.
        string wealth = GetWealthColorCode(GetWealth());
        return "<color=" + wealth + ">- " + GetProfession() + " -</color>";
    }

    public virtual Wealth GetWealth()
    {
        return data != null ? data.wealth : Wealth.Wealthy;
    }

    public virtual Sprite GetPortrait()
    {
        // The pool is chosen by profession string alone, and its Get receives this person. Null
        // comes back when no pool exists for the profession or the pool yields no sprite.
        var pool = PortraitCache.Get(GetProfession());
        if (pool != null)
        {
            Sprite portrait = pool.Get(this);
            if (portrait != null)
                return portrait;
        }

        return null;
    }

    public virtual AudioClip GetVoice(Sin sin, bool fallbackSpecial)
    {
        var pool = SoundCache.Get(GetProfession());
        // Both a pool and a sin are required. The sin's deadly sin, its extreme and
        // fallbackSpecial are passed on to choose the clip.
        if (pool != null && sin != null)
        {
            return pool.Get(this, sin.data.deadlySin, sin.data.extreme, fallbackSpecial);
        }

        return null;
    }

    public static Gender GenderFromString(string genderStr)
    {
        // The match is exact and case-sensitive, so "male" or an empty string logs a warning and
        // becomes Male. SinData.GenderFromString differs: it maps "" to Neutral and throws on
        // unknown text.
        if (genderStr == "Male")
            return Gender.Male;
        else if (genderStr == "Female")
            return Gender.Female;
        else if (genderStr == "Neutral")
            return Gender.Neutral;
        else
        {
            Debug.LogWarning("[GenderFromString] Unknown gender: " + genderStr + ". Fallback to Male.");
            return Gender.Male;
        }
    }

    private static string GetWealthColorCode(Wealth wealth)
    {
        // Royalty, Any and Invalid all fall to the default yellow.
        switch (wealth)
        {
            case Wealth.Beggar: return "#A1A1A1";
            case Wealth.Poor: return "#FAFAFA";
            case Wealth.Commoner: return "#00B233";
            case Wealth.Decent: return "#0971B2";
            case Wealth.Wealthy: return "#CC0BCC";
            default: return "#FAF719";
        }
    }

    public static string GetColoredByWealth(string str, Wealth wealth)
    {
        // This uses the same colour table as GetWealthColorCode, so change both together.
        switch (wealth)
        {
            case Wealth.Beggar: return "<color=#A1A1A1>" + str + "</color>";
            case Wealth.Poor: return "<color=#FAFAFA>" + str + "</color>";
            case Wealth.Commoner: return "<color=#00B233>" + str + "</color>";
            case Wealth.Decent: return "<color=#0971B2>" + str + "</color>";
            case Wealth.Wealthy: return "<color=#CC0BCC>" + str + "</color>";
            default: return "<color=#FAF719>" + str + "</color>";
        }
    }

    public abstract void FromJSON(JSONNode root);
    public abstract JSONNode ToJSON();

}
