/*
 * Polls the server for the message list while a level other than 0 is in progress and the device
 * has a connection, refreshing the lobby's message count after each reply and scheduling the next
 * request one timer period later.
 */
using UnityEngine;
using System;
using System.Collections;

public class MessageFetcher : MonoBehaviour
{
    /// <summary>
    /// Handle to the pending timer; it is stopped before a new one starts and on destroy, so at
    /// most one poll is waiting.
    /// </summary>
    Coroutine coroutineFetch;

    void Start()
    {
        if (GameGlobalData.NowPlayLevel != 0 && Application.internetReachability != NetworkReachability.NotReachable)
        {
            NetworkManager.Instance.GetMessageList(this.gameObject, OnGetMessageListFinished);
        }
    }

    private void OnDestroy()
    {
        if( coroutineFetch != null)
        {
            StopCoroutine(coroutineFetch);
        }
    }

    void FetchMessageList()
    {
        if(coroutineFetch != null)
        {
            StopCoroutine(coroutineFetch);
        }

        coroutineFetch = StartCoroutine(getMessageListTimer(() =>
        {
            NetworkManager.Instance.GetMessageList(this.gameObject, OnGetMessageListFinished);
        }));
    }


    private void OnGetMessageListFinished(GameObject caller)
    {
        // Unity's overloaded null test also catches a destroyed caller, which ends the polling
        // chain.
        if (caller == null) return;

        Lobby.Instance.UpdateMessageCount();

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            FetchMessageList();
        }
    }

    IEnumerator getMessageListTimer(Action OnFinish)
    {

        float elapsedTime = 0f;

        while (true)
        {
            yield return null;

            elapsedTime += Time.deltaTime;

            if (elapsedTime >= GameConstant.MESSAGE_FETCH_TIME)
            {
                break;
            }
        }

        if (OnFinish != null) OnFinish();
    }
}
