/*
 * Keeps the running level score and drives its on-screen feedback. Init resets the three score
 * frames, medal images, league effects and fill bar and places the first two star markers, and it
 * must run before any scoring. AddScore applies the combo multiplier and spawns a pooled floating
 * number that rises and then despawns. It adds the score to currentScore, starts ShowScore to
 * count the three score texts up, tweens the fill bar, and plays a medal effect on entering each
 * star threshold band. ShowChallengeFX plays the challenge intro, then after 3.25 seconds picks
 * the background music and calls its callback.
 */
using DG.Tweening;
using PathologicalGames;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : Singleton<ScoreManager>
{
    /// <summary>
    /// Running total for the level. AddScore adds each score here, after any combo multiplier, and
    /// the new value against GameGlobalData star_point_1..3 picks the medal tier and the fill
    /// amount.
    /// </summary>
    public int currentScore;

    [Header("Default Frame")]
    public GameObject defaultFrame;
    public Image fillImage;
    public RectTransform star1, star2, star3;
    public Text scoreText;

    public GameObject DefaultImage, BronzeImage, SilverImage, GoldImage;
    public GameObject ThrophyFX;
    public Image bronzeMedal, silverMedal, goldMedal;
    public GameObject[] leagueMedalFx;
    /// <summary>
    /// 0 after Init, then 1, 2 or 3 for the bronze, silver or gold band. It is rewritten on every
    /// AddScore whose new total reaches star_point_1 or more, and left alone below that.
    /// </summary>
    public int TrophyIndex;

    [Header("Crystal Frame")]
    public GameObject crystalFrame;
    public Text txtScoreCrystal;
    public GameObject challengeIntroFX;
    public GameObject challengeModeFX;

    [Header("Crown Frame")]
    public GameObject crownFrame;
    public Text txtScoreCrown;
    public Animator animatorCrownIntro;

    private bool isCheckMission = false;

    protected ScoreManager()
    {
    }

    /// <summary>
    /// 세팅이 다 될 때까지 숨김
    /// </summary>
    public void Init()
    {
        // All three frames are switched off first and only the default frame is turned back on, so
        // the crystal and crown frames stay hidden here.
        defaultFrame.SetActive(false);
        crystalFrame.SetActive(false);
        crownFrame.SetActive(false);

        defaultFrame.SetActive(true);

        // The same text goes to all three frames so whichever one is visible shows the score;
        // currentScore itself is not reset here.
        scoreText.text = currentScore.ToString();
        txtScoreCrystal.text = scoreText.text;
        txtScoreCrown.text = scoreText.text;

        TrophyIndex = 0;
        // Needs at least three league medal effects. Indices 0, 1 and 2 belong to the bronze,
        // silver and gold branches of AddScore.
        leagueMedalFx[0].SetActive(false);
        leagueMedalFx[1].SetActive(false);
        leagueMedalFx[2].SetActive(false);

        //Star1과 2의 포지션 잡아줌
        float star1Pos = (float)GameGlobalData.star_point_1 / (float)GameGlobalData.star_point_3 * 156f;
        // Each marker sits at 368 plus its threshold's share of star_point_3 times 156 along x.
        // For example, star_point_1 = 1000 and star_point_3 = 4000 give 1000 / 4000 * 156 = 39, so
        // star1 lands at x = 407. star3 is not moved here.
        float star2Pos = (float)GameGlobalData.star_point_2 / (float)GameGlobalData.star_point_3 * 156f;
        star1.anchoredPosition = new Vector2(368f + star1Pos, star1.anchoredPosition.y);
        star2.anchoredPosition = new Vector2(368 + star2Pos, star2.anchoredPosition.y);

        DefaultImage.SetActive(true);
        BronzeImage.SetActive(false);
        SilverImage.SetActive(false);
        GoldImage.SetActive(false);
        ThrophyFX.SetActive(false);
        // The bar starts empty and AddScore tweens it from here.
        fillImage.fillAmount = 0f;
    }

    /// <summary>
    /// Does nothing outside challenge mode, and then OnFinish is never called; SetReadyToPlay calls
    /// this only for challenge levels.
    /// </summary>
    public void ShowChallengeFX(System.Action OnFinish)
    {
        if (GameGlobalData.isChallenge == false)
            return;

        AudioManager.PlayEffect(SoundCommon.INGAME_CRYSTAL_MODE_START, false);
        challengeIntroFX.SetActive(true);
        challengeModeFX.SetActive(true);

        // After 3.25 seconds the regular music starts (the treasure track, or ingame track 1 or 2
        // by GamePlay.ingameBGMIdx) and then OnFinish runs. AddTo disposes the timer if this
        // GameObject is destroyed first.
        Observable.Timer(System.TimeSpan.FromSeconds(3.25f)).Subscribe(_ =>
        {
            if (GameGlobalData.isTreauseLevel)
            {
                AudioManager.PlayBGM(SoundCommon.INGAME_BGM_TREASURE);
            }
            else
            {
                if (Singleton<GamePlay>.Instance.ingameBGMIdx == 0)
                    AudioManager.PlayBGM(SoundCommon.INGAME_BGM);
                else
                    AudioManager.PlayBGM(SoundCommon.INGAME_BGM_2);
            }

            OnFinish();
            return;
        }).AddTo(this.gameObject);
    }

    /// <summary>
    /// Counts the three score texts from tmpScore toward tmpScore + score in ten steps 0.05 seconds
    /// apart. For example, tmpScore 500 and score 300 show 530, 560 and so on up to 800, with
    /// thousands commas added by GameUtils.SetCommaText.
    /// </summary>
    IEnumerator ShowScore(int tmpScore, int score)
    {
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(0.05f);
            scoreText.text = GameUtils.SetCommaText(tmpScore + (int)(score / 10f * (i + 1)));
            txtScoreCrystal.text = scoreText.text;
            txtScoreCrown.text = scoreText.text;
        }
        yield return new WaitForSeconds(0.6f);
    }


    /// <summary>
    /// 모양이 사라지는 삭은 Num_Score_Easy을 현사그냥 처리함
    /// </summary>
    public void AddScore(int score, HexaObject dest = null, bool isCollect = false, TileObject tile = null, bool isFake = false, int tileIndex = 0)
    {
        // A zero score returns before any number is spawned or any state changes.
        if (score == 0)
        {
            return;
        }

        // Collect scores are used as given. Otherwise a nonzero GameManager.ComboCount multiplies
        // the score, so 100 at combo 3 becomes 300, and that product is what is shown, added and
        // checked against the thresholds below.
        if (isCollect)
        {
        }
        else if (Singleton<GameManager>.Instance.ComboCount != 0)
        {
            score = score * Singleton<GameManager>.Instance.ComboCount;
        }

        //만약 dest가 없다면 지워지는 타일 기준으로 넘버 생성
        if (dest == null)
        {
            // Both branches spawn a pooled Num_Score_Easy text. Without dest, it is placed by tile
            // and tileIndex instead of at a block.
            Transform spawn = PoolManager.Pools["PoolManager_GameUI"].Spawn("Num_Score_Easy");

            //스코어 스케일 설정
            if (isCollect == false)
            {
                // Larger scores get bigger numbers: below 1000 scale 1, 1000 to 4999 scale 1.1,
                // 5000 to 9999 scale 1.2, and 10000 and up 1.3. A combo-multiplied 1200 therefore
                // gets 1.1, while collect scores always use scale 1.
                if (score < 1000)
                {
                    spawn.localScale = new Vector3(1f, 1f, 1f);
                }
                else if (score >= 1000 && score < 5000)
                {
                    spawn.localScale = new Vector3(1.1f, 1.1f, 1f);
                }
                else if (score >= 5000 && score < 10000)
                {
                    spawn.localScale = new Vector3(1.2f, 1.2f, 1f);
                }
                else if (score >= 10000)
                {
                    spawn.localScale = new Vector3(1.3f, 1.3f, 1f);
                }
            }
            else
            {
                spawn.localScale = new Vector3(1f, 1f, 1f);
            }

            if (tile == null)
            {
                // With no tile, the number appears at a fixed world point.
                spawn.position = new Vector3(193f, 500f, -1300f);
            }
            else
            {
                //어디 skew 맞쳐줌
                if (tileIndex == 1)
                {
                    // tileIndex 1 to 6 nudge the number 0.2 to 0.3 units around the tile centre: 1
                    // up, 2 up-right, 3 down-right, 4 down, 5 down-left, 6 up-left. Any other
                    // value, including the default 0, keeps it on the centre.
                    spawn.position = new Vector3(tile.transform.position.x, tile.transform.position.y + 0.3f, -1300);
                }
                else if (tileIndex == 2)
                {
                    spawn.position = new Vector3(tile.transform.position.x + 0.3f, tile.transform.position.y + 0.2f, -1300);
                }
                else if (tileIndex == 3)
                {
                    spawn.position = new Vector3(tile.transform.position.x + 0.3f, tile.transform.position.y - 0.2f, -1300);
                }
                else if (tileIndex == 4)
                {
                    spawn.position = new Vector3(tile.transform.position.x, tile.transform.position.y - 0.3f, -1300);
                }
                else if (tileIndex == 5)
                {
                    spawn.position = new Vector3(tile.transform.position.x - 0.3f, tile.transform.position.y - 0.2f, -1300);
                }
                else if (tileIndex == 6)
                {
                    spawn.position = new Vector3(tile.transform.position.x - 0.3f, tile.transform.position.y + 0.2f, -1300);
                }
                else
                {
                    spawn.position = new Vector3(tile.transform.position.x, tile.transform.position.y, -1300);
                }
            }

            // isFake moves the number to the far-off point (1930, 5000, 0) instead of the tile
            // position.
            if (isFake)
            {
                spawn.GetComponent<EasyFontTextMesh>().OutlineColor = new Color(0.909f, 0.25f, 0.2f);
                spawn.position = new Vector3(1930, 5000, 0);
            }

            spawn.GetComponent<EasyFontTextMesh>().Text = score.ToString();
            spawn.GetComponent<EasyFontTextMesh>().OutlineColor = new Color(0.545f, 0.603f, 0.65f);
            // The number rises 0.3 units over 0.8 seconds and is then returned to the pool. The
            // IsSpawned check skips Despawn for an instance the pool no longer counts as spawned.
            spawn.DOMoveY(spawn.position.y + 0.3f, 0.8f).OnComplete(() =>
            {
                if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(spawn) == true)
                    PoolManager.Pools["PoolManager_GameUI"].Despawn(spawn);
            });

        }
        else
        {
            Transform spawn = PoolManager.Pools["PoolManager_GameUI"].Spawn("Num_Score_Easy");

            //스코어 스케일 설정
            if (isCollect == false)
            {
                if (score < 1000)
                {
                    spawn.localScale = new Vector3(1f, 1f, 1f);
                }
                else if (score >= 1000 && score < 5000)
                {
                    spawn.localScale = new Vector3(1.1f, 1.1f, 1f);
                }
                else if (score >= 5000 && score < 10000)
                {
                    spawn.localScale = new Vector3(1.2f, 1.2f, 1f);
                }
                else if (score >= 10000)
                {
                    spawn.localScale = new Vector3(1.3f, 1.3f, 1f);
                }
            }
            else
            {
                spawn.localScale = new Vector3(1f, 1f, 1f);
            }

            // The number sits at the destination block's x and y, on the same z of -1300 used in
            // the tile branch.
            spawn.position = new Vector3(dest.transform.position.x, dest.transform.position.y, -1300);
            spawn.GetComponent<EasyFontTextMesh>().Text = score.ToString();

            //테두리 컬러 골라줌
            if (dest.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Red)
            {
                // The outline follows the block's colour type, from red through pink. Any other
                // colour type falls back to the grey used in the tile branch.
                spawn.GetComponent<EasyFontTextMesh>().OutlineColor = new Color(0.909f, 0.25f, 0.2f);
            }
            else if (dest.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Orange)
            {
                spawn.GetComponent<EasyFontTextMesh>().OutlineColor = new Color(1f, 0.529f, 0f);
            }
            else if (dest.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Yellow)
            {
                spawn.GetComponent<EasyFontTextMesh>().OutlineColor = new Color(0.894f, 0.694f, 0f);
            }
            else if (dest.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Green)
            {
                spawn.GetComponent<EasyFontTextMesh>().OutlineColor = new Color(0.478f, 0.678f, 0f);
            }
            else if (dest.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Blue)
            {
                spawn.GetComponent<EasyFontTextMesh>().OutlineColor = new Color(0f, 0.568f, 1f);
            }
            else if (dest.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Purple)
            {
                spawn.GetComponent<EasyFontTextMesh>().OutlineColor = new Color(0.835f, 0.141f, 1f);
            }
            else if (dest.hexaObjectAttribute.colorType == HexaObjectDefine.ColorType.Pink)
            {
                spawn.GetComponent<EasyFontTextMesh>().OutlineColor = new Color(1f, 0.329f, 0.913f);
            }
            else
            {
                spawn.GetComponent<EasyFontTextMesh>().OutlineColor = new Color(0.545f, 0.603f, 0.65f);
            }

            spawn.DOMoveY(spawn.position.y + 0.3f, 0.8f).OnComplete(() =>
            {
                if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(spawn) == true)
                    PoolManager.Pools["PoolManager_GameUI"].Despawn(spawn);
            });
        }

        // The old total is kept so ShowScore can count up from it, while currentScore already
        // holds the new total for the checks below.
        int tmpScore = currentScore;
        currentScore += score;

        StartCoroutine(ShowScore(tmpScore, score));

        // The bar fills 0.875 of its length at star_point_3 and is capped at 1. For example, 2000
        // against a threshold of 4000 gives 0.875 * 0.5 = 0.4375, and any total from 4000 / 0.875,
        // about 4571, upward fills it fully.
        float fillPos = 0.875f * ((float)currentScore / (float)GameGlobalData.star_point_3);

        if (fillPos > 1f) fillPos = 1f;

        // Tweened over 0.5 seconds, so the bar eases toward each new value rather than jumping.
        fillImage.DOFillAmount(fillPos, 0.5f);

        // At most one band branch runs per call, chosen by the new total: star_point_1 up to
        // star_point_2 is bronze, star_point_2 up to star_point_3 is silver, and star_point_3 and
        // above is gold. A single call that jumps from below star_point_1 past star_point_3 runs
        // only the gold branch.
        if (currentScore >= GameGlobalData.star_point_1 && currentScore < GameGlobalData.star_point_2)
        {
            TrophyIndex = 1;

            // A tier's effects play only while its image is still hidden, so re-entering the same
            // band on later calls does not repeat them.
            if (BronzeImage.activeSelf == false)
            {
                ThrophyFX.SetActive(true);
                BronzeImage.SetActive(true);
                DefaultImage.SetActive(false);
                // A pooled FX_Score shows the medal sprite 30 units above the matching star
                // marker. It is parented to the marker, and the 0.75 second timer below despawns
                // it.
                Transform medalFX = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_Score");
                medalFX.Find("Icon_Score").GetComponent<Image>().sprite = bronzeMedal.sprite;
                medalFX.SetParent(star1.transform);
                medalFX.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 30f, 0f);
                medalFX.localScale = new Vector3(1f, 1f, 1f);
                AudioManager.PlayEffect(SoundCommon.GET_BRONZE);

                // Three timers follow, each tied to this GameObject by AddTo. At 0.5 seconds the
                // other tier images and the trophy effect are hidden. At 0.75 seconds the league
                // medal effect may show and the medal FX is despawned. At 3 seconds the league
                // effect is hidden again.
                Observable.Timer(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
                {
                    SilverImage.SetActive(false);
                    GoldImage.SetActive(false);
                    ThrophyFX.SetActive(false);
                    return;
                }).AddTo(this.gameObject);

                Observable.Timer(System.TimeSpan.FromSeconds(3f)).Subscribe(_ =>
                {
                    leagueMedalFx[0].SetActive(false);
                    return;
                }).AddTo(this.gameObject);

                Observable.Timer(System.TimeSpan.FromSeconds(0.75)).Subscribe(_ =>
                {
                    // The league medal effect needs a positive NetworkManager.leagueEndTime, a
                    // level above 15, and the level equal to userInfo.game_level; bronze has no
                    // other case.
                    if (Singleton<NetworkManager>.Instance.leagueEndTime > 0)
                    {
                        if (GameGlobalData.NowPlayLevel > 15)
                        {
                            if (GameGlobalData.NowPlayLevel == Singleton<NetworkManager>.Instance.userInfo.game_level)
                            {
                                leagueMedalFx[0].SetActive(true);
                                AudioManager.PlayEffect(SoundCommon.INGAME_GET_MEDAL);
                            }
                        }
                    }

                    if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(medalFX) == true)
                        PoolManager.Pools["PoolManager_GameUI"].Despawn(medalFX);

                    return;
                }).AddTo(this.gameObject);
            }
        }
        else if (currentScore >= GameGlobalData.star_point_2 && currentScore < GameGlobalData.star_point_3)
        {
            TrophyIndex = 2;

            if (SilverImage.activeSelf == false)
            {
                ThrophyFX.SetActive(true);
                SilverImage.SetActive(true);
                AudioManager.PlayEffect(SoundCommon.GET_SILVER);
                Transform medalFX = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_Score");
                medalFX.Find("Icon_Score").GetComponent<Image>().sprite = silverMedal.sprite;
                medalFX.SetParent(star2.transform);
                medalFX.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 30f, 0f);
                medalFX.localScale = new Vector3(1f, 1f, 1f);

                Observable.Timer(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
                {
                    DefaultImage.SetActive(false);
                    BronzeImage.SetActive(false);
                    GoldImage.SetActive(false);
                    ThrophyFX.SetActive(false);
                    return;
                }).AddTo(this.gameObject);

                Observable.Timer(System.TimeSpan.FromSeconds(3f)).Subscribe(_ =>
                {
                    leagueMedalFx[1].SetActive(false);
                    return;
                }).AddTo(this.gameObject);

                Observable.Timer(System.TimeSpan.FromSeconds(0.75)).Subscribe(_ =>
                {
                    if (Singleton<NetworkManager>.Instance.leagueEndTime > 0)
                    {
                        if (GameGlobalData.NowPlayLevel > 15)
                        {
                            if (GameGlobalData.NowPlayLevel == Singleton<NetworkManager>.Instance.userInfo.game_level)
                            {
                                leagueMedalFx[1].SetActive(true);
                                AudioManager.PlayEffect(SoundCommon.INGAME_GET_MEDAL);
                            }
                            else
                            {
                                // On a level other than userInfo.game_level, silver still shows
                                // the league effect when the star value stored for this level is 1
                                // or less.
                                int star = Singleton<GameDataManager>.Instance.GetStarPoint(GameGlobalData.NowPlayLevel);

                                if (star <= 1)
                                {
                                    leagueMedalFx[1].SetActive(true);
                                    AudioManager.PlayEffect(SoundCommon.INGAME_GET_MEDAL);
                                }
                            }
                        }
                    }

                    if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(medalFX) == true)
                        PoolManager.Pools["PoolManager_GameUI"].Despawn(medalFX);

                    return;
                }).AddTo(this.gameObject);
            }
        }
        else if (currentScore >= GameGlobalData.star_point_3)
        {
            TrophyIndex = 3;

            if (GoldImage.activeSelf == false)
            {
                ThrophyFX.SetActive(true);
                GoldImage.SetActive(true);
                AudioManager.PlayEffect(SoundCommon.GET_GOLD);
                Transform medalFX = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_Score");
                medalFX.Find("Icon_Score").GetComponent<Image>().sprite = goldMedal.sprite;
                medalFX.SetParent(star3.transform);
                medalFX.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 30f, 0f);
                medalFX.localScale = new Vector3(1f, 1f, 1f);

                Observable.Timer(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
                {
                    DefaultImage.SetActive(false);
                    BronzeImage.SetActive(false);
                    SilverImage.SetActive(false);
                    // Gold is set active again here together with hiding the other tier images.
                    GoldImage.SetActive(true);
                    ThrophyFX.SetActive(false);
                    return;
                }).AddTo(this.gameObject);

                Observable.Timer(System.TimeSpan.FromSeconds(3f)).Subscribe(_ =>
                {
                    leagueMedalFx[2].SetActive(false);
                    return;
                }).AddTo(this.gameObject);

                Observable.Timer(System.TimeSpan.FromSeconds(0.75)).Subscribe(_ =>
                {
                    if (Singleton<NetworkManager>.Instance.leagueEndTime > 0)
                    {
                        if (GameGlobalData.NowPlayLevel > 15)
                        {
                            if (GameGlobalData.NowPlayLevel == Singleton<NetworkManager>.Instance.userInfo.game_level)
                            {
                                leagueMedalFx[2].SetActive(true);
                                AudioManager.PlayEffect(SoundCommon.INGAME_GET_MEDAL);
                            }
                            else
                            {
                                GameRank_Json rankJson = GameDataManager.LevelRnakingManager.GetCurrentLevelRankingList();

                                // Gold likewise shows the league effect on other levels when the
                                // stored star value is 2 or less.
                                int star = Singleton<GameDataManager>.Instance.GetStarPoint(GameGlobalData.NowPlayLevel);

                                if (star <= 2)
                                {
                                    leagueMedalFx[2].SetActive(true);
                                    AudioManager.PlayEffect(SoundCommon.INGAME_GET_MEDAL);
                                }
                            }
                        }
                    }

                    if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(medalFX) == true)
                        PoolManager.Pools["PoolManager_GameUI"].Despawn(medalFX);

                    return;
                }).AddTo(this.gameObject);
            }
        }
    }
}
