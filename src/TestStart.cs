/*
 * On scene start, requests game 1 from the server. When the reply arrives, it stores the reply
 * text in GameGlobalData.mapToolData and loads the GamePlay scene after a one-second wait. On
 * error it resets gameLevelMoveHandle to 0 and logs the failure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TestStart : MonoBehaviour
{
    
    /// <summary>
    /// The environment variable, if set, overrides the fixed server address; it is read once, when
    /// the component is created.
    /// </summary>
    private string serverURL = System.Environment.GetEnvironmentVariable("HEXA_SERVER_URL") ?? "https://game-server.example/api.php";

    private void Start()
    {
        SendGame(1);
    }

    void SendGame(int gid)
    {
        JSONObject sendData = new JSONObject();
        sendData.AddField("cmd", "get_game");

        sendData.AddField("id", 0);

        JSONObject jso = new JSONObject();
        jso.AddField("gid", gid);
        sendData.AddField("params", jso);

        Debug.Log("cc : " + sendData.ToString());
        CallforGameStartByBestHTTP(sendData.ToString());
    }

    void CallforGameStartByBestHTTP(string message)
    {
        ServerProxy serverProxy = new ServerProxy();
        serverProxy.SendMessage(serverURL, message, 0, 10d, 15d,
                                (response, cmd, retry) =>
        {
            GameGlobalData.mapToolData = response.DataAsText;
            Debug.Log("response.DataAsText : " + response.DataAsText);
            // StartCoroutine by name needs this string to match the method name startGame exactly;
            // renaming one without the other stops the scene from loading.
            StartCoroutine("startGame");
        },
                                (errorCode) =>
        {
            GameGlobalData.gameLevelMoveHandle = 0;
            Debug.Log("error");
        },
                                "8888_GAME_START");
    }

    IEnumerator startGame()
    {
        yield return new WaitForSeconds(1f);

        SceneManager.LoadScene("GamePlay");
    }

}
