/*
 * Drives the end-of-floor screens: it fades the play views out, plays a result sequence and offers
 * retry or back buttons that fade the screen and change scene. While playing, other code feeds it
 * the total typing time, speed samples and correct answers. It then starts one of
 * ShowGameOverPanel, GameOverFailed, GoNextFloor with OpenNextFloor, or RestartGame. In
 * ShowGameOverPanel the four result lines slide in one after another, and a click skips to their
 * final state. On a boss run the end buttons wait for the cut-in's end event, and the map
 * inventory is moved into the player inventory and saved.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VContainer;
using VContainer.Unity;
public class GameOverView : MonoBehaviour
{
    [SerializeField] private GameObject gameOverPanel;
    [SerializeField] private GameObject nextFloorPanel; // 次の階層メニュー用のパネル
    [SerializeField] private GameObject resultPanel; // 全階層終了時のリザルトメニュー用のパネル

    [SerializeField] private Button retryButton; // リトライボタン
    [SerializeField] private Button backButton; // 戻るボタン

    [SerializeField] private TextMeshProUGUI missCountText; // ミスの回数表示用TextMeshProUGUI
    [SerializeField] private TextMeshProUGUI typingTimeText; // タイピングの時間表示用TextMeshProUGUI
    [SerializeField] private TextMeshProUGUI typingSpeedAverageText; // タイピング速度の平均表示用TextMeshProUGUI
    [SerializeField] private TextMeshProUGUI correctCountText; // 正解の数表示用TextMeshProUGUI
    /// <summary>
    /// Injected; supplies misscount for the result text and the floor fields that OpenNextFloor and
    /// RestartGame change.
    /// </summary>
    private DifficultyData _difficultyData; // 難易度データ

    /// <summary>
    /// Set by SetTotalTypingTime and shown with two decimals in the Time line.
    /// </summary>
    private float _totalTypingTime; // タイピング速度と時間を保持
    /// <summary>
    /// Incremented by AddCorrectCount and shown as the Score; nothing in this class resets it, so
    /// it counts from 0 for each loaded instance.
    /// </summary>
    private int correctCount;
    [SerializeField] private FadeInOut fadeInOut;
    /// <summary>
    /// Used only by SceneChangeCoroutine, while fadeInOut handles the result and floor fades.
    /// </summary>
    [SerializeField] private FadeInOut overFadeInOut;

    /// <summary>
    /// Faded together by HideViews and ShowViews, each group in its own coroutine.
    /// </summary>
    [SerializeField] private CanvasGroup[] viewObjects;
    // リスト
    private List<float> typingSpeedList = new List<float>();

    /// <summary>
    /// True only while ResultCountTextAnimation runs; Update allows the click skip only then.
    /// </summary>
    private bool isAnimating = false;
    /// <summary>
    /// Decides whether the end buttons come from the cut-in end event or straight after the
    /// animation, and whether back or retry appears.
    /// </summary>
    private bool isBoss = false;
    [SerializeField] CanvasGroup[] fadePanel;
    [SerializeField] WorldProgressData worldProgressData;
    [SerializeField] SelectedMapData selectedMapData;
    [SerializeField] ScoreRecordData scoreRecordData;
    [SerializeField] EventStringChecker eventStringChecker;

    [SerializeField] TextMeshProUGUI backButtonText;
    private CutInView cutInView;
    private PlayerInventoryManager playerInventoryManager;
    private ItemDropView itemDropView;
    // 初期位置を記録する変数
    private Vector3 missCountTextOriginalPosition;
    private Vector3 typingTimeTextOriginalPosition;
    private Vector3 typingSpeedAverageTextOriginalPosition;
    private Vector3 correctCountTextOriginalPosition;
    private bool isFailed = false;
    /// <summary>
    /// 依存関係を設定するためのメソッド。
    /// </summary>
    [Inject]
    public void Construct(DifficultyData difficultyData, CutInView cutInView, PlayerInventoryManager playerInventoryManager, ItemDropView itemDropView)
    {
        // VContainer calls this with the registered instances; the cut-in subscription made here
        // is what later shows the boss-run end buttons.
        _difficultyData = difficultyData; // DifficultyData を Inject された値で設定
        this.cutInView = cutInView;
        this.playerInventoryManager = playerInventoryManager;
        this.itemDropView = itemDropView;

        // イベントの購読
        cutInView.OnCutInEnd += OnCutInEnd;
    }
    private void Start()
    {
        // The views fade in toward alpha 1 and accept input only once they are fully visible.
        ShowViews();
        // ボタンのクリックイベントを設定
        retryButton.onClick.AddListener(OnRetryButtonClicked);
        // This wiring is replaced at runtime by GameOverFailed and ShowEndButtons, which remove
        // all listeners before adding their own.
        backButton.onClick.AddListener(OnBackButtonClicked);

        // パネルを非表示にしておく
        gameOverPanel.SetActive(false);
        nextFloorPanel.SetActive(false);
        resultPanel.SetActive(false);
        retryButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
        // typingSpeedListの初期化
        typingSpeedList.Clear();
        // Positions are read here, before any slide moves the texts.
        missCountTextOriginalPosition = missCountText.transform.localPosition;
        typingTimeTextOriginalPosition = typingTimeText.transform.localPosition;
        typingSpeedAverageTextOriginalPosition = typingSpeedAverageText.transform.localPosition;
        correctCountTextOriginalPosition = correctCountText.transform.localPosition;
    }
    // Typing Speedと時間を更新するメソッド
    public void SetTotalTypingTime(float totalTime)
    {
        _totalTypingTime = totalTime;
    }

    public void AddTypingSpeed(float speed)
    {
        // Every sample is kept; non-positive ones are skipped only when the average is computed.
        typingSpeedList.Add(speed);
    }

    public void AddCorrectCount()
    {
        correctCount++;
    }

    /// <summary>
    /// With the default delay of 2, the views start fading at 0 s, the screen fade starts at 2 s,
    /// and the branch and result animation run at 3 s.
    /// </summary>
    public IEnumerator ShowGameOverPanel(bool isboss = false , float delay = 2f)
    {
        HideViews();
        isFailed = false;
        yield return new WaitForSeconds(delay); // delay だけ待機
        fadeInOut.Fade(true, 1f);
        yield return new WaitForSeconds(delay / 2);
        // Stored before PlayCutIn so that OnCutInEnd sees this run's value.
        isBoss = isboss;
        if (isboss == true)
        {
            if (backButtonText != null)
            {
                backButtonText.text = "タイトルに戻る";
            }
            else
            {
                Debug.LogError("backButtonText が割り当てられていません。");
            }
            cutInView.PlayCutIn("ステージクリア");
            worldProgressData.CompleteCurrentStage(selectedMapData.selectedMapDataName);
            eventStringChecker.CheckAndAddEvent(selectedMapData.selectedMapDataName);
            // The save comes after the stage completion and event record so both are written.
            ScriptableObjectManager.Instance.SaveAllScriptableObjects();

        }
        else
        {
            // A non-boss run plays no cut-in and shows the retry button at once.
            retryButton.gameObject.SetActive(true);
        }
        Debug.Log("ゲームクリア");
        // タイピング速度と時間のアニメーションを開始
        StartCoroutine(ResultCountTextAnimation());

    }
    // カットインが終了したときに呼び出される
    private void OnCutInEnd()
    {
        // A cut-in ending leads to the end buttons only on a boss run; other runs get them from
        // the animation.
        if (isBoss)
        {
            StartCoroutine(ShowEndButtonsWithDelay(1f));
        }
    }
    /// <summary>
    /// Uses the same timing as ShowGameOverPanel but offers only a back button to the title.
    /// </summary>
    public IEnumerator GameOverFailed(float delay = 2f)
    {
        isFailed = true;
        HideViews();
        yield return new WaitForSeconds(delay); // delay だけ待機
        fadeInOut.Fade(true, 1f);
        yield return new WaitForSeconds(delay / 2);
        backButton.gameObject.SetActive(true);
        if (backButtonText != null)
        {
            backButtonText.text = "タイトルに戻る";
        }
        else
        {
            Debug.LogError("backButtonText が割り当てられていません。");
        }
        // The listeners are replaced so this button leads to the title scene instead of the Open
        // scene wired in Start.
        backButton.onClick.RemoveAllListeners();
        backButton.onClick.AddListener(OnBackButtonClickedFailed);
        Debug.Log("ゲームオーバー");
        scoreRecordData.totalGameOverCount++; // ゲームオーバーのカウントを増やす
        // The map inventory is cleared before the save so the failed run's pickups are not kept.
        playerInventoryManager.MapInventory.inventory.Clear(); // プレイヤーのインベントリをクリア
        ScriptableObjectManager.Instance.SaveAllScriptableObjects();
    }
    /// <summary>
    /// The views fade out for one second before the screen fade begins; OpenNextFloor is the
    /// matching fade back in.
    /// </summary>
    public IEnumerator GoNextFloor(float delay = 1f)
    {
        HideViews();
        yield return new WaitForSeconds(1f);
        fadeInOut.Fade(true, 1f);
        Debug.Log("フェードアウト");
    }
    public IEnumerator OpenNextFloor(float delay = 1f)
    {
        _difficultyData.isFirstfloor = false;
        // Waits half of delay, for example 0.5 s with the default of 1.
        yield return new WaitForSeconds(delay * 0.5f); // delay だけ待機

        fadeInOut.Fade(false, 1f);
        ShowViews();
        Debug.Log("フェードイン");
    }
    public void HideViews()
    {
        foreach (CanvasGroup group in viewObjects)
        {
            // A group already at alpha 0 skips the loop and is only made non-interactable.
            StartCoroutine(FadeOut(group));
        }
    }

    public void ShowViews()
    {
        foreach (CanvasGroup group in viewObjects)
        {
            StartCoroutine(FadeIn(group));

        }
    }
    private IEnumerator FadeOut(CanvasGroup canvasGroup)
    {
        // フェードアウトを滑らかに実行
        while (canvasGroup.alpha > 0)
        {
            // Alpha drops by 2 per second, so a fully visible group takes about 0.5 s.
            canvasGroup.alpha -= Time.deltaTime * 2; // フェードアウトの速さ調整
            yield return null;
        }

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    private IEnumerator FadeIn(CanvasGroup canvasGroup)
    {
        // フェードインを滑らかに実行
        while (canvasGroup.alpha < 1)
        {
            // Alpha rises by 1/1.2 per second, so it takes about 1.2 s to go from 0 to 1.
            canvasGroup.alpha += Time.deltaTime / 1.2f; // フェードインの速さ調整
            yield return null;
        }

        // Input is enabled only after the group is fully visible.
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }
    // タイピングテキストを1文字ずつ表示してアニメーションする
    private IEnumerator ResultCountTextAnimation()
    {
        isAnimating = true;

        // Time, Speed, Score, Miss の順にアニメーション
        yield return StartCoroutine(FadeInAndSlide(typingTimeText, $"Time: <size=150%>{_totalTypingTime:F2}</size>秒"));
        yield return StartCoroutine(FadeInAndSlide(typingSpeedAverageText, $"Speed: <size=150%>{CalculateAverageTypingSpeed():F2}</size> keys/sec"));
        yield return StartCoroutine(FadeInAndSlide(correctCountText, $"Score: <size=150%>{correctCount}</size>"));
        yield return StartCoroutine(FadeInAndSlide(missCountText, $"Miss: <size=150%>{_difficultyData.misscount}</size>"));
        // アニメーションが終わったら、平均タイピング速度を保存
        scoreRecordData.AddTypingSpeed(CalculateAverageTypingSpeed());

        isAnimating = false;
        // Boss runs wait for OnCutInEnd instead.
        if (!isBoss)
        {
            ShowEndButtons();
        }
    }

    // テキストをフェードイン＋左方向にスライドさせるアニメーション
    private IEnumerator FadeInAndSlide(TextMeshProUGUI textMesh, string text)
    {
        textMesh.text = text;
        textMesh.alpha = 0; // テキストを最初は不透明度0に設定（非表示）

        // テキストの初期位置を保持
        Vector3 startPos = textMesh.transform.localPosition;
        // The lerp below runs from endPos to startPos, so the text starts 100 units left and moves
        // right into place. If startPos.x is 200, the text starts at 100, reaches 150 at 0.25 s
        // and ends at 200.
        Vector3 endPos = startPos + new Vector3(-100, 0, 0); // 左に100スライド

        float duration = 0.5f; // アニメーションの持続時間
        float elapsed = 0.0f;

        // フェードインアニメーション
        while (elapsed < duration)
        {
            textMesh.alpha = Mathf.Lerp(0, 1, elapsed / duration); // フェードイン
            // Vector2.Lerp gives a Vector2, so z reads 0 during the slide; the assignment after
            // the loop restores the full startPos.
            textMesh.transform.localPosition = Vector2.Lerp(endPos, startPos, elapsed / duration); // スライドイン
            elapsed += Time.deltaTime;
            yield return null;
        }

        // 最終的な状態に設定
        textMesh.alpha = 1;
        textMesh.transform.localPosition = startPos;
    }

    // 平均タイピング速度を計算するメソッド
    private float CalculateAverageTypingSpeed()
    {
        // Only positive samples count. For [2, 0, 4] the sum is 6 over 2 valid samples, giving 3;
        // an empty or all-zero list returns 0.
        if (typingSpeedList.Count > 0)
        {
            float sum = 0f;
            int validCount = 0;
            foreach (float speed in typingSpeedList)
            {
                if (speed > 0f)  // 0を無効な速度と仮定
                {
                    sum += speed;
                    validCount++;
                }
            }
            if (validCount > 0)
            {
                return sum / validCount; // 平均速度を計算
            }
        }
        return 0f; // 速度がない場合は0を返す
    }

    private void OnRetryButtonClicked()
    {
        // Retry reloads the difficulty scene named by SceneNames.Nanido.
        StartCoroutine(SceneChangeCoroutine(SceneNames.Nanido));
    }

    private void OnBackButtonClicked()
    {
        // The first HexTileManager found in the loaded scenes has its progress reset before the
        // fade toward the Open scene begins.
        FindObjectOfType<HexEditor.HexTileManager>().ResetProgress();
        StartCoroutine(SceneChangeCoroutine(SceneNames.Open));
    }

    private void OnBackButtonClickedFailed()
    {
        FindObjectOfType<HexEditor.HexTileManager>().ResetProgress();
        StartCoroutine(SceneChangeCoroutine(SceneNames.Title));
    }
    private IEnumerator SceneChangeCoroutine(SceneNames s)
    {
        // フェードが完了するまで待機
        while (!overFadeInOut.Fade(true, 1f)) // Fade が true のときに完了したかを確認
        {
            yield return null;
        }
        SceneLoader.LoadScene(s); // シーン遷移
    }
    // F5リロードのようにゲームを再スタートさせるメソッド
    public IEnumerator RestartGame(float delay)
    {
        // The total wait is delay/2 plus delay, for example 3 s when delay is 2.
        HideViews();
        yield return new WaitForSeconds(delay / 2); // delay だけ待機
        yield return new WaitForSeconds(delay); // delay だけ待機
        // The floor is increased before the reload so the reloaded scene starts on the next floor.
        _difficultyData.stagefloor++;
        _difficultyData.isFirstfloor = false; // 次の階層に進むためのフラグをリセット
        SceneManager.LoadScene(SceneManager.GetActiveScene().name); // 現在のシーンを再ロード
    }

    /// <summary>
    /// Only a left mouse press while the result texts are animating triggers the skip.
    /// </summary>
    private void Update()
    {
        // クリックでアニメーションをスキップ
        if (isAnimating && Input.GetMouseButtonDown(0))
        {
            // This stops every coroutine on the component, including view fades and the save of
            // the average speed, so the skip saves the speed itself.
            StopAllCoroutines();
            SkipToEndOfAnimation();
        }
    }


    /// <summary>
    /// Writes the same strings as the animation, so a skipped result looks the same as a finished
    /// one.
    /// </summary>
    private void SkipToEndOfAnimation()
    {
        // UI要素を直接更新
        typingTimeText.text = $"Time: <size=150%>{_totalTypingTime:F2}</size>秒";
        typingSpeedAverageText.text = $"Speed: <size=150%>{CalculateAverageTypingSpeed():F2}</size> keys/sec";
        correctCountText.text = $"Score: <size=150%>{correctCount}</size>";
        missCountText.text = $"Miss: <size=150%>{_difficultyData.misscount}</size>";

        // 各テキストを最終位置とアルファにセット
        SetFinalPositionAndAlpha(missCountText, missCountTextOriginalPosition);
        SetFinalPositionAndAlpha(typingTimeText, typingTimeTextOriginalPosition);
        SetFinalPositionAndAlpha(typingSpeedAverageText, typingSpeedAverageTextOriginalPosition);
        SetFinalPositionAndAlpha(correctCountText, correctCountTextOriginalPosition);
        // Recorded here because StopAllCoroutines halted the animation before its own save.
        scoreRecordData.AddTypingSpeed(CalculateAverageTypingSpeed());

        isAnimating = false; // アニメーション終了
        Debug.LogError("クリア0" + isBoss);
        // On a boss run both this and OnCutInEnd can start ShowEndButtonsWithDelay; a repeat call
        // saves again but moves no items, since the map inventory is already empty.
        if (isBoss)
        {
            Debug.LogError("クリア１" + isBoss);
            StartCoroutine(ShowEndButtonsWithDelay(1f));
        }
        else
        {
            ShowEndButtons();

        }
    }

    private void SetFinalPositionAndAlpha(TextMeshProUGUI textMesh, Vector3 originalPosition)
    {
        textMesh.alpha = 1; // 不透明度を1に設定
        textMesh.transform.localPosition = originalPosition; // 初期位置に戻す（最終位置情報を使う）
    }
    private IEnumerator ShowEndButtonsWithDelay(float delay)
    {
        Debug.LogError("クリア２" + isBoss);
        yield return new WaitForSeconds(delay);
        Debug.LogError("クリア３" + isBoss);
        ShowEndButtons();
    }

    // リトライボタンまたは戻るボタンを表示するメソッド
    private void ShowEndButtons()
    {
        // Stays empty on the non-boss path, so ItemDropView is not called.
        List<ItemDrop> drops = new List<ItemDrop>();
        Debug.LogError("クリア４" + isBoss);
        if (isBoss)
        {
            Debug.LogError("クリア５" + isBoss);
            backButton.gameObject.SetActive(true); // ボスの場合は戻るボタンを表示
            if (backButtonText != null)
            {
                backButtonText.text = "ステージクリア";
            }
            else
            {
                Debug.LogError("backButtonText が割り当てられていません。");
            }
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(OnBackButtonClicked);
            // Each map item is added to the player inventory and listed as a drop, with its
            // itemData looked up by id in ExchangeItem.
            foreach (var item in playerInventoryManager.MapInventory.inventory)
            {
                playerInventoryManager.playerInventory.AddItem(item.id, item.quantity, playerInventoryManager.playerItemData);
                drops.Add(new ItemDrop
                {
                    id = item.id,
                    quantity = item.quantity,
                    itemData = playerInventoryManager.playerItemData.ExchangeItem.Find(i => i.id == item.id) // 交換アイテムに変換
                });
            }
            // Cleared after the copy so the same items cannot be transferred again by a later
            // call.
            playerInventoryManager.MapInventory.inventory.Clear();

        }
        else
        {
            retryButton.gameObject.SetActive(true); // ボスでない場合はリトライボタンを表示
        }
        // The save runs on both paths.
        ScriptableObjectManager.Instance.SaveAllScriptableObjects();
        if (drops.Count > 0)
        {
            itemDropView.ShowItems(drops); // アイテムドロップを表示
        }
    }

}
