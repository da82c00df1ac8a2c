/*
 * Pushes a conversation segment, a command prompt and a background sprite into serialized UI text
 * and image fields. Callers drive each setter on its own, since the StartMe and UpdateMe hooks do
 * nothing.
 */
using DungeonsOfLoot.Core;
using DungeonsOfLoot.Managers.General;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DungeonsOfLoot.Entities.Gameplay
{
    public sealed class ConvosationDisplay : ManagedObjectBehaviour
    {
        #region Serialize Fields

        [Header("Content Display")]
        [SerializeField]
        private TextMeshProUGUI _name;

        [SerializeField]
        private TextMeshProUGUI _content;


        [Header("Command Display")]
        [SerializeField]
        private TextMeshProUGUI _command;

        [SerializeField]
        private Image _commandImage;


        [Header("Background Images")]
        [SerializeField]
        private Image[] _backgrounds;

        #endregion


        public override void StartMe(GameObject managers)
        {
            
        }

        public override void UpdateMe()
        {

        }

        #region Other Methods

        public void SetDetails(ConvosationSegment segment, NPC npc)
        {
            // A segment flagged as spoken by the player shows the fixed label "Player". Only
            // otherwise is npc.Name read, so npc is dereferenced only when PlayerSpeaking is
            // false.
            _name.text = segment.PlayerSpeaking ? "Player" : npc.Name;
            _content.text = segment.Text;
        }

        public void SetCommand(string command, Sprite image)
        {
            _command.text = command;
            _commandImage.sprite = image;
        }

        public void SetBackgrounds(Sprite image)
        {
            // Every image in the serialized array gets the same sprite; an empty array changes
            // nothing.
            foreach (Image background in _backgrounds)
            {
                background.sprite = image;
            }
        }
        
        #endregion
    }
}
