using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Jobs 26-30: treasure map, league, trophy contest, Amazon challenge, quests. Each test sets its user up through the
// server stand-in's settings (HEXA_SERVER_NEW_USER and the event switches) before the guest logs in.
public class EventsTests : IDisposable
{
    static readonly string[] Settings = { "HEXA_SERVER_NEW_USER", "HEXA_SERVER_LEAGUE_NOTICE", "HEXA_SERVER_AMAZON_CHALLENGE" };

    // The game keeps its session in static fields (popup queue, start-up flags, event data): each test starts from
    // their first values, as a new run of the start would (they are taken once, before any test runs).
    public EventsTests()
    {
        GameStatics.Restore();
    }

    public void Dispose()
    {
        GameServerHost.Stop();
        foreach (string name in Settings)
            Environment.SetEnvironmentVariable(name, null);
    }

    // Logs a new guest in whose server state starts with the given fields, and waits for the lobby's start-up popups.
    static void LoginAs(string userJson, params string[] switches)
    {
        Environment.SetEnvironmentVariable("HEXA_SERVER_NEW_USER", userJson);
        foreach (string name in switches)
            Environment.SetEnvironmentVariable(name, "1");
        World.LoginAsGuest();
        EngineLoop.RunFor(8f);
    }

    static string CaUid
    {
        get { return Singleton<NetworkManager>.Instance.userInfo.ca_uid; }
    }

    static JObject ServerUser
    {
        get { return GameServerHost.Server.UserState(CaUid); }
    }

    static long LastWeek
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() / (7 * 86400) - 1; }
    }

    static void Call(string target, params string[] args)
    {
        string answer = Commands.Call(target, args);
        Assert.StartsWith("called", answer);
        EngineLoop.RunFor(3f);
    }

    // 27. A user whose league week is over gets its reward once at login, sees the result, and joins the next week.
    [Fact]
    public void LeagueWeekEndGrantsTheRewardOnceAndTheUserJoinsTheNextWeek()
    {
        LoginAs("{\"game_level\": 25, \"league_type\": 1, \"honor_point\": 50, \"league_week\": " + LastWeek + "}");

        System.IO.File.WriteAllText("/tmp/events/dbg.txt", string.Join(",", GameServerHost.Server.ReceivedCommands) + "\n" + Commands.Show() + "\n" + string.Join("\n", UnityEngine.Debug.Errors));
        Assert.Equal(POPUP_DEFINE.POPUP_LEAGUEREWARD, POPUP_DEFINE.POPUP_STATE);
        Assert.Equal(100, PopupSingleton<LeagueRewardPopup>.Instance.coinReward);
        Call("LeagueRewardPopup.ClaimButton");
        Assert.Equal(POPUP_DEFINE.POPUP_LEAGUERESULT, POPUP_DEFINE.POPUP_STATE);
        Assert.Equal(130, Singleton<NetworkManager>.Instance.userInfo.coin);
        Assert.Equal(130, (int)ServerUser["coin"]);

        Call("LeagueResultPopup.OKButton");
        Assert.Equal(POPUP_DEFINE.POPUP_LEAGUEREJOIN, POPUP_DEFINE.POPUP_STATE);
        Call("LeagueInformPopup.JoinButton", "3");
        Assert.Equal(POPUP_DEFINE.POPUP_LEAGUERANKING, POPUP_DEFINE.POPUP_STATE);
        Assert.Contains("league_join", GameServerHost.Server.ReceivedCommands);
        Assert.Equal(2, Singleton<NetworkManager>.Instance.userInfo.league_type);
        Assert.Equal(CaUid, Singleton<NetworkManager>.Instance.leagueMemberList.Single().ca_uid);

        // asking again finds the reward taken: no reward popup, the same coins
        Singleton<NetworkManager>.Instance.CheckLeagueReward();
        EngineLoop.RunFor(3f);
        Assert.False(POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP_LEAGUEREWARD));
        Assert.Equal(130, (int)ServerUser["coin"]);
        Assert.True((bool)ServerUser["league_history"].Single()["claimed"]);
    }
}

// The first values of the game's static fields, taken when the test assembly is loaded, and put back on demand.
static class GameStatics
{
    const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly List<KeyValuePair<FieldInfo, object>> first = new List<KeyValuePair<FieldInfo, object>>();

    [ModuleInitializer]
    internal static void Take()
    {
        foreach (Type type in Scenes.GameAssembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            try
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
            catch (Exception)
            {
                continue;
            }
            foreach (FieldInfo field in type.GetFields(Declared | BindingFlags.Static).Where(f => !f.IsLiteral))
            {
                try
                {
                    first.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance))));
                }
                catch (Exception)
                {
                    // a value that cannot be copied keeps whatever the tests leave in it
                }
            }
        }
    }

    public static void Restore()
    {
        foreach (KeyValuePair<FieldInfo, object> entry in first)
        {
            object value = Copy(entry.Value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            if (!entry.Key.IsInitOnly)
                entry.Key.SetValue(null, value);
            else if (value != null && !value.GetType().IsValueType && !(value is Array) && !IsShared(value))
                CopyFields(value, entry.Key.GetValue(null));
        }
    }

    static bool IsShared(object value)
    {
        return value is string || value is Type || value is Delegate || value is MemberInfo || value is UnityEngine.Object;
    }

    static object Copy(object value, Dictionary<object, object> done)
    {
        if (value == null || value.GetType().IsPrimitive || value.GetType().IsEnum || IsShared(value))
            return value;
        if (done.TryGetValue(value, out object made))
            return made;
        if (value is Array array)
        {
            Array copy = (Array)array.Clone();
            done[value] = copy;
            if (array.Rank == 1 && !array.GetType().GetElementType().IsPrimitive)
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Copy(array.GetValue(i), done), i);
            return copy;
        }
        made = RuntimeHelpers.GetUninitializedObject(value.GetType());
        done[value] = made;
        CopyFields(value, made, done);
        return made;
    }

    static void CopyFields(object from, object to, Dictionary<object, object> done = null)
    {
        for (Type t = from.GetType(); t != null; t = t.BaseType)
            foreach (FieldInfo field in t.GetFields(Declared | BindingFlags.Instance))
                field.SetValue(to, done == null ? field.GetValue(from) : Copy(field.GetValue(from), done));
    }
}
