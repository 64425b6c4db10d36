using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Player")]
public class StartTests
{
    // The start as the Player runs it: boot, title, device and server login, profile sync, then the map
    // for a profile past the tutorial. The server stand-in then holds the profile the client committed
    // at login (later saves wait for the client's commit interval) and the nickname it gave the player.
    [Fact]
    public void StartRunsThroughLoginAndProfileSyncToTheMap()
    {
        if (Isolated.Elsewhere(this)) return;
        Isolated.StartAtMap("{\"UserProfileVersion\":5,\"RevisionNumber\":1,\"CompleteTutorials\":[101,102]}");
        try
        {
            string Shown(string name) => GameObject.Find("Map/UICanvas/_mainmap/" + name).GetComponent<UnityEngine.UI.Text>().text;
            Assert.Equal(new[] { "100", "0", "5" }, new[] { Shown("m_coinCount"), Shown("m_diamondsCount"), Shown("m_strengthCount") });
            Assert.Equal(HAccountManager.Instance.Nickname, Shown("m_text_user_name"));
            Assert.NotEmpty(Shown("m_text_user_name"));
            GameServer.Account account;
            lock (GameServer.State.Lock) account = GameServer.State.Accounts.Values.Single();
            var profile = LitJson.JsonMapper.ToObject<UserProfile>(Ionic.Zlib.GZipStream.WELDENEX_GZipDecompressString(account.alldata));
            Assert.Contains(HTutorialType.Tutorial_Cap, profile.CompleteTutorials);
            Assert.Equal(100, (int)profile.Coin);
            Assert.Equal(HAccountManager.Instance.Nickname, account.nickname);
            // The sync's merge takes the turntable's day and its spins from the side that spun last.
            var local = new UserProfile { LastTurnTableStartTime = new DateTime(2026, 12, 13), TurnTableTadayTimes = 3 };
            var remote = new UserProfile { LastTurnTableStartTime = new DateTime(2026, 12, 12), TurnTableTadayTimes = 1 };
            UserProfile merged = UserProfile.Merge(local, remote);
            Assert.Equal((new DateTime(2026, 12, 13), 3), (merged.LastTurnTableStartTime, merged.TurnTableTadayTimes));
            // ... and keeps the package pop-ups each side has shown.
            local.PackageOpenList.Add(new PackagePopupInfo { GiftType = "first_package", PopupPlace = 1, PopupType = 1, PopupNum = 1 });
            Assert.Single(UserProfile.Merge(local, remote).PackageOpenList);

            // The server's profile saved from a device with no sync recorded merges with the server's copy: the
            // caller gets the merged profile, and as the server took nothing (the merge changed nothing), no sync is recorded.
            PlayerPrefs.SetInt("LAST_SYNC_REVISION_NUMBER", 0);
            UserProfile saved = null;
            var unchanged = new UserProfile(profile) { RevisionNumber = UserProfilePersistence.Instance.UserProfile.RevisionNumber + 1 };
            new HUserProfilePersistenceManager().SaveProfile(unchanged, p => saved = p, false);
            EngineHost.Run(2);
            Assert.NotNull(saved);
            Assert.Equal(0, PlayerPrefs.GetInt("LAST_SYNC_REVISION_NUMBER"));
        }
        finally
        {
            GameServer.Stop();
            EngineHost.Reset();
        }
    }
}
