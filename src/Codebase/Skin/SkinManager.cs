/*
 * Keeps one confessionary skin instance, built from the prefab for the active SkinID, and notifies
 * listeners when it changes. GetSkin instantiates the prefab under the confessionary's skinParent
 * on first use and caches it. SetSkin destroys the cached instance, builds the new one, hands it
 * to the confessionary and refreshes the person viewport if someone is on stage. Initialize must
 * run first, since the prefabs come from the game's UI prefab set, and the active skin is saved as
 * its integer enum value.
 */
using UnityEngine;
using SimpleJSON;

namespace GARROTIX
{
	public class SkinManager
	{
		public delegate void OnSkinChanged(ConfessionarySkin newSkin);
		
		private SkinID activeSkin;

		private ConfessionarySkin currentSkin;
		private Game game;
		public OnSkinChanged onSkinChanged;

		public void Initialize(Game game)
		{
			this.game = game;
		}
		
		public ConfessionarySkin GetSkin(Confessionary confessionary)
		{
			if (currentSkin == null)
			{
				GameObject prefab = null;
				switch (activeSkin)
				{
					case SkinID.House:
						prefab = game.uiPrefabs.HouseSkinPrefab;
						break;
					case SkinID.Church:
						prefab = game.uiPrefabs.ChurchSkinPrefab;
						break;
					case SkinID.Abbey:
						prefab = game.uiPrefabs.AbbeySkinPrefab;
						break;
					case SkinID.Cathedral:
						prefab = game.uiPrefabs.CathedralSkinPrefab;
						break;
				}

				currentSkin = Object.Instantiate(prefab, confessionary.skinParent).GetComponent<ConfessionarySkin>();
				currentSkin.Initialize(confessionary);
			}

			return currentSkin;
		}

		/// <summary>
		/// When silent, only the id is stored and no instance is built or destroyed. An existing
		/// cached instance stays in use until something rebuilds it, such as ForceRefresh.
		/// </summary>
		public void SetSkin(string skinID, bool silent)
		{
			SkinID id = SkinFromString(skinID);

			if (!silent)
			{
				SetSkin(id);
			}
			else
			{
				this.activeSkin = id;
			}
		}

		public void SetSkin(SkinID skin)
		{
			// The rebuild is skipped only when the same skin is already instantiated. A matching
			// id with no instance still builds one.
			if (activeSkin == skin && currentSkin != null)
				return;
			
			// Remember current person and destroy existing skin.
			IPerson cur = game.confessionary.current;
			if (currentSkin != null)
			{
				Object.Destroy(currentSkin.gameObject);
				currentSkin = null;
			}
			
			// Assign new skin and set it on the confessionary.
			activeSkin = skin;
			ConfessionarySkin newSkin = GetSkin(game.confessionary);
			game.confessionary.SetSkin(newSkin);

			// If there was a person on stage, refresh the person.
			if (cur != null)
			{
				game.confessionary.skin.personViewport.OnSkinChanged();
			}
			
			// Bust invalidate event.
			if (onSkinChanged != null)
				onSkinChanged(currentSkin);
		}

		public void ForceRefresh()
		{
			if (currentSkin != null)
				Object.Destroy(currentSkin.gameObject);
			currentSkin = null;
			
			// currentSkin is already null at this point, so SetSkin passes its early check and
			// rebuilds the skin that was active.
			SkinID id = activeSkin;
			activeSkin = SkinID.House;
			SetSkin(id);
		}

		public JSONNode ToJSON()
		{
			JSONClass root = new JSONClass();
			root["activeSkin"].AsInt = (int) activeSkin;
			return root;
		}

		public void FromJSON(JSONNode root)
		{
			// Loading is not silent: it rebuilds the instance and fires onSkinChanged.
			SkinID skin = (SkinID) root["activeSkin"].AsInt;
			SetSkin(skin);
		}

		/// <summary>
		/// Matches the four exact, case-sensitive names. Anything else, including null, logs a
		/// warning and falls back to House.
		/// </summary>
		public static SkinID SkinFromString(string skinID)
		{
			if (skinID == "House")
				return SkinID.House;
			else if (skinID == "Church")
				return SkinID.Church;
			else if (skinID == "Abbey")
				return SkinID.Abbey;
			else if (skinID == "Cathedral")
				return SkinID.Cathedral;
			
			Debug.LogWarning("[SkinManager] Incorrect skin id: " + skinID);
			return SkinID.House;
		}
	}
}
