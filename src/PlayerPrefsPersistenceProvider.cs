/*
 * Keeps the profile as one JSON string under a single PlayerPrefs key. The _revision field acts as
 * a guard that lets only newer revisions be written. Loading always yields a profile, building a
 * new one when nothing usable is stored, and resets the guard to the loaded revision.
 */
using System;
using UnityEngine;
using LitJson;

public class PlayerPrefsPersistenceProvider : IUserProfilePersistenceProvider {

	private const string USER_PROFILE_KEY	= "user_profile";

	/// <summary>
	/// The revision last written or loaded. Save refuses any profile at or below it: with 5 stored,
	/// revision 5 is refused and 6 is written.
	/// </summary>
	private int _revision = 0;


	public PlayerPrefsPersistenceProvider () {
	}

	public void Load (Action<UserProfile> p_profileLoadedCallback) {
		p_profileLoadedCallback.SafeCall (this.LoadSynchronous ());
	}

	/// <summary>
	/// The force flag has no effect here.
	/// </summary>
	public void Save (UserProfile p_profile, Action<UserProfile> p_profileStoredCallback,bool isForce) {
		Save (p_profile, p_profileStoredCallback);
	}

	public void Save (UserProfile p_profile, Action<UserProfile> p_profileStoredCallback) {

		if (p_profile == null) {

			HDebug.LogError("PlayerPrefsPersistenceProvider::Save() Won't save a null profile. Ask to ResetData() instead.");
			p_profileStoredCallback.SafeCall (null);
			return;
		}
		if (_revision >= p_profile.RevisionNumber) {
			HDebug.LogError ("PlayerPrefsPersistenceProvider::Save() Won't save a low revision profile.");
			p_profileStoredCallback.SafeCall (null);
			return;
		}
		string convertJsonData = JsonMapper.ToJson (p_profile);
		if(String.IsNullOrEmpty(convertJsonData)) {
	
			HDebug.LogError("PlayerPrefsPersistenceProvider::Save() Couldn't convert profile do Json.");
			p_profileStoredCallback.SafeCall (null);
			return;
		}
		_revision = p_profile.RevisionNumber;
		PlayerPrefs.SetString (USER_PROFILE_KEY, convertJsonData);
		PlayerPrefs.Save ();
		HDebug.Log ("[PlayerPrefsPersistenceProvider] Saved profile: " + _revision);
		p_profileStoredCallback.SafeCall (p_profile);
	}

	public void ResetData () {

		// The fresh profile gets the stored revision plus one so it passes the Save guard. The
		// result of that save is not reported.
		UserProfile p = new UserProfile ();
		UserProfile lastUserProfile = this.LoadSynchronous ();
		if (lastUserProfile != null) {
			p.RevisionNumber = lastUserProfile.RevisionNumber + 1;
		}
		this.Save (p, null);

		HDebug.Log ("PlayerPrefsPersistenceProvider::ResetData() Data reset.");
	}

	public UserProfile LoadSynchronous () {

		UserProfile ret = null;

		if ( PlayerPrefs.HasKey (USER_PROFILE_KEY) == false) 
		{
			HDebug.LogWarning("PlayerPrefsPersistenceProvider::Load() Couldn't find a saved UserProfile in PlayerPrefs. Creating a new one instead.");

			ret = new UserProfile();

		} else {

			string json = PlayerPrefs.GetString (USER_PROFILE_KEY);

			if (String.IsNullOrEmpty(json)) {

				HDebug.LogError("PlayerPrefsPersistenceProvider::Load() Couldn't load a saved UserProfile in PlayerPerfs. Creating a new one instead.");

				ret = new UserProfile();

			} else {
				
				// A parse exception is not caught here; only a null result falls back to a new
				// profile.
				ret = JsonMapper.ToObject<UserProfile> (json);
				
				if (ret == null) {

					HDebug.LogError("PlayerPrefsPersistenceProvider::Load() Couldn't convert UserProfile from Json. Creating a new one instead.");

					ret = new UserProfile();
				}
			}
		}
		// Loading lowers or raises the guard to whatever revision is stored, so a later Save only
		// needs to beat that revision.
		_revision = ret.RevisionNumber;

		return ret;
	}

}
