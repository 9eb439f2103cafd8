/*
 * Animates an HP bar made of a front gauge, a trailing grace gauge and a background whose width
 * sets the full scale. SetMaxHP must run first: it fixes the width per HP point and fills both
 * bars. UpdateHP compares the new value with the stored HP and starts one heal or damage
 * animation, stopping the previous one. The two bars move at different moments so the change stays
 * visible for a while. A shield icon with a count is shown for positive counts, shaken on
 * non-initial updates, and faded out when the count reaches zero or below.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class GaugeController : MonoBehaviour
{
    [SerializeField] private GameObject _gauge;
    [SerializeField] private GameObject _graceGauge;
    [SerializeField] private GameObject _backgroundGauge;
    private int _maxHP;
    /// <summary>
    /// The background width divided by max HP; for example 300 / 10 gives 30 units per point.
    /// </summary>
    private float _widthPerHP;
    [SerializeField] private GameObject _shieldIcon;
    [SerializeField] private TMP_Text _shieldCountText;
    /// <summary>
    /// Taken from the front gauge in Awake and applied to all three bars after a shake, so they are
    /// expected to share one local position.
    /// </summary>
    private Vector3 _originalPosition;
    private Vector3 _shieldOriginalPosition;
    /// <summary>
    /// The HP that the bars are heading toward; UpdateHP computes its difference against this
    /// value.
    /// </summary>
    private int _currentHP;
    /// <summary>
    /// Holds the one running heal or damage animation, which is replaced on each change; shakes are
    /// not tracked here.
    /// </summary>
    private Coroutine _currentCoroutine;
    /// <summary>
    /// Kept so that a later positive count can stop the fade-out.
    /// </summary>
    private Coroutine _breakCoroutine;

    private float _waitingTime = 0.5f;
    /// <summary>
    /// Units per frame, not per second, so how fast the trailing bar moves depends on the frame
    /// rate.
    /// </summary>
    [SerializeField] private float _graceGaugeSpeed = 0.1f;
    [SerializeField] private float _shakeIntensity = 10f;
    [SerializeField] private float _shakeDuration = 0.2f;
    [SerializeField] private float _shieldShakeIntensity = 10f;  // シールド用の揺れ強度
    [SerializeField] private float _shieldShakeDuration = 0.2f;  // シールド用の揺れ時間
    [SerializeField] private float _shieldBreakDuration = 0.5f;  // シールド破壊用の時間

    public enum DisplayMode
    {
        SingleSided,
        DoubleSided
    }

    /// <summary>
    /// Defaults to DoubleSided; SingleSided only turns off the damage shake.
    /// </summary>
    private DisplayMode _displayMode = DisplayMode.DoubleSided;

    public void SetGaugeDisplayMode(DisplayMode mode)
    {
        _displayMode = mode;
    }
    void Awake()
    {
        // The front gauge's position is taken here, before any shake can move it.
        _originalPosition = _gauge.transform.localPosition;  // 初期位置を保存
        if (_shieldIcon != null)
        {
            _shieldIcon.SetActive(false);  // シールドアイコンを初期状態で非表示にする
            _shieldOriginalPosition = _shieldIcon.transform.localPosition;
        }

        if (_shieldCountText != null)
        {
            _shieldCountText.gameObject.SetActive(false);  // シールドの数を非表示にする
        }
    }

    /// <summary>
    /// Expects a positive maxHP, and resets the current HP to full without animation.
    /// </summary>
    public void SetMaxHP(int maxHP)
    {
        _maxHP = maxHP;
        float gaugeWidth = _backgroundGauge.GetComponent<RectTransform>().sizeDelta.x;
        _widthPerHP = gaugeWidth / _maxHP;

        // 両方のゲージのサイズを設定
        Vector2 fullSize = new Vector2(gaugeWidth, _gauge.GetComponent<RectTransform>().sizeDelta.y);
        _gauge.GetComponent<RectTransform>().sizeDelta = fullSize;
        _graceGauge.GetComponent<RectTransform>().sizeDelta = fullSize;

        _currentHP = maxHP; // 初期値を設定
    }

    // アニメーションなしでHPを直接設定するメソッド
    public void SetHPWithoutAnimation(int currentHP)
    {
        // Clamped only at the top; both bars jump to the new width at once.
        _currentHP = Mathf.Min(currentHP, _maxHP); // 最大HPを超えないように制限

        // 現在のHP幅を計算して設定
        float hpWidth = _widthPerHP * _currentHP;
        Vector2 newHPSize = new Vector2(hpWidth, _gauge.GetComponent<RectTransform>().sizeDelta.y);

        // gaugeとgraceGaugeの両方を即座に更新
        _gauge.GetComponent<RectTransform>().sizeDelta = newHPSize;
        _graceGauge.GetComponent<RectTransform>().sizeDelta = newHPSize;
    }

    public void UpdateHP(int currentHP)
    {
        // Equal values match neither branch and change nothing.
        if (currentHP > _currentHP)
        {
            // HP回復時の処理
            int healAmount = currentHP - _currentHP;
            if (_currentCoroutine != null) // 実行中のコルーチンがある場合
            {
                StopCoroutine(_currentCoroutine); // 停止
            }
            // Stopping the old coroutine leaves the bars at their partway widths; the new one
            // recomputes its target from _currentHP.
            _currentCoroutine = StartCoroutine(HealHP(healAmount)); // 新しく開始
        }
        else if (currentHP < _currentHP)
        {
            // HPダメージ時の処理
            int damageAmount = _currentHP - currentHP;
            if (_currentCoroutine != null) // 実行中のコルーチンがある場合
            {
                StopCoroutine(_currentCoroutine); // 停止
            }
            _currentCoroutine = StartCoroutine(TakeDamage(damageAmount)); // 新しく開始
        }
    }

    private IEnumerator HealHP(int healAmount)
    {
        // 回復後のHP幅を計算
        _currentHP = Mathf.Min(_currentHP + healAmount, _maxHP);
        float hpWidth = _widthPerHP * _currentHP;
        Vector2 newHPSize = new Vector2(hpWidth, _graceGauge.GetComponent<RectTransform>().sizeDelta.y);

        // graceGaugeを新しいサイズに即座に変更（赤く見えないように）
        _graceGauge.GetComponent<RectTransform>().sizeDelta = newHPSize;

        // 少し待機した後に、gaugeが徐々に広がる
        yield return new WaitForSeconds(_waitingTime);

        Vector2 gaugeSize = _gauge.GetComponent<RectTransform>().sizeDelta;
        // At 30 units per HP, healing from 5 to 7 grows the bar from 150 to 210, which takes 600
        // frames at 0.1 per frame.
        while (gaugeSize.x < newHPSize.x)
        {
            gaugeSize.x += _graceGaugeSpeed;
            _gauge.GetComponent<RectTransform>().sizeDelta = gaugeSize;
            yield return null;
        }

        // 最終的にHP幅になるように調整
        _gauge.GetComponent<RectTransform>().sizeDelta = newHPSize;
    }

    private IEnumerator TakeDamage(int damageAmount)
    {
        // ゲージを揺らす処理
        if (_displayMode == DisplayMode.DoubleSided) // DoubleSidedの場合のみ揺らす
        {
            // The shake runs in its own untracked coroutine, so it continues if UpdateHP replaces
            // this one.
            StartCoroutine(ShakeGauges());  // ここで揺らす処理を実行
        }

        // ダメージを受けた後にHP幅を計算
        int oldHP = _currentHP;  // 現在のHPを保存
        // Floored at 0, so an overkill empties the bar without making its width negative.
        _currentHP = Mathf.Max(_currentHP - damageAmount, 0);
        float newHPWidth = _widthPerHP * _currentHP;
        float oldHPWidth = _widthPerHP * oldHP;

        Vector2 oldHPSize = new Vector2(oldHPWidth, _graceGauge.GetComponent<RectTransform>().sizeDelta.y);
        // The grace bar snaps to the old width first, so the lost part shows between the new front
        // edge and the old one.
        _graceGauge.GetComponent<RectTransform>().sizeDelta = oldHPSize;  // 古い幅に設定

        Vector2 newHPSize = new Vector2(newHPWidth, _gauge.GetComponent<RectTransform>().sizeDelta.y);
        _gauge.GetComponent<RectTransform>().sizeDelta = newHPSize;

        // 少し待機した後に、graceGaugeを縮める
        yield return new WaitForSeconds(_waitingTime);

        Vector2 graceGaugeSize = oldHPSize;
        // At 30 units per HP, going from 7 to 5 shrinks the grace bar from 210 to 150.
        while (graceGaugeSize.x > newHPSize.x)
        {
            graceGaugeSize.x -= _graceGaugeSpeed;
            _graceGauge.GetComponent<RectTransform>().sizeDelta = graceGaugeSize;
            yield return null;
        }

        // 最終的に新しいHP幅になるように調整
        _graceGauge.GetComponent<RectTransform>().sizeDelta = newHPSize;
    }
    private IEnumerator ShakeGauges()
    {


        float elapsed = 0.0f;

        while (elapsed < _shakeDuration)
        {
            // Each frame picks a fresh random offset of up to plus or minus the intensity on x and
            // y.
            float xOffset = UnityEngine.Random.Range(-1f, 1f) * _shakeIntensity;
            float yOffset = UnityEngine.Random.Range(-1f, 1f) * _shakeIntensity;

            Vector3 newPosition = new Vector3(_originalPosition.x + xOffset, _originalPosition.y + yOffset, _originalPosition.z);

            _gauge.transform.localPosition = newPosition;
            _graceGauge.transform.localPosition = newPosition;
            _backgroundGauge.transform.localPosition = newPosition;

            elapsed += Time.deltaTime;
            yield return null;
        }

        _gauge.transform.localPosition = _originalPosition;
        _graceGauge.transform.localPosition = _originalPosition;
        _backgroundGauge.transform.localPosition = _originalPosition;
    }
    public void UpdateShieldCount(int shieldCount, bool initialSetup)
    {
        // シールドアイコンとシールドカウントの null チェック
        if (_shieldIcon == null || _shieldCountText == null)
        {
            Debug.LogError("Shield icon or shield count text is not assigned.");
            return;
        }

        Debug.LogError("シールドカウント" + shieldCount);
        if (shieldCount > 0)
        {
            // Keeps the last positive count; a zero update leaves it unchanged.
            count = shieldCount;  // 最新のシールドカウントを表示
            // A break fade still running is stopped and its alpha undone, so the new count shows.
            if (_breakCoroutine != null) StopCoroutine(_breakCoroutine);
            CanvasGroup shieldCanvasGroup = _shieldIcon.GetComponent<CanvasGroup>();
            if (shieldCanvasGroup != null) shieldCanvasGroup.alpha = 1f;
            _shieldIcon.SetActive(true);
            _shieldCountText.gameObject.SetActive(true);
            _shieldCountText.text = shieldCount.ToString();

            // 初回表示でない場合は揺らす
            if (!initialSetup)
            {
                StartCoroutine(ShakeShieldIcon()); // シールドの揺れを呼び出す
            }
        }
        else
        {
            // A count of zero or below fades the icon out and then hides the icon and its count.
            _breakCoroutine = StartCoroutine(BreakShieldIcon()); // シールドが破壊されたときのアニメーション
        }
    }
    /// <summary>
    /// Public, and set only in UpdateShieldCount.
    /// </summary>
    public int count;
    private IEnumerator ShakeShieldIcon()
    {
        float elapsed = 0.0f;
        // Uses the position from Awake, so overlapping shakes still end at the same spot.
        Vector3 originalPosition = _shieldOriginalPosition;

        while (elapsed < _shieldShakeDuration)
        {
            float xOffset = UnityEngine.Random.Range(-1f, 1f) * _shieldShakeIntensity;
            float yOffset = UnityEngine.Random.Range(-1f, 1f) * _shieldShakeIntensity;

            _shieldIcon.transform.localPosition = new Vector3(originalPosition.x + xOffset, originalPosition.y + yOffset, originalPosition.z);
            elapsed += Time.deltaTime;
            yield return null;
        }

        _shieldIcon.transform.localPosition = originalPosition;
    }

    private IEnumerator BreakShieldIcon()
    {
        float elapsed = 0.0f;
        CanvasGroup shieldCanvasGroup = _shieldIcon.GetComponent<CanvasGroup>();

        if (shieldCanvasGroup == null)
        {
            // A CanvasGroup is added when missing so the fade has an alpha to drive. The alpha is
            // reset to 1 when a new count shows the icon again.
            shieldCanvasGroup = _shieldIcon.AddComponent<CanvasGroup>();
        }

        while (elapsed < _shieldBreakDuration)
        {
            // A linear fade: with a duration of 0.5, alpha is 0.5 at 0.25 s.
            shieldCanvasGroup.alpha = Mathf.Lerp(1f, 0f, elapsed / _shieldBreakDuration); // フェードアウトエフェクト
            elapsed += Time.deltaTime;
            yield return null;
        }

        // Alpha stays at 0 until a later positive count sets it back to 1.
        _shieldIcon.SetActive(false);  // シールドが破壊された後に非表示
        _shieldCountText.gameObject.SetActive(false);  // シールドカウントを非表示に
    }
}
