/*
 * Drives a board block that switches between a resting sprite and a ready sprite and, once ready,
 * hands bubbles to GameManager. SetImage resets it. SetState arms it, first adding to the pending
 * bubble count when a bubble-collect goal is active. ShootBubble disarms it and passes the bubble
 * amount on. ShootAnimation plays the shot visual and may call GameManager.SleepBubbleFishBlock.
 * isFlag acts as a half-second lock, so SetState will not arm the block again while it is set.
 */
using UnityEngine;
using UniRx;
using System;
using System.Collections;

public class BubbleFish_Block : MonoBehaviour {
    [Header ("------------" + "SpriteRenderer" + "------------")]
    public SpriteRenderer spriteRenderer;

    [Header("------------" + "Variable" + "------------")]
    public int BubbleFishIndex;
    /// <summary>
    /// Lock set by SetImage and SetState and cleared by a timer 0.5 seconds later; while it is
    /// true, SetState does not arm the block.
    /// </summary>
    public bool isFlag;
    public bool isReadyToShot;
    public GameObject ShootObject;
    public GameObject SleepObject;
    /// <summary>
    /// Doubles the bubble amount: BubbleFishIndex 1 gives 2 bubbles normally and 4 when this is
    /// set.
    /// </summary>
    public bool isTwiceBubble;

    public void SetImage(int directionIndex)
    {
        isFlag = true;
        isReadyToShot = false;
        isTwiceBubble = false;

        BubbleFishIndex = GetComponent<HexaObjectAttribute>().modeIndex;

        // Direction 0 keeps the default facing; any other value mirrors the sprite, sleep and
        // shoot visuals with a negative x scale.
        if(directionIndex == 0)
        {
            spriteRenderer.transform.localScale = new Vector3(1, 1, 1);
            SleepObject.transform.localScale = new Vector3(1, 1, 1);
            ShootObject.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            spriteRenderer.transform.localScale = new Vector3(-1, 1, 1);
            SleepObject.transform.localScale = new Vector3(-1, 1, 1);
            ShootObject.transform.localScale = new Vector3(-1, 1, 1);
        }

        SleepObject.SetActive(false);
        ShootObject.SetActive(false);
        spriteRenderer.sprite = Singleton<ImageManager>.Instance.BubbleFishImage[0];
        // AddTo ties the timer to this GameObject, so it is disposed if the object is destroyed
        // first.
        Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
            isFlag = false;
        }).AddTo(gameObject);
    }

    public void SetState()
    {
        if (Singleton<GoalManager>.Instance.hasBubbleCollect && isReadyToShot == false)
        {
            // If current bubbles plus those already promised cover the goal, the fish is flagged
            // to sleep instead of arming. For example, goal 10, current 6 and pending 4 give 10 <=
            // 10, so it returns here.
            if (Singleton<GoalManager>.Instance.bubbleCollectCount <= Singleton<GameManager>.Instance.GetBubbleCount() + Singleton<GameManager>.Instance.makeBubbleCount)
            {
                Singleton<GameManager>.Instance.needToBubbleFishSleep = true;
                return;
            }
            else
            {
                if (isTwiceBubble == false)
                {
                    // The pending count is raised before the isFlag check below, whether or not
                    // the block then arms.
                    Singleton<GameManager>.Instance.makeBubbleCount += BubbleFishIndex + 1;
                }
                else
                {
                    Singleton<GameManager>.Instance.makeBubbleCount += ((BubbleFishIndex + 1) * 2);
                }
            }
        }

        if (isFlag == false)
        {
            this.GetComponent<HexaObject>().InitBlock();
            isFlag = true;
            isReadyToShot = true;
            spriteRenderer.sprite = Singleton<ImageManager>.Instance.BubbleFishImage[1];
            Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
                isFlag = false;
                GetComponent<HexaObject>().isDeleting = false;
            }).AddTo(gameObject);
        }
    }

    public void InitBubbleFishBlock()
    {
        spriteRenderer.sprite = Singleton<ImageManager>.Instance.BubbleFishImage[0];
    }

    public void ShootBubble()
    {
        InitBubbleFishBlock();
        isReadyToShot = false;

        // Sends BubbleFishIndex + 1 bubbles, or twice that when isTwiceBubble is set, then clears
        // the double so it covers one shot only.
        if (isTwiceBubble == false)
        {
            Singleton<GameManager>.Instance.ChangeBubble(BubbleFishIndex + 1, this.GetComponent<HexaObject>());
        }
        else
        {
            Singleton<GameManager>.Instance.ChangeBubble((BubbleFishIndex + 1) * 2, this.GetComponent<HexaObject>());
            isTwiceBubble = false;
        }
    }

    public void SetSleep()
    {
        spriteRenderer.gameObject.SetActive(false);
        SleepObject.SetActive(true);
        // A sleeping fish stops counting as an obstacle on its attribute.
        GetComponent<HexaObject>().hexaObjectAttribute.isObstacle = false;
    }

    public void ShootAnimation()
    {
        StartCoroutine("ShootAni");
    }

    IEnumerator ShootAni()
    {
        spriteRenderer.gameObject.SetActive(false);
        ShootObject.SetActive(true);

        yield return new WaitForSeconds(1.5f);

        spriteRenderer.gameObject.SetActive(true);
        ShootObject.SetActive(false);

        // After the 1.5-second shot visual, a sleep request left by SetState is consumed once and
        // passed to GameManager.
        if (Singleton<GameManager>.Instance.needToBubbleFishSleep)
        {
            Singleton<GameManager>.Instance.needToBubbleFishSleep = false;
            Singleton<GameManager>.Instance.SleepBubbleFishBlock();
        }
    }

}
