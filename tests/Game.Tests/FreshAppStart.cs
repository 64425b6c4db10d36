using System;
using System.IO;
using UnityEngine;

[assembly: FreshAppStart]

// Every test that starts the game does it as a fresh start of the app on a new device folder: the title plays
// again, signs in and loads its own profile (the game keeps these for its whole run otherwise), with the random
// sequence, trial car and buff of a fresh start.
public sealed class FreshAppStartAttribute : Xunit.Sdk.BeforeAfterTestAttribute
{
    public override void Before(System.Reflection.MethodInfo methodUnderTest)
    {
        const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
        EngineHost.Reset();
        UnityEngine.Random.seed = 0;
        StaticData.IsTrialCar = false;
        StaticData.TrialCarID = 0;
        BuffManager.Instance.CurrentBuff = null;
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        if (typeof(UserProfilePersistence).GetField("instance", Private).GetValue(null) == null) return;
        typeof(SplashScreenManager).GetField("m_played", Private).SetValue(null, false);
        typeof(UserProfilePersistence).GetField("instance", Private).SetValue(null, null);
        var account = typeof(HAccountManager).GetField("m_instance", Private);
        account.SetValue(null, null);
        account.SetValue(null, Activator.CreateInstance(typeof(HAccountManager), true));
    }
}
