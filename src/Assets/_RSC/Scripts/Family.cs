/*
 * Holds the family list and its daily cost. Reset rebuilds the members from the CSV in
 * game.data.family, so Initialize must run before anything else. FromJSON then lays the saved
 * flags and states, by index, over that freshly read list. ComputeUpkeep and ChargeUpkeep turn
 * allowances into one purse debit. TryIncreaseUpkeep activates the next member. Advance moves each
 * active member's state one step per day. The save holds only active, hasAllowance and state per
 * member plus the lastMember index; names and costs always come from the CSV.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using SOLDANO;
using UnityEngine;

namespace GARROTIX
{
    /* The priest's family, read from GameData.family (Name, Gender, Cost, JoinMessage, Active: whether the
     * member is there from the start; the others join one by one through TryIncreaseUpkeep). */
    [CreateAssetMenu(menuName = "GARROTIX/Family", fileName = "New Family")]
    public class Family : ScriptableObject
    {
        public List<FamilyMember> members { get; protected set; }
        public FamilyMember lastMember { get; protected set; }

        private Game game;

        public void Initialize(Game game)
        {
            this.game = game;
            Reset();
        }

        public void Reset()
        {
            members = new List<FamilyMember>();
            lastMember = null;
            // With no game or no family asset, the list stays empty and lastMember stays null, so
            // upkeep is 0 and nobody can join.
            if (game == null || game.data.family == null)
            {
                Debug.LogWarning("[Family] Cannot load family.");
                return;
            }

            CSVReader reader = new CSVReader(game.data.family.bytes);
            foreach (CSVData row in reader.data)
            {
                FamilyMember member = new FamilyMember();
                member.name = row["Name"];
                member.gender = IPerson.GenderFromString(row["Gender"]);
                member.cost = row.IntValue("Cost");
                member.joinMessageID = row["JoinMessage"];
                // A row without an Active column counts as inactive, meaning a member still to
                // join.
                member.active = row.ContainsKey("Active") && row.BoolValue("Active");
                members.Add(member);
            }
        }

        /* Daily upkeep: the allowances of the living members who get one. */
        public int ComputeUpkeep()
        {
            int upkeep = 0;
            foreach (FamilyMember member in members)
            {
                // Example: two active members with allowance cost 3 and 5, and the second is Dead;
                // the upkeep is 3.
                if (member.active && member.hasAllowance && member.lastState != FamilyMember.State.Dead)
                    upkeep += member.cost;
            }
            return upkeep;
        }

        public void ChargeUpkeep()
        {
            int upkeep = ComputeUpkeep();
            // Zero upkeep books nothing; a positive upkeep is booked as a negative amount under
            // "Family".
            if (upkeep > 0)
                game.purse.AddTransaction("Family upkeep", -upkeep, "Family");
        }

        /* The next member joins the family (and the upkeep); null when nobody is left to join. */
        public FamilyMember TryIncreaseUpkeep()
        {
            // Find returns the first inactive member, so members join in CSV row order.
            FamilyMember member = members.Find(x => !x.active);
            if (member == null)
                return null;
            member.active = true;
            member.hasAllowance = true;
            lastMember = member;
            return member;
        }

        /* At the end of a day: a member with an allowance recovers a step, one without worsens a step. */
        public IEnumerator Advance()
        {
            foreach (FamilyMember member in members)
            {
                if (!member.active || member.lastState == FamilyMember.State.Dead)
                    continue;
                if (!member.hasAllowance)
                    member.lastState++;
                else if (member.lastState > FamilyMember.State.Normal)
                    member.lastState--;
            }
            // All the work happens on the first step; the routine ends without waiting a frame.
            yield break;
        }

        public JSONNode ToJSON()
        {
            JSONClass root = new JSONClass();
            JSONArray list = new JSONArray();
            foreach (FamilyMember member in members)
            {
                JSONClass entry = new JSONClass();
                entry["active"].AsBool = member.active;
                entry["hasAllowance"].AsBool = member.hasAllowance;
                entry["state"].AsInt = (int)member.lastState;
                list.Add(entry);
            }
            root["members"] = list;
            // IndexOf gives -1 when lastMember is null; FromJSON maps -1, or any out-of-range
            // index, back to null.
            root["lastMember"].AsInt = members.IndexOf(lastMember);
            return root;
        }

        public void FromJSON(JSONNode root)
        {
            JSONArray list = root["members"].AsArray;
            // Matches entries by position: a shorter save leaves the remaining members at their
            // CSV values, and extra entries are ignored.
            for (int i = 0; i < list.Count && i < members.Count; i++)
            {
                members[i].active = list[i]["active"].AsBool;
                members[i].hasAllowance = list[i]["hasAllowance"].AsBool;
                members[i].lastState = (FamilyMember.State)list[i]["state"].AsInt;
            }
            int last = root["lastMember"].AsInt;
            lastMember = last >= 0 && last < members.Count ? members[last] : null;
        }
    }
}
