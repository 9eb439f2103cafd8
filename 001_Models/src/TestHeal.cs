/*
 * A test component makes a UI button heal the player by an Inspector-set amount through the
 * injected PlayerStatusModel.
 */
using Models;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

public class TestHeal : MonoBehaviour
{
    [SerializeField]
    private Button healButton;
    [SerializeField]
    private int healAmount = 10;
    private PlayerStatusModel _playerStatusModel;

    /// <summary>
    /// VContainer calls Construct through method injection because GameLifetimeScope registers this
    /// component in the hierarchy.
    /// </summary>
    [Inject]
    public void Construct(PlayerStatusModel playerStatusModel)
    {
        _playerStatusModel = playerStatusModel;
    }

    private void Start()
    {
        // A missing button only logs an error, and the component keeps running.
        if (healButton != null)
        {
            healButton.onClick.AddListener(OnHealButtonClicked);
        }
        else
        {
            Debug.LogError("Heal Button is not assigned in the Inspector");
        }
    }

    private void OnHealButtonClicked()
    {
        // The click logs an error rather than throwing if injection never supplied the model.
        if (_playerStatusModel != null)
        {
            _playerStatusModel.HealHp(healAmount);
        }
        else
        {
            Debug.LogError("PlayerStatusModel is not assigned");
        }
    }
}
