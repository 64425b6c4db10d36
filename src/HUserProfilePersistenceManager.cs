/*
 * Keeps the profile in PlayerPrefs and on the server in step. Revision numbers and a cached
 * last-synced revision decide whether to push local, pull remote, or merge both. Loading asks the
 * remote provider first and compares its profile with the local copy; saving writes locally first,
 * then loads remote and decides. A merge is saved locally and then pushed with force; if the local
 * write is refused, the merged profile is pushed as is. Every successful remote write records its
 * revision through CacheLastSyncRevisionNumber, and the next decision reads that revision back.
 */
using System;
using UnityEngine;

public class HUserProfilePersistenceManager {

	private const string LAST_SYNC_REVISION_NUMBER = "LAST_SYNC_REVISION_NUMBER";

	private IUserProfilePersistenceProvider m_localProvider;
	private IUserProfilePersistenceProvider m_remoteProvider;
	/// <summary>
	/// -1 means the value has not yet been read from PlayerPrefs. The stored default of 0, like any
	/// value not above 0, is treated as never synced.
	/// </summary>
	private int _lastSyncRevisionNumber = -1;

	/// <summary>
	/// Counts merges finished on the save path. Nothing in this class lowers it, so after one such
	/// merge any later save conflict keeps the local profile.
	/// </summary>
	private int _mergeTimes = 0;

	public HUserProfilePersistenceManager () {
		this.m_localProvider = new PlayerPrefsPersistenceProvider ();
		this.m_remoteProvider = new HPersistenceProvider ();
	}

	public void CacheLastSyncRevisionNumber(int revisionNumber){
		HDebug.Log("[HUserProfilePersistenceManager] cache last sysnc revision number : "+revisionNumber);
		_lastSyncRevisionNumber = revisionNumber;
		PlayerPrefs.SetInt(LAST_SYNC_REVISION_NUMBER, revisionNumber);
		PlayerPrefs.Save ();
	}

	public int GetLastSyncRevisionNumber(){
		if(_lastSyncRevisionNumber < 0){
			_lastSyncRevisionNumber = PlayerPrefs.GetInt(LAST_SYNC_REVISION_NUMBER,0);
		}
		return _lastSyncRevisionNumber;
	}

	/// <summary>
	/// The local reset writes a blank profile one revision above the old one, which is then
	/// force-pushed past the commit throttle.
	/// </summary>
	public void ResetData () {
		this.m_localProvider.ResetData ();
		this.m_localProvider.Load ((UserProfile localProfile) => {
			m_remoteProvider.Save(localProfile, (UserProfile savedRemoteProfile) => {
				this._OnRemoteProfileSaved(localProfile, savedRemoteProfile, null, false);
			},true);
		});
	}

	public void LoadProfile (Action<UserProfile> callback) {
		HDebug.Log ("[HUserProfilePersistenceManager] load profile step 1");
		this.m_remoteProvider.Load ((UserProfile profile) => {
			this._OnRemoteProfileLoaded(profile, callback);
		});
	}

