/*
 * Makes a sprite character trail a player transform. Each frame, FollowPlayer decides whether to
 * move or stop and steps toward the player, and UpdateFollowerRotation turns the child sprite to
 * face the move relative to the main camera. The character snaps onto the player when the player's
 * ground plane index changes or when the player raises OnMoveToSavedPosition. isVisible drives the
 * child's SpriteRenderer, and its changes raise OnFollowStart and OnFollowEnd for listeners.
 */
using System;
using UnityEngine;

/// <summary>
/// Moves toward the player only after the gap exceeds stopDistance plus the buffer, and re-decides
/// moving or stopped at most once per switchCooldownTime, so it does not flicker at the edge; a move
/// that comes within stopDistance stops at once.
/// </summary>
public class CharacterFollower : MonoBehaviour
{
    public Transform player; // 追従する対象
    public RoomPlayerMovement playerMovement; // プレイヤーの移動情報を持つスクリプト
    public Animator animator; // Animatorコンポーネント
    public float stopDistance = 1.0f; // 停止距離
    public float moveSpeed = 5f; // 移動速度
    public float diagonalSpeedMultiplier = 0.7f; // 斜め移動時の速度補正値
    public float switchCooldownTime = 0.5f; // 移動状態切り替えのクールダウン時間
    public float additionalStopDistanceBuffer = 0.2f; // 停止距離の追加バッファ
    public bool isN = false; // isNフラグ
    public bool isG = true; // isGフラグ
    public bool isVisible = true;
    /// <summary>
    /// Start takes child 0 as the visible body, so the object needs at least one child; the child's
    /// local rotation is the only rotation UpdateFollowerRotation changes.
    /// </summary>
    private Transform childTransform; // キャラクター表示用の子オブジェクト
    private SpriteRenderer chidSR;
    private bool isMoving = false; // キャラクターが移動中かどうかのフラグ
    private float switchCooldownTimer = 0f; // クールダウンタイマー
    /// <summary>
    /// Starts at -1, so the first Update with a playerMovement snaps the character to the player
    /// unless the index really is -1.
    /// </summary>
    private int previousGroundPlaneIndex = -1; // 前回の地面の高さインデックスを保持する変数
    
    /// <summary>
    /// Defaults to false, so a character that starts visible raises OnFollowStart on its first
    /// Update.
    /// </summary>
    private bool previousIsVisible;
    public event Action OnFollowStart; // 出現開始時のイベント
    public event Action OnFollowEnd;   // 消滅終了時のイベント

    void Start()
    {
        childTransform = transform.GetChild(0);
        chidSR = transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();
        // Falls back to the RoomPlayerMovement on the player; the next step reads player.position,
        // so player must be assigned.
        if (playerMovement == null && player != null)
        {
            playerMovement = player.GetComponent<RoomPlayerMovement>();
        }

        // プレイヤーオブジェクトに追従させる
        transform.position = player.position;
        // AnimatorのisNパラメータを設定
        animator.SetBool("isN", isN);
        // MoveToSavedPositionイベントをサブスクライブ
        if (playerMovement != null)
        {
            // Removed again in OnDestroy so the player's event does not reach a destroyed
            // follower.
            playerMovement.OnMoveToSavedPosition += MoveToPlayerInstantly;
        }
    }

    void Update()
    {
        if (switchCooldownTimer > 0f) // クールダウンタイマーが0より大きい場合
        {
            switchCooldownTimer -= Time.deltaTime;
        }

        animator.SetBool("isN", isN); // AnimatorパラメータisNを更新
        FollowPlayer(); // プレイヤーに追従する動作を実行
        
        if (!isVisible) // isVisibleがfalseの場合
        {
            chidSR.enabled = false; // SpriteRendererを無効化
        }
        if (!chidSR.enabled && isVisible) // SpriteRendererが無効かつisVisibleがtrueの場合
        {
            chidSR.enabled = true; // SpriteRendererを有効化
        }
        
        // Compares against last frame's value, so a change of ground plane snaps the character
        // once rather than every frame.
        if (playerMovement != null && playerMovement.groundPlaneIndex != previousGroundPlaneIndex)
        {
            // プレイヤーに瞬時に移動
            MoveToPlayerInstantly();

            // 現在のgroundPlaneIndexを前回の値として記録
            previousGroundPlaneIndex = playerMovement.groundPlaneIndex;
        }
        
        if (!previousIsVisible && isVisible)
        {
            Debug.LogError("フォロー開始");
            OnFollowStart?.Invoke(); // OnFollowStartを呼び出し
        }

        // 消滅終了イベント
        if (previousIsVisible && !isVisible)
        {
            Debug.LogError("フォロー終了");
            OnFollowEnd?.Invoke(); // OnFollowEndを呼び出し
        }

        // isVisibleの前回状態を更新
        previousIsVisible = isVisible;
    }

