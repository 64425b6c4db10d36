/*
 * Checks three game rules apart from any scene: speed conversion between km/h and mph, merging of
 * reward resources, and routing of native replies to callbacks registered with HCallbackHelper.
 * The callback test registers its callbacks first, sends the replies through the HUnityCallbacks
 * object, then advances engine time so that timeouts can fire.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Unit = SpeedConverterUtils.SpeedUnity;

public class GameRulesTests
{
    [Fact]
    public void SpeedConvertsBetweenKilometresAndMilesPerHour()
    {
        // Checked to three decimals: 100 km/h gives 62.1371 mph, and 60 mph gives 96.5606 km/h.
        Assert.Equal(62.1371f, SpeedConverterUtils.ConvertSpeed(Unit.KilometersPerHour, Unit.MilesPerHour, 100f), 3);
        Assert.Equal(96.5606f, SpeedConverterUtils.ConvertSpeed(Unit.MilesPerHour, Unit.KilometersPerHour, 60f), 3);
        Assert.Equal(88f, SpeedConverterUtils.ConvertSpeed(Unit.MilesPerHour, Unit.MilesPerHour, 88f));
    }

    private static FreeGiftItem Item(int id, int num) { return new FreeGiftItem { id = id, num = num }; }

    [Fact]
    public void RewardAddSumsCurrenciesAndMergesItemsAndCarsById()
    {
        var reward = new FreeGiftResource { coin = 10, exp = 1, items = new[] { Item(1, 2) }, cars = new[] { Item(5, 1) } };
        // Currencies add up (coin 10+5=15), item 1 sums to 2+3=5 and item 2 is appended, while the
        // cars stay as they were because this reward has none.
        reward.Add(new FreeGiftResource { coin = 5, diamond = 3, power = 2, honor = 4, items = new[] { Item(1, 3), Item(2, 1) } });
        // A null reward must leave every total unchanged.
        reward.Add(null);
        Assert.Equal((15, 3, 2, 4, 1), (reward.coin, reward.diamond, reward.power, reward.honor, reward.exp));
        var items = new Dictionary<int, int>();
        foreach (FreeGiftItem i in reward.items) items.Add(i.id, i.num);
        Assert.Equal(new Dictionary<int, int> { [1] = 5, [2] = 1 }, items);
        Assert.Equal((5, 1), (reward.cars[0].id, reward.cars[0].num));

        // Car 5 is already held, so its count becomes 2; car 6 is new and is appended.
        reward.Add(new FreeGiftResource { cars = new[] { Item(5, 1), Item(6, 1) } });
        Assert.Equal(new[] { (5, 2), (6, 1) }, System.Array.ConvertAll(reward.cars, c => (c.id, c.num)));
    }

    // As the device sends it: the message id, and the platform's reply as a JSON string.
    private static string Answer(string id, string reply)
    {
        // The reply's quotes are escaped so that it stays one JSON string inside DATA.
        return "{\"ID\":\"" + id + "\",\"DATA\":\"" + reply.Replace("\"", "\\\"") + "\"}";
    }

    [Fact]
    public void NativeAnswerReachesItsCallbackOnceAndUnansweredOnesTimeOut()
    {
        // The engine is reset before and after so no registered callback carries over into another
        // test.
        EngineHost.Reset();
        var host = new GameObject("HUnityCallbacks");
        host.AddComponent<HUnityCallbacks>();
        var answers = new List<(string who, Dictionary<string, object> data)>();
        string slow = HCallbackHelper.AddCallbackObjectToCallbackDictionary(d => answers.Add(("slow", d)), 1);
        string paid = HCallbackHelper.AddCallbackObjectToCallbackDictionary(d => answers.Add(("paid", d)), 0);

        string answer = Answer(paid, "{\"STATUS\":\"OK\",\"ID\":\"u42\",\"list\":[\"a\",\"b\"]}");
        host.SendMessage("HandleCallbacks", answer);
        // The second copy of the answer must find nothing, since a callback is dropped once
        // answered.
        host.SendMessage("HandleCallbacks", answer);
        Assert.Single(answers);
        Assert.Equal("paid", answers[0].who);
        Assert.Equal(("OK", "u42"), (answers[0].data[HSDKFlag.MSG_STATUS_KEY], answers[0].data[HSDKFlag.MSG_ID_KEY]));
        Assert.Equal(new[] { "a", "b" }, answers[0].data["list"]);

        // After 0.8 s the callback registered with 1 has not timed out yet; by 1.6 s it has.
        EngineHost.Run(0.8f);
        Assert.Single(answers);
        EngineHost.Run(0.8f);
        Assert.Equal(2, answers.Count);
        Assert.Equal("slow", answers[1].who);
        Assert.Equal(HSDKFlag.MSG_REASON_TIMEOUT, answers[1].data[HSDKFlag.MSG_REASON_KEY]);
        Assert.Equal(HSDKFlag.MSG_STATUS_ERROR, answers[1].data[HSDKFlag.MSG_STATUS_KEY]);

        // A late answer to a callback that already timed out reaches no one.
        host.SendMessage("HandleCallbacks", Answer(slow, "{\"STATUS\":\"OK\"}"));
        Assert.Equal(2, answers.Count);
        EngineHost.Reset();
    }
}