	/// <summary>
	/// With a sync revision S, the remote revision R and local revision L decide. If R ≥ S: L &gt;
	/// R pushes local, L = R returns local, and L &lt; R pulls remote. If R &lt; S, the profiles
	/// are merged. Example: S 10, R 12, L 11 pulls remote. Without S: both above 0 merges, only L
	/// above 0 pushes, only R above 0 pulls, and neither returns local.
	/// </summary>
	private	void _OnRemoteProfileLoaded (UserProfile remoteProfile, Action<UserProfile> callback) {

		bool saveIntoLocal = false;
		bool saveIntoRemote = false;
		bool mergeProfile = false;

		// Loaded synchronously because the decision needs both revisions. The local provider falls
		// back to a new profile rather than returning null.
		UserProfile localProfile = this.m_localProvider.LoadSynchronous ();

		if (remoteProfile == null) {
			HDebug.Log ("[HUserProfilePersistenceManager] load profile step 2 - remote null");
			callback.SafeCall (localProfile);
			callback = null;
			return ;
		}
		int lastCacheSync = GetLastSyncRevisionNumber();
		HDebug.Log ("[HUserProfilePersistenceManager] load profile step 2 - (rev: "+localProfile.RevisionNumber+" and remote (rev: "+remoteProfile.RevisionNumber+" and cacheSync "+lastCacheSync+") profile loaded. Resolving...");


		if(lastCacheSync > 0){
			if(remoteProfile.RevisionNumber >= lastCacheSync){
				if(localProfile.RevisionNumber > remoteProfile.RevisionNumber){
					saveIntoRemote = true;
				} else if(localProfile.RevisionNumber == remoteProfile.RevisionNumber){
					callback.SafeCall(localProfile);
				} else {
					saveIntoLocal = true;
				}
			} else {
				mergeProfile = true;
			}
		} else {
			if(localProfile.RevisionNumber > 0){
				if(remoteProfile.RevisionNumber > 0){
					mergeProfile = true;
				} else {
					saveIntoRemote = true;
				}
			} else if(remoteProfile.RevisionNumber > 0){
				saveIntoLocal = true;
			} else {
				callback.SafeCall(localProfile);
			}
		}

		if (saveIntoRemote) {
			HDebug.Log ("[HUserProfilePersistenceManager] load profile step 3 - local to remote");		
			// Forced so the commit throttle cannot drop this first sync. On failure the local
			// profile is still handed back.
			this.m_remoteProvider.Save (localProfile, (UserProfile remoteProfileBySave) => {
				if(remoteProfileBySave != null){
					CacheLastSyncRevisionNumber(remoteProfileBySave.RevisionNumber);
					callback.SafeCall(remoteProfileBySave);
				} else {
					callback.SafeCall(localProfile);
				}
				callback = null;
			},true);
		}

		if (saveIntoLocal) {
			HDebug.Log ("[HUserProfilePersistenceManager] load profile step 3 - remote to local");
		
			// The remote revision is above the local one here, which the local provider's revision
			// guard requires. The sync revision is cached only if that write succeeds.
			this.m_localProvider.Save (remoteProfile, (UserProfile profile) => {
				if(profile != null){
					CacheLastSyncRevisionNumber(remoteProfile.RevisionNumber);
					callback.SafeCall(profile);
				} else {
					callback.SafeCall(remoteProfile);
				}
			});
		}

		if (mergeProfile) {

			HDebug.Log ("[HUserProfilePersistenceManager] load profile step 3 - merge");

			UserProfile mergedProfile = UserProfile.Merge(localProfile, remoteProfile);

			// Writing locally first raises the local guard revision. If that write is refused, the
			// merged profile goes to the server directly.
			this.m_localProvider.Save (mergedProfile, (UserProfile savedLocalProfile) => {
				if(savedLocalProfile != null){
					this.m_remoteProvider.Save (savedLocalProfile, (UserProfile savedRemoteProfile) => {
						this._OnRemoteProfileSavedWithLoadConflict(savedLocalProfile, savedRemoteProfile, callback);
					},true);//NOTE : true isn't same as the full regular Save call that perfored in SaveProfile.
				} else {
					this.m_remoteProvider.Save (mergedProfile, (UserProfile savedRemoteProfile) => {
						this._OnRemoteProfileSavedWithLoadConflict(mergedProfile, savedRemoteProfile, callback);
					},true);
				}
			});
		}
	}

	private void _OnRemoteProfileSavedWithLoadConflict (UserProfile mergedProfile, UserProfile savedProfile, Action<UserProfile> callback) {
		HDebug.Log ("[HUserProfilePersistenceManager] load profile step 4 - saved conflit profile");	
		if (savedProfile != null) {
			CacheLastSyncRevisionNumber(savedProfile.RevisionNumber);
			callback.SafeCall (savedProfile);
		} else {
			callback.SafeCall (mergedProfile);
		}
	}

	public void SaveProfile (UserProfile p_profile, Action<UserProfile> callback,bool isForce) {
		HDebug.Log ("[HUserProfilePersistenceManager] save profile step 1");

		// The local write comes first. If it is refused, for example because the revision is not
		// above the last stored one, the save ends with null and the server is never contacted.
		this.m_localProvider.Save (new UserProfile(p_profile), (UserProfile profile) => {
			this._OnLocalProfileSaved (profile, callback,isForce);
		});
	}

	private void _OnLocalProfileSaved (UserProfile localProfile, Action<UserProfile> callback,bool isForceSave) {
		if (localProfile == null) {
			HDebug.Log ("[HUserProfilePersistenceManager] save profile step 2 - local null");
			callback.SafeCall (null);
			return ;
		}
		HDebug.Log ("[HUserProfilePersistenceManager] save profile step 2 - local loaded");
		// After the first successful load, the remote provider answers from its cache, so this
		// compares against the last server copy known in this session.
		this.m_remoteProvider.Load ((UserProfile profile) => {
			this._OnRemoteProfileLoadedBeforeSave(localProfile, profile, callback,isForceSave);
		});
	}