    /// <summary>
    /// プレイヤーに追従する動作を行います。
    /// </summary>
    private void FollowPlayer()
    {
        // プレイヤーとの距離を計算
        float distanceToPlayer = Vector3.Distance(transform.position, player.position);

        // クールダウンタイマーが0以下の場合、または移動中に停止距離内へ入った場合に移動状態の切り替えを行う
        if (switchCooldownTimer <= 0f || (isMoving && distanceToPlayer <= stopDistance))
        {
            // 停止距離を上回った場合は移動状態に切り替え
            if (distanceToPlayer > (stopDistance + additionalStopDistanceBuffer))
            {
                // With the default fields, the character starts moving only beyond 1.2 units. Once
                // moving, it stops as soon as it is within 1.0, even mid-cooldown, and at the next
                // cooldown expiry it also stops anywhere within 1.2. Each decision restarts the
                // 0.5 second timer.
                isMoving = true;
            }
            // 停止距離内なら停止状態に切り替え
            else
            {
                isMoving = false;
            }

            // クールダウンタイマーをリセット
            switchCooldownTimer = switchCooldownTime;
        }

        // 移動中でない場合は追従しない
        if (!isMoving)
        {
            animator.SetBool("isMove", false);
            return;
        }
        animator.SetBool("isMove", true);

        // プレイヤーとの距離が停止距離より大きい場合は追従
        Vector3 direction = (player.position - transform.position).normalized; // プレイヤーへの方向を計算
        // A move counts as diagonal when both X and Z of the unit direction exceed 0.1: with the
        // defaults, direction (0.6, 0, 0.8) moves at 5 × 0.7 = 3.5 units per second, while (1, 0,
        // 0) moves at 5.
        float currentMoveSpeed = (Mathf.Abs(direction.x) > 0.1f && Mathf.Abs(direction.z) > 0.1f)
            ? moveSpeed * diagonalSpeedMultiplier // 斜め移動時は速度補正
            : moveSpeed;

        // オブジェクトを移動
        transform.position += direction * currentMoveSpeed * Time.deltaTime;

        // 移動方向を保存し、回転を更新
        UpdateFollowerRotation(direction);
    }

    private void UpdateFollowerRotation(Vector3 moveDirection)
    {
        // メインカメラの前方と右方向を取得（Y成分を除外して平面状の方向として計算）
        Vector3 cameraForward = Camera.main.transform.forward;
        Vector3 cameraRight = Camera.main.transform.right;
        // Flattening both camera axes to the X-Z plane keeps camera pitch from skewing the
        // front/back versus left/right split.
        cameraForward.y = 0f; // カメラの方向をXZ平面にだけ適用
        cameraRight.y = 0f;

        cameraForward.Normalize();
        cameraRight.Normalize();

        // moveDirectionをカメラの座標系に投影
        Vector3 moveDirectionN = moveDirection; // 移動方向はXZ平面の向きで計算する
        // カメラ前方方向への投影係数（内積）
        float forwardDot = Vector3.Dot(moveDirectionN, cameraForward);
        // カメラ右方向への投影係数（内積）
        float rightDot = Vector3.Dot(moveDirectionN, cameraRight);

        // 前方向か後方向かを判定（カメラ方向に対して）
        if (Mathf.Abs(forwardDot) > 0.1f && Mathf.Abs(rightDot) <= 0.1f)
        {
            // 正面方向は左、背面方向は右
            if (forwardDot > 0f)
            {
                // Moving away from the camera or toward camera right gives -90 degrees, and moving
                // toward the camera or camera left gives +90, so the sprite faces one of two ways;
                // when both projections are within 0.1, the rotation is left as it was.
                childTransform.localRotation = Quaternion.Euler(0, -90, 0);
            }
            else
            {
                childTransform.localRotation = Quaternion.Euler(0, 90, 0);
            }
        }
        // 左右方向の判定（カメラ右方向と左方向で比較）
        else if (Mathf.Abs(rightDot) > 0.1f)
        {
            // 左向きの場合は右、右向きの場合は左
            if (rightDot < 0f)
            {
                childTransform.localRotation = Quaternion.Euler(0, 90, 0);
            }
            else if (rightDot > 0f)
            {
                childTransform.localRotation = Quaternion.Euler(0, -90, 0);
            }
        }
    }

    
    private void MoveToPlayerInstantly()
    {
        // プレイヤーの位置に瞬時に移動
        transform.position = player.position;
        // Rotation is copied onto this root only, so the facing set on the child by
        // UpdateFollowerRotation is kept.
        transform.rotation = player.rotation; // プレイヤーの回転を適用
    }

    void OnDestroy()
    {
        // プレイヤーが破棄された場合にイベントの購読を解除
        if (playerMovement != null)
        {
            playerMovement.OnMoveToSavedPosition -= MoveToPlayerInstantly;
        }
    }
}
