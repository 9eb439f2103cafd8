/*
 * Debug helper: pressing T calls RestoreToSavedGroundPlaneIndex on the assigned
 * RoomPlayerMovement, or logs a warning when none is assigned.
 */
using DG.Tweening;
using Fungus;
using UnityEngine;

public class EventTestScript : MonoBehaviour
{
    public RoomPlayerMovement roomPlayerMovement;


    void Update()
    {
        // Tキーが押されたか確認
        if (Input.GetKeyDown(KeyCode.T))
        {
            // RoomPlayerMovementのRestoreToSavedGroundPlaneIndexを呼び出す
            if (roomPlayerMovement != null)
            {
                roomPlayerMovement.RestoreToSavedGroundPlaneIndex();
                Debug.Log("Tキーが押されました。RestoreToSavedGroundPlaneIndexが呼び出されました。");
            }
            else
            {
                Debug.LogWarning("RoomPlayerMovementの参照が設定されていません。");
            }
        }
    }
}