	/// <summary>
	/// With sync revision S, R ≥ S always pushes local and also flags a multi-device hint when R ≥
	/// L; R &lt; S merges. Example: S 8, R 9, L 9 pushes and shows the hint. Without S, R &gt; 0
	/// merges, and otherwise local is pushed.
	/// </summary>
	private	void _OnRemoteProfileLoadedBeforeSave (UserProfile localProfile, UserProfile remoteProfile, Action<UserProfile> callback, bool isForceSave) {

		if (remoteProfile == null) {
			HDebug.Log ("[HUserProfilePersistenceManager] save profile step 4 - remote null");
			callback.SafeCall (localProfile);
			return ;
		}
		bool hintMultiDevicePlay = false;
		
		bool saveIntoRemote = false;
		bool mergeProfile = false;

		int lastCacheSync = GetLastSyncRevisionNumber();

		HDebug.Log ("[HUserProfilePersistenceManager] save profile step 3 - (rev: "+localProfile.RevisionNumber+" and remote (rev: "+remoteProfile.RevisionNumber+" and cacheSync "+lastCacheSync+") profile loaded. Resolving...");

		if(lastCacheSync > 0){
			if(remoteProfile.RevisionNumber >= lastCacheSync){
				if(remoteProfile.RevisionNumber >= localProfile.RevisionNumber){
					//(R = L ==> Save) | (R>L | remote is last played device)
					saveIntoRemote = true;
					hintMultiDevicePlay = true;
				} else {
					//R<L
					saveIntoRemote = true;
				}
			} else {
				mergeProfile = true;
			}
		} else {
			if(remoteProfile.RevisionNumber > 0){
				mergeProfile = true;
			} else {
				saveIntoRemote = true;
			}
		}

		if (mergeProfile) {
			// Only one save-time merge is done per instance; a second conflict keeps the local
			// profile and only shows a modal.
			if(_mergeTimes>0){
				HDebug.Log ("[HUserProfilePersistenceManager] save profile step 4 - merge overtimes at 1, use local version.");
				callback.SafeCall(localProfile);
				ModalManager.AddModal(TextLocalization.Localize("user_profile_conflict_title"),TextLocalization.Localize("user_profile_conflict_content_2"),null,1,null);
			} else {
				HDebug.Log ("[HUserProfilePersistenceManager] save profile step 4 - merge");
				UserProfile mergedProfile = UserProfile.Merge (localProfile, remoteProfile);
				this.m_localProvider.Save (mergedProfile, (UserProfile savedLocalProfile) => {
					if(savedLocalProfile != null){
						this.m_remoteProvider.Save (savedLocalProfile, (UserProfile savedRemoteProfile) => {
							this._OnRemoteProfileSavedWithSaveConflict(savedLocalProfile, savedRemoteProfile, callback);
						},true);//NOTE : true isn't same as the full regular Save call that perfored in SaveProfile.
					} else {
						this.m_remoteProvider.Save (mergedProfile, (UserProfile savedRemoteProfile) => {
							this._OnRemoteProfileSavedWithSaveConflict(mergedProfile, savedRemoteProfile, callback);
						},true);
					}
				});
			}
		}

		if (saveIntoRemote) {

			HDebug.Log ("[HUserProfilePersistenceManager] save profile step 4 - local to remote");
			
			// Uses the caller's force flag, so a throttled commit returns null and the local
			// profile is handed back without caching a sync revision.
			this.m_remoteProvider.Save (localProfile, (UserProfile savedRemoteProfile) => {
				this._OnRemoteProfileSaved(localProfile, savedRemoteProfile, callback,hintMultiDevicePlay);
			},isForceSave);
		}
	}

	private void _OnRemoteProfileSavedWithSaveConflict (UserProfile mergedProfile, UserProfile savedProfile, Action<UserProfile> callback) {

		HDebug.Log ("[HUserProfilePersistenceManager] save profile step 5 - saved conflit profile");
		_mergeTimes ++;
		// Either the saved or the merged profile replaces the in-memory one. The item containers
		// are then rebuilt and validated so that derived unlocks match it.
		if(savedProfile != null){
			CacheLastSyncRevisionNumber(savedProfile.RevisionNumber);
			UserProfilePersistence.Instance.Save(savedProfile);
			callback.SafeCall(savedProfile);
		} else {
			// A failed commit leaves the sync revision as it was.
			UserProfilePersistence.Instance.Save(mergedProfile);
			callback.SafeCall(mergedProfile);
		}
		com.branevia.platform.PlayerItemContainer.Instance.UpdateContainer ();
		PlayerItemValidator.Validate ();

		// On the map scene the player is told about the conflict, and the map reloads after the
		// modal so the merged state is shown.
		if(LoadingManager.LoadedScene == EProjectScene.Map){
			ModalManager.AddModal (TextLocalization.Localize ("user_profile_conflict_title"), TextLocalization.Localize ("user_profile_conflict_content"), () => {
				LoadingManager.LoadScene (EProjectScene.Map);
			}, 1);
		} 
	}

	/// <summary>
	/// A null remoteProfile covers failure, throttling and unchanged data alike. In that case the
	/// local profile is returned and the sync revision stays as it was.
	/// </summary>
	private void _OnRemoteProfileSaved (UserProfile localProfile, UserProfile remoteProfile, Action<UserProfile> callback,bool hintMultiDevicePlay) {
		if(remoteProfile != null){
			CacheLastSyncRevisionNumber(remoteProfile.RevisionNumber);
			callback.SafeCall(remoteProfile);
			if(hintMultiDevicePlay){
				ModalManager.AddModal(TextLocalization.Localize("user_profile_conflict_title"),TextLocalization.Localize("user_profile_multi_device"),null,1,null);
			}
		} else {
			callback.SafeCall(localProfile);
		}
	}
}
