/*
 * Drives the results screen shown after a play. Start calls Init, which finds every UI element by
 * name, compares this play's score with the stored best for the current mode (1 or 2), saves the
 * new best, rank and play count, and starts the entrance tweens. ResultCoroutine then brings in
 * the bottom buttons and, depending on the play count and whether a new best was set, shows a
 * review request or an interstitial ad. A present button appears when the percentage carried in
 * from CommonManager is non-zero; a Twitter post or a rewarded movie can raise that percentage,
 * and the Present coroutine draws a random character and rolls against it. Ranking rows are
 * fetched at most once and built by RankingCallback; every public handler first asks
 * CommonManager.IsButton for an input lockout and returns if it reports true.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ResultGUI : MonoBehaviour
{
    GameObject group_chara;
    Image image_mode;
    Image image_chara;
    Image image_setumei1;
    Image image_setumei2;
    Image image_line1;
    Image image_line2;
    Button button_present;
    Button button_movie;
    Button button_twitter_plus;
    Image image_shadow;
    Button button_review;
    Button button_ranking;
    Button button_twitter;
    Button button_title;
    Button button_retry;
    Text text_mode;
    Text text_best;
    Text text_best_score;
    Text text_koushin;
    Text text_score;
    Text text_rank;
    Text text_present;
    /// <summary>
    /// Handle to the looping pulse tween started on the present button during its entrance in Init.
    /// </summary>
    Tween tween_present; 
    /// <summary>
    /// Percentage used by Present's roll, read from CommonManager.GetPresent; Twitter and movie
    /// boosts add to it and clamp it at 100.
    /// </summary>
    int present;
    /// <summary>
    /// Character number shown in the main result picture, read once from CharactorManager.GetNo.
    /// </summary>
    int chara_no;
    /// <summary>
    /// Character drawn by Present; OnTwitterGet shares it, and it stays 0 until a draw has
    /// happened.
    /// </summary>
    int get_no;
    /// <summary>
    /// Rank stored for the current mode before this play; stays -1 when the mode is neither 1 nor
    /// 2.
    /// </summary>
    int rank;
    /// <summary>
    /// Rank reported by RankingManager.GetRank for this play; it is saved and shown only when
    /// positive and different from rank.
    /// </summary>
    int new_rank;
    Image image_present;
    Image image_present_chara;
    Text text_present_no;
    Text text_present_name;
    Text text_present_new;
    Text text_present_movie;
    Button button_present_movie;
    Image image_review;
    Image image_review_chara1;
    Image image_review_chara2;
    Image image_ranking;
    Image image_ranking_chara1;
    Image image_ranking_chara2;
    Text text_ranking;
    Text text_loading;
    GameObject content_ranking_all;
    GameObject content_ranking_self;
    GameObject effect_bonus;
    GameObject canvas;
    /// <summary>
    /// True while the won-character panel is up; it blocks OnTwitterPlus and is cleared by
    /// OnPresentClose.
    /// </summary>
    bool is_get;
    /// <summary>
    /// Once set, Present no longer offers the movie re-draw; OnMovie sets it as well, so using the
    /// movie boost also removes that offer.
    /// </summary>
    bool is_double;
    /// <summary>
    /// True while the review request is showing; it blocks OnTwitterPlus and is cleared by each of
    /// the three review answer handlers.
    /// </summary>
    bool is_review;
    /// <summary>
    /// Makes OnRanking request the ranking only once, so reopening the panel reuses the rows
    /// already built instead of adding a second set.
    /// </summary>
    bool is_ranking;

    const int AD_TIMING = 2;
    /// <summary>
    /// Points added by the Twitter boost; the button label shows Min(100 - present, 40), so present
    /// 70 shows "+30%".
    /// </summary>
    const int PLUS_TWITTER = 40;
    /// <summary>
    /// Points added by the movie boost; with present 70 the label shows Min(30, 60), which is
    /// "+30%".
    /// </summary>
    const int PLUS_MOVIE = 60;

    //  レビューへのボタン
    public void OnReview()
    {

        // IsButton returning true means input is still locked from an earlier press, so the
        // handler does nothing; the same guard opens every handler below with its own lockout
        // time.
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_button", 0f);
        SingletonMonoBehaviour<SocialManager>.Instance.Review();
    }
    //  リトライへのボタン
    public void OnRetry()
    {

        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_button", 0f);
        // Reloads the "play" scene through FadeManager to start another round.
        SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("play", 0.2f);
    }
    //  タイトルへのボタン
    public void OnTitle()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_back", 0f);

        // Returns to the "title" scene through FadeManager; this button plays the back sound
        // instead of the button sound.
        SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("title", 0.2f);

    }
    // プレゼントへの応募ボタン
    public void OnPresent()
    {
        // Uses a 3-second lockout rather than 0.2; the waits inside Present add up to about 2.6 to
        // 2.7 seconds before the outcome is shown.
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(3f))
        {
            return;
        }

        StartCoroutine(Present());

        // Both boost buttons are hidden as soon as the present is opened, so the percentage cannot
        // change while Present is rolling.
        this.button_movie.gameObject.SetActive(false);
        this.button_twitter_plus.gameObject.SetActive(false);
    }

    // プレゼントへの動画ボタン
    public void OnPresentMovie()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }
        // Registers this GameObject with AdfuriManager as the movie reward source before playing;
        // at that point button_present_movie is active, which MovieRewardCallback reads as the
        // re-draw case.
        SingletonMonoBehaviour<AdfuriManager>.Instance.setMovieRewardSrcObject(gameObject);
        SingletonMonoBehaviour<AdfuriManager>.Instance.playMovieReward(); 
    }

    // 動画への応募ボタン
    public void OnMovie()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }
        // Set before the movie plays, so a later Present run will not offer the movie re-draw; the
        // reward source object was already registered in Init when the movie button was shown.
        is_double = true;
        SingletonMonoBehaviour<AdfuriManager>.Instance.playMovieReward();
    }

    /// <summary>
    /// Receives rewarded movie status: vars[0] is the status code cast to ADF_MovieStatus, vars[1]
    /// and vars[2] are strings; only FinishedPlaying changes any state.
    /// </summary>
    void MovieRewardCallback(ArrayList vars)
    {
        //        0: 状態
        //1: ファイル名
        //2: 通過単価

        int stat_code = (int)vars[0];
        string file_id = (string)vars[1];
        string ecpm = (string)vars[2];

        switch ((AdfurikunMovieRewardUtility.ADF_MovieStatus)stat_code)
        {
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.PrepareSuccess:
                //状態：動画準備完了
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.StartPlaying:
                //状態：開始
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.FinishedPlaying:
                //状態：動画再生完了

                if (this.button_present_movie.gameObject.activeSelf)
                {
                    this.button_present_movie.gameObject.SetActive(false);
                    // Slides the current result panel up off-screen before Present runs again and
                    // resets it to y 0.
                    this.image_present.transform.DOLocalMoveY(1920f, 0.3f).SetEase(Ease.InOutBack);
                    // The return value is ignored; the call is made for the same 3-second input
                    // lock that OnPresent takes before starting Present.
                    SingletonMonoBehaviour<CommonManager>.Instance.IsButton(3f);
                    StartCoroutine(Present());
                }
                else
                {
                    // Adds 60 and clamps, for example 50 becomes 110 and is cut to 100.
                    this.present += PLUS_MOVIE;
                    if (this.present > 100)
                    {
                        this.present = 100;
                    }

                    // The ray effect spawns 0.5 above the present button; the Twitter boost uses
                    // 0.5 below it.
                    SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/effect_ray", new Vector2(this.button_present.transform.position.x, this.button_present.transform.position.y + 0.5f), 2f);
                    text_present.text = this.present.ToString() + "%";
                    this.button_movie.gameObject.SetActive(false);
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_present", 0f);
                }

                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.FailedPlaying:
                //状態：動画再生エラー
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.AdClose:
                //状態：動画がクローズした
                break;
        }
    }

    // ツイッターSNSへのプレゼントプラス
    public void OnTwitterPlus()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }

        // No Twitter boost while the won-character panel or the review request is showing.
        if (this.is_get || this.is_review)
        {
            return;
        }

        // Share with all three arguments at -1, unlike OnTwitter's (0, rank, score) and
        // OnTwitterGet's (get_no, -1, -1).
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter(-1, -1, -1);

        // The boost is applied by TwitterCoroutine 0.2 seconds after the share call, without
        // waiting for any result from SocialManager.
        StartCoroutine(TwitterCoroutine());
    }

    /// <summary>
    /// Adds 40 and clamps, for example present 80 becomes 120 and is cut to 100, which matches the
    /// "+20%" label Init showed; then the Twitter button is hidden so the boost is granted once.
    /// </summary>
    private IEnumerator TwitterCoroutine()
    {
        yield return new WaitForSeconds(0.2f);

        this.present += PLUS_TWITTER;
        if (this.present > 100)
        {
            this.present = 100;
        }

        SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/effect_ray", new Vector2(this.button_present.transform.position.x, this.button_present.transform.position.y - 0.5f), 2f);
        text_present.text = this.present.ToString() + "%";
        this.button_twitter_plus.gameObject.SetActive(false);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_present", 0f);
    }

    // ツイッターSNS
    public void OnTwitter()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_button", 0f);
        // Shares this play's score with new_rank as computed in Init, which is -1 when no rank was
        // set for the mode.
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter(0, this.new_rank, SingletonMonoBehaviour<CommonManager>.Instance.GetScore());
    }

    // ツイッター 記録更新通知
    public void OnTwitterRanking()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_button", 0f);
        // Stays -1 when the mode is neither 1 nor 2; otherwise it becomes the stored best for the
        // mode, not this play's score.
        int score = -1;
        switch (SingletonMonoBehaviour<CommonManager>.Instance.GetMode())
        {
            case 1:
                score = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("BEST_PUZZLE");
                break;
            case 2:
                score = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("BEST_ACTION");
                break;
        }

        SingletonMonoBehaviour<SocialManager>.Instance.Twitter(0, new_rank, score);
    }

    // ゲッターツイート
    public void OnTwitterGet()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }
        
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_button", 0f);
        // Shares the character drawn by the last Present run.
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter(this.get_no, -1, -1);
    }

    public void OnReviewOk()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }

        // Clears is_review and calls InputOk, which pairs with the WaitInputOk that
        // ResultCoroutine waits on before sliding the review request away.
        this.is_review = false;
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_button", 0f);
        SingletonMonoBehaviour<CommonManager>.Instance.InputOk();
        SingletonMonoBehaviour<SocialManager>.Instance.Review();
        // The thank-you voice is delayed 0.5 seconds so it follows the button sound and the review
        // call.
        DOVirtual.DelayedCall(0.5f, () =>
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_arigatou", 0f);
        });
    }
    public void OnReviewNG()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }

        this.is_review = false;
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_back", 0f);
        SingletonMonoBehaviour<CommonManager>.Instance.InputOk();

        // In this class only this handler writes REVIEW; once it is 1, ResultCoroutine's REVIEW ==
        // 0 check stops the request from showing again, while Ok and Later leave it for a later
        // new best.
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("REVIEW", 1);
    }
    public void OnReviewLater()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }

        // Closes the request like the other answers but saves nothing, so it can appear again.
        this.is_review = false;
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_back", 0f);
        SingletonMonoBehaviour<CommonManager>.Instance.InputOk();        
    }

    void UpdateBest(int best)
    {
        text_best.text = best.ToString();
    }

    //  初期化
    public void Init()
    {

        // Shows the banner ad and starts the result music as soon as the screen opens.
        SingletonMonoBehaviour<AdmobManager>.Instance.ShowBannerAd();
        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("bgm_result", 0.5f);

        // プレゼント画面
        effect_bonus = GameObject.Find("UI_Light_06_Loop");
        effect_bonus.SetActive(false);
        this.canvas = GameObject.Find("FWCanvas");
        image_present_chara = GameObject.Find("ImagePresentChara").GetComponent<Image>();
        text_present_no = GameObject.Find("TextPresentNo").GetComponent<Text>();
        text_present_name = GameObject.Find("TextPresentName").GetComponent<Text>();
        text_present_new = GameObject.Find("TextPresentNew").GetComponent<Text>();
        text_present_movie = GameObject.Find("TextPresentMovie").GetComponent<Text>();
        button_present_movie = GameObject.Find("ButtonPresentMovie").GetComponent<Button>();
        // The re-draw button stays hidden until Present offers a double chance.
        button_present_movie.gameObject.SetActive(false);
        this.image_present = GameObject.Find("ImagePresent").GetComponent<Image>();
        // The result panel is hidden until Present shows a win; later closes move it to y 1920,
        // and Present puts it back to 0.
        image_present.gameObject.SetActive(false);
        this.image_shadow = GameObject.Find("ImageShadow").GetComponent<Image>();
        // The shadow starts at zero scale and grows with the present button's entrance when a
        // present is shown.
        this.image_shadow.transform.localScale = Vector2.zero;

        this.image_mode = GameObject.Find("ImageMode").GetComponent<Image>();
        this.image_mode.transform.DOScaleFromTo(0f, 1f, 0.2f).SetDelay(0.2f).SetEase(Ease.OutBack);
        this.text_mode = this.image_mode.transform.FindChild("Text").GetComponent<Text>();

        this.image_review = GameObject.Find("ImageReview").GetComponent<Image>();
        this.image_review_chara1 = GameObject.Find("ImageReviewChara1").GetComponent<Image>();
        this.image_review_chara2 = GameObject.Find("ImageReviewChara2").GetComponent<Image>();
        image_review.gameObject.SetActive(false);

        this.image_ranking = GameObject.Find("ImageRanking").GetComponent<Image>();
        this.image_ranking_chara1 = GameObject.Find("ImageRankingChara1").GetComponent<Image>();
        // Picks two characters for the ranking panel; the first pick passes -1 as the third
        // argument and the second passes the first pick's number.
        int ranking_chara_no = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, CharactorManager.MAX_CHARA, -1);
        image_ranking_chara1.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(ranking_chara_no);
        image_ranking_chara1.transform.DoRotateLoop(2f, 2f);
        this.image_ranking_chara2 = GameObject.Find("ImageRankingChara2").GetComponent<Image>();
        image_ranking_chara2.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, CharactorManager.MAX_CHARA, ranking_chara_no));
        image_ranking_chara2.transform.DoRotateLoop(-2f, 2f);
        this.text_ranking = GameObject.Find("TextRanking").GetComponent<Text>();
        this.text_loading = GameObject.Find("TextLoading").GetComponent<Text>();
        this.content_ranking_all = GameObject.Find("ContentRankingAll");
        this.content_ranking_self = GameObject.Find("ContentRankingSelf");

        // Mode 1 is puzzle and 2 is action; any other value leaves best at 0 and leaves the mode
        // label and colour unchanged.
        int mode = SingletonMonoBehaviour<CommonManager>.Instance.GetMode();
        int best = 0;
        switch (mode)
        {
            //  パズル
            case 1:
                text_mode.text = "PUZZLE";
                this.image_mode.color = SingletonMonoBehaviour<CommonManager>.Instance.GetModeColor(mode);
                best = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("BEST_PUZZLE");
                break;
            //  アクション
            case 2:
                text_mode.text = "ACTION";
                this.image_mode.color = SingletonMonoBehaviour<CommonManager>.Instance.GetModeColor(mode);
                best = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("BEST_ACTION");
                break;

        }

        int score = SingletonMonoBehaviour<CommonManager>.Instance.GetScore();
        // The play count goes up and is saved each time the screen opens; ResultCoroutine uses it
        // for review and ad timing.
        int play_count = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("PLAYCOUNT") + 1;
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("PLAYCOUNT", play_count);


        text_koushin = GameObject.Find("TextKoushin").GetComponent<Text>();
        text_koushin.text = string.Empty;

        text_best = GameObject.Find("TextBest").GetComponent<Text>();
        text_best.transform.DOLocalMoveFromX(-1400, 0.2f, 0f);
        text_best_score = GameObject.Find("TextBestScore").GetComponent<Text>();
        text_best_score.transform.DOLocalMoveFromX(1400, 0.2f, 0.1f);
        text_best_score.text = best.ToString();

        bool is_best = false;
        // Strictly greater, so tying the best plays the normal voice and saves nothing.
        if (score > best)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_best", 0f);

            is_best = true;

            text_koushin.text = "更新!";
            // The "更新!" label pulses forever with a yoyo loop.
            text_koushin.transform.DOScale(0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);

            text_best_score.text = score.ToString();

            switch (mode)
            {
                case 1:
                    // The new best is saved under the mode's key; with an unknown mode nothing is
                    // saved.
                    SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("BEST_PUZZLE", score);
                    break;
                case 2:
                    SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("BEST_ACTION", score);
                    break;
            }
        }
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_result", 0f);
        }

        text_score = GameObject.Find("TextScore").GetComponent<Text>();
        // The score is read again from CommonManager rather than reused from the local variable.
        text_score.text = SingletonMonoBehaviour<CommonManager>.Instance.GetScore().ToString();
        text_score.transform.DOLocalMoveFromX(-1400, 0.2f, 0.4f);

        text_rank = GameObject.Find("TextRank").GetComponent<Text>();
        // Both ranks start at -1 so an unknown mode shows "(NEW)" and saves nothing.
        rank = -1;
        new_rank = -1;
        switch (mode)
        {
            case 1:
                rank = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("RANK_PUZZLE");

                new_rank = RankingManager.Instance.GetRank();
                break;
            case 2:
                rank = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("RANK_ACTION");

                new_rank = RankingManager.Instance.GetRank();
                break;
        }
        text_rank.text = string.Empty;
        // A stored rank of 0 or less means none was saved before; for example stored 12 and new 8
        // gives "(12位→8位)", stored 0 and new 30 gives "(NEW→30位)", and an unchanged 12 gives
        // "(12位)".
        if (rank <= 0)
        {
            text_rank.text += "(NEW";
        }
        else
        {
            text_rank.text += "(" + rank.ToString() + "位";
        }
        // The new rank is saved only when it is positive and differs from the stored one.
        if (new_rank > 0 && rank != new_rank)
        {
            text_rank.text += "→" + new_rank.ToString() + "位";
            switch (mode)
            {
                case 1:
                    SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("RANK_PUZZLE", new_rank);
                    break;
                case 2:
                    SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("RANK_ACTION", new_rank);
                    break;
            }
        }
        text_rank.text += ")";
        text_rank.transform.DOLocalMoveFromX(1400, 0.2f, 0.2f);

        image_line1 = GameObject.Find("ImageLine1").GetComponent<Image>();
        // The two divider lines slide in from the right, the second taking twice as long.
        image_line1.transform.DOLocalMoveFromToX(1400, 0f, 0.3f, 0f);
        image_line2 = GameObject.Find("ImageLine2").GetComponent<Image>();
        image_line2.transform.DOLocalMoveFromToX(1400, 0f, 0.6f, 0f);

        this.button_present = GameObject.Find("ButtonPresent").GetComponent<Button>();
        this.present = SingletonMonoBehaviour<CommonManager>.Instance.GetPresent();

        this.text_present = this.button_present.transform.FindChild("Text").GetComponent<Text>();
        // Set to "0%" first and overwritten with the real value further down when a present is
        // shown.
        this.text_present.text = "0%";
        this.button_movie = GameObject.Find("ButtonMovie").GetComponent<Button>();
        this.button_twitter_plus = GameObject.Find("ButtonTwitterPlus").GetComponent<Button>();


        this.group_chara = GameObject.Find("GroupChara");
        this.image_chara = GameObject.Find("ImageChara").GetComponent<Image>();
        this.chara_no = SingletonMonoBehaviour<CharactorManager>.Instance.GetNo();
        this.image_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(this.chara_no);
        group_chara.transform.DOLocalMoveFromX(-1400, 0.5f, 0f);
        image_chara.transform.DoRotateLoop(-2f, 2f);

        // All three present buttons start hidden; the block below shows the present button and at
        // most one boost button.
        this.button_present.gameObject.SetActive(false);
        this.button_movie.gameObject.SetActive(false);
        this.button_twitter_plus.gameObject.SetActive(false);

        this.button_review = GameObject.Find("ButtonReview").GetComponent<Button>();
        this.button_ranking = GameObject.Find("ButtonRanking").GetComponent<Button>();
        this.button_twitter = GameObject.Find("ButtonTwitter").GetComponent<Button>();
        this.button_title = GameObject.Find("ButtonTitle").GetComponent<Button>();
        this.button_retry = GameObject.Find("ButtonRetry").GetComponent<Button>();

        // The bottom buttons start at zero scale; ResultCoroutine pops them in.
        this.button_review.transform.localScale = Vector3.zero;
        this.button_ranking.transform.localScale = Vector3.zero;
        this.button_twitter.transform.localScale = Vector3.zero;
        this.button_title.transform.localScale = Vector3.zero;
        this.button_retry.transform.localScale = Vector3.zero;

        // A zero percentage means no present this time, so the button stays hidden.
        if (this.present != 0)
        {
            this.button_present.gameObject.SetActive(true);


            // A boost is offered only when present is below 100 and GetRandom(1, 2) passes.
            if (this.present < 100 && SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 2))
            {
                // The movie boost also needs GetRandom(3, 4) to pass and a movie to be ready;
                // otherwise the Twitter boost is offered instead.
                if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(3, 4) && 
                    SingletonMonoBehaviour<AdfuriManager>.Instance.IsMovieReady())
                {
                    // Registers this object as the reward source so the finished movie reaches
                    // MovieRewardCallback; the re-draw button is inactive here, so that callback
                    // treats it as a percentage boost.
                    SingletonMonoBehaviour<AdfuriManager>.Instance.setMovieRewardSrcObject(gameObject);
                    
                    this.button_movie.gameObject.SetActive(true);
                    button_movie.transform.DoRotateLoop(2f, 2f);
                    button_movie.transform.DOLocalMoveFromX(1400, 0.5f, 1f);
                    button_movie.transform.FindChild("Text").GetComponent<Text>().text = "+" + Mathf.Min(100 - this.present, PLUS_MOVIE) + "%";
                }
                else
                {
                    this.button_twitter_plus.gameObject.SetActive(true);
                    button_twitter_plus.transform.DoRotateLoop(2f, 2f);
                    button_twitter_plus.transform.DOLocalMoveFromX(1400, 0.5f, 1f);
                    button_twitter_plus.transform.FindChild("Text").GetComponent<Text>().text = "+" + Mathf.Min(100 - this.present, PLUS_TWITTER) + "%";
                }
            }

            //  登場アニメーション
            float by = button_present.transform.localPosition.y;
            button_present.transform.SetLocalPosY(1200f);
            button_present.transform.DOLocalMoveY(by, 1f).SetDelay(0.6f).SetEase(Ease.OutBounce);
            this.image_shadow.transform.DOScale(1f, 0.2f).SetDelay(0.6f);
            this.tween_present = button_present.transform.DOScale(0.9f, 0.5f).SetDelay(1.6f).SetLoops(-1, LoopType.Yoyo);
            text_present.text = present.ToString() + "%";
        }

        StartCoroutine(ResultCoroutine(is_best, play_count));
    }

    /// <summary>
    /// Pops in the five bottom buttons, staggered by their last argument, then shows at most one
    /// of: the review request, an Admob interstitial, or an Adfuri interstitial.
    /// </summary>
    IEnumerator ResultCoroutine(bool is_best, int play_count)
    {
        yield return new WaitForSeconds(0.4f);
        button_review.transform.DOScaleFromTo(0f, 1f, 0.2f, 0.5f);
        button_ranking.transform.DOScaleFromTo(0f, 1f, 0.2f, 0.6f);
        button_twitter.transform.DOScaleFromTo(0f, 1f, 0.2f, 0.7f);
        button_title.transform.DOScaleFromTo(0f, 1f, 0.2f, 0.8f);
        button_retry.transform.DOScaleFromTo(0f, 1f, 0.2f, 0.8f);

        // The review request needs a new best, at least 5 plays and REVIEW still 0; in that play
        // it replaces any interstitial.
        if (is_best && play_count >= 5 && SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("REVIEW") == 0) {
            DOVirtual.DelayedCall(0.8f, () =>
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_onegai", 0f);
            });
            is_review = true;
            image_review.gameObject.SetActive(true);
            image_review.transform.DOLocalMoveY(-50f, 0.5f);
            image_review_chara1.transform.DoRotateLoop(2f, 2f);
            image_review_chara2.transform.DoRotateLoop(-2f, 2f);
            // Waits here until an answer handler calls InputOk, then slides the request
            // off-screen.
            yield return StartCoroutine(SingletonMonoBehaviour<CommonManager>.Instance.WaitInputOk());

            this.image_review.transform.DOLocalMoveY(1920f, 0.3f).SetEase(Ease.InOutBack);
        }
        else if (play_count % 4 == 0) {
            yield return new WaitForSeconds(1f);
            SingletonMonoBehaviour<AdmobManager>.Instance.ShowInterstitialAd();
        }
        else if ((play_count - 2) % 4 == 0) {
            yield return new WaitForSeconds(1f);
            SingletonMonoBehaviour<AdfuriManager>.Instance.ShowInterstitial();
        }
    }

    //  Use this for initialization
    void Start()
    {
        // Init runs once, when the scene's Start is called.
        Init();
    }

    /// <summary>
    /// Opens the present: plays the button and bonus effects, draws a character, rolls against the
    /// percentage, then shows either the win panel or the loss effect; it can run again from
    /// MovieRewardCallback after a re-draw.
    /// </summary>
    IEnumerator Present()
    {

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_fon", 0f);

        this.button_present.transform.DOLocalMoveY(-80f, 0.2f).SetEase(Ease.InOutBack);

        yield return new WaitForSeconds(0.2f);

        this.button_present.GetComponent<Image>().SpreadPivot0(3f, 0.3f);

        yield return new WaitForSeconds(0.3f);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_bonus", 0f);
        // The character is drawn before the roll, so get_no changes even when the roll loses.
        this.get_no = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, CharactorManager.MAX_CHARA, -1);

        Sprite star_sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(this.get_no);

        GameObject ins;
        // Four bonus effects share the drawn sprite and are started with values 0, 0.4, 0.8 and
        // 1.2.
        ins = GameObject.Instantiate(Resources.Load<GameObject>("prefab/Bonus"));


        ins.GetComponent<ScriptBonus>().SetData(star_sprite, 0f);
        ins.transform.SetParent(canvas.transform, false);
        ins = GameObject.Instantiate(Resources.Load<GameObject>("prefab/Bonus"));
        ins.transform.SetParent(canvas.transform, false);

        ins.GetComponent<ScriptBonus>().SetData(star_sprite, 0.4f);
        ins = GameObject.Instantiate(Resources.Load<GameObject>("prefab/Bonus"));
        ins.transform.SetParent(canvas.transform, false);

        ins.GetComponent<ScriptBonus>().SetData(star_sprite, 0.8f);
        ins = GameObject.Instantiate(Resources.Load<GameObject>("prefab/Bonus"));
        ins.transform.SetParent(canvas.transform, false);

        ins.GetComponent<ScriptBonus>().SetData(star_sprite, 1.2f);


        SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/FloorZoneBlue", Vector2.zero, 2f).transform.
            DOScaleFromTo(2f, 0f, 1.6f, 0f);

        yield return new WaitForSeconds(0.6f);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_charge", 0f);
        SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/2D_Charge_01", Vector2.zero, 3f);

        yield return new WaitForSeconds(0.8f);
        this.button_present.transform.DOScale(0f, 0.2f);

        yield return new WaitForSeconds(0.2f);

        button_present.gameObject.SetActive(false);
        image_shadow.gameObject.SetActive(false);

        // Players with five or fewer characters get 6 extra points; for example present 30 with 3
        // characters gives per 36 and the roll calls GetRandom(40, 100).
        int per = present;
        if (SingletonMonoBehaviour<CharactorManager>.Instance.GetCharaCount() <= 5) {
            per += 6;
        }

        // A per of 100 or more wins without calling GetRandom.
        if (per >= 100 || SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(per + 4, 100))
        {
            yield return new WaitForSeconds(0.2f);

            // An already owned character gets no NEW label and may offer the movie re-draw, but
            // only once per screen because is_double is then set.
            if (SingletonMonoBehaviour<CharactorManager>.Instance.IsChara(this.get_no))
            {
                text_present_new.text = string.Empty;

                if (!this.is_double && SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 2))
                {
                    is_double = true;
                    text_present_movie.transform.DOScale(0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                    button_present_movie.gameObject.SetActive(true);
                }
            }
            else
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_chara_get", 0f);

                text_present_new.text = "NEW!";
                // A new character is saved with AddChara and the list is refreshed so
                // CharactorManager sees it; the bonus light turns on 0.2 seconds later.
                SingletonMonoBehaviour<DataBaseManager>.Instance.AddChara(this.get_no);
                SingletonMonoBehaviour<CharactorManager>.Instance.UpdateCharaList();
                DOVirtual.DelayedCall(0.2f, () =>
                {
                    effect_bonus.SetActive(true);
                });
            }

            yield return new WaitForSeconds(0.2f);

            image_present.gameObject.SetActive(true);
            // Resets the panel to y 0, because an earlier close or re-draw left it at 1920.
            image_present.transform.SetLocalPosY(0f);
            image_present.transform.DOScaleFromTo(0f, 1f, 0.4f, 0f).SetEase(Ease.OutBack);
            this.image_present_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(this.get_no);

            image_present_chara.transform.DOLocalMoveY(30f, 0.3f).SetRelative().SetLoops(2, LoopType.Yoyo);
            image_present_chara.transform.DoRotateLoop(2f, 2f);
            text_present_no.text = "No." + this.get_no.ToString();
            text_present_name.text = SingletonMonoBehaviour<CharactorManager>.Instance.GetName(this.get_no);
            text_present_new.transform.DOScale(0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_get", 0f);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_get_new", 0f);
            yield return new WaitForSeconds(0.1f);
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/2D_Sing_01", new Vector2(this.image_present_chara.transform.position.x, this.image_present_chara.transform.position.y), 3f);

            // Set last, once the panel is fully shown, so OnTwitterPlus stays blocked until
            // OnPresentClose.
            this.is_get = true;
        }
        else
        {
            // A loss waits 0.6 seconds instead of 0.2 and shows only a sound and an effect; no
            // panel opens.
            yield return new WaitForSeconds(0.6f);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_noget", 0f);
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/2D_Dead_04", Vector2.zero, 3f);
        }
   }

    public void OnPresentClose()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }

        // Turns off the new-character light, clears is_get and slides the panel up off-screen.
        effect_bonus.SetActive(false);

        this.is_get = false;
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_back", 0f);
        this.image_present.transform.DOLocalMoveY(1920f, 0.3f).SetEase(Ease.InOutBack);
    }


    public void OnChara()
    {
        // The 0.4-second lockout matches the bounce below: 0.2 seconds up and 0.2 back.
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.4f))
        {
            return;
        }

        image_chara.transform.DOLocalMoveY(20f, 0.2f).SetRelative().SetLoops(2, LoopType.Yoyo);
        SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/2D_Sing_01", new Vector2(this.image_chara.transform.position.x, this.image_chara.transform.position.y + 0.5f), 3f);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_get", 0f);
    }

    public void OnRanking()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_button", 0f);
        // Sets the ranking title and tint for the mode, then slides the panel in to y 50.
        switch (SingletonMonoBehaviour<CommonManager>.Instance.GetMode())
        {
            case 1:
                text_ranking.text = "PUZZLE";
                image_ranking.color = new Color(1f, 1f, 0.9f);
                break;
            case 2:
                text_ranking.text = "ACTION";
                image_ranking.color = new Color(1f, 0.9f, 0.9f);
                break;
        }
        this.image_ranking.transform.DOLocalMoveY(50f, 0.3f);

        if (!is_ranking)
        {
            // Requests the ranking once; RankingCallback builds the rows when the data arrives.
            RankingManager.Instance.FetchRanking(RankingCallback);
            is_ranking = true;
        }

    }

    /// <summary>
    /// Builds up to 100 ranking rows from RankingManager's list, marks the top three ranks with
    /// trophies, highlights the player's own entry, and adds a separate row for the player's stored
    /// rank and best.
    /// </summary>
    void RankingCallback()
    {
        this.text_loading.gameObject.SetActive(false);

        List<RankingData> ranking = new List<RankingData>(RankingManager.Instance.GetRanking());

        string id = string.Empty;
        switch (SingletonMonoBehaviour<CommonManager>.Instance.GetMode())
        {
            case 1:
                id = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("ID_PUZZLE");
                break;
            case 2:
                id = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("ID_ACTION");
                break;
        }

        // Equal scores share a rank: for scores 900, 800, 800, 700 the ranks are 1, 2, 2, 4, and
        // both rank-2 rows get the second trophy.
        int old_rank = 1;
        int old_score = -1;
        int rank = 1;

        for (int i = 0; i < 100 && i < ranking.Count; i++)
        {
            if (old_score == ranking[i].score)
            {
                rank = old_rank;
            }
            else
            {
                rank = i + 1;
            }
            GameObject prefab = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/Ranking"));
            // Each row object is named by its list position, not by its possibly shared rank.
            prefab.name = (i + 1).ToString();
            prefab.GetComponent<RectTransform>().SetParent(this.content_ranking_all.transform, false);
            switch (rank)
            {
                case 1:
                    prefab.transform.FindChild("ImageTrophy").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/trophy");
                    break;
                case 2:
                    prefab.transform.FindChild("ImageTrophy").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/trophy2");
                    break;
                case 3:
                    prefab.transform.FindChild("ImageTrophy").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/trophy3");
                    break;
                default:
                    prefab.transform.FindChild("ImageTrophy").gameObject.SetActive(false);
                    break;
            }
            prefab.transform.FindChild("TextRank").GetComponent<Text>().text = rank + "位";
            prefab.transform.FindChild("TextName").GetComponent<Text>().text = ranking[i].name;
            prefab.transform.FindChild("TextScore").GetComponent<Text>().text = ranking[i].score.ToString();
            // The player's row is found by comparing the entry's objectid with the ID stored for
            // the current mode.
            if (ranking[i].objectid == id)
            {
                prefab.GetComponent<Image>().color = new Color(1f, 0.9f, 0.7f);
            }
            old_rank = rank;
            old_score = ranking[i].score;
        }

        // The player's own row uses the rank and best saved on this device, not values from the
        // fetched list.
        GameObject prefab_self = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/Ranking"));
        prefab_self.GetComponent<RectTransform>().SetParent(this.content_ranking_self.transform, false);
        prefab_self.transform.FindChild("TextName").GetComponent<Text>().text = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("NAME");
        switch (SingletonMonoBehaviour<CommonManager>.Instance.GetMode())
        {
            case 1:
                rank = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("RANK_PUZZLE");
                prefab_self.transform.FindChild("TextRank").GetComponent<Text>().text = rank.ToString() + "位";
                prefab_self.transform.FindChild("TextScore").GetComponent<Text>().text = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("BEST_PUZZLE").ToString();
                break;
            case 2:
                rank = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("RANK_ACTION");
                prefab_self.transform.FindChild("TextRank").GetComponent<Text>().text = rank.ToString() + "位";
                prefab_self.transform.FindChild("TextScore").GetComponent<Text>().text = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("BEST_ACTION").ToString();
                break;
        }
        // Trophy rules match the list rows: ranks 1 to 3 get a trophy and any other rank hides the
        // image.
        switch (rank)
        {
            case 1:
                prefab_self.transform.FindChild("ImageTrophy").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/trophy");
                break;
            case 2:
                prefab_self.transform.FindChild("ImageTrophy").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/trophy2");
                break;
            case 3:
                prefab_self.transform.FindChild("ImageTrophy").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/trophy3");
                break;
            default:
                prefab_self.transform.FindChild("ImageTrophy").gameObject.SetActive(false);
                break;
        }
        ScrollRect area = GameObject.Find("ScrollViewAll").GetComponent<ScrollRect>();
        // A normalized position of 1 scrolls the full list to its top.
        area.verticalNormalizedPosition = 1f;
    }

    public void OnRankingClose()
    {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
        {
            return;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_back", 0f);
        // Slides the panel off to y 1920; the rows stay in place for the next OnRanking.
        this.image_ranking.transform.DOLocalMoveY(1920, 0.2f);
    }

}
