// Stand-in for Fungus's Say command with the SayDialog's writing and the Character's name: shows a line, waits for a click or Submit key.
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Fungus
{
    public partial class Say : Command
    {
        [SerializeField] protected string storyText = "";
        [SerializeField] protected Character character;

        public override void OnEnter()
        {
            var dialog = SayDialog.GetSayDialog();
            dialog.gameObject.SetActive(true);
            dialog.SetCharacter(character);
            dialog.Say(storyText, Continue);
        }
    }

    public partial class SayDialog
    {
        [SerializeField] protected TMP_Text nameText;
        [SerializeField] protected TMP_Text storyText;

        public virtual void SetCharacter(Character character)
        {
            if (nameText != null) nameText.text = character != null ? character.NameText : "";
        }

        /// <summary>Writes the text, then calls onComplete on the first click or Submit key of a later frame.</summary>
        public virtual void Say(string text, Action onComplete)
        {
            if (storyText != null) storyText.text = text;
            StartCoroutine(WaitForInput(onComplete));
        }

        private IEnumerator WaitForInput(Action onComplete)
        {
            do yield return null;
            while (!Input.GetMouseButtonDown(0) && !Input.GetKeyDown(KeyCode.Return) && !Input.GetKeyDown(KeyCode.Space));
            onComplete?.Invoke();
        }
    }

    public partial class Character
    {
        [SerializeField] protected string nameText = "";

        public string NameText => nameText;
    }
}
