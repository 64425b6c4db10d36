/*
 * Declares profile loading and saving with results passed to callbacks, a forced-save overload, a
 * data reset and a load that returns the profile directly.
 */
using System;

public interface IUserProfilePersistenceProvider
{
    void Load(Action<UserProfile> p_profileLoadedCallback);

    void Save(UserProfile p_profile, Action<UserProfile> p_profileStoredCallback);

    void Save(UserProfile p_profile, Action<UserProfile> p_profileStoredCallback,bool isForce);

    void ResetData();

    UserProfile LoadSynchronous();
}
