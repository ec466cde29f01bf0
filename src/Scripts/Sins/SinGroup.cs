/*
 * A card that bundles several sins from SinGroupData, each wrapped as its own Sin. It is
 * compatible when any member is compatible. Its parameterless Forgive, Punish and OnWillUse do
 * nothing; callers act on one member by index. The deck and deadly sin come from the first member.
 */
using System.Collections.Generic;
using SOLDANO.Cards;
using SimpleJSON;

namespace GARROTIX
{
	public class SinGroup : IGameCard, ISin
	{
		Game game;
		
		List<Sin> sins = new List<Sin>();
		
		public SinGroupData data { get; protected set; }

		public SinGroup(Game game)
		{
			this.game = game;
		}

		public SinGroup(Game game, SinGroupData data)
		{
			this.game = game;
			this.data = data;
			CreateSins();
		}

		private void CreateSins()
		{
			for (int i = 0; i < data.sins.Count; i++)
			{
				Sin sin = new Sin(game, data.sins[i]);
				sins.Add(sin);
			}
		}
		
		#region IGAMECARD

		public string GetID()
		{
			if (data != null)
				return "group:" + data.id;
			else
				return null;
		}
	
		/// <summary>
		/// Reads the first member, so the group data must hold at least one sin.
		/// </summary>
		public string GetDeck()
		{
			if (data != null)
				return data.sins[0].deck;
			else
				return null;
		}

		public DeadlySin GetDeadlySin()
		{
			return data.sins[0].deadlySin;
		}

		#endregion

		#region ISIN

		public bool IsCompatible(IPerson person)
		{
			for (int i = 0; i < sins.Count; i++)
			{
				Sin sin = sins[i];
				if (sin.IsCompatible(person)) return true;
			}

			return false;
		}

		public void OnWillUse(IPerson person)
		{
			// Do nothing, these will be decomposed and handled individually.
		}

		public void Forgive()
		{
			// Do nothing.
		}

		public void Forgive(int idx)
		{
			sins[idx].Forgive();
		}
		
		public void Punish()
		{
			// Do nothing, these will be decomposed and handled individually.
		}

		public void Punish(int idx)
		{
			sins[idx].Punish();
		}
			
		public float GetForgiveIncome(WealthRanges wealthRanges, IPerson.Wealth wealth, ref int componentsAdded)
		{
			return 0f;
		}

		/// <summary>
		/// Returns the index of the first member compatible with the person, or -1 when none is.
		/// Members are checked in the same order IsCompatible uses.
		/// </summary>
		public int GetFirstAvailableIdx(IPerson person)
		{
			for (int i = 0; i < sins.Count; i++)
			{
				if (sins[i].IsCompatible(person))
					return i;
			}

			return -1;
		}

		public Sin GetSin(int idx)
		{
			return sins[idx];
		}
		
		#endregion
		
		
		#region SAVE/LOAD

		public JSONNode ToJSON()
		{
			JSONClass root = new JSONClass();
			root["type"] = "sinGroup";
			root["id"] = data.id;

			return root;
		}

		/// <summary>
		/// Only the group id is saved, so every deck's group list is searched for it. A match sets
		/// data and builds the member sins; if no deck holds the id, the method throws.
		/// </summary>
		public void FromJSON(JSONNode root)
		{
			string id = root["id"];

			SinGroupData n = null;
			foreach (var deck in game.decks.decks)
			{
				GameDeckDefinition def = deck.Value;
				n = def.groupSins.Find(x => x.id == id);
				if (n != null)
				{
					data = n;
					CreateSins();
				}
			}

			if (data == null)
				throw new System.Exception("Cannot find sin group data for id: " + id);
		}
		
		#endregion
	}
}
