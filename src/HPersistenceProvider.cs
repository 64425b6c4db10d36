/*
 * Stores the user profile on a game server through HClientManager, authenticating with
 * HAccountManager first when needed. Load fetches the profile once, decompresses and parses it,
 * and keeps it in m_profile; later loads are answered from that cache. Save sends two fields: a
 * JSON summary of numeric counters and the full profile as gzip-compressed JSON. Unless forced,
 * only one save attempt is allowed per COMMIT_INTERVAL seconds. Every failure, skip or throttle
 * reaches the callback as null, and m_profile changes only on a successful load or commit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Ionic.Zlib;

public class HPersistenceProvider : IUserProfilePersistenceProvider {

	private const int COMMIT_INTERVAL = 150;//seconds

	/// <summary>
	/// Realtime of the last commit attempt. Because it starts at 0, a non-forced save in the first
	/// 150 seconds after startup is throttled too: at 100 s, 100 − 0 &lt; 150.
	/// </summary>
	private float _lastCommitTime = 0f;

	/// <summary>
	/// The last profile loaded from or committed to the server, null until the first success. Both
	/// _Load and _Save compare against it.
	/// </summary>
	private UserProfile m_profile;

	public HPersistenceProvider() {

	}

	public void Load (Action<UserProfile> p_profileLoadedCallback) {
		if(HAccountManager.Instance.IsAuthenticated){
			_Load(p_profileLoadedCallback);
		} else {
			HAccountManager.Instance.Authenticate((bool isSuccess) => {
				if(isSuccess){
					_Load(p_profileLoadedCallback);
				} else {
					if(p_profileLoadedCallback != null) p_profileLoadedCallback(null);
				}
			});
		}
	}

	/// <summary>
	/// A copy of a profile cached earlier is handed out, so after the first successful load the
	/// server is not asked again in this session.
	/// </summary>
	private void _Load (Action<UserProfile> p_profileLoadedCallback) {
		if (m_profile == null) {
			LoadAsynchronous(p_profileLoadedCallback);
		} else {
			if(p_profileLoadedCallback != null) p_profileLoadedCallback(new UserProfile(m_profile));
		}
	}

	public void Save (UserProfile p_profile, Action<UserProfile> p_profileStoredCallback) {
		this.Save (p_profile, p_profileStoredCallback, false);
	}

	public void Save (UserProfile p_profile, Action<UserProfile> p_profileStoredCallback, bool isForce) {
		if (!isForce && Time.realtimeSinceStartup - _lastCommitTime < COMMIT_INTERVAL) {
			if (p_profileStoredCallback != null) p_profileStoredCallback (null);
			return;
		}
		// The timestamp moves on before authentication or the request, so a failed attempt still
		// blocks non-forced saves for the next 150 seconds.
		_lastCommitTime = Time.realtimeSinceStartup;
		if(HAccountManager.Instance.IsAuthenticated){
			_Save (p_profile, p_profileStoredCallback);
		} else {
			HAccountManager.Instance.Authenticate((bool isSuccess) => {
				if(isSuccess){
					_Save(p_profile, p_profileStoredCallback);
				} else {
					if(p_profileStoredCallback != null) p_profileStoredCallback(null);
				}
			});
		}
	}

	private void _Save (UserProfile p_profile, Action<UserProfile> p_profileStoredCallback) {
		if(!HAccountManager.Instance.IsAuthenticated){
			if(p_profileStoredCallback != null) p_profileStoredCallback(null);
			return;
		}
		// An unchanged profile is not sent, and the caller gets null just as on failure.
		if(m_profile != null && p_profile.IsEqual(m_profile)){
			if(p_profileStoredCallback != null) p_profileStoredCallback(null);
			return;
		}

		string convertJsonData = JsonMapper.ToJson (p_profile);
		// The full profile travels compressed in alldata, while basedata carries the uncompressed
		// counters from BuildBaseUserProfile.
		string compressedString = Ionic.Zlib.GZipStream.WELDENEX_CompressString(convertJsonData);
		BaseUserProfile bup = BuildBaseUserProfile (p_profile);

		CmdUp commitCmd =new CmdUp(true){
			isSerializable = false,
			data = new Dictionary<string,object>(){
				{"basedata",JsonMapper.ToJson(bup)},
				{"alldata",compressedString},
			}
		};

		HClientManager.instance.Send<object> (HClientManager.URL_COMMIT_USERDATA, commitCmd,(bool isSuccess, CmdDown<object> down) => {
			// Only a reply with code 0 counts as stored. The cache is then rebuilt from p_profile,
			// so the next save of an identical profile is skipped.
			if(isSuccess && down!=null && down.code == 0){
				m_profile = new UserProfile(p_profile);
				if(p_profileStoredCallback != null) p_profileStoredCallback(p_profile);
			} else {
				if(p_profileStoredCallback != null) p_profileStoredCallback(null);
			}
		});
	}

	/// <summary>
	/// Narrows the profile's counters to int with casts and copies the flag fields one to one.
	/// </summary>
	private BaseUserProfile BuildBaseUserProfile(UserProfile data){
		BaseUserProfile baseData = new BaseUserProfile ();
		baseData.revision = data.RevisionNumber;
		baseData.coin = (int)data.Coin;
		baseData.diamond = (int)data.Diamond;
		baseData.power = (int)data.Strength;
		baseData.combat = (int)data.Combat;
		baseData.payment = data.payment;
		baseData.share = data.share;
		baseData.first_pay = data.first_pay;
		baseData.first_package = data.first_package;
		baseData.royal_package = data.royal_package;
		baseData.enzo_package = data.enzo_package;
		baseData.IsVip = (int)data.IsVip;
		return baseData;
	}

	private UserProfile BuildUserProfile(BaseUserProfile baseData,UserProfile data){
		return data;
	}


	public void ResetData () {
		HDebug.LogError ("TODO: Reset server user data");
	}

	public UserProfile LoadSynchronous () {
		return null;
	}

	private void LoadAsynchronous (Action<UserProfile> p_profileLoadedCallback) {
		if(!HAccountManager.Instance.IsAuthenticated){
			if(p_profileLoadedCallback != null) p_profileLoadedCallback(null);
			return;
		}

		HClientManager.instance.Send<UpdateUserDataDown> (HClientManager.URL_UPDATE_USERDATE, new CmdUp(true),(bool isSuccess, CmdDown<UpdateUserDataDown> down) => {
			if(isSuccess && down!=null && down.code == 0 && down.data != null){
				// A successful reply without alldata means the server holds no profile yet, so a
				// fresh UserProfile becomes the cache.
				if(down.data.alldata != null){
					// Gzip or JSON errors are caught here and reported as null, and m_profile is
					// left as it was.
					try{
						string d = Ionic.Zlib.GZipStream.WELDENEX_GZipDecompressString(down.data.alldata);
						UserProfile p = JsonMapper.ToObject<UserProfile>(d);
						m_profile = BuildUserProfile(down.data.basedata,p);
						if(p_profileLoadedCallback != null) p_profileLoadedCallback(new UserProfile(m_profile));
					} catch {
						HDebug.LogError("Decompress or build user profile error.");
						if(p_profileLoadedCallback != null) p_profileLoadedCallback(null);
					}
				} else {
					m_profile = new UserProfile();
					if(p_profileLoadedCallback != null) p_profileLoadedCallback(new UserProfile(m_profile));
				}
			} else {
				if(p_profileLoadedCallback != null) p_profileLoadedCallback(null);
			}
		});
	}

}

public class BaseUserProfile{
	public int revision;
	public int coin;
	public int diamond;
	public int power;
	public int combat;
	public int payment;
	public int share;
	public int first_pay;
	public int first_package;
	public int royal_package;
	public int enzo_package;
	public int IsVip;
}

public class UpdateUserDataDown{
	public BaseUserProfile basedata;
	public string alldata;
}
