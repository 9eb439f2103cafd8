/*
 * Shows the player's level, HP and experience as text and as two gauges. After injection, Start
 * draws everything once without animation. It then subscribes to the model's Hp and Xp streams to
 * animate the gauges, and hooks the level-up event so that a full redraw picks up the new maxima.
 * OnDestroy removes the event handler.
 */
using Models;
using TMPro;
using UniRx;
using UnityEngine;
using VContainer;

namespace Views
{
    public class PlayerStatusView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textMeshPro; // レベルとHP表示用
        [SerializeField] private TextMeshProUGUI expText;     // 経験値表示用
        [SerializeField] private GaugeController hpGaugeController; // HPゲージ用のコントローラー
        [SerializeField] private GaugeController xpGaugeController; // 経験値ゲージ用のコントローラー

        /// <summary>
        /// Set by VContainer through Construct; it must be set before Start runs.
        /// </summary>
        private PlayerStatusModel _playerStatusModel;

        [Inject]
        public void Construct(PlayerStatusModel playerStatusModel)
        {
            _playerStatusModel = playerStatusModel;
        }

        private void Start()
        {
            // The first draw sets the gauge maxima and values without animation before any
            // animated update runs.
            UpdatePlayerStatusView(); // 初期表示

            // モデルの値が変更された際に表示を更新
            _playerStatusModel.Hp.Subscribe(UpdatePlayerHpGauge).AddTo(this);
            // Subscriptions added with AddTo(this) end when this component is destroyed.
            _playerStatusModel.Xp.Subscribe(UpdatePlayerXpGauge).AddTo(this);

            // レベルアップ時にステータス表示を再更新
            _playerStatusModel.OnLevelUp += UpdatePlayerStatusView;


            // The XP gauge is switched to single-sided display after the first draw.
            xpGaugeController.SetGaugeDisplayMode(GaugeController.DisplayMode.SingleSided);
        }

        // プレイヤーのステータスを表示するメソッド
        private void UpdatePlayerStatusView()
        {
            // HP、経験値、レベルを表示
            textMeshPro.text = $"Lv: {_playerStatusModel.Lv}\n" +
                               $"HP: {_playerStatusModel.Hp.Value}/{_playerStatusModel.MaxHP}";
            // Exp is the denominator here, so XP is shown against Exp.
            expText.text = $"XP: {_playerStatusModel.Xp.Value}/{_playerStatusModel.Exp}";

            // ゲージを現在値に合わせる
            hpGaugeController.SetMaxHP(_playerStatusModel.MaxHP);
            // Setting the HP without animation keeps the gauge from animating from an old value on
            // the first draw or a level-up redraw.
            hpGaugeController.SetHPWithoutAnimation(_playerStatusModel.Hp.Value);

            // The XP gauge reuses the HP-named API, with Exp as its maximum.
            xpGaugeController.SetMaxHP(_playerStatusModel.Exp);
            xpGaugeController.SetHPWithoutAnimation(_playerStatusModel.Xp.Value);
        }

        // HP更新時にゲージを更新
        private void UpdatePlayerHpGauge(int currentHp)
        {
            // HP、レベルを表示
            textMeshPro.text = $"Lv: {_playerStatusModel.Lv}\n" +
                               $"HP: {_playerStatusModel.Hp.Value}/{_playerStatusModel.MaxHP}";

            // HPゲージのアニメーションを再生
            hpGaugeController.UpdateHP(currentHp);
        }

        // 経験値更新時にゲージを更新
        private void UpdatePlayerXpGauge(int currentXp)
        {
            // The text reads Xp.Value from the model rather than the handler's argument.
            expText.text = $"XP: {_playerStatusModel.Xp.Value}/{_playerStatusModel.Exp}";
            // 経験値ゲージのアニメーションを再生
            xpGaugeController.UpdateHP(currentXp);
        }

        /// <summary>
        /// OnLevelUp is a plain C# event with no AddTo. Without removing the handler, the model
        /// would keep calling into this destroyed view.
        /// </summary>
        private void OnDestroy()
        {
            _playerStatusModel.OnLevelUp -= UpdatePlayerStatusView;
        }
    }
}
